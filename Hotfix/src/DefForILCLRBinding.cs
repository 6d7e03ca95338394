/*
 * Names a Dictionary<int,bool>, a List<Text>, long.ToString and many DOTween shortcut overloads on
 * Transform and Camera in concrete calls. DefMethods calls DoTweener. When run, DoTweener starts
 * all of those move, rotate, scale and shake tweens on this object together, and it gets the
 * camera for the camera shakes through GetComponent<Camera>().
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace Hotfix
{
    public class DefForILCLRBinding :MonoBehaviour
    {
        public Dictionary<int, bool> def0 = new Dictionary<int, bool>();
        public long def1;
        public List<Text> def2 = new List<Text>();
        public void DefMethods()
        {
            def1.ToString();
            DoTweener();
        }




        public void DoTweener()
        {
            // Each shake is called once with a float strength and once with a Vector3 strength,
            // covering both overloads.
            transform.DOShakeScale(1);
            transform.DOShakeScale(1, Vector3.zero);

            GetComponent<Camera>().DOShakePosition(1, 1);
            GetComponent<Camera>().DOShakePosition(1, Vector3.zero);

            // The named arguments select the overload that takes snapping and fadeOut.
            transform.DOShakePosition(1, 1, snapping: false, fadeOut: true);
            transform.DOShakePosition(1, Vector3.zero, snapping: false, fadeOut: true);

            GetComponent<Camera>().DOShakeRotation(1, 1);
            GetComponent<Camera>().DOShakeRotation(1, Vector3.zero);

            transform.DOShakeRotation(1, 1);
            transform.DOShakeRotation(1, Vector3.zero);

            // The move, rotate and scale calls cover both the whole-vector and single-axis forms,
            // in world and local space.
            transform.DOMove(Vector3.zero, 1);
            transform.DOMoveX(1, 1);
            transform.DOMoveY(1, 1);
            transform.DOMoveZ(1, 1);

            transform.DOLocalMove(Vector3.zero, 1);
            transform.DOLocalMoveX(1, 1);
            transform.DOLocalMoveY(1, 1);
            transform.DOLocalMoveZ(1, 1);

            transform.DOLocalRotate(Vector3.zero, 1);
            transform.DORotate(Vector3.zero, 1);

            transform.DOLocalRotateQuaternion(Quaternion.identity, 1);
            transform.DORotateQuaternion(Quaternion.identity, 1);

            transform.DOScale(Vector3.zero, 1);
            transform.DOScale(1, 1);
            transform.DOScaleX(1, 1);
            transform.DOScaleY(1, 1);
            transform.DOScaleZ(1, 1);
        }
    }
}
