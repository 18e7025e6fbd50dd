/*
 * Forwards a Submit, PointerDown or Click event, chosen in the inspector, to another Selectable,
 * so that Enter on this object from the navigator acts on that target. Trigger returns whether
 * ExecuteEvents found a handler on the target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Quamelio
{
	public class QuamelioSelectableSubmitProxy : QuamelioMonoBehaviour
	{
		[SerializeField]
		protected Selectable m_SelectableToTrigger;

		protected enum ProxyType
		{
			Submit,
			PointerDown,
			Click
		}

		[SerializeField]
		protected ProxyType m_ProxyType;

		public Selectable selectableToTrigger
		{
			get { return m_SelectableToTrigger; }
		}

		[Tooltip("When enabled, a warning will be displayed if the target is null when")]
		[SerializeField]
		protected bool m_WarnIfTargetIsNullAtAwake;

		public bool Trigger(EventSystem events)
		{
			bool result = false;

			// if is it still disabled, something is wrong and we should leave
			if (!DoesTargetExist(true))
			{
				return result;
			}

			// validate from proxy that we're enabled
			if (!enabled)
			{
				// if target is disabled, we should leave
				if (!selectableToTrigger.gameObject.activeInHierarchy || !selectableToTrigger.enabled)
				{
					return result;
				}
			}

			PointerEventData data = new PointerEventData(events);
			switch (m_ProxyType)
			{
				// An unrecognised proxy type logs an error, and Trigger returns false.
				default:
					{
						QuamelioLog.LogError(string.Format("Unhandled proxy type: {0}", m_ProxyType), this);
					}
					break;

				case ProxyType.PointerDown:
					{
						result = ExecuteEvents.Execute<IPointerDownHandler>(selectableToTrigger.gameObject, data, ExecuteEvents.pointerDownHandler);
					}
					break;

				case ProxyType.Submit:
					{
						result = ExecuteEvents.Execute<ISubmitHandler>(selectableToTrigger.gameObject, data, ExecuteEvents.submitHandler);
					}
					break;

				case ProxyType.Click:
					{
						result = ExecuteEvents.Execute<IPointerClickHandler>(selectableToTrigger.gameObject, data, ExecuteEvents.pointerClickHandler);
					}
					break;
			}

			return result;
		}

		protected void Awake()
		{
			DoesTargetExist(m_WarnIfTargetIsNullAtAwake);
		}

		protected bool DoesTargetExist(bool warn)
		{
			if (warn && !m_SelectableToTrigger)
			{
				QuamelioLog.LogWarning(string.Format("{0} does not have a target", this), this);
			}
			// Unity's object-to-bool conversion also treats a destroyed target as missing.
			return m_SelectableToTrigger;
		}
	}
}
