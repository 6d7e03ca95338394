/*
 * Destroys its own GameObject when play starts, so the object is never present at runtime.
 */
using UnityEngine;

public class NavBlocker : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject);
    }
}
