// Stand-in for the DragonBones Unity runtime's UnityArmatureComponent: an armature with no art, whose events reach the listeners added to it.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class UnityArmatureComponent : MonoBehaviour
    {
        readonly Dictionary<string, ListenerDelegate<EventObject>> listeners = new Dictionary<string, ListenerDelegate<EventObject>>();
        Animation _animation;

        public Animation animation => _animation ??= new Animation(this);

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            listeners.TryGetValue(type, out var current);
            listeners[type] = current + listener;
        }

        internal void DispatchDBEvent(string type, EventObject eventObject)
        {
            if (listeners.TryGetValue(type, out var listener))
                listener?.Invoke(type, eventObject);
        }

        void Update()
        {
            _animation?.AdvanceTime(Time.deltaTime);
        }
    }
}
