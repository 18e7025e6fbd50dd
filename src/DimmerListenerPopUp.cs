/*
 * Fades this object's CanvasGroup with DOTween. While enabled, it listens for the
 * background-effect event: it fades alpha to the given power over the given duration, then invokes
 * the supplied callback. While disabled, it neither fades nor calls back. TweenFade gives a plain
 * show or hide fade over fadeDuration.
 */
using DG.Tweening;
using UnityEngine;

namespace Quamelio
{
    public class DimmerListenerPopUp : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField] private float fadeDuration = 0.25f;
        [SerializeField, ReadOnlyInInspector, AutoFindComponent(AutoFindMode.Self)] private CanvasGroup m_CanvasGroup;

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
            m_CanvasGroup.DOFade(show ? 1f : 0f, fadeDuration);
        }

        private void OnSetBackgroundEffect(float power, float duration, TweenCallback onTweenDone)
        {
            m_CanvasGroup.DOFade(power, duration).OnComplete(() => onTweenDone?.Invoke());
        }
    }
}
