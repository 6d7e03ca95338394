/*
 * Forwards Animator state events to the animated object through SendMessage: entry, exit, and a
 * single play-end once normalized time reaches 1.
 */
using UnityEngine;

public class StateMachineBehaviourMessager : StateMachineBehaviour
{
    private bool isUpdated;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("OnStateEnter");
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime reaches 1.0 at the end of the first pass. Since isUpdated is never reset,
        // play-end is sent at most once for each behaviour instance.
        if (!isUpdated && stateInfo.normalizedTime >= 1.0f)
        {
            isUpdated = true;
            animator.SendMessage("OnStatePlayEnd");
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("OnStateExit");
    }
}
