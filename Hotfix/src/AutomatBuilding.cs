/*
 * Shows an interactive object 10 seconds after start and keeps it hidden until then; OnReseted
 * restarts that wait.
 */
using DG.Tweening;
using UnityEngine;

namespace Hotfix
{
    public class AutomatBuilding : MonoBehaviour
    {
        const float giveInterval = 10;
        float nextGive;
        InteractiveAutomat activeObj;
        void Start()
        {
            activeObj = transform.Find("InteractiveObj").gameObject.AddComponent<InteractiveAutomat>();
            activeObj.Show(false);
            activeObj.automatBuilding = this;
            nextGive = Time.time + giveInterval;
        }

        void FixedUpdate()
        {
            // Checked only while the object is hidden, so once it is shown the timer is ignored
            // until it is hidden again.
            if (!activeObj.gameObject.activeSelf && Time.time > nextGive)
                activeObj.Show(true);
        }

        public void OnReseted()
        {
            nextGive = Time.time + giveInterval;
        }
    }
}
