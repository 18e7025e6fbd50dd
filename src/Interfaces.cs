/*
 * Declares the contracts for a state machine that pushes, pops and swaps IState objects, for
 * states that receive lifecycle callbacks and raise onChangeState, and for selectable scene items
 * that accept materials directly or by id.
 */
using UnityEngine;

namespace Quamelio
{

    #region StateMachine

    public interface IStateMachine
    {
        void PushState(IState state);
        void PopState();
        void ChangeState(IState state);
        bool IsActiveState(IState state);
    }


    public interface IState
    {
        event StateChange.Handler onChangeState;

        void OnStateBegin();
        void OnStateActive();
        void OnStateUpdate(StateEvent stateEvent);
        void OnStateInactive();
        void OnStateEnd();
    }

    #endregion

    #region Selection

    public interface ISelectable
    {
        void OnSelect();
        void OnClearSelection();
        void OnChangeLayout();
        bool GetIsSelected();
        void OnAssignMaterial(Material material);

        void OnAssignMaterialByID(string id);

    }

    #endregion
}
