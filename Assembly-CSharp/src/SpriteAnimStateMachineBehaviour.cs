/*
 * Tells the Animator's GameObject about state progress through
 * SendMessage("OnStateMachineChanged"): status 1 on state entry and 2 when playback first reaches
 * its end. Each status is sent at most once per behaviour instance, because the IsCalledStatuses
 * flags are never reset.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteAnimStateMachineBehaviour : StateMachineBehaviour
{
    const int StateEnterTag = 0;
    const int PlayEndTag = 1;
    bool[] IsCalledStatuses = new bool[2];

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SendStateMachineChange(animator, StateEnterTag, 1);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime reaches 1 when the first pass of the state ends and keeps growing on
        // looping states; the flag keeps the end message from repeating.
        if(stateInfo.normalizedTime>=1.0f)
            SendStateMachineChange(animator, PlayEndTag, 2);
    }

    void SendStateMachineChange(Animator animator, int callidex, int status) {

        if (IsCalledStatuses[callidex] == false)
        {
            animator.SendMessage("OnStateMachineChanged", status);
            IsCalledStatuses[callidex] = true;
        }
    }
}
