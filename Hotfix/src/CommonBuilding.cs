/*
 * Runs a generic service building. Humans arrive and take numbered queue points, or an overflow
 * spot past the last one, then move to the first free seat and walk to its first target point.
 * There they spin while their outfit changes, jump to the second target point and play the
 * building's animation while a service ring fills, then earn money and leave for the next
 * building. FixedUpdate drives every stage each physics step as humans move from comingHumans to
 * queuedHumans to seatedHumans; directLeaveHumans and gotoQueuedHumans buffer removals until each
 * loop ends. queueState marks the service stage (1 queued, 2 seated, 3 ready, int.MaxValue being
 * served, 4 finished), while pointState steps through waypoints.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    //通用建筑类=================================================================
    public class CommonBuilding : BuildingBase
    {
        /// <summary>
        /// Seats are kept in child order, and the first N of them are enabled, N being the seat
        /// count from user data.
        /// </summary>
        protected CommonSeat[] allSeats;//所有的座位
        protected List<CommonSeat> enabledSeats;//已开启的座位
        public List<Human> comingHumans;
        public List<Human> directLeaveHumans;
        public List<Human> gotoQueuedHumans;
        /// <summary>
        /// Queue order matches queueIndex, so the head stands at queuePoints[0].
        /// </summary>
        public Queue<Human> queuedHumans;
        public List<Human> seatedHumans;
        private Vector3[] queuePoints;//排队位置数组
        /// <summary>
        /// Yaw-only facing for each queue point, applied when a human reaches it.
        /// </summary>
        protected Quaternion[] correctDirts;

        /// <summary>
        /// One unit behind the last queue point; humans whose index is past the queue points wait
        /// here.
        /// </summary>
        private Vector3 overflowPoint;//溢出排队位置：超过排队数、
        public Transform toBuilding;
        public Transform buildinged;//建造后
        public Transform decorations;
        private GameObject[] seatCrosses;
        protected bool playAddSeatEffect;
        private CreateBuildingEffect createBuildingEffect;

        /// <summary>
        /// Free queue slots: 5 queue points with 3 queued leaves 2. Humans still walking in are not
        /// counted.
        /// </summary>
        public override int CurrLeftQueuedCount => queuePoints.Length - queuedHumans.Count;

        void Start()
        {
            GencorrectDirt(transform.Find("CorrectDirt"));
            // BuildID must be a key of seatToPlayAnims (3 to 14), otherwise the dictionary lookup
            // throws.
            multiAnimaInfo = seatToPlayAnims[BuildID];
            comingHumans = new List<Human>();
            directLeaveHumans = new List<Human>();
            gotoQueuedHumans = new List<Human>();
            queuedHumans = new Queue<Human>();
            seatedHumans = new List<Human>();
            enabledSeats = new List<CommonSeat>();
            // Expects ToBuilding and Buildinged children, and Buildinged must hold Decorations,
            // Seats and QueuePoints. SeatCrosses and CreateBuildingEffect are optional.
            toBuilding = transform.Find("ToBuilding");
            buildinged = transform.Find("Buildinged");
            decorations = buildinged.Find("Decorations");
            Transform seatCrossGroup = buildinged.Find("SeatCrosses");
            if (seatCrossGroup)
            {
                seatCrosses = new GameObject[seatCrossGroup.childCount];
                for (int i = 0; i < seatCrosses.Length; i++)
                {
                    seatCrosses[i] = seatCrossGroup.GetChild(i).gameObject;
                }
            }

            Transform seatgroup = buildinged.Find("Seats");
            allSeats = new CommonSeat[seatgroup.childCount];
            for (int i = 0; i < allSeats.Length; i++)
            {
                Transform trans = seatgroup.GetChild(i);
                CommonSeat seat = new CommonSeat()
                {
                    idx = i,
                    model = trans.gameObject,
                    targetPoints = new Vector3[2],
                    NPC = trans.Find("NPC")
                };
                // Each seat uses TargetPoint as the walk destination and TargetPoint (1) as the
                // place the human is moved to after changing clothes.
                seat.targetPoints[0] = trans.Find("TargetPoint").position;
                Transform targetTrans = trans.Find("TargetPoint (1)");
                seat.targetPoints[1] = targetTrans.position;
                // Atan2(x, z) of the forward vector gives its yaw, so a forward of (1, 0, 0)
                // yields 90° and only the horizontal heading is kept.
                float angle = Mathf.Atan2(targetTrans.forward.x, targetTrans.forward.z) * Mathf.Rad2Deg;
                seat.correctDirt = Quaternion.AngleAxis(angle, Vector3.up);
                // Seat models stay hidden until UpdateSeatsCount enables them.
                seat.model.SetActive(false);
                allSeats[i] = seat;
            }

            Transform queueGroup = buildinged.Find("QueuePoints");
            queuePoints = new Vector3[queueGroup.childCount];
            correctDirts = new Quaternion[queueGroup.childCount];
            for (int i = 0; i < queuePoints.Length; i++)
            {
                Transform trans = queueGroup.GetChild(i);
                queuePoints[i] = trans.position;
                float angle = Mathf.Atan2(trans.forward.x, trans.forward.z) * Mathf.Rad2Deg;
                correctDirts[i] = Quaternion.AngleAxis(angle, Vector3.up);
            }
            // Uses the last child, so QueuePoints needs at least one child.
            Transform lastTrans = queueGroup.GetChild(queueGroup.childCount - 1);
            overflowPoint = lastTrans.position - lastTrans.forward * 1f;
            // Only logs the mismatch; the queueing code here measures capacity by
            // queuePoints.Length.
            if (queuePoints.Length != maxQueuedHumanCount)
            {
                Debug.LogError(string.Format("buildId={0} => queuePoints.Length != maxQueuedHumanCount 最大排队人数和丢列位置数不相等", BuildID));
            }

            var ceTrans = transform.Find("CreateBuildingEffect");
            if (ceTrans)
            {
                createBuildingEffect = new CreateBuildingEffect(ceTrans);
            }

            // Opens the initial seats before playAddSeatEffect is set, so they appear without the
            // camera effect.
            UpdateSeatsCount();
            playAddSeatEffect = true;
            _Start();
            inited = true;
            // Registration happens after inited is set, and a Create message may repeat it.
            BuildingManager.EnabledCommonBuilding(this);
        }

        protected virtual void _Start()
        {
        }

        /// <summary>
        /// Runs the pipeline in a fixed order each step: coming, the two removal buffers, queued,
        /// seating, seated, then service.
        /// </summary>
        private void FixedUpdate()
        {
            if (!MapManager.mapReady)
            {
                return;
            }
            for (int i = 0; i < comingHumans.Count; i++)
            {
                // Loops by index and only buffers arrivals into the two lists, so comingHumans is
                // not modified mid-loop.
                GotoNextPoint_Coming(comingHumans[i]);
            }

            if (directLeaveHumans.Count > 0)
            {
                for (int i = 0; i < directLeaveHumans.Count; i++)
                {
                    Human hm = directLeaveHumans[i];
                    // Humans who found the queue full on arrival show anger and are redirected to
                    // another common building.
                    comingHumans.Remove(hm);
                    hm.AutoPlayHeadEmoji(EmojiType.Angry);
                    CommonBuilding com = BuildingManager.GetOptimalCommonBuilding(hm);
                    hm.GotoBuilding(com);
                }
                directLeaveHumans.Clear();
            }
            if (gotoQueuedHumans.Count > 0)
            {
                for (int i = 0; i < gotoQueuedHumans.Count; i++)
                {
                    // Queued arrivals are already in queuedHumans, so this only drops them from
                    // comingHumans.
                    comingHumans.Remove(gotoQueuedHumans[i]);
                }
                gotoQueuedHumans.Clear();
            }

            foreach (var hm in queuedHumans)
            {
                GotoNextPoint_Queued(hm);
            }

            // Seats at most one queued human per step, before the seated pass, so a newly seated
            // human starts walking in the same step.
            AutoGenSeat();
            for (int i = 0; i < seatedHumans.Count; i++)
            {
                GotoNextPoint_Seated(seatedHumans[i]);
            }
            // Starts and finishes service for seat owners after their waypoint step.
            ServicingSeats();
        }

        //设置岗位数目
        public void UpdateSeatsCount(bool effect = false)
        {
            // Seats only open and never close, so enabled seats beyond a lower count stay enabled.
            var seatCount = UserDataHelper.User.GetCommonBuildingSeatcount(BuildID);
            for (int i = enabledSeats.Count; i < seatCount; i++)
            {
                // With the effect, the seat is added inside the camera callback, so enabledSeats
                // grows later and a second call before then may queue the same index again; the
                // callback skips a seat already added.
                if (effect && playAddSeatEffect)
                {
                    int idx = i;
                    // The camera turns to the seat's NPC and back, and the seat is added inside
                    // the callback.
                    Main.GetUI<CheckinUI>("CheckinUI").LookAtTargetAndBackWithHalfScreenUI(allSeats[idx].NPC.transform.position, () =>
                    {
                        if (enabledSeats.Contains(allSeats[idx])) return;
                        allSeats[idx].model.gameObject.SetActive(true);
                        enabledSeats.Add(allSeats[idx]);
                        PlayAddSeatEffect(allSeats[idx].NPC.position);
                    }, 0.3f, 0.8f);
                }
                else
                {
                    allSeats[i].model.gameObject.SetActive(true);
                    enabledSeats.Add(allSeats[i]);
                }
            }
            if (seatCrosses != null)
            {
                for (int i = 0; i < seatCrosses.Length; i++)
                {
                    // Only the cross whose index is seatCount − 1 is shown: with 2 seats, cross 1
                    // is active and all others are hidden.
                    seatCrosses[i].SetActive(i + 1 == seatCount);
                }
            }
        }

        public CommonSeat GetOptimalSeat()
        {
            // Returns the first unowned seat in enable order, or null when all are taken.
            for (int i = 0; i < enabledSeats.Count; i++)
            {
                if (enabledSeats[i].owner == null)
                {
                    return enabledSeats[i];
                }
            }
            return null;
        }

        public override void Comming(Charcter c)
        {
            // The index counts both queued and still-walking humans. With 3 queued and 1 coming,
            // the newcomer gets 4 and heads to queuePoints[4], or to the overflow point if there
            // are only 4 queue points.
            c.queueIndex = queuedHumans.Count + comingHumans.Count;
            comingHumans.Add(c as Human);
        }

        /// <summary>
        /// One animation per BuildID. Each entry's time is float.MaxValue, so its single animation
        /// plays until the human leaves and is never advanced.
        /// </summary>
        static Dictionary<uint, MultiAnimaInfo> seatToPlayAnims = new Dictionary<uint, MultiAnimaInfo>() {
            {3, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Fishing },
                           times=new float[]{float.MaxValue} } },
            {4, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Barbecue2 },
                           times=new float[]{float.MaxValue} } },
            {5, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
            {6, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Walk },
                           times=new float[]{float.MaxValue} } },
            {7, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Idle },
                           times=new float[]{float.MaxValue} } },
            {8, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Archery },
                           times=new float[]{float.MaxValue} } },
            {9, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
            {10, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
            {11, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
            {12, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
            {13, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
            {14, new MultiAnimaInfo{animas=new CharcterAnimType[]{CharcterAnimType.Tea },
                           times=new float[]{float.MaxValue} } },
        };
        MultiAnimaInfo multiAnimaInfo;

        void AutoGenSeat()
        {
            // Only the queue head can take a seat, and only once it has reached its queue point
            // (queueState 1).
            if (queuedHumans.Count > 0)
            {
                var seat = GetOptimalSeat();
                if (seat != null)
                {
                    var hm = queuedHumans.Peek();
                    if (hm.queueState == 1)
                    {
                        hm.servedSeat = seat;
                        hm.queueState = 2;
                        hm.pointState = 0;
                        seat.owner = hm;
                        // Dequeue comes before ForwardQueues so the remaining humans' indices
                        // shift from 1 upward down to 0 upward; then the UI is told the queue
                        // changed.
                        queuedHumans.Dequeue();
                        seatedHumans.Add(hm);
                        ForwardQueues();
                        Main.SendAllUIMessage(UIMsgType.ChangeQueue, (int)BuildID, false);
                    }
                }
            }
        }

        //for update
        protected virtual void ServicingSeats()
        {
            for (int i = 0; i < enabledSeats.Count; i++)
            {
                var cseat = enabledSeats[i];
                var hm = cseat.owner;
                if (hm != null)
                {
                    // Setting int.MaxValue at once ensures the fill tween and the effect start
                    // only once per service.
                    if (hm.queueState == 3)//in servicing time
                    {
                        hm.queueState = int.MaxValue;
                        cseat.ServiceBar.main.SetActive(true);
                        cseat.ServiceBar.circle.DOKill(false);
                        // Service lasts 60 / efficiency seconds, so an efficiency of 30 gives 2
                        // seconds. DOKill first drops any tween left on the ring.
                        cseat.ServiceBar.circle.DOFillAmount(1, 60f / UserDataHelper.User.GetCommonBuildingEfficiencyAd(BuildID))
                           .SetEase(Ease.Linear).OnComplete(() =>
                           {
                               cseat.ServiceBar.circle.fillAmount = 0;
                               cseat.ServiceBar.main.SetActive(false);
                               // State 4, with a 0.5 s delay, makes the leave step below wait
                               // briefly after payment.
                               hm.queueState = 4;
                               hm.delayEndTime = Time.time + 0.5f;
                               AddMoneyWithEffect(hm);
                               if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                               {
                                   cseat.effect.gameObject.SetActive(false);
                               }
                           });
                        if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                        {
                            // The seat's particle effect is created once, on first service, bound
                            // to the NPC, and restarted from time 0 on each service.
                            if (!cseat.effect)
                            {
                                cseat.effect = EffectManager.PlayBindTransform(config_Buildingex.seatEffect, cseat.NPC, config_Buildingex.seatEffectOffset)
                                    .GetComponent<ParticleSystem>();
                            }
                            cseat.effect.gameObject.SetActive(true);
                            cseat.effect.time = 0;
                            cseat.effect.Play(true);
                        }
                    }
                    else if (hm.queueState == 4)//wait change equipe
                    {
                        // After the delay the seat is freed and the human sent on.
                        if (hm.delayEndTime <= Time.time)
                        {
                            LeaveSeat(hm, cseat);
                        }
                    }
                }
            }
        }

        void GotoNextPoint_Coming(Human hm)
        {
            if (hm.pointState == 0)
            {
                hm.pointState = 1;
                // An index past the queue points sends the human to the overflow spot.
                if (hm.queueIndex < queuePoints.Length)
                {
                    hm.SetAgentDestination(queuePoints[hm.queueIndex]);
                }
                else
                {
                    hm.SetAgentDestination(overflowPoint);
                }
            }
            else if (hm.pointState == 1)
            {
                if (hm.IsArrivedPoint)
                {
                    hm.pointState = 0;
                    // During the first guide step, the first vehicle's driver arriving enables the
                    // guide click.
                    if (GuideManager.IsGuide && !UserDataHelper.User.CheckFinishGuide(0) && hm == CharctorManager.firstVehicle.driver)
                    {
                        GuideManager.Instance.CanClickInGuide();
                    }
                    // Capacity is checked again on arrival, because others may have filled the
                    // queue while this human walked.
                    if (queuedHumans.Count < queuePoints.Length)
                    {
                        hm.isAgentStopped = true;
                        // The index is reassigned to the real queue position, which can differ
                        // from the one set in Comming.
                        hm.queueIndex = queuedHumans.Count;
                        queuedHumans.Enqueue(hm);
                        gotoQueuedHumans.Add(hm);
                        hm.AniState = CharcterAnimType.Idle;
                        Main.SendAllUIMessage(UIMsgType.ChangeQueue, (int)BuildID, false);
                        hm.SetWaittingEmojiTime();
                    }
                    else
                    {
                        directLeaveHumans.Add(hm);
                    }
                }
            }
        }

        void GotoNextPoint_Queued(Human hm)
        {
            if (hm.pointState == 0)
            {
                hm.pointState = 1;
                // Walks to the point for the current index, which ForwardQueues lowers whenever
                // the head is seated.
                hm.SetAgentDestination(queuePoints[hm.queueIndex]);
            }
            else if (hm.pointState == 1)
            {
                if (hm.IsArrivedPoint)
                {
                    hm.isAgentStopped = true;
                    hm.pointState = 2;
                    // queueState 1 marks the human as standing in place, which AutoGenSeat
                    // requires of the head.
                    hm.queueState = 1;
                    hm.AniState = CharcterAnimType.Idle;
                    hm.transform.rotation = correctDirts[hm.queueIndex];
                }
            }
            else if (hm.pointState == 2)//in queue
            {
                hm.CheckWaittingEmoji();
            }
        }

        /// <summary>
        /// Seated humans step through pointState: 0 walk to the first target, 1 arrive and spin, 2
        /// change outfit and jump to the second target, 3 start the building animation, 4 cycle
        /// animations. Subclasses may override this.
        /// </summary>
        protected virtual void GotoNextPoint_Seated(Human hm)
        {
            if (hm.pointState == 0)
            {
                // A seated human with no seat set stays in state 0.
                if (hm.servedSeat != null)
                {
                    var seat = (CommonSeat)hm.servedSeat;
                    hm.pointState = 1;
                    hm.SetAgentDestination(seat.targetPoints[0]);
                }
            }
            else if (hm.pointState == 1)
            {
                if (hm.IsArrivedPoint)
                {
                    hm.transform.rotation = correctDirt;
                    hm.pointState = 2;
                    hm.isAgentStopped = true;
                    // The agent stays disabled for the whole seated stay and is re-enabled in
                    // LeaveSeat.
                    hm.isAgentEnabled = false;
                    hm.AniState = CharcterAnimType.Spin;
                    // The spin lasts Charcter.changeClotheLastTime seconds before the outfit
                    // changes.
                    hm.changeClotheEndTime = Time.time + Charcter.changeClotheLastTime;
                    EffectManager.PlaySpinSmoke(hm.position);
                }
            }
            else if (hm.pointState == 2)
            {
                if (hm.changeClotheEndTime <= Time.time)
                {
                    hm.AutoChangeEquipe();
                    hm.pointState = 3;
                    var seat = (CommonSeat)hm.servedSeat;
                    // Placed directly at the second target point instead of walking there.
                    hm.transform.position = seat.targetPoints[1];
                }
            }
            else if (hm.pointState == 3)
            {
                hm.pointState = 4;
                // queueState 3 hands the human to ServicingSeats, which starts the service ring.
                hm.queueState = 3;
                hm.transform.rotation = hm.servedSeat.correctDirt;
                // Starts the building's first animation, and changeAnimaIdx tracks the position in
                // the list.
                hm.changeAnimaEndTime = Time.time + multiAnimaInfo.times[0];
                hm.AniState = multiAnimaInfo.animas[0];
                hm.changeAnimaIdx = 0;
                // FirstPlayEquipAnim is empty here and runs only when PlayEquipAnim returns true;
                // subclasses override it.
                if (hm.PlayEquipAnim())
                {
                    FirstPlayEquipAnim(hm);
                }
            }
            else if (hm.pointState == 4)
            {
                if (hm.changeAnimaEndTime <= Time.time)
                {
                    // Advances to the next animation once the current time runs out. Past the last
                    // entry, the last animation keeps playing.
                    hm.changeAnimaIdx++;
                    if (hm.changeAnimaIdx < multiAnimaInfo.animas.Length)
                    {
                        hm.AniState = multiAnimaInfo.animas[hm.changeAnimaIdx];
                        hm.changeAnimaEndTime = Time.time + multiAnimaInfo.times[hm.changeAnimaIdx];
                    }
                }
                // Each step may pass control to the AutoPlayEquipAnim hook, which subclasses
                // override.
                if (hm.AutoPlayEquipAnim())
                {
                    AutoPlayEquipAnim(hm);
                }
            }
        }

        protected virtual void FirstPlayEquipAnim(Human hm)
        {

        }

        protected virtual void AutoPlayEquipAnim(Human hm)
        {

        }

        protected void LeaveSeat(Human hm, CommonSeat seat)
        {
            // Restores the equipment and agent before releasing the seat, then sends the now happy
            // human to the best common building.
            hm.AutoBackEquipe();
            hm.isAgentEnabled = true;
            hm.servedSeat = null;
            seatedHumans.Remove(hm);
            seat.owner = null;
            seat.moveIdx = 0;
            hm.AutoPlayHeadEmoji(EmojiType.Happy);
            var com = BuildingManager.GetOptimalCommonBuilding(hm);
            hm.GotoBuilding(com);
        }

        protected void AddMoneyWithEffect(Human hm)
        {
            // The output amount and unit come from user data for this building type, and the same
            // pair is added to money and shown 1.5 units above the human.
            UserDataHelper.User.GetCommonBuildingOutputAd(BuildID, out var output, out var unit);
            UserDataHelper.User.AddMoney(output, unit);
            InstanceMonoBase<DynamicUICanvas>.Instance.GenHeadAME(output, unit, hm.transform, new Vector3(0, 1.5f, 0));
            EffectManager.PlayAtPositon("HUDMoney", hm.position + hm.emojiOffset);
        }

        void ForwardQueues()
        {
            // Every walking human re-paths one slot forward. A human already at index 0 wraps to
            // the last slot, so with 2 queued and 3 coming, 0 becomes 2 + 3 − 1 = 4.
            foreach (var coming in comingHumans)
            {
                coming.pointState = 0;
                coming.queueIndex--;
                if (coming.queueIndex < 0)
                {
                    coming.queueIndex = queuedHumans.Count + comingHumans.Count - 1;
                }
            }
            // Queued humans move one point forward and re-path to it.
            foreach (var hm in queuedHumans)
            {
                hm.pointState = 0;
                hm.queueIndex--;
            }
        }

        /// <summary>
        /// Plays the construction reveal and runs OnMoveEnd when it finishes.
        /// </summary>
        public void OnSelfCreate(TweenCallback OnMoveEnd)
        {
            if (createBuildingEffect != null)
            {
                // With an effect, the placeholder shrinks over 1.5 s and sinks 5 units over 1 s
                // while the effect plays.
                toBuilding.DOScale(0, 1.5f);
                toBuilding.DOLocalMoveY(-5, 1, false);
                createBuildingEffect.Play(() =>
                {
                    var ls = buildinged.localScale;
                    // When the effect ends, the built model is squashed to half height and springs
                    // back over 0.5 s, and the callback runs.
                    buildinged.localScale = new Vector3(ls.x, ls.y / 2, ls.z);
                    buildinged.DOScaleY(ls.y, 0.5f).SetEase(Ease.OutElastic);
                    OnMoveEnd?.Invoke();
                });
            }
            else
            {
                // Without an effect the callback runs right away.
                OnMoveEnd?.Invoke();
            }
        }

        public override void OnReceiveMessage(BuildingMsgType type, int state = 0)
        {
            if (type == BuildingMsgType.Create)
            {
                BuildingManager.EnabledCommonBuilding(this);
                // A running efficiency buff shows its effect on a newly created building.
                if (UserDataHelper.User.GetBuffTime(BuffType.Efficiency) > 0)
                {
                    PlayBuffAdEffect();
                }
                // Seats opened on creation get no camera effect; the AddSeat path below uses it.
                UpdateSeatsCount();
            }
            else if (type == BuildingMsgType.AddSeat)
            {
                UpdateSeatsCount(true);
            }
            else if (type == BuildingMsgType.Buff)
            {
                if (state > 0)
                {
                    PlayBuffAdEffect();
                }
                else
                {
                    StopBuffAdEffect();
                }
            }
        }

        /// <summary>
        /// Drives the build-site animation: a particle effect, an animator and the two transforms
        /// tiechui and tiechan, whose original scales are restored on each play.
        /// </summary>
        public class CreateBuildingEffect
        {
            public GameObject main;
            public ParticleSystem effect;
            public Transform tiechui;
            public Transform tiechan;
            public float endTime;
            public int status;

            public Animator animator;
            Vector3 tiechui_scale;
            Vector3 tiechan_scale;
            public CreateBuildingEffect(Transform _m)
            {
                main = _m.gameObject;
                animator = _m.GetComponent<Animator>();
                effect = _m.Find("Effect").GetComponent<ParticleSystem>();
                tiechui = _m.Find("tiechui");
                tiechan = _m.Find("tiechan");
                tiechui_scale = tiechui.localScale;
                tiechan_scale = tiechan.localScale;
                // Hidden until Play.
                main.SetActive(false);
            }

            public void Play(TweenCallback OnMoveEnd)
            {
                status = 1;
                main.SetActive(true);
                // Restores the scales because the previous play shrank tiechui to 0.
                tiechui.localScale = tiechui_scale;
                tiechan.localScale = tiechan_scale;
                effect.time = 0;
                effect.Play();
                animator.playbackTime = 0;
                endTime = Time.time + 3;
                // After 2.5 s tiechui shrinks to 0 over 0.3 s; then the callback runs and the
                // object hides, 2.8 s after Play.
                tiechui.DOScale(0, 0.3f).SetDelay(2.5f).OnComplete(() =>
                {
                    OnMoveEnd?.Invoke();
                    main.SetActive(false);
                });
            }
        }
    }
}
