/*
 * Raises EventBridge.Cabinet.onCabMoveable with true when the pointer enters the object this
 * trigger is on and false when it leaves; dragging sets isDragging and pointer up clears it.
 */
using UnityEngine.EventSystems;
using MEC;

namespace Quamelio
{
    public class InputIgnore : EventTrigger
    {
        private bool isDragging;

        public override void OnDrag(PointerEventData eventData)
        {
            isDragging = true;
        }

        public override void OnPointerExit(PointerEventData data)
        {
            EventBridge.Cabinet.onCabMoveable?.Invoke(false);
        }

        public override void OnPointerEnter(PointerEventData data)
        {
            EventBridge.Cabinet.onCabMoveable?.Invoke(true);
        }

        public override void OnPointerUp(PointerEventData data)
        {
            isDragging = false;
        }
    }
}
