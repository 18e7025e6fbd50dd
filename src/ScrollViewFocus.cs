using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    // Centres the selected item of its own scroll view. One on each Desktop item scroll view.
    public class ScrollViewFocus : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField] private Scroller scroller;
        [SerializeField, ReadOnlyInInspector, AutoFindComponent(AutoFindMode.Self)] private ScrollRect scrollRect;

        private void OnEnable()
        {
            EventBridge.UX.onSetScrollViewFocus += OnSetScrollViewFocus;
        }

        private void OnDisable()
        {
            EventBridge.UX.onSetScrollViewFocus -= OnSetScrollViewFocus;
        }

        private void OnSetScrollViewFocus(Selectable selectable, Scroller target)
        {
            if (target != scroller || selectable == null || scrollRect == null)
            {
                return;
            }

            RectTransform content = scrollRect.content;
            RectTransform item = selectable.transform as RectTransform;
            if (content == null || item == null)
            {
                return;
            }

            // Centre of the item in the content's local space.
            Vector2 itemCentre = item.rect.center;
            for (Transform t = item; t != content; t = t.parent)
            {
                if (t == null)
                {
                    return; // Not an item of this scroll view.
                }
                itemCentre += t is RectTransform rt ? rt.anchoredPosition : (Vector2)t.localPosition;
            }

            // Place the content so that the item's centre lands on the view's centre.
            RectTransform view = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
            Vector2 viewCentre = view != null ? view.rect.center : Vector2.zero;
            Vector2 centredPosition = viewCentre - itemCentre;

            Vector2 position = content.anchoredPosition;
            if (scrollRect.horizontal)
            {
                position.x = centredPosition.x;
            }
            if (scrollRect.vertical)
            {
                position.y = centredPosition.y;
            }
            content.anchoredPosition = position;
        }
    }
}
