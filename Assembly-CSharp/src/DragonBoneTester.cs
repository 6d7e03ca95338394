/*
 * Logs DragonBones COMPLETE and frame events, with both routed to one handler registered in Start.
 */
using UnityEngine;
using DragonBones;

public class DragonBoneTester : MonoBehaviour {
    UnityArmatureComponent dragonBone;
	// Use this for initialization
	void Start () {
        dragonBone = transform.GetComponent<UnityArmatureComponent>();
        dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);
        dragonBone.AddDBEventListener(EventObject.FRAME_EVENT, OnAnimationEventHandler);
    }

    void OnAnimationEventHandler(string type, EventObject eventObject)
    {
        Debug.Log("xxxxxxxxxx: type=" + type + eventObject.animationState.name);
    }

    void test()
    {
        dragonBone.animation.Play("newAnimation", 1);

        // test and test2 each play "newAnimation" once and schedule each other after 3 seconds,
        // looping forever once either one is called.
        Invoke("test2", 3);
    }

    void test2()
    {
        dragonBone.animation.Play("newAnimation", 1);

        Invoke("test", 3);
    }
}
