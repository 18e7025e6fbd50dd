/*
 * Relays the enter and exit of the Animator states that carry this behaviour to the
 * AnimatorEventBridge on the Animator's GameObject. States whose Animator has no bridge are
 * ignored.
 */
using UnityEngine;

namespace Quamelio
{
    /// <summary>
    /// A single instance serves every Animator, so the bridge is looked up on each call instead of
    /// being cached.
    /// </summary>
    [SharedBetweenAnimators]
    public class AnimatorStateEventRaiser : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            if (animator.TryGetComponent(out AnimatorEventBridge animatorEventBridge))
            {
                animatorEventBridge.RaiseStateEnter(animator, stateInfo, layerIndex);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            if (animator.TryGetComponent(out AnimatorEventBridge animatorEventBridge))
            {
                animatorEventBridge.RaiseStateExit(animator, stateInfo, layerIndex);
            }
        }
    }
}
