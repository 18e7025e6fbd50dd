/*
 * Stores one palette of button body and text colours, one colour per interaction state, as a
 * ScriptableObject asset that UI code reads through read-only properties.
 */
using UnityEngine;

namespace Quamelio {

	[CreateAssetMenu(fileName = "ButtonColor", menuName = "Quamelio Studios/Button Colors")]
	public class ButtonColors : ScriptableObject {

		/// <summary>
		/// Body defaults are white at alpha 0, .05 and .12, so the normal body is invisible and
		/// highlight and press add a faint light tint; the non-interactable body is black at .87
		/// alpha.
		/// </summary>
		[SerializeField] private Color m_BodyNormal = new Color(1, 1, 1, 0);
		[SerializeField] private Color m_BodyHighlight = new Color(1, 1, 1, .05f);
		[SerializeField] private Color m_BodyPress = new Color(1, 1, 1, .12f);
		[SerializeField] private Color m_BodyNonInteractable = new Color(.0f, .0f, .0f, .87f);
		[Space]
		[SerializeField] private Color m_TextNormal = Color.white;
		[SerializeField] private Color m_TextDown = Color.black;
		[SerializeField] private Color m_TextNonInteractable = Color.grey;

		public Color bodyNormal => m_BodyNormal;

		public Color bodyHighlight => m_BodyHighlight;

		public Color bodyPress => m_BodyPress;

		public Color bodyNonInteractable => m_BodyNonInteractable;

		public Color textNormal => m_TextNormal;

		public Color textDown => m_TextDown;

		public Color textNonInteractable => m_TextNonInteractable;
	}
}
