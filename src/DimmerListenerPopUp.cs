using DG.Tweening;
using UnityEngine;

namespace Quamelio
{
    public class DimmerListenerPopUp : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField] private float fadeDuration = 0.25f;

        private CanvasGroup m_CanvasGroup;

        private void Awake()
        {
            FindCanvasGroup();
        }

        private void OnEnable()
        {
            EventBridge.UX.onSetBackgroundEffect += OnSetBackgroundEffect;
        }

        private void OnDisable()
        {
            EventBridge.UX.onSetBackgroundEffect -= OnSetBackgroundEffect;
        }

        public void TweenFade(bool show)
        {
            FindCanvasGroup();
            m_CanvasGroup.DOFade(show ? 1f : 0f, fadeDuration);
        }

        private void OnSetBackgroundEffect(float power, float duration, TweenCallback onTweenDone)
        {
            FindCanvasGroup();
            m_CanvasGroup.DOFade(power, duration).OnComplete(() => onTweenDone?.Invoke());
        }

        private void FindCanvasGroup()
        {
            if (m_CanvasGroup != null)
            {
                return;
            }

            if (!TryGetComponent(out m_CanvasGroup))
            {
                m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }
    }
}
