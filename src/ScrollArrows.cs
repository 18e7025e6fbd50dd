/*
 * Shows or hides left and right scroll arrows from the horizontal position of a content
 * RectTransform. The right limit is recomputed whenever the content width changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class ScrollArrows : QuamelioMonoBehaviour
    {
        #region Variables
        [SerializeField] Image leftArrow;
        [SerializeField] Image rightArrow;
        [SerializeField] RectTransform contentTransform;
        [SerializeField] float edgesOffset;

        private float widthDelta;
        private float leftEdge;
        private float rightEdge;
        #endregion

        /// <summary>
        /// The left limit depends only on the offset, so it is computed once. Changing edgesOffset
        /// later has no effect on it.
        /// </summary>
        private void Start()
        {
            leftEdge = 0f - edgesOffset;
        }

        void Update()
        {
            // The right edge is recomputed only when the width changes, not every frame. With
            // offset 10 and content sizeDelta.x 500, rightEdge becomes -490.
            if (widthDelta != -contentTransform.sizeDelta.x)
            {
                widthDelta = -contentTransform.sizeDelta.x;
                rightEdge = -contentTransform.sizeDelta.x + edgesOffset;
            }

            // With offset 10, leftEdge is -10. At x -5 the left arrow hides, and from x -11
            // leftward it shows.
            if (contentTransform.anchoredPosition.x >= leftEdge)
            {
                leftArrow.enabled = false;
            }
            else
            {
                leftArrow.enabled = true;
            }

            // With rightEdge -490, the right arrow stays visible at x -5 and hides at x -495,
            // where the content is scrolled to its end.
            if (contentTransform.anchoredPosition.x <= rightEdge)
            {
                rightArrow.enabled = false;
            }
            else
            {
                rightArrow.enabled = true;
            }
        }
    }
}
