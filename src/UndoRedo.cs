using System.Collections.Generic;

namespace Quamelio
{
    // The design's undo history: the stored states and the index of the one shown.
    public static class UndoRedo
    {
        public static int undoIndex = -1;
        public static List<ElevatorStateData> elevatorStates = new List<ElevatorStateData>();

        public static void AddElevatorState(ElevatorStateData data)
        {
            elevatorStates.Add(data);
            undoIndex = elevatorStates.Count - 1;
        }

        // Drops the state at index and every state after it (the redo branch).
        public static void RemoveElevatorState(int index)
        {
            if (index < 0)
                index = 0;
            if (index < elevatorStates.Count)
                elevatorStates.RemoveRange(index, elevatorStates.Count - index);
        }

        public static void DoUndo()
        {
            if (undoIndex > 0 && undoIndex - 1 < elevatorStates.Count)
            {
                undoIndex--;
                RestoreState(elevatorStates[undoIndex]);
            }
            UpdateButtonStates();
        }

        public static void DoRedo()
        {
            if (undoIndex < elevatorStates.Count - 1)
            {
                undoIndex++;
                RestoreState(elevatorStates[undoIndex]);
            }
            UpdateButtonStates();
        }

        // Puts a stored state back into the active cabinet and the UI; nothing here records a new state.
        private static void RestoreState(ElevatorStateData state)
        {
            CabinetManager cabinet = null;
            EventBridge.Scene.onFetchCabinet?.Invoke(ref cabinet);
            if (cabinet != null)
            {
                cabinet.SetLoadedObjectStates(state.GetObjectStates());
                cabinet.SetLoadedMaterialData(state);
                cabinet.OnSetDoorChoices(state.isPassThrough, false);
                cabinet.SetCurrentUIData(state.uiData);
            }

            UIEventBridge.OnGetUIData?.Invoke(state.uiData);
            GlobalWebData.quoteData = state.GetQuoteData();
        }

        private static void UpdateButtonStates()
        {
            EventBridge.UX.onSetUndoButtonState?.Invoke(undoIndex > 0);
            EventBridge.UX.onSetRedoButtonState?.Invoke(undoIndex < elevatorStates.Count - 1);
        }
    }
}
