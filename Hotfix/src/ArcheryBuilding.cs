/*
 * Runs an archery venue: each seated visitor gets a service bar tween, and arrows are spawned at
 * the visitor's hand and flown with DOTween. ServicingSeats walks the enabled seats every tick and
 * moves each owner through Idle, QueueEquip, EquipIng and StandBy. FirstPlayEquipAnim and
 * AutoPlayEquipAnim set the delay before the next shot. ShootAnArrow builds an arcing move and
 * rotation sequence, and an ArrowTrigger on the arrow stops that sequence on contact. Spawned
 * arrows are held in a queue capped at 100, and the overflow is shrunk and destroyed.
 */
using DG.Tweening;
using Hotfix.TABLES;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Hotfix
{
    public class ArcheryBuilding : CommonBuilding
    {
        /// <summary>
        /// Random offsets in world units from the launch point: X is sideways drift, Y is the apex
        /// height above the hand, and Z is the forward distance.
        /// </summary>
        private static Vector2 arrowFlyRangeX = new Vector2(-0.5f, 0.5f);
        private static Vector2 arrowFlyRangeY = new Vector2(0.5f, 1.5f);
        private static Vector2 arrowFlyRangeZ = new Vector2(3, 12);

        private const float arrowStorageTime = 1.5f;//弓箭储备时间
        private const float arrowFlyTimeBase = 1f;//箭矢飞行时间基础值
        private const float arrowFlyDistBase = 13f;//箭矢飞行距离基础值
        private const float arrowDisappearTime = 0.1f;
        private const float arrowDisappearDelayTime = 30f;
        /// <summary>
        /// Once the queue holds more than this many arrows, the oldest one is removed on each new
        /// shot.
        /// </summary>
        private const int maxArrowCount = 100;

        private Queue<Transform> arrowCache;

        /// <summary>
        /// Three arrow kinds taken from equipment table rows 7, 8 and 9. Each supplies a prefab and
        /// the bone path of the hand it is fired from.
        /// </summary>
        config_equipe[] config_Equipe_Arrows;
        protected override void _Start()
        {
            config_Equipe_Arrows = new config_equipe[3];
            config_Equipe_Arrows[0] = config_equipe.Tabs[7];
            config_Equipe_Arrows[1] = config_equipe.Tabs[8];
            config_Equipe_Arrows[2] = config_equipe.Tabs[9];
            arrowCache = new Queue<Transform>();
        }

        /// <summary>
        /// Destroys the arrows still in the queue. Arrows already dequeued are left to their own
        /// fade tween.
        /// </summary>
        void OnDestroy()
        {
            foreach (var item in arrowCache)
            {
                if (item)
                    GameObject.Destroy(item.gameObject);
            }
        }

        private void ShootAnArrow(CommonSeat _seat)
        {
            var arrow_prefab_data = config_Equipe_Arrows[Random.Range(0, config_Equipe_Arrows.Length)];

            Transform arrow = ResourcesMgr.LoadPrefabWithInstance_Humans(arrow_prefab_data.prefab).transform;
            arrowCache.Enqueue(arrow);
            if (arrowCache.Count > maxArrowCount)//超出一定量时，删除多余的箭矢
            {
                Transform des_arrow = arrowCache.Dequeue();
                // The removed arrow stays in place for 30 seconds, then shrinks to nothing over
                // 0.1 seconds and is destroyed. After the dequeue the queue is back to 100.
                des_arrow.DOScale(0, arrowDisappearTime).SetDelay(arrowDisappearDelayTime).SetEase(Ease.Linear).OnComplete(() => GameObject.Destroy(des_arrow.gameObject));
            }
            Transform hand = _seat.owner.transform.Find(arrow_prefab_data.path);
            // A small fixed offset from the hand bone sets where the arrow starts.
            Vector3 pos = hand.position + new Vector3(0.075f, -0.1f, 0.2f);
            arrow.position = pos;
            float offsetZ = Random.Range(0, 360);
            Sequence seq = DOTween.Sequence();
            float endz = Random.Range(arrowFlyRangeZ.x, arrowFlyRangeZ.y);
            // Flight time scales with distance at 13 units per second, with a floor of 0.7
            // seconds. For example, endz 6.5 gives 0.5, which is raised to 0.7, and endz 12 gives
            // about 0.92.
            float actualTime_Z = endz / arrowFlyDistBase * arrowFlyTimeBase;
            actualTime_Z = actualTime_Z >= arrowFlyTimeBase * 0.7f ? actualTime_Z : arrowFlyTimeBase * 0.7f;
            float halfTime = actualTime_Z * 0.5f;
            seq.Append(arrow.DOMoveZ(endz + pos.z, actualTime_Z).SetEase(Ease.Linear));
            var endx = Random.Range(arrowFlyRangeX.x, arrowFlyRangeX.y);
            seq.Insert(0, arrow.DOMoveX(endx + pos.x, actualTime_Z).SetEase(Ease.Linear));
            var endy = Random.Range(arrowFlyRangeY.x, arrowFlyRangeY.y);
            // Y rises with OutCirc in the first half and falls with InCirc to world height -1 in
            // the second half, while X and Z move linearly for the whole time, which gives an arc.
            seq.Insert(0, arrow.DOMoveY(pos.y + endy, halfTime).SetEase(Ease.OutCirc));
            seq.Insert(halfTime, arrow.DOMoveY(-1, halfTime).SetEase(Ease.InCirc));
            // Reuses endx and endy as tilt angles: endx in -0.5..0.5 becomes -5..0, and endy in
            // 0.5..1.5 becomes 0..15. The nose pitches by -endy, then by three times endy, while
            // rolling to a random angle.
            endx = (endx + arrowFlyRangeX.x) / (arrowFlyRangeX.y - arrowFlyRangeX.x) * 5f;
            endy = (endy - arrowFlyRangeY.x) / (arrowFlyRangeY.y - arrowFlyRangeY.x) * 15f;
            seq.Insert(0, arrow.DOLocalRotate(new Vector3(-endy, endx * 0.5f, offsetZ * 0.5f), halfTime).SetEase(Ease.Linear));
            seq.Insert(halfTime, arrow.DOLocalRotate(new Vector3(endy * 3, endx, offsetZ), halfTime).SetEase(Ease.Linear));
            // Any trigger contact kills the flight sequence, so the arrow stays where it struck.
            // It remains in the queue for later cleanup.
            ArrowTrigger arrowTrigger = arrow.gameObject.AddComponent<ArrowTrigger>();
            arrowTrigger.callBack = () =>
            {
                seq.Kill();
            };
        }

        protected override void ServicingSeats()
        {
            // Each tick advances every enabled seat that has an owner. EquipIng has no case, so a
            // shooter waits in that state until the service bar finishes.
            for (int i = 0; i < enabledSeats.Count; i++)
            {
                CommonSeat cseat = enabledSeats[i];
                Human hm = cseat.owner;
                if (hm == null)
                    continue;
                switch (hm.queueState)
                {
                    case QueueState.Idle:
                        var sb = cseat.ServiceBar;
                        sb.main.SetActive(true);
                        // Kills any earlier fill tween without completing it, so its OnComplete
                        // cannot fire.
                        sb.circle.DOKill(false);
                        // The fill lasts 60 divided by the building's efficiency; for example,
                        // efficiency 2 gives 30 seconds. On completion the visitor earns money and
                        // waits 0.5 seconds in StandBy before leaving.
                        sb.circle.DOFillAmount(1, 60f / UserDataHelper.User.GetCommonBuildingEfficiencyAd(BuildID)).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            sb.circle.fillAmount = 0f;
                            sb.main.SetActive(false);
                            hm.queueState = QueueState.StandBy;
                            hm.delayEndTime = Time.time + 0.5f;
                            AddMoneyWithEffect(hm);
                            if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                                cseat.effect.gameObject.SetActive(false);
                        });
                        if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                        {
                            // The seat effect is created once per seat; after that it is only
                            // restarted from time 0.
                            if (!cseat.effect)
                                cseat.effect = EffectManager.PlayBindTransform(config_Buildingex.seatEffect, cseat.NPC, config_Buildingex.seatEffectOffset).GetComponent<ParticleSystem>();
                            cseat.effect.gameObject.SetActive(true);
                            cseat.effect.time = 0;
                            cseat.effect.Play();
                        }
                        // Set immediately so the visitor is not served again next tick. The shot
                        // itself waits for delayEndTime.
                        hm.queueState = QueueState.QueueEquip;
                        break;
                    case QueueState.QueueEquip:
                        if (hm.delayEndTime <= Time.time)
                        {
                            ShootAnArrow(cseat);
                            // Leaving QueueEquip limits each delay to a single arrow.
                            hm.queueState = QueueState.EquipIng;
                        }
                        break;
                    case QueueState.StandBy:
                        if (hm.delayEndTime <= Time.time)
                        {
                            LeaveSeat(hm, cseat);
                        }
                        break;
                }
            }
        }

        protected override void FirstPlayEquipAnim(Human hm)
        {
            hm.delayEndTime = Time.time + arrowStorageTime;
        }

        protected override void AutoPlayEquipAnim(Human hm)
        {
            // Only visitors below StandBy in the QueueState order are sent back to queue another
            // arrow 1.5 seconds later. Visitors in StandBy or later are left alone.
            if (hm.queueState < QueueState.StandBy)
            {
                hm.queueState = QueueState.QueueEquip;
                hm.delayEndTime = Time.time + arrowStorageTime;
            }
        }
    }

    /// <summary>
    /// Relays a trigger hit on the arrow to the callback, if one is set; with none set, the hit is
    /// ignored.
    /// </summary>
    public class ArrowTrigger : MonoBehaviour
    {
        public delegate void OnTriggerEnterCallBack();
        public OnTriggerEnterCallBack callBack = null;

        void OnTriggerEnter(Collider other)
        {
            if (callBack != null)
                callBack();
        }
    }
}
