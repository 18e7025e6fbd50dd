/*
 * Base for UI pages that shows and hides a page through its CanvasGroup's alpha, interactable and
 * blocksRaycasts settings. Every entry point calls FindCanvasGroup first, so Show, Hide and
 * IsVisible work even before Awake has run. Show and Hide record visibility in m_IsVisible and
 * then call the virtual DoShow or DoHide, which subclasses extend.
 */
using DG.Tweening;
using UnityEngine;

namespace Quamelio
{
    public class QuamelioUI : QuamelioMonoBehaviour
    {
        protected CanvasGroup m_CanvasGroup;
        private bool m_IsVisible;

        protected virtual void Awake()
        {
            FindCanvasGroup();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public void Show(QuamelioUITransition transition = default, TweenCallback onComplete = null)
        {
            // onComplete runs synchronously once the change has been applied.
            FindCanvasGroup();
            m_IsVisible = true;
            DoShow();
            onComplete?.Invoke();
        }

        public void Hide(QuamelioUITransition transition = default, TweenCallback onComplete = null)
        {
            FindCanvasGroup();
            m_IsVisible = false;
            DoHide();
            onComplete?.Invoke();
        }

        public bool IsVisible()
        {
            // The CanvasGroup is looked up first, so a page that was never shown or hidden reports
            // the visibility the scene gave it.
            FindCanvasGroup();
            return m_IsVisible;
        }

        protected virtual void DoShow()
        {
            FindCanvasGroup();
            m_CanvasGroup.alpha = 1f;
            m_CanvasGroup.interactable = true;
            m_CanvasGroup.blocksRaycasts = true;
        }

        // Hiding never deactivates the GameObject: hidden pages keep listening to their events.
        protected virtual void DoHide()
        {
            FindCanvasGroup();
            m_CanvasGroup.alpha = 0f;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;
        }

        // The CanvasGroup of this page, added if absent. A page starts as its CanvasGroup is left by the scene.
        private void FindCanvasGroup()
        {
            if (m_CanvasGroup != null)
            {
                return;
            }

            // A CanvasGroup is added when none exists, so m_CanvasGroup is never null after this
            // call.
            if (!TryGetComponent(out m_CanvasGroup))
            {
                m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            // Any alpha above zero counts as visible. This is read only on the first lookup; later
            // calls return early at the null check.
            m_IsVisible = m_CanvasGroup.alpha > 0f;
        }
    }
}
