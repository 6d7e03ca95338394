/*
 * Drives a child Animator through its speed. Play shows the SpriteRenderer and restores speed, and
 * can restart the current clip from its start. Pause sets speed to 0, and Stop also hides the
 * sprite. OnStateMachineChanged is reached by SendMessage from SpriteAnimStateMachineBehaviour:
 * status 1 raises playStarted and status 2 raises playCompleted. That message reaches this
 * component only when it sits on the Animator's own GameObject.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteAnimPlayer : MonoBehaviour
{
    public delegate void EventHandler(Animator anitor);

    public event EventHandler playStarted;
    public event EventHandler playCompleted;

    public float speed = 1.0f;
    public bool playOnAwake = false;

    Animator animator;
    SpriteRenderer spriteRenderer;

    // Use this for initialization
    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        animator.speed = speed;
        // Not playing on awake means starting hidden and frozen, waiting for Play.
        if (playOnAwake)
            Play();
        else
            Stop();
    }

    void OnStateMachineChanged(int status) 
    {
        if(status==1 && playStarted != null)
        {
            playStarted(animator);
        }
        if(status==2 && playCompleted != null)
        {
            playCompleted(animator);
        }
    }

    public void Play(bool replay=false) {

        if (!animator)
            return;

        spriteRenderer.enabled = true;
        animator.speed = speed;

        if (replay)
        {
            var clipInfos = animator.GetCurrentAnimatorClipInfo(0);
            // Passes the clip name as a state name with layer -1 and time 0. This needs a state
            // named like its clip, and throws if no clip is playing on layer 0.
            animator.Play(clipInfos[0].clip.name, -1, 0);
        }
    }
    public void Pause()
    {
        if (animator)
            animator.speed = 0.0f;
    }
    public void Stop() {
        if (animator)
        {
            animator.speed = 0.0f;
            spriteRenderer.enabled = false;
        }
    }
}
