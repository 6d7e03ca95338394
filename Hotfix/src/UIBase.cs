/*
 * Base for UI components: an inited flag and an overridable message handler that does nothing by
 * default.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
namespace Hotfix
{
    public class UIBase : MonoBehaviour
    {
        public bool inited;

        public virtual void OnReceiveMessage(UIMsgType msgType, int state)
        {
        }
    }
}
