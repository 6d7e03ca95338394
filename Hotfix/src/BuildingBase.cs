/*
 * Base for clickable buildings. _Awake parses the GameObject name and looks up the building's rows
 * in two config tables. It takes the queue limit, re-parents a shaking child and caches the
 * LookAtPosition child's position as the anchor for effects. Subclasses receive visiting
 * characters through Comming and report their queue length and messages. The remaining methods
 * play tweens and particle effects around that anchor.
 */
using UnityEngine;
using DG.Tweening;
using Hotfix.TABLES;

namespace Hotfix
{
    public abstract class BuildingBase : InteractiveBuilding
    {
        public bool inited;

        public int maxQueuedHumanCount;

        /// <summary> 建筑表 </summary>
        public config_building config;

        /// <summary> 建筑Ex表 </summary>
        public config_buildingex config_Buildingex;

        protected Quaternion correctDirt;

        protected GameObject buffEffect;

        public Vector3 lookAtPosition;
        static float nextPlayTime = -1;

        public abstract void Comming(Charcter c);

        /// <summary> 当前排队的数量,需要子类实现 </summary>
        public virtual int CurrLeftQueuedCount { get; }

        public override void _Awake()
        {
            // Only names of exactly two '_'-separated parts are parsed: "3_A" gives BuildID 3 and
            // table index 2. Any other name leaves BuildID, config and config_Buildingex
            // unchanged.
            var nameParts = name.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (nameParts.Length == 2)
            {
                // Convert.ToUInt32 throws if the first part is not a number.
                BuildID = System.Convert.ToUInt32(nameParts[0]);

                if (BuildID > 0)
                {
                    maxQueuedHumanCount = config_building.Tabs[BuildID - 1].queueMax;
                }

                // With BuildID 0 the unsigned subtraction wraps to uint.MaxValue, so the lookups
                // below need BuildID of at least 1.
                uint idx = BuildID - 1;

                config = config_building.Tabs[idx];

                config_Buildingex = config_buildingex.Tabs[idx];

                // shakeBuildings is indexed like the tables; a missing entry is skipped.
                if (BuildingManager.shakeBuildings[idx])
                {
                    BuildingManager.shakeBuildings[idx].SetParent(transform);
                }
            }

            //LookAtPosition父节点是自身
            lookAtPosition = transform.Find("LookAtPosition").position;
        }
        /// <summary> 建的面不一定正确对应建筑的正对面，用剪头定，箭头需要角度指向角色面向的方向 </summary>
        protected void GencorrectDirt(Transform dirt)
        {
            // Yaw comes from the arrow's forward in the XZ plane, and any tilt is ignored: forward
            // (1,0,0) gives atan2(1,0) = 90°, so correctDirt turns 90° about up.
            float yaw = Mathf.Atan2(dirt.forward.x, dirt.forward.z) * Mathf.Rad2Deg;
            correctDirt = Quaternion.AngleAxis(yaw, Vector3.up);
        }

        public virtual void OnReceiveMessage(BuildingMsgType type, int state = 0)
        {

        }

        /// <summary> 可能的广告特效 </summary>
        public void PlayBuffAdEffect()
        {
            // Plays only for a BuildID within the user's building list, when an ad effect is
            // configured and none is already shown, so repeated calls keep a single effect.
            if (BuildID > 0 && BuildID <= UserDataHelper.User.buildingInfos.Count
                   && !string.IsNullOrEmpty(config_Buildingex.adEffect) && !buffEffect)
            {
                buffEffect = EffectManager.PlayAtPositon(config_Buildingex.adEffect, lookAtPosition + config_Buildingex.adEffectOffset);
            }
        }

        public void StopBuffAdEffect()
        {
            if (buffEffect)
            {
                // Cleared after destroying so PlayBuffAdEffect can create a new one.
                GameObject.Destroy(buffEffect);
                buffEffect = null;
            }
        }

        /// <summary> 点击后的自inspector面板设定的渐变效果 </summary>
        public void PlayClickEffect()
        {
            // DOComplete finishes any running tween first so repeated clicks don't stack; From
            // plays from Y scale 1.3 back to the current scale.
            transform.DOComplete();
            transform.DOScaleY(1.3f, 0.2f).SetEase(Ease.InOutQuad).From();
        }
        /// <summary> 播放添加游戏中的建筑的等级特效  </summary>
        public void PlayAddLvEffect()
        {
            // nextPlayTime is static, so all buildings share one 0.2 s window: at most one
            // level-up effect plays per 0.2 s across every building.
            if (Time.time > nextPlayTime)
            {
                EffectManager.PlayAtPositon(config_Buildingex.lvUpEffect, lookAtPosition + config_Buildingex.lvUpEffectOffset);
                nextPlayTime = Time.time + 0.2f;
            }
        }
        public void PlayAddSeatEffect(Vector3 position)
        {
            if (!string.IsNullOrEmpty(config_Buildingex.addSeatEffect))
            {
                EffectManager.PlayAtPositon(config_Buildingex.addSeatEffect, position + config_Buildingex.addSeatEffectOffset);
            }
        }
    }
}
