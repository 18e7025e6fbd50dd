/*
 * Places a TextMeshPro label flat on one face of its parent mesh, picking the face from the
 * parent's layer. Start finds the text, rect and parent renderer, copies the matched layer, moves
 * the rect to the face's center offset by 0.01 along that face's axis, turns it to face outward
 * and sizes it to the bounds. The text is then hidden. SetQuoteText only changes the content and
 * can add a number taken from the parent's sibling position.
 */
using UnityEngine;
using TMPro;

namespace Quamelio
{
    public class QuoteText : QuamelioMonoBehaviour
    {
        /// <summary>
        /// These references are serialized for display, but Start overwrites them with GetComponent
        /// results.
        /// </summary>
        [SerializeField]
        [ReadOnlyInInspector]
        private RectTransform m_Rect;

        [SerializeField]
        [ReadOnlyInInspector]
        private TMP_Text m_Text;

        [SerializeField]
        [ReadOnlyInInspector]
        private MeshRenderer parentMesh;

        void Awake()
        {

        }

        private void Start()
        {
            m_Text = GetComponent<TMP_Text>();
            m_Rect = GetComponent<RectTransform>();
            // A parent with a MeshRenderer is required, because every branch below reads its
            // bounds.
            parentMesh = transform.parent.GetComponent<MeshRenderer>();

            // Back face: a parent centered at (1, 2, 3) puts the text at (1, 2, 3.01), turned 180
            // degrees around Y and sized to the bounds' width and height.
            if(parentMesh.gameObject.layer == LayerMask.NameToLayer("BackMask"))
            {
                gameObject.layer = LayerMask.NameToLayer("BackMask");

                //! Set Position
                Vector3 parentMeshCenter = parentMesh.bounds.center;

                m_Rect.position = new Vector3
                (
                    parentMeshCenter.x,
                    parentMeshCenter.y,
                    parentMeshCenter.z + 0.01f
                );

                m_Rect.rotation = Quaternion.Euler(0, 180, 0);
                m_Rect.sizeDelta = new Vector2(parentMesh.bounds.size.x, parentMesh.bounds.size.y);
            }
            // Left face: moved 0.01 toward -x and turned 90 degrees around Y; the width comes from
            // the bounds' depth on z.
            if(parentMesh.gameObject.layer == LayerMask.NameToLayer("LeftMask"))
            {
                gameObject.layer = LayerMask.NameToLayer("LeftMask");

                //! Set Position
                Vector3 parentMeshCenter = parentMesh.bounds.center;

                m_Rect.position = new Vector3
                (
                    parentMeshCenter.x - 0.01f,
                    parentMeshCenter.y,
                    parentMeshCenter.z
                );

                m_Rect.rotation = Quaternion.Euler(0, 90, 0);
                m_Rect.sizeDelta = new Vector2(parentMesh.bounds.size.z, parentMesh.bounds.size.y);
            }
            // Right face: the mirror of the left case, moved 0.01 toward +x and turned 270
            // degrees.
            if (parentMesh.gameObject.layer == LayerMask.NameToLayer("RightMask"))
            {
                gameObject.layer = LayerMask.NameToLayer("RightMask");

                //! Set Position
                Vector3 parentMeshCenter = parentMesh.bounds.center;

                m_Rect.position = new Vector3
                (
                    parentMeshCenter.x + 0.01f,
                    parentMeshCenter.y,
                    parentMeshCenter.z
                );

                m_Rect.rotation = Quaternion.Euler(0, 270, 0);
                m_Rect.sizeDelta = new Vector2(parentMesh.bounds.size.z, parentMesh.bounds.size.y);
            }
            // Floor: lifted 0.01 on y, then pitched 90 degrees so it lies flat, and sized to the x
            // and z extents.
            if (parentMesh.gameObject.layer == LayerMask.NameToLayer("FloorMask"))
            {
                gameObject.layer = LayerMask.NameToLayer("FloorMask");

                //! Set Position
                Vector3 parentMeshCenter = parentMesh.bounds.center;

                m_Rect.position = new Vector3
                (
                    parentMeshCenter.x,
                    parentMeshCenter.y + 0.01f,
                    parentMeshCenter.z
                );

                m_Rect.rotation = Quaternion.Euler(90, 180, 0);
                m_Rect.sizeDelta = new Vector2(parentMesh.bounds.size.x, parentMesh.bounds.size.z);
            }

            // The text is hidden whether or not a layer matched, and SetQuoteText does not show it
            // again.
            m_Text.enabled = false;
        }

        void OnEnable()
        {
        }

        /// <summary>
        /// With printIndex set, a parent at sibling index 2 and text "Hi" gives "3 - Hi"; a null
        /// newText formats as empty here and becomes "" in the other branch.
        /// </summary>
        public void SetQuoteText(string newText, bool printIndex)
        {
            if (printIndex)
            {
                m_Text.text = string.Format("{0} - {1}", transform.parent.GetSiblingIndex() + 1, newText);
            }
            else
            {
                m_Text.text = newText ?? "";
            }
        }


    }
}
