/*
 * Adds keyboard Tab and Enter handling on top of Unity UI selection. Each frame, Update reads the
 * selected Selectable. Tab moves to a neighbour, Shift reverses the direction, and the selection
 * wraps to the far end of the chain when there is no neighbour. Enter fires a
 * QuamelioSelectableSubmitProxy on the selected object. The new selection is then scrolled into
 * view by tweening the content of the nearest ScrollRect ancestor below a Canvas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

namespace Quamelio
{
	public class QuamelioSelectableNavigator : QuamelioMonoBehaviour
	{
		[SerializeField]
		InputAction tabKey;

		[SerializeField]
		InputAction shiftKey;

		[SerializeField]
		InputAction enterKey;

		/// <summary>
		/// Shared by all instances: each Awake overwrites these with that instance's serialized
		/// actions, and enabling or disabling any instance toggles the same actions.
		/// </summary>
		static InputAction tabInput;
		static InputAction shiftInput;
		static InputAction enterInput;

		private void Awake()
		{
			tabInput = tabKey;
			shiftInput = shiftKey;
			enterInput = enterKey;
		}

		private void OnEnable()
		{
			tabInput.Enable();
			shiftInput.Enable();
			enterInput.Enable();
		}

		private void OnDisable()
		{
			tabInput.Disable();
			shiftInput.Disable();
			enterInput.Disable();
		}

		protected void Update()
		{
			EventSystem eventSystem = EventSystem.current;
			// Nothing happens unless the EventSystem has a selected object carrying a Selectable;
			// Tab takes precedence over Enter in the same frame.
			if (eventSystem.currentSelectedGameObject &&
				eventSystem.currentSelectedGameObject.TryGetComponent<Selectable>(out Selectable currentSelectable))
			{
				if (tabInput.WasPressedThisFrame())
				{
					HandleNavigationEvent(currentSelectable);
				}
				else if (enterInput.WasPressedThisFrame())
				{
					if (currentSelectable.TryGetComponent<QuamelioSelectableSubmitProxy>(out var proxy))
					{
						proxy.Trigger(eventSystem);
					}
				}
			}
		}

		private static void HandleNavigationEvent(Selectable currentSelectable)
		{
			bool backwards = shiftInput.IsPressed();
			Selectable nextSelectable = null;

			if (backwards)
			{
				nextSelectable = currentSelectable.FindSelectableOnLeft() ?? currentSelectable.FindSelectableOnUp();
				if (nextSelectable == null)
				{
					nextSelectable = currentSelectable;
					// Wrap: walk the opposite way until the chain ends and select the last one
					// reached, so with A, B, C stacked vertically, Shift+Tab on A walks down to C.
					// If the walk comes back to the start, the chain is a loop and the selection
					// stays.
					while (nextSelectable)
					{
						Selectable reached = nextSelectable;
						nextSelectable = nextSelectable.FindSelectableOnDown() ?? nextSelectable.FindSelectableOnRight();
						if (nextSelectable == currentSelectable)
						{
							nextSelectable = null;
							break;
						}
						if (nextSelectable == null)
						{
							nextSelectable = reached;
							break;
						}
					}
				}
			}
			else
			{
				nextSelectable = currentSelectable.FindSelectableOnRight() ?? currentSelectable.FindSelectableOnDown();
				if (nextSelectable == null)
				{
					nextSelectable = currentSelectable;
					while (nextSelectable)
					{
						Selectable reached = nextSelectable;
						nextSelectable = nextSelectable.FindSelectableOnUp() ?? nextSelectable.FindSelectableOnLeft();
						if (nextSelectable == currentSelectable)
						{
							nextSelectable = null;
							break;
						}
						if (nextSelectable == null)
						{
							nextSelectable = reached;
							break;
						}
					}
				}
			}
			if (nextSelectable)
			{
				nextSelectable.Select();

				RectTransform nextRectTransform = (RectTransform)nextSelectable.transform;

				// Find an ancestral scroll rect
				ScrollRect scroll = null;
				Transform t = nextRectTransform.parent;
				while (t && scroll == null)
				{
					// don't go above a canvas
					if (t.TryGetComponent<Canvas>(out _))
					{
						break;
					}
					t.TryGetComponent(out scroll);
					t = t.parent;
				}

				if (scroll)
				{
					// Make sure we're using the latest data
					Canvas.ForceUpdateCanvases();

					// Get info about the scroll window
					float scrollWorldHalfHeight = -scroll.GetComponent<RectTransform>().sizeDelta.y / 2;

					// Get info about my position
					Vector2 scrollWorldNow = scroll.content.position;
					Vector2 nextWorldNow = nextRectTransform.position;
					Vector2 scrollLocalNext = (Vector2)scroll.transform.InverseTransformPoint(scrollWorldNow) - (Vector2)scroll.transform.InverseTransformPoint(nextWorldNow);

					// The content's target anchored y is the item-to-content offset in the
					// scroll's local space plus the negative half height, and x is kept; an item
					// 300 below the content origin in a 200-tall view gives 300 - 100 = 200.
					Vector2 scrollLocalFinal = new Vector2(
						scroll.content.anchoredPosition.x,
						scrollLocalNext.y + scrollWorldHalfHeight
					);
					scroll.content.DOAnchorPos(
						scrollLocalFinal,
						0.25f, // Duration: Increase this number to make it slower
						false  // Snapping
					);
				}
			}
		}

	}
}
