/*
 * Runs a check-in desk area. Arriving humans walk to a shared entry point and are placed in the
 * shortest desk queue, standing in a line along that desk's direction. They are served one at a
 * time, for a time set by that desk's receptionist efficiency, then walk to a leave point and are
 * sent on to a common building. Update drives every stage each frame and uses removeHumans as a
 * deferred-removal buffer twice per frame, so no set or list changes while being iterated. Each
 * human's pointState goes from 0 to 1 (path set) to arrived, and int.MaxValue parks the human
 * until a reset to 0 makes it re-path.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Hotfix.TABLES;

namespace Hotfix
{
    /// <summary>
    /// Per-desk state: its index, model, NPC, the line's start point and unit direction, and the
    /// FIFO of humans waiting there.
    /// </summary>
    public class CheckinSeat : BuildingSeat
    {
        public int idx;
        public GameObject model;
        public Transform NPC;

        public Vector3 startPoint;                  //出发点
        public Vector3 moveDirt;                    //移动方向单位矢量
        private HUDBar ServiceBar_;
        public int level;
        public Queue<Human> queuedHumans;
        public Vector3 overflowPoint;


        /// <summary>
        /// Created on first read and attached 1.5 units above the NPC, so a desk that never serves
        /// gets no bar.
        /// </summary>
        public HUDBar ServiceBar
        {
            get
            {
                if (ServiceBar_ == null)
                    ServiceBar_ = DynamicUICanvas.Instance.GenServiceBar(
                        NPC, new Vector3(0, 1.5f,0));
                return ServiceBar_;
            }
        }

        public int queuedCount
        {
            get { return queuedHumans.Count; }
        }

        public CheckinSeat()
        {
            queuedHumans = new Queue<Human>();
        }
    }


    public class CheckinBuilding : BuildingBase
    {
        protected const float queueSpaceDistance = 0.45f;

        private CheckinSeat[] allSeats;
        private List<CheckinSeat> enabledSeats;
        private Vector3 enterPoint;
        private Vector3 leavePoint;

        public HashSet<Human> comingHumans;                 //正在进来的人群
        public List<Human> removeHumans;                    //comingHumans ==> queuedHumans 中转队列
        public List<Human> leavingHumans;                   //离开人群列表

        void Start()
        {
            // Expects child objects CorrectDirt, EnterPoint, LeavePoint and Seats, and each seat
            // child needs NPC, StartPoint and MoveDirt.
            GencorrectDirt(this.transform.Find("CorrectDirt"));

            comingHumans = new HashSet<Human>();
            removeHumans = new List<Human>();
            enabledSeats = new List<CheckinSeat>();
            leavingHumans = new List<Human>();

            enterPoint = this.transform.Find("EnterPoint").position;
            leavePoint = this.transform.Find("LeavePoint").position;

            Transform seats = this.transform.Find("Seats");
            allSeats = new CheckinSeat[seats.childCount];
            for(int i = 0; i < allSeats.Length; ++i)
            {
                Transform t = seats.GetChild(i);
                CheckinSeat seat = new CheckinSeat()
                {
                    idx         = i,

                    model       = t.gameObject,
                    NPC         = t.Find("NPC"),
                };

                seat.startPoint = t.Find("StartPoint").position;
                // MoveDirt is read as a point here and turned into the unit vector from StartPoint
                // towards it on the next line.
                seat.moveDirt = t.Find("MoveDirt").position;
                seat.moveDirt = (seat.moveDirt - seat.startPoint).normalized;  //计算移动方向矢量
                // NPCs stay hidden until UpdateSeatsCount opens their desk.
                seat.NPC.gameObject.SetActive(false);

                allSeats[i] = seat;
            }

            // Opens the initial desks without the camera effect, before inited is set.
            UpdateSeatsCount();

            inited = true;
        }

        void Update()
        {
            if (!MapManager.mapReady) return;
            foreach (Human hm in comingHumans)
            {
                // Inactive humans are skipped and keep their waypoint state.
                if (!hm.gameObject.activeSelf)
                    continue;
                // Arrivals are only recorded in removeHumans here and leave comingHumans after the
                // loop, because a HashSet cannot change during foreach.
                GotoNextPoint_Comming(hm);
            }
            if (removeHumans.Count > 0)
            {
                foreach (Human hm in removeHumans)
                {
                    comingHumans.Remove(hm);//移出正在进来的队列

                    CheckinSeat seat = GetOptimalSeat();
                    // When every open desk is at the queue cap, the human shows anger and is sent
                    // on with no building.
                    if (seat == null)
                    {
                        hm.AutoPlayHeadEmoji(EmojiType.Angry);
                        hm.GotoBuilding(null);//去下一个建筑
                    }
                    else
                    {
                        // The index is taken before Enqueue, so an empty queue gives 0 and the
                        // first human stands at the desk's start point.
                        hm.queueIndex = seat.queuedHumans.Count; //入队编号即下标end = count-1
                        hm.servedSeat = seat;
                        seat.queuedHumans.Enqueue(hm);
                    }
                }
                // Cleared now so the same buffer can collect humans who finish the leave walk
                // later in this frame.
                removeHumans.Clear();
            }

            for (int i = 0; i < enabledSeats.Count; ++i)
            {
                Human hm;
                CheckinSeat seat = enabledSeats[i];
                foreach (Human waiting in seat.queuedHumans)//已经进入队伍队列的人员
                {
                    GotoNextPoint_Queue(seat, waiting);
                }

                if (seat.queuedHumans.Count == 0) continue;//空队,跳下一个岗位
                hm = seat.queuedHumans.Peek();
                if (hm == null) continue;
                // Only the head starts service, and only once it has reached its spot and become
                // Pending. Switching to Serving keeps the tween from restarting next frame.
                if (hm.queueState == QueueState.Pending)
                {
                    hm.queueState = QueueState.Serving;
                    seat.ServiceBar.main.SetActive(true);
                    seat.ServiceBar.circle.DOKill();
                    // Service lasts 60 / efficiency seconds for the receptionist at index i of
                    // enabledSeats, so an efficiency of 20 gives 3 seconds. DOKill first drops any
                    // tween still running on the ring.
                    seat.ServiceBar.circle.DOFillAmount(1, 60 / UserDataHelper.User.GetReceptionistEfficiencyAd(i)).SetEase(Ease.Linear).OnComplete(
                        () =>
                        {
                            seat.ServiceBar.circle.fillAmount = 0;
                            seat.ServiceBar.main.SetActive(false);
                            // On completion the ring is reset and hidden before the head leaves,
                            // ready for the next human.
                            LeavingQueue(hm, seat);
                        }
                    );
                }
            }

            foreach (Human leaver in leavingHumans)
            {
                GotoNextPoint_Leaving(leaver);
            }
            // Humans who reached the leave point were buffered and are dropped from leavingHumans
            // only after the foreach.
            if (removeHumans.Count > 0)
            {
                for (int i = 0; i < removeHumans.Count; ++i)
                {
                    leavingHumans.Remove(removeHumans[i]);
                }
                removeHumans.Clear();
            }
        }

        //刷新已启用的岗位
        public void UpdateSeatsCount(bool effect = false)
        {
            // Opens desks up to min(receptionists, seats): 3 receptionists and 5 seats open desks
            // 0 to 2. A lower count never closes desks already open.
            int maxCount = UserDataHelper.User.receptionists.Count < allSeats.Length ? UserDataHelper.User.receptionists.Count : allSeats.Length;
            int oldCount = enabledSeats.Count;

            for (int i = oldCount; i < maxCount; ++i)
            {
                if (effect)
                {
                    int idx = i;
                    // With the effect, each desk opens only once the camera callback runs, so
                    // enabledSeats grows late and a second call before then can queue the same
                    // desk twice; the callback skips a desk already open.
                    Main.GetUI<CheckinUI>("CheckinUI").LookAtTargetAndBackWithHalfScreenUI(allSeats[idx].NPC.transform.position, () =>
                    {
                        if (enabledSeats.Contains(allSeats[idx])) return;
                        allSeats[idx].NPC.gameObject.SetActive(true);
                        enabledSeats.Add(allSeats[idx]);

                        PlayAddSeatEffect(allSeats[idx].NPC.transform.position);
                        Main.ShieldOperationMask(false);
                    }, 0.5f, 0.8f);
                }
                else
                {
                    allSeats[i].NPC.gameObject.SetActive(true);
                    enabledSeats.Add(allSeats[i]);
                }
            }
        }

        public CheckinSeat GetOptimalSeat()//最优岗位排队机制 min(peopleForEachSeat)->seat=min seat+=1
        {
            //初始化保证size>=1
            CheckinSeat seat = enabledSeats[0];
            // Picks the desk with the fewest queued humans and keeps the earlier desk on ties, so
            // counts 2, 1, 1 choose desk 1.
            for (int i = 1; i < enabledSeats.Count; ++i)
            {
                if (seat.queuedCount > enabledSeats[i].queuedCount)
                    seat = enabledSeats[i];
            }
            // This desk has the minimum, so hitting the cap here means every open desk is full.
            if (seat.queuedHumans.Count >= maxQueuedHumanCount)
                return null;
            return seat;
        }

        public override void Comming(Charcter c)
        {
            // A non-Human character becomes null through the as cast.
            comingHumans.Add(c as Human);
        }

        public void GotoNextPoint_Comming(Human hm)
        {
            if (hm.pointState == 0)//查找下一个路点
            {
                hm.pointState = 1;
                hm.SetAgentDestination(enterPoint);
                return;
            }
            if (hm.pointState == 1 && hm.IsArrivedPoint)
            {
                // During the first guide step, the first vehicle's driver reaching the entry
                // enables the guide click.
                if (GuideManager.IsGuide && !UserDataHelper.User.CheckFinishGuide(0) && hm == CharctorManager.firstVehicle.driver)
                {
                    InstanceMonoBase<GuideManager>.Instance.CanClickInGuide();
                }
                hm.pointState = 0;
                // Stops the human and sets it idle, then hands it to Update through removeHumans
                // for desk assignment.
                hm.isAgentStopped = true;
                hm.AniState = CharcterAnimType.Idle;
                removeHumans.Add(hm);
            }
        }

        public void GotoNextPoint_Queue(CheckinSeat seat, Human hm)
        {
            if (hm.pointState == 0)//查找下一个路点
            {
                hm.pointState = 1;
                // The spot is startPoint + queueIndex × moveDirt × 0.45, so index 2 stands 0.9
                // units from the start point.
                hm.SetAgentDestination(seat.startPoint + hm.queueIndex * seat.moveDirt * queueSpaceDistance);
                return;
            }
            if (hm.pointState == 1 && hm.IsArrivedPoint)
            {
                hm.isAgentStopped = true;
                // With int.MaxValue neither branch runs, so the human waits in place until
                // LeavingQueue resets pointState.
                hm.pointState = int.MaxValue;
                hm.queueState = QueueState.Pending;

                // Faces the building's corrected direction, then tells the CheckinUI that this
                // desk's queue changed.
                hm.transform.rotation = correctDirt;
                hm.AniState = CharcterAnimType.Idle;

                Main.SendUIMessage("CheckinUI", UIMsgType.ChecinChangeQueue, seat.idx, true);
            }
        }

        public void GotoNextPoint_Leaving(Human hm)
        {
            if (hm.pointState == 0)//查找下一个路点
            {
                hm.pointState = 1;
                hm.SetAgentDestination(leavePoint);
                return;
            }
            if (hm.pointState == 1 && hm.IsArrivedPoint)
            {
                // Parked at int.MaxValue so no second destination is chosen before the human is
                // removed from leavingHumans.
                hm.pointState = int.MaxValue;
                removeHumans.Add(hm);
                CommonBuilding building = BuildingManager.GetOptimalCommonBuilding(hm);
                hm.GotoBuilding(building);
            }
        }

        private void LeavingQueue(Human hm, CheckinSeat seat)
        {
            // hm is expected to be the head, since Dequeue removes the head.
            hm.queueState = QueueState.Leaving;
            seat.queuedHumans.Dequeue();
            hm.AutoPlayHeadEmoji(EmojiType.Happy);

            //服务结束后，排号重新计算
            foreach (Human other in seat.queuedHumans)
            {
                // The remaining humans move one spot forward and re-path: indices 1 and 2 become 0
                // and 1. The state reset makes the new head wait to become Pending again before
                // service.
                other.pointState = 0;
                other.queueState = 0;
                other.queueIndex -= 1;
            }

            Main.SendUIMessage("CheckinUI", UIMsgType.ChecinChangeQueue, seat.idx, true);

            // Resetting pointState makes GotoNextPoint_Leaving set the leave-point destination
            // next frame.
            hm.pointState = 0;
            leavingHumans.Add(hm);//移动到离开队伍队列
        }

        public int GetSeatQueuedHumanCount(int idx)
        {
            // Indexes allSeats, so a desk not yet open reports 0, because only open desks receive
            // humans.
            return allSeats[idx].queuedCount;
        }

        public override void OnReceiveMessage(BuildingMsgType type, int state = 0)
        {
            if (type == BuildingMsgType.Buff)
            {
                // A positive state starts the buff effect, and zero or negative stops it.
                if (state > 0)
                    PlayBuffAdEffect();
                else StopBuffAdEffect();
            }
        }
    }
}
