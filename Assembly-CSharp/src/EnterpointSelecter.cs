/*
 * Caps the frame rate at 30, adds SDKInstance and then ILRuntimeEnterpoint, and removes itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Video;

public class EnterpointSelecter : MonoBehaviour
{
    void Start()
    {
        Application.targetFrameRate = 30;

        gameObject.AddComponent<SDKInstance>();

        gameObject.AddComponent<ILRuntimeEnterpoint>();
        Destroy(this);
    }
}
