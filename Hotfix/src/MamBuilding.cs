/*
 * Runs a timed event in which a character walks between this object's child markers and drops
 * envelopes, then leaves; if every envelope was picked up, a card box may be awarded. Start turns
 * every far-apart pair of markers into two directed paths. _SpawnMam places the character at the
 * start of a random path, and StartMove sets State to 1. FixedUpdate then steps the State machine:
 * strewing on a fixed rhythm until redNum is reached, a timed pause, removal of the character, and
 * waiting for the leftover envelopes before the reward and the reset. OnPickupRed grants money or
 * diamonds and counts each pickup for that final check.
 */
using DG.Tweening;
using Hotfix;
using Hotfix.TABLES;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class MamBuilding : MonoBehaviour
    {
        /// <summary>
        /// Both flags read the instance registered in BuildingManager; any running phase counts as
        /// found, and only State 0 counts as ended.
        /// </summary>
        public static bool IsFinded => BuildingManager.mamBuilding.State > 0;
        public static bool IsEnd => BuildingManager.mamBuilding.State == 0;


        /// <summary>
        /// 给过的红包累计数量（走你）
        /// </summary>
        public int pickupedCount = 0;

        /// <summary>
        /// 掉出去的红包数量
        /// </summary>
        public int strewedCount = 0;

        /// <summary>
        /// 动画剩余的红包列表
        /// </summary>
        public List<InteractiveRed> leftReds;

        /// <summary>
        /// 消失的红包列表
        /// </summary>
        public List<InteractiveRed> disappearReds;

        /// <summary>
        /// 0 means idle, 1 means walking and strewing, 2 to 4 are timed wind-down steps, and 5
        /// means waiting for the envelopes still in leftReds.
        /// </summary>
        public int State = 0;

        private Mam mam;
        /// <summary>
        /// This is the strew deadline in State 1, and it is reused as the phase deadline in States
        /// 2 to 4.
        /// </summary>
        private float nextStrewTime;

        private config_mam config_mam;
        /// <summary>
        /// This holds how late the last strew fired; StrewRed subtracts it so the rhythm does not
        /// drift with the fixed-step granularity.
        /// </summary>
        private float overflow;

        private Vector3[] targetPoints;
        private Vector3[][] pathPoints;
        private Vector3[] currPathPoints;

        /// <summary>
        /// Only marker pairs further apart than this become paths, and GetFarPoint uses the same
        /// threshold.
        /// </summary>
        private float two_PathPoint_dist;

        private void Start()
        {
            config_mam = config_mam.Tabs[0];
            leftReds = new List<InteractiveRed>();
            disappearReds = new List<InteractiveRed>();

            //生产出路径（获取所有的点，相互两两之间距离远的进行成一条路径，向相底方向双向路径）
            targetPoints = new Vector3[transform.childCount];

            for (int i = 0; i < targetPoints.Length; i++)
            {
                targetPoints[i] = transform.GetChild(i).position;
            }

            // For example, a default speed of 2 gives a threshold of 20 units.
            two_PathPoint_dist = Mam.defMoveSpeed * 10;

            List<Vector3[]> tempPaths = new List<Vector3[]>();
            for (int i = 0; i < targetPoints.Length; i++)
            {
                for (int j = i + 1; j < targetPoints.Length; j++)
                {
                    if (Vector3.Distance(targetPoints[i], targetPoints[j]) > two_PathPoint_dist)
                    {
                        tempPaths.Add(new Vector3[2] { targetPoints[i], targetPoints[j] });
                    }
                }
            }

            // The first half of the array holds the pairs as found, and the second half holds
            // reversed copies; for example, 3 qualifying pairs give 6 paths, with path i+3 running
            // from the end of path i back to its start.
            pathPoints = new Vector3[tempPaths.Count * 2][];

            for (int i = 0; i < tempPaths.Count; i++)
            {
                pathPoints[i] = tempPaths[i];
            }

            for (int i = 0; i < tempPaths.Count; i++)
            {
                pathPoints[i + tempPaths.Count] = new Vector3[2];
                pathPoints[i + tempPaths.Count][0] = tempPaths[i][1];
                pathPoints[i + tempPaths.Count][1] = tempPaths[i][0];
            }

            Debug.Log($"MamBuilding 自动生成路径：【{pathPoints.Length}】条");
        }

        private void FixedUpdate()
        {
            if (State > 0)
            {
                switch (State)
                {
                    //发现妈妈之后，走到
                    case 1:
                        // The implicit bool on a UnityEngine.Object turns false once it is
                        // destroyed, so this also guards against a character removed elsewhere.
                        if (mam != null && mam.gameObject)
                        {
                            // Once the configured count is reached, a text shows over the
                            // character's body child and the wind-down begins after 0.5s.
                            if (strewedCount >= config_mam.redNum)
                            {
                                State = 2;
                                nextStrewTime = Time.time + .5f;
                                HUDTextManager.PlayText(UserDef.GetTextStringByID(12804), mam.transform.Find("body").transform, mam.emojiOffset);
                            }
                            else
                            {
                                GotoNextPoint();

                                // For example, with a deadline of 10.00 and a current time of
                                // 10.02, overflow is 0.02, and StrewRed sets the next deadline to
                                // 10.00 plus the rhythm instead of 10.02 plus it.
                                overflow = Time.time - nextStrewTime;
                                if (overflow >= 0)
                                {
                                    StrewRed();
                                }
                            }
                        }
                        break;

                    case 2:
                        if (Time.time > nextStrewTime)
                        {
                            // Timeline after the last strew: the character stops after 0.5s,
                            // stands idle for 2s, waits 0.5s more, and is then destroyed.
                            mam.isAgentStopped = true;
                            mam.AniState = CharcterAnimType.Idle;
                            nextStrewTime = Time.time + 2f;
                            State = 3;
                        }
                        break;

                    case 3:
                        if (Time.time > nextStrewTime)
                        {
                            nextStrewTime = Time.time + .5f;
                            State = 4;
                        }
                        break;

                    case 4:
                        if (Time.time > nextStrewTime)
                        {
                            Destroy(mam.gameObject);
                            mam = null;
                            State = 5;
                        }
                        break;

                    case 5:

                        // Expired envelopes leave leftReds without raising pickupedCount, so one
                        // expiry fails the pickup check; the event still ends and resets either
                        // way.
                        if (leftReds.Count <= 0)
                        {
                            if (pickupedCount >= strewedCount)
                            {
                                // Next(0,100) yields 0 to 99, so cardsPro acts as a percentage;
                                // for example, 30 succeeds on 30 of the 100 values.
                                if (config_mam.cardsPro > Main.random.Next(0, 100))
                                {
                                    Debug.Log("给宝箱");
                                    if (!CardboxUI.AutoShow((int)config_mam.cards, true, true, 5))
                                    {
                                        MessageBoxUI.Show(UserDef.GetTextStringByID(12607));
                                    }
                                }
                            }
                            // The character is already null here, so this only zeroes State before
                            // Clear resets the counters.
                            _StopMove();
                            Clear();
                        }
                        break;
                }

                // This runs every fixed step; clearing disappearTime starts an expired
                // envelope's shrink tween only once before its callback removes it.
                for (int i = 0; i < leftReds.Count; i++)
                {
                    // The local is declared fresh on each iteration, so each shrink callback
                    // removes and destroys its own envelope; removal waits 0.2s, until the
                    // callback runs, so this loop's indexing is not disturbed.
                    InteractiveRed red = leftReds[i];
                    if (red.IsExpired)
                    {
                        red.disappearTime = 0;
                        red.transform.DOScale(0, 0.2f).OnComplete(() =>
                        {
                            Debug.Log("销毁：" + red.gameObject.name);
                            leftReds.Remove(red);
                            Destroy(red.gameObject);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first marker in child order beyond the threshold, so the same position
        /// always yields the same target; if no marker is that far, it returns a random one, which
        /// may be near.
        /// </summary>
        private Vector3 GetFarPoint(Vector3 currPoint)
        {
            for (int i = 0; i < targetPoints.Length; i++)
            {
                if (Vector3.Distance(targetPoints[i], currPoint) > two_PathPoint_dist)
                {
                    return targetPoints[i];
                }
            }

            return targetPoints[Random.Range(0, targetPoints.Length)];
        }

        private void GotoNextPoint()
        {
            // pointState 0 sends the character to the end of its spawn path; in state 1, each
            // arrival picks a far marker, so the character keeps wandering until it is removed.
            if (mam.pointState == 0)
            {
                mam.pointState = 1;
                mam.SetAgentDestination(currPathPoints[1]);
            }
            else if (mam.pointState == 1)
            {
                if (mam.IsArrivedPoint)
                {
                    mam.SetAgentDestination(GetFarPoint(mam.position));
                }
            }
        }

        public static void SpawnMam()
        {
            // The null-conditional makes this a no-op when no building is registered.
            BuildingManager.mamBuilding?._SpawnMam();
        }

        public void _SpawnMam()
        {
            // The character appears at the path's first point facing a fixed yaw, but nothing
            // moves until StartMove sets State.
            currPathPoints = pathPoints[Random.Range(0, pathPoints.Length)];
            GameObject mamGob = ResourcesMgr.LoadPrefabWithInstance_Humans("Mam", currPathPoints[0]);
            mamGob.transform.localRotation = Quaternion.Euler(0, 155, 0);

            mam = new Mam(mamGob);
        }

        private void Clear()
        {
            State = 0;
            pickupedCount = strewedCount = 0;
            // leftReds is not cleared here; it is already empty when State 5 calls this.
            disappearReds.Clear();
        }

        public void StartMove()
        {
            // Calls made while an event is running are ignored, so the first strew cannot be
            // rescheduled midway.
            if (!IsFinded)
            {
                State = 1;
                // rhythm is divided by 1000 elsewhere, and here the first strew waits half a
                // rhythm; for example, a rhythm of 2000 gives 1s.
                nextStrewTime = Time.time + ((float)config_mam.rhythm / 2000);
            }
        }

        public static void StopMove()
        {
            BuildingManager.mamBuilding?._StopMove();
        }

        public void _StopMove()
        {
            // Envelopes already in leftReds are not touched here, and with State at 0 FixedUpdate
            // no longer expires them.
            State = 0;

            if (mam != null)
            {
                Destroy(mam.gameObject);
                mam = null;
            }
        }

        private void StrewRed()
        {
            strewedCount++;
            // For example, with a rhythm of 1500 and an overflow of 0.02 at time 10.02, the next
            // deadline is 11.50.
            nextStrewTime = Time.time + ((float)config_mam.rhythm / 1000) - overflow;

            leftReds.Add(mam.StrewRed());
        }

        public void OnPickupRed(InteractiveRed red)
        {
            if (red.currencyType == CurrencyType.Money)
            {
                double money;
                MoneyUnitType unit;
                UserDataHelper.User.GetAllCommonBuildingOutputWithMinAd(out money, out unit);
                // Random.Range with int arguments excludes the maximum, so the +1 makes the upper
                // bound reachable; for example, a range of 30 to 60 with a roll of 45 pays 0.75
                // times the building output value.
                money *= Random.Range((int)config_mam.money[0], (int)config_mam.money[1] + 1) / 60f;

                UserDataHelper.User.AddMoney(money, unit);

                //播放飘字动画
                EffectManager.PlayAtPositon("HUDMoney", red.transform.position);
                DynamicUICanvas.Instance.GenHeadAME(money, unit, red.transform, new Vector3(0, 0.5f, 0));
            }
            else
            {
                // The roll is cast to int, so only whole diamonds are granted.
                int money = (int)Random.Range(config_mam.diamonds[0], config_mam.diamonds[1] + 1);

                UserDataHelper.User.ChangeDiamond(money);

                //播放飘字动画
                EffectManager.PlayAtPositon("HUDDiamond", red.transform.position);
                DynamicUICanvas.Instance.GenHeadADE(money, red.transform, new Vector3(0, 0.5f, 0));
            }

            // The envelope is removed and counted before it is destroyed, so State 5 sees both the
            // shorter list and the higher count on its next step.
            leftReds.Remove(red);

            pickupedCount++;

            Destroy(red.gameObject);
        }
    }
}
