/*
 * Base for every tappable object. Awake puts it on the Interactive layer so CameraController's
 * raycast finds it, and sort ranks overlapping hits.
 */
using UnityEngine;

namespace Hotfix
{
    public abstract class InteractiveObj : MonoBehaviour
    {
        public InteractiveObjSort sort;
        private void Awake()
        {
            gameObject.layer = LayerMask.NameToLayer("Interactive");
            // Awake is private, so subclasses hook setup through _Awake.
            _Awake();
        }
        public virtual void OnInteractived() { }
        public virtual void _Awake() { }
    }
}
