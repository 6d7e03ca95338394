/*
 * Button subclass that adds feedback when pressed. PlayPressedEffect restarts an optional particle
 * system and plays a scale-pop tween. Each of the two is throttled on its own, so it runs again
 * only after nextIntervalTime seconds have passed. Subclasses call it from their own handlers, as
 * ColorTintButton does on click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
public class EffectButton : Button
{
    [SerializeField]
    public ParticleSystem pressedEffect;
    [SerializeField]
    public bool useScaleAnim = true;

    [SerializeField]
    public float nextIntervalTime = 0.15f;

    [SerializeField]
    public Sprite normalIcon;
    [SerializeField]
    public Sprite disabledIcon;


    [SerializeField]
    public Image icon;

    protected const float scaleAnim = 1.1f;

    /// <summary>
    /// Starting at -1 lets the first call pass, since Time.time is never negative.
    /// </summary>
    private float nextPlayPressedEffectTime=-1.0f;

    private float nextScaleAnimTime = -1.0f;

    protected void PlayPressedEffect() {

        if (pressedEffect)
        {
            if (Time.time > nextPlayPressedEffectTime)
            {
                pressedEffect.gameObject.SetActive(true);
                // Resetting time and calling Play(true) restarts the particles, including child
                // systems, from their beginning on every accepted press.
                pressedEffect.time = 0.0f;
                pressedEffect.Play(true);

                nextPlayPressedEffectTime = Time.time + nextIntervalTime;
            }
        }
        
        if(useScaleAnim && Time.time>nextScaleAnimTime)
        {
            // DOComplete first finishes any running tween on this transform. Without it, a press
            // during a pop would take the enlarged scale as the resting scale, and the button
            // could stay enlarged.
            transform.DOComplete();
            // From() jumps to (1.1, 1.1, 1) and tweens back to the current scale over 0.2s.
            transform.DOScale(new Vector3(scaleAnim, scaleAnim, 1), 0.2f).SetEase(Ease.InOutQuad).From();
            nextScaleAnimTime = Time.time + nextIntervalTime;
        }
    }
}
