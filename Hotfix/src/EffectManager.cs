/*
 * Static helpers that spawn effect prefabs through ResourcesMgr and place them in the world, under
 * a given transform, or on the UI canvases. Most instances are named with a prefix, the prefab
 * name and a running GUID. The money and diamond helpers use DOTween to fly an icon to a canvas
 * position over one second. Inside the completion callback they spawn an arrival effect and apply
 * the reward to the user data. Timed entries in the static effects list are expired by Tick, which
 * must be called regularly from outside, and two factory methods return paused looping tweens.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class EffectManager
    {
        private static List<Effect> effects = new List<Effect>();
        private static List<Effect> deleteEffects = new List<Effect>();
        /// <summary>
        /// A spawned object with an absolute expiry time. endTime is fixed at construction as
        /// Time.time plus the delay, so a delay of 2 created at time 10 ends once Time.time reaches
        /// 12.
        /// </summary>
        public class Effect
        {
            public GameObject effect;
            public float endTime;
            public CallBack callBack;
            public Effect(float del)
            {
                endTime = Time.time + del;
            }
            public bool IsEnd { get { return Time.time >= endTime; } }
        }
        public delegate void CallBack();

        private static uint _guid = 10000;
        /// <summary>
        /// Post-increment: the first read returns 10000 and the next 10001, giving spawned objects
        /// distinct name suffixes within a run.
        /// </summary>
        public static uint GUID { get { return _guid++; } }
        public static void Tick()
        {
            // Finished entries are collected rather than removed here, since removing from a List
            // inside its foreach throws InvalidOperationException.
            foreach (var effect in effects)
            {
                if (effect.IsEnd)
                {
                    // The callback runs before the object is destroyed, so it can still reach it.
                    effect.callBack?.Invoke();
                    // Unity's bool conversion also skips objects that were already destroyed
                    // elsewhere.
                    if (effect.effect)
                    {
                        GameObject.Destroy(effect.effect);
                    }
                    deleteEffects.Add(effect);
                }
            }
            if (deleteEffects.Count > 0)
            {
                for (int i = 0; i < deleteEffects.Count; i++)
                {
                    effects.Remove(deleteEffects[i]);
                }
                deleteEffects.Clear();
            }
        }

        #region edit
        private static Vector3 _RotateV3;
        #endregion

        public const float ScaleButtonEffectValue = 1.1f;
        #region 一些UI上的效果
        /// <summary>
        /// 开心笑脸表情
        /// </summary>
        static Vector3 emojiScaler = new Vector3(0.7f, 0.7f, 0.7f);
        public static string[] emojiHappy =
        {
                    "EmojiHappy",
                    "EmojiKiss",
                    "EmojiSilly",
                    "EmojiSmile",
                    "EmojiCool",
                    "EmojiDrool",
        };
        public static void PlayEmojiHappy(Transform _o, Vector3 offset)
        {
            // Random.Range with int bounds excludes the maximum, so each of the indices 0 to 5 can
            // be picked.
            var emojiPrefab = emojiHappy[UnityEngine.Random.Range(0, emojiHappy.Length)];
            GameObject go = ResourcesMgr.LoadPrefabWithInstance_Effect(emojiPrefab, _o);
            go.name = $"e_{emojiPrefab}_{GUID}";
            // The offset and the 0.7 scale are local to _o, so the emoji follows its parent and
            // scales with it.
            go.transform.localPosition = offset;
            go.transform.localScale = emojiScaler;
        }
        /// <summary>
        /// 生气大怒表情
        /// </summary>
        public static string[] emojiAngry =
        {
                    "EmojiAngry",
                    "EmojiCry",
                    "EmojiDisappointed",
                    "EmojiSad",
                    "EmojiShocked",
                    "EmojiSick",
        };
        public static void PlayEmojiAngry(Transform _o, Vector3 offset)
        {
            var emojiPrefab = emojiAngry[UnityEngine.Random.Range(0, emojiAngry.Length)];

            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(emojiPrefab, _o);
            obj.name = $"e_{emojiPrefab}_{GUID}";
            obj.transform.localPosition = offset;
            obj.transform.localScale = emojiScaler;
        }
        /// <summary>
        /// 在指定位置播放特效，预制有固定集合 Effects/Prefabs/
        /// </summary>
        public static GameObject PlayAtPositon(string prefab, Vector3 postion)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab);
            obj.name = $"e_{prefab}_{GUID}";
            obj.transform.position = postion;
            return obj;
        }
        public static GameObject PlayAtPositon(string prefab, Vector3 postion, Vector3 ro, Vector3 scale)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab);
            obj.name = $"e_{prefab}_{GUID}";
            obj.transform.position = postion;
            obj.transform.localScale = scale;
            // Euler angles are in degrees and overwrite the prefab's own world rotation.
            obj.transform.rotation = Quaternion.Euler(ro);
            return obj;
        }
        public static GameObject PlayAtPositonScale(string prefab, Vector3 postion, Vector3 scale)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab);
            obj.name = $"e_{prefab}_{GUID}";
            obj.transform.position = postion;
            obj.transform.localScale = scale;
            return obj;
        }
        public static GameObject PlayAtPositonRo(string prefab, Vector3 postion, Vector3 ro)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab);
            obj.name = $"e_{prefab}_{GUID}";
            obj.transform.position = postion;
            obj.transform.rotation = Quaternion.Euler(ro);
            return obj;
        }
        public static void PlaySpinSmoke(Vector3 postion)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect("Smoke01");
            // The smoke is raised half a unit on Y above the given point.
            obj.transform.position = postion + new Vector3(0, 0.5f, 0);
            obj.name = $"e_Smoke01_{GUID}";
        }


        /// <summary>
        /// 在指定transform种播放特效，预制有固定集合 Effects/Prefabs/
        /// </summary>
        public static GameObject PlayBindTransform(string prefab, Transform p, Vector3 offset)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab, p);
            obj.name = $"e_{prefab}_{GUID}";
            obj.transform.localPosition = offset;
            return obj;
        }
        public static void PlayBindTransform(string prefab, Transform p)
        {
            var obj = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab, p);
            obj.name = $"e_{prefab}_{GUID}";
            obj.transform.localPosition = Vector3.zero;
        }
        #endregion

        #region 播放UI特效
        /// <summary>
        /// 在指定Canvas上播放UI特效。prefab为预制的名称:Effects/Prefabs/ui/effectname
        /// </summary>
        public static GameObject PlayUIEffect(string prefab, Transform ui, Vector3 offset, Vector3 scale)
        {
            GameObject inst = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab, ui);
            inst.transform.localPosition = offset;
            inst.transform.localScale = scale;
            inst.name = $"uie_{prefab}_{GUID}";
            return inst;
        }
        public static ParticleSystem CreateUIEffect(string prefab, Transform ui)
        {
            // Setting a component's name renames its GameObject.
            var ps = ResourcesMgr.LoadPrefabWithInstance_Effect(prefab, ui).GetComponent<ParticleSystem>();
            ps.name = $"uie_{prefab}_{GUID}";
            return ps;
        }
        /// <summary>
        /// 播放移动UI特效，数值也会动态变化
        /// </summary>
        public static void PlayMoveMoneyUIEffect(double m, MoneyUnitType mu)
        {
            GameObject inst = ResourcesMgr.LoadPrefabWithInstance_Effect("L21_UIMoveMoney", Main.mostTopCanvasInst.transform);
            // Shifts the spawned icon by -100 on local Z from where the prefab placed it, before
            // the flight starts.
            inst.transform.localPosition += new Vector3(0f, 0f, -100f);
            // The money is credited only inside OnComplete, after the one-second flight to
            // moveMoneyPosition ends and the arrival effect has spawned, not when this method is
            // called.
            inst.transform.DOLocalMove(Main.mainCanvasInst.moveMoneyPosition, 1.0f).OnComplete(() =>
            {
                var arriveEffect = ResourcesMgr.LoadPrefabWithInstance_Effect("L21_UIMoveMoney2", Main.mostTopCanvasInst.transform);
                arriveEffect.transform.localPosition = Main.mainCanvasInst.moveMoneyPosition;
                UserDataHelper.User.AddMoney(m, mu);
            });
        }
        /// <summary>
        /// 播放移动UI特效，数值也会动态变化
        /// </summary>
        public static void PlayMoveDiamondUIEffect(int d)
        {
            GameObject inst = ResourcesMgr.LoadPrefabWithInstance_Effect("L21_UIMoveDiamond", Main.mostTopCanvasInst.transform);
            inst.transform.localPosition += new Vector3(0f, 0f, -100f);
            // ChangeDiamond receives d when the flight ends, after the arrival effect spawns, not
            // at call time.
            inst.transform.DOLocalMove(Main.mainCanvasInst.moveDiamondPosition, 1.0f).OnComplete(() =>
            {
                var arriveEffect = ResourcesMgr.LoadPrefabWithInstance_Effect("L21_UIMoveDiamond2", Main.mostTopCanvasInst.transform);
                arriveEffect.transform.localPosition = Main.mainCanvasInst.moveDiamondPosition;
                UserDataHelper.User.ChangeDiamond(d);
            });
        }
        public static void PlayMoveMoney3D2UIEffect(double m, MoneyUnitType mu, Vector3 postion3d)
        {
            Vector2 localPoint;
            // Projects the world point to screen space with the main 3D camera, then into the top
            // canvas's local rectangle using that canvas's camera, so the icon starts where the
            // object appears on screen.
            UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(Main.mostTopCanvasInst.transform as RectTransform,
                            RectTransformUtility.WorldToScreenPoint(CameraController.mainCam, postion3d), 
                            Main.mostTopCanvasInst.worldCamera, out localPoint);




            GameObject inst = ResourcesMgr.LoadPrefabWithInstance_Effect("L21_UIMoveMoney", Main.mostTopCanvasInst.transform);
            // Assigning the Vector2 sets z to 0, and the rotation is reset, so any offset or tilt
            // from the prefab is dropped.
            inst.transform.localPosition = localPoint;
            inst.transform.localRotation = Quaternion.identity;
            inst.transform.DOLocalMove(Main.mainCanvasInst.moveMoneyPosition, 1.0f).OnComplete(() =>
            {
                var arriveEffect = ResourcesMgr.LoadPrefabWithInstance_Effect("L21_UIMoveMoney2", Main.mostTopCanvasInst.transform);
                arriveEffect.transform.localPosition = Main.mainCanvasInst.moveMoneyPosition;
                UserDataHelper.User.AddMoney(m, mu);
            });
        }

        public static void PlayAddBuffUIEffect(Vector3 position,TweenCallback callback)
        {
            Debug.Log(position.ToString());
            GameObject buffEffect = ResourcesMgr.LoadPrefabWithInstance_Effect("L11_Buff_SoulMissileOrange", Main.mostTopCanvasInst.transform);
            buffEffect.transform.localPosition = new Vector3(0,0,0);
            // The missile starts at the canvas origin and flies to position, which is in the
            // canvas's local space.
            buffEffect.transform.DOLocalMove(position, 1.0f).OnComplete(() =>
            {
                // On arrival the missile is destroyed, then callback runs, then the explosion
                // spawns at the same point.
                GameObject.Destroy(buffEffect.gameObject);
                callback?.Invoke();
                var arriveEffect = ResourcesMgr.LoadPrefabWithInstance_Effect("L11_Buff_SoulExplosionOrange", Main.mostTopCanvasInst.transform);
                arriveEffect.transform.localPosition = position;
            });
        }
        #endregion

        /// <summary>
        /// 获取一个按钮放大动画的Tween，默认是暂停的
        /// </summary>
        public static Tween GetScaleBtnTween(Transform target)
        {
            // Scales to 1.1 over 2 seconds and back, forever (-1 loops, Yoyo). Auto-kill is off so
            // the caller can pause and resume the same tween, and it starts paused, so nothing
            // moves until Play is called.
            return target.transform.DOScale(ScaleButtonEffectValue, 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false).Pause();
        }

        public static Tween GetRotateLightTween(Transform target)
        {
            // The shared field is a struct, so passing it copies the value and reusing it does not
            // affect tweens already created.
            _RotateV3.Set(0, 0, -360);
            // LocalAxisAdd adds -360 degrees on Z over each 20-second loop and Restart repeats it,
            // giving a steady spin of 18 degrees per second.
            return target.DOLocalRotate(_RotateV3, 20, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart).SetAutoKill(false).Pause();
        }
    }
}
