/*
 * Pulses the object's scale forever: it tweens to a uniform scale of the starting x scale plus
 * scale over time seconds, then back.
 */
using DG.Tweening;
using UnityEngine;

public class CloudAnim : MonoBehaviour
{
    public float scale = 0.2f;
    public float time = 2.0f;
    public Ease ease = Ease.Linear;

    void Start () {
        var baseScale = transform.localScale.x;
        transform.DOScale (baseScale + scale, time).SetEase(ease).SetLoops(-1, LoopType.Yoyo);
    }
}
