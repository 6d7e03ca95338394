/*
 * Runs a parking lot for two vehicle types, bikes and cars, plus a walking path for visitors who
 * arrive without a vehicle. Start reads seat groups, paths and exit points from named child
 * transforms, then unlocks as many seats as the user's stored seat count allows, then may park the
 * startup vehicles at once. Comming, Backing and ReadyLeaving only put a character in a queue.
 * FixedUpdate then moves each queued vehicle or human one state per physics step using its
 * pointState, and collects those that finish a stage in a second list that is drained after the
 * loop. Seats move between a pool, a free list and a used list, and the car seat label and a UI
 * message are refreshed whenever seats are taken or given back.
 */
using UnityEngine;
using Hotfix.TABLES;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Hotfix
{
    public class ParkingBuilding : BuildingBase
    {
        /// <summary>
        /// Index 0 holds the bike seats and index 1 the car seats. Every lookup elsewhere uses
        /// (int)charcterType as the index, so each vehicle type's numeric value must match this
        /// order. The field stays null until Start runs.
        /// </summary>
        protected SeatManager[] seatManagers;
        public Vector3 mainBackPoint;
        /// <summary>
        /// Final points that leaving vehicles drive to before they are freed, indexed by vehicle
        /// type like seatManagers.
        /// </summary>
        public Vector3[] mainLeavePoints;
        protected WalkManager walkManager;
        private TextMesh carSeatCountText;
        /// <summary>
        /// Sum of the seats built from the scene for both types together; the two per-type caps
        /// below are split from this sum, not from each type's own count.
        /// </summary>
        public int maxMapSeatCount;
        public int maxMapBikeSeatCount;
        public int maxMapCarSeatCount;
        /// <summary>
        /// Half spacing of the four bike seats in one group, laid out as a 2 by 2 grid at x ±0.75
        /// and z ±0.19 around the group's position.
        /// </summary>
        const float bikeSeatOffset_x = 0.75f;
        const float bikeSeatOffset_y = 0.19f;
        /// <summary>
        /// Half spacing of the two car seats in one group, placed side by side at x ±0.9 with no z
        /// offset.
        /// </summary>
        const float carSeatOffset_x = 0.9f;
        const float carSeatOffset_y = 0;
        /// <summary>
        /// The count properties below read seatManagers directly, so they can be used only once
        /// this is true.
        /// </summary>
        public bool isReady { get { return seatManagers != null; } }
        public int bikeLeftSeatCount { get { return seatManagers[0].leftSeats.Count; } }
        public int carLeftSeatCount { get { return seatManagers[1].leftSeats.Count; } }
        public int allLeftSeatCount { get { return seatManagers[0].leftSeats.Count + seatManagers[1].leftSeats.Count; } }
        public int allUsedSeatCount { get { return seatManagers[0].usedSeats.Count + seatManagers[1].usedSeats.Count; } }
        /// <summary>
        /// Counts walking visitors from Comming until FixedUpdate frees them after they walk out.
        /// </summary>
        public int WalkPlayingHumanCount { get { return walkManager.walkPlayingHumanCount; } }
        private void Start()
        {
            // Index i of these three arrays describes seat type i: the child that holds its
            // groups, the seat offsets inside one group, and how far to the side each seat's
            // approach point lies.
            string[] seatTypePoints = new string[] { "BikeSeats", "CarSeats" };
            Vector3[][] seatTypeOffsets = new Vector3[][]
            {
                        new Vector3[]{
                            new Vector3(-bikeSeatOffset_x, 0, bikeSeatOffset_y),
                            new Vector3(bikeSeatOffset_x, 0, bikeSeatOffset_y),
                            new Vector3(-bikeSeatOffset_x, 0, -bikeSeatOffset_y),
                            new Vector3(bikeSeatOffset_x, 0, -bikeSeatOffset_y),
                        },
                        new Vector3[]{
                             new Vector3(-carSeatOffset_x,0,carSeatOffset_y),
                             new Vector3(carSeatOffset_x,0,carSeatOffset_y),
                        },
            };
            float[] seatTypeParkDistances = { 1.0f, 1.3f };
            // Leave points are indexed by vehicle type, in the same order as the seat arrays.
            mainLeavePoints = new Vector3[seatTypePoints.Length];
            mainLeavePoints[0] = transform.Find("MainBikeLeavePoint").position;
            mainLeavePoints[1] = transform.Find("MainCarLeavePoint").position;
            seatManagers = new SeatManager[seatTypePoints.Length];
            for (int i = 0; i < seatTypePoints.Length; ++i)
            {
                Transform seatTypePoint = transform.Find(seatTypePoints[i]);
                SeatManager smg = seatManagers[i] = new SeatManager();
                // Slot 0 is the entrance and slot 1 the exit. Slot 2 is filled only for cars and
                // is used by cars that find no free seat.
                smg.mainEnterExitPoints = new Vector3[3];
                // Each child is one seat group, and its index j also indexes seatEnvs, which has
                // 12 entries. A type can therefore have at most 12 groups, and the seat display
                // methods expect all 12 entries to be filled.
                for (int j = 0; j < seatTypePoint.childCount; ++j)
                {
                    Transform t = seatTypePoint.GetChild(j);
                    ParkingSeatEnv seatEnv = new ParkingSeatEnv
                    {
                        seatobj = t.Find("Seat").gameObject,
                        grassobj = t.Find("Grass").gameObject,
                        addobj = t.Find("Add").gameObject,
                    };
                    // A new group starts with only its grass shown; UpdateSeatsCount sets the real
                    // visibility at the end of Start.
                    seatEnv.seatobj.SetActive(false);
                    seatEnv.grassobj.SetActive(true);
                    seatEnv.addobj.SetActive(false);
                    smg.seatEnvs[j] = seatEnv;
                    for (int k = 0; k < seatTypeOffsets[i].Length; ++k)
                    {
                        // id is only the seat's position inside its group, so it repeats across
                        // groups. Even groups use route 0 and odd groups use route 1 of the enter,
                        // back and exit paths.
                        ParkingSeat s = new ParkingSeat { id = (uint)k,
                            routeIdx = j % 2,
                        };
                        s.targetPoint1 = t.position + seatTypeOffsets[i][k];
                        // The approach point lies to the side of the seat, on the outer side.
                        // Seats with even k have a negative x offset and move further along
                        // -t.right; odd ones move along +t.right. For a bike seat with k = 0 and
                        // t.right equal to +X, targetPoint1 is t.position + (-0.75, 0, 0.19), and
                        // targetPoint0 is 1.0 further toward -X.
                        s.targetPoint0 = s.targetPoint1 + (k % 2 == 0 ? -t.right : t.right) * seatTypeParkDistances[i];
                        // dirv points from the approach point into the seat, so the parked heading
                        // faces inward. In the k = 0 example it is (1, 0, 0), which gives 90
                        // degrees, with -90 for the reverse rotation.
                        Vector3 dirv = (s.targetPoint1 - s.targetPoint0).normalized;
                        // The angle is in degrees. Atan2(x, z) measures
                        // the heading from +Z around the Y axis. correctDirt is the rotation for
                        // parking, and reverseCorrectDirt is used when bikes leave.
                        float degrees = Mathf.Atan2(dirv.x, dirv.z) * Mathf.Rad2Deg;
                        s.correctDirt = Quaternion.AngleAxis(degrees, Vector3.up);
                        s.reverseCorrectDirt = Quaternion.AngleAxis(-degrees, Vector3.up);
                        // Seats enter the pool in build order, all of group 0 first, so
                        // UpdateSeatsCount unlocks them group by group.
                        smg.allQueueSeats.Enqueue(s);
                    }
                }
                maxMapSeatCount += smg.allQueueSeats.Count;
            }
            // The split is taken from the total of both types and truncated. With 72 seats in all,
            // this gives 48 bike seats and 24 car seats.
            maxMapBikeSeatCount = (int)(0.666666666666f * maxMapSeatCount);
            maxMapCarSeatCount = (int)(0.333333333333f * maxMapSeatCount);
            // Bikes fill only slots 0 and 1; slot 2 is left unset for them because only cars read
            // it.
            seatManagers[0].mainEnterExitPoints[0] = transform.Find("BikeEnter").position;
            seatManagers[0].mainEnterExitPoints[1] = transform.Find("BikeExit").position;
            seatManagers[1].mainEnterExitPoints[0] = transform.Find("CarEnter").position;
            seatManagers[1].mainEnterExitPoints[1] = transform.Find("CarExit").position;
            seatManagers[1].mainEnterExitPoints[2] = transform.Find("CarExit2").position;
            mainBackPoint = transform.Find("MainBackPoint").position;

            string[] pointTypes = new string[] { "BikePoints", "CarPoints" };
            for (int i = 0; i < pointTypes.Length; ++i)
            {
                Transform tpt = transform.Find(pointTypes[i]);
                Transform t = tpt.Find("Enter0");
                // Each route set holds two paths, indexed by ParkingSeat.routeIdx (0 or 1). Any
                // path may be empty, and callers check its length first.
                seatManagers[i].enterPoints = new Vector3[2][];
                seatManagers[i].enterPoints[0] = new Vector3[t.childCount];
                for (int j = 0; j < t.childCount; ++j)
                {
                    seatManagers[i].enterPoints[0][j] = t.GetChild(j).position;
                }
                t = tpt.Find("Enter1");
                seatManagers[i].enterPoints[1] = new Vector3[t.childCount];
                for (int j = 0; j < t.childCount; ++j)
                {
                    seatManagers[i].enterPoints[1][j] = t.GetChild(j).position;
                }
                t = tpt.Find("Back0");
                // Back paths use the same two-route layout. Returning drivers walk them on foot,
                // keyed by the route of their vehicle's seat.
                seatManagers[i].backPoints = new Vector3[2][];
                seatManagers[i].backPoints[0] = new Vector3[t.childCount];
                for (int j = 0; j < t.childCount; ++j)
                {
                    seatManagers[i].backPoints[0][j] = t.GetChild(j).position;
                }
                t = tpt.Find("Back1");
                seatManagers[i].backPoints[1] = new Vector3[t.childCount];
                for (int j = 0; j < t.childCount; ++j)
                {
                    seatManagers[i].backPoints[1][j] = t.GetChild(j).position;
                }
                t = tpt.Find("Exit0");
                // Exit paths are driven by leaving vehicles. Parked vehicles use their seat's
                // route, while vehicles turned away always use route 0.
                seatManagers[i].exitPoints = new Vector3[2][];
                seatManagers[i].exitPoints[0] = new Vector3[t.childCount];
                for (int j = 0; j < t.childCount; ++j)
                {
                    seatManagers[i].exitPoints[0][j] = t.GetChild(j).position;
                }
                t = tpt.Find("Exit1");
                seatManagers[i].exitPoints[1] = new Vector3[t.childCount];
                for (int j = 0; j < t.childCount; ++j)
                {
                    seatManagers[i].exitPoints[1][j] = t.GetChild(j).position;
                }
            }

            // The label starts at the user's car seat count capped to the map. UpdateSeatLeftCount
            // later replaces it with the number of free car seats.
            carSeatCountText = transform.Find("CarSeatCount").GetComponent<TextMesh>();
            int bikeSeatCount, carSeatCount;
            UserDataHelper.User.GetParkingBuildingSeatCount(out bikeSeatCount, out carSeatCount);
            carSeatCountText.text = carSeatCount > maxMapCarSeatCount ? maxMapCarSeatCount.ToString() : carSeatCount.ToString();

            // The walk manager has to exist before UpdateSeatsCount runs, because that method
            // toggles its entrance and exit objects. Each walk path has two points that are walked
            // in order.
            walkManager = new WalkManager();
            Transform enterWayPointFather = transform.Find("WalkEnter");
            walkManager.enterPoints = new Vector3[2];
            walkManager.enterPoints[0] = enterWayPointFather.Find("Point0").position;
            walkManager.enterPoints[1] = enterWayPointFather.Find("Point1").position;
            walkManager.walkEnterObjs = new GameObject[2];
            walkManager.walkEnterObjs[0] = enterWayPointFather.Find("Show").gameObject;
            walkManager.walkEnterObjs[1] = enterWayPointFather.Find("Hide").gameObject;
            enterWayPointFather = transform.Find("WalkExit");
            walkManager.exitPoints = new Vector3[2];
            walkManager.exitPoints[0] = enterWayPointFather.Find("Point0").position;
            walkManager.exitPoints[1] = enterWayPointFather.Find("Point1").position;
            walkManager.walkExitObjs = new GameObject[2];
            walkManager.walkExitObjs[0] = enterWayPointFather.Find("Show").gameObject;
            walkManager.walkExitObjs[1] = enterWayPointFather.Find("Hide").gameObject;

            // Free seats are filled first, because the instant parking takes its seats from
            // leftSeats through GenSeat.
            UpdateSeatsCount();
            Vehicles_Flyto_Seat();
            inited = true;
        }
        /// <summary>
        /// Each list is advanced with an index loop. Items that finish a stage are recorded in a
        /// second list and removed only after the loop, because removing them inside the loop would
        /// shift later items and skip one. Nothing runs until MapManager.mapReady is true.
        /// </summary>
        private void FixedUpdate()
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            if (MapManager.mapReady == false)
                return;
            for (int k = 0; k < seatManagers.Length; ++k)
            {
                SeatManager smgr = seatManagers[k];
                for (int i = 0; i < smgr.comingVehicles.Count; ++i)
                {
                    // A vehicle that gets a seat here joins gotoSeats and is handled by the loop
                    // below in the same step. A vehicle turned away joins leavingVehicles and is
                    // also handled in this step.
                    ByVehicle_Coming(smgr.comingVehicles[i]);
                }
                if (smgr.comingToSeats.Count > 0)
                {
                    for (int i = 0; i < smgr.comingToSeats.Count; ++i)
                    {
                        // comingToSeats gets both seated and turned-away vehicles, so either way
                        // the vehicle leaves comingVehicles.
                        smgr.comingVehicles.Remove(smgr.comingToSeats[i]);
                    }
                    smgr.comingToSeats.Clear();
                }
                for (int j = 0; j < smgr.gotoSeats.Count; ++j)
                {
                    ByVehicle_GotoSeat(smgr, smgr.gotoSeats[j]);
                }
                if (smgr.gotoSeatToSeateds.Count > 0)
                {
                    for (int i = 0; i < smgr.gotoSeatToSeateds.Count; ++i)
                    {
                        smgr.gotoSeats.Remove(smgr.gotoSeatToSeateds[i]);
                    }
                    smgr.gotoSeatToSeateds.Clear();
                }
                for (int i = 0; i < smgr.backingHumans.Count; ++i)
                {
                    ByVehicle_Backing(smgr.backingHumans[i]);
                }
                if (smgr.backedHumans.Count > 0)
                {
                    for (int i = 0; i < smgr.backedHumans.Count; ++i)
                    {

                        Human hm = smgr.backedHumans[i];
                        smgr.backingHumans.Remove(hm);
                        // The driver has reached its vehicle's dropoff point and is handed back to
                        // the vehicle.
                        hm.BackVehicle();
                    }
                    smgr.backedHumans.Clear();
                }
                for (int i = 0; i < smgr.leavingVehicles.Count; ++i)
                {
                    ByVehicle_Leaving(smgr.leavingVehicles[i]);
                }
                if (smgr.leavedVehicles.Count > 0)
                {
                    for (int i = 0; i < smgr.leavedVehicles.Count; ++i)
                    {
                        Vehicle vehicle = smgr.leavedVehicles[i];
                        smgr.leavingVehicles.Remove(vehicle);
                        // Vehicles that reached their leave point are released to CharctorManager.
                        CharctorManager.FreeVehicle(vehicle);
                    }
                    smgr.leavedVehicles.Clear();
                }
            }
            for (int i = 0; i < walkManager.comingHumans.Count; ++i)
            {
                ByWalk_Coming(walkManager.comingHumans[i]);
            }
            if (walkManager.playingHumans.Count > 0)
            {
                for (int i = 0; i < walkManager.playingHumans.Count; ++i)
                {
                    Human hm = walkManager.playingHumans[i];
                    // Walkers who reached the second entry point leave the walk queue and head to
                    // the check-in building.
                    walkManager.comingHumans.Remove(hm);
                    hm.GotoCheckinBuilding();
                }
                walkManager.playingHumans.Clear();
            }
            for (int i = 0; i < walkManager.backingHumans.Count; ++i)
            {
                ByWalk_Backing(walkManager.backingHumans[i]);
            }
            if (walkManager.backedHumans.Count > 0)
            {
                for (int i = 0; i < walkManager.backedHumans.Count; ++i)
                {
                    Human hm = walkManager.backedHumans[i];
                    walkManager.backingHumans.Remove(hm);
                    hm.gameObject.SetActive(false);
                    CharctorManager.FreeHuman(hm);
                    // This decrement matches the increment in Comming, so the counter covers a
                    // walker's whole visit.
                    --walkManager.walkPlayingHumanCount;
                }
                walkManager.backedHumans.Clear();
            }
            sw.Stop();
        }
        /// <summary>
        /// The unlocked group count is the level of building 1 plus the seat level addition, capped
        /// at 12. Groups below that count show their seat, the group at that count shows the add
        /// marker, and later groups show neither. For level 3 with an addition of 2, groups 0 to 4
        /// show seats and group 5 shows the marker. At 12 every seat shows and no marker appears.
        /// The display follows the level only, not leftSeats.
        /// </summary>
        public void UpdateBikeSeatEnvs(SeatManager smgr)
        {
            int curroom = (int)UserDataHelper.User.GetBuildingInfo(1).level + UserProperty.GetParkingSeatLevelAddition();
            curroom = curroom > 12 ? 12 : curroom;
            for (int j = 0; j < 12; ++j)
            {
                // The parktags table is indexed by the capped count, so it needs rows 0 to 12,
                // each with 12 bike tags.
                smgr.seatEnvs[j].grassobj.SetActive(config_parktags.Tabs[curroom].bikeTags[j]);
                if (j < curroom)
                {
                    smgr.seatEnvs[j].seatobj.SetActive(true);
                    smgr.seatEnvs[j].addobj.SetActive(false);
                }
                else if (j == curroom)
                {
                    smgr.seatEnvs[j].seatobj.SetActive(false);
                    smgr.seatEnvs[j].addobj.SetActive(true);
                }
                else
                {
                    smgr.seatEnvs[j].seatobj.SetActive(false);
                    smgr.seatEnvs[j].addobj.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Follows the same rules as UpdateBikeSeatEnvs, except that grass visibility comes from
        /// the row's carTags.
        /// </summary>
        public void UpdateCarSeatEnvs(SeatManager smgr)
        {
            int curroom = (int)UserDataHelper.User.GetBuildingInfo(1).level + UserProperty.GetParkingSeatLevelAddition();
            curroom = curroom > 12 ? 12 : curroom;
            for (int j = 0; j < 12; ++j)
            {
                smgr.seatEnvs[j].grassobj.SetActive(config_parktags.Tabs[curroom].carTags[j]);
                if (j < curroom)
                {
                    smgr.seatEnvs[j].seatobj.SetActive(true);
                    smgr.seatEnvs[j].addobj.SetActive(false);
                }
                else if (j == curroom)
                {
                    smgr.seatEnvs[j].seatobj.SetActive(false);
                    smgr.seatEnvs[j].addobj.SetActive(true);
                }
                else
                {
                    smgr.seatEnvs[j].seatobj.SetActive(false);
                    smgr.seatEnvs[j].addobj.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Tops up leftSeats so that free plus used seats for each type equals the user's count
        /// capped to that type's map cap, dequeuing new seats from the pool. Seats are never taken
        /// back when the target drops, because a zero or negative difference skips the loop. For
        /// example, with 10 bike seats owned, a cap of 48, 4 free and 2 used, the difference is 4
        /// and four seats are dequeued. Calling again with the same counts adds nothing.
        /// </summary>
        public void UpdateSeatsCount()
        {
                int allSeatCount = UserDataHelper.User.GetParkingBuildingSeatCount(out int bikeSeatCount, out int carSeatCount);
                SeatManager smgr1 = seatManagers[0];
                int diffcount = Math.Min(bikeSeatCount, maxMapBikeSeatCount) - (smgr1.leftSeats.Count + smgr1.usedSeats.Count);
                while (diffcount-- > 0)
                    smgr1.leftSeats.Add(smgr1.allQueueSeats.Dequeue());
                UpdateBikeSeatEnvs(smgr1);
                SeatManager smgr2 = seatManagers[1];
                diffcount = Math.Min(carSeatCount, maxMapCarSeatCount) - (smgr2.leftSeats.Count + smgr2.usedSeats.Count);
                while (diffcount-- > 0)
                    smgr2.leftSeats.Add(smgr2.allQueueSeats.Dequeue());
                UpdateCarSeatEnvs(smgr2);
            // The walk objects depend on the user's total seat count. At 72 or fewer, the index 1
            // objects are shown and the index 0 objects hidden; above 72 it is the reverse.
            if (allSeatCount <= 72)
            {
                walkManager.walkEnterObjs[0].SetActive(false);
                walkManager.walkEnterObjs[1].SetActive(true);
                walkManager.walkExitObjs[0].SetActive(false);
                walkManager.walkExitObjs[1].SetActive(true);
            }
            else
            {
                walkManager.walkEnterObjs[0].SetActive(true);
                walkManager.walkEnterObjs[1].SetActive(false);
                walkManager.walkExitObjs[0].SetActive(true);
                walkManager.walkExitObjs[1].SetActive(false);
            }

        }
        /// <summary>
        /// Takes a random free seat and marks it used. It returns null when no seat is free, which
        /// makes the arriving vehicle turn away.
        /// </summary>
        private ParkingSeat AutoGenSeat(SeatManager smgr)
        {
            if (smgr.leftSeats.Count > 0)
            {
                int idx = UnityEngine.Random.Range(0, smgr.leftSeats.Count);
                ParkingSeat s = smgr.leftSeats[idx];
                smgr.usedSeats.Add(s);
                smgr.leftSeats.RemoveAt(idx);
                return s;
            }
            return null;
        }
        /// <summary>
        /// Works like AutoGenSeat but always takes the first free seat; only the startup parking
        /// uses it.
        /// </summary>
        private ParkingSeat GenSeat(SeatManager smgr)
        {
            if (smgr.leftSeats.Count > 0)
            {
                ParkingSeat s = smgr.leftSeats[0];
                smgr.usedSeats.Add(s);
                smgr.leftSeats.RemoveAt(0);
                return s;
            }
            return null;
        }
        /// <summary>
        /// Returns a seat to the free list. The seat is appended, so GenSeat hands out returned
        /// seats last.
        /// </summary>
        private void AutoBackSeat(SeatManager smgr, ParkingSeat pSeat)
        {
            smgr.usedSeats.Remove(pSeat);
            smgr.leftSeats.Add(pSeat);
        }
        /// <summary>
        /// State 0 sends the vehicle to its type's entrance. State 1 waits for arrival, then tries
        /// to reserve a random seat. On success the vehicle joins gotoSeats with pointState reset
        /// to 0, so the next state machine starts fresh. Otherwise it is stopped and joins
        /// leavingVehicles with no servedSeat, which selects the turned-away branch of
        /// ByVehicle_Leaving.
        /// </summary>
        private void ByVehicle_Coming(Vehicle vehicle)
        {
            if (vehicle.pointState == 0)
            {
                SeatManager smgr = seatManagers[(int)vehicle.charcterType];
                vehicle.pointState = 1;
                vehicle.SetAgentDestination(smgr.mainEnterExitPoints[0]);
            }
            else if (vehicle.pointState == 1)
            {
                if (vehicle.IsArrivedPoint)
                {
                    SeatManager smgr = seatManagers[(int)vehicle.charcterType];
                    smgr.comingToSeats.Add(vehicle);
                    var seat = AutoGenSeat(smgr);
                    if (seat != null)
                    {
                        vehicle.servedSeat = seat;
                        smgr.gotoSeats.Add(vehicle);
                        vehicle.pointState = 0;
                        // A seat was just taken, so the free car count on the label and in the UI
                        // may have changed.
                        UpdateSeatLeftCount();
                    }
                    else
                    {
                        vehicle.pointState = 0;
                        vehicle.isAgentStopped = true;
                        smgr.leavingVehicles.Add(vehicle);
                    }
                }
            }
        }
        /// <summary>
        /// States: 0 starts the seat's enter route, 1 drives it point by point, 2 heads to the
        /// approach point, 3 drives into the seat, and 4 parks. pathPointIdx on the vehicle tracks
        /// the next point of the route.
        /// </summary>
        private void ByVehicle_GotoSeat(SeatManager smgr, Vehicle vehicle)
        {
            ParkingSeat ps = vehicle.servedSeat as ParkingSeat;
            if (vehicle.pointState == 0)
            {
                vehicle.pathPointIdx = 0;
                if (vehicle.pathPointIdx < smgr.enterPoints[ps.routeIdx].Length)
                {
                    vehicle.pointState = 1;
                    vehicle.SetAgentDestination(smgr.enterPoints[ps.routeIdx][vehicle.pathPointIdx++]);
                }
                else
                {
                    // An empty enter route skips straight to state 2.
                    vehicle.pointState = 2;
                }
            }
            else if (vehicle.pointState == 1)
            {
                if (vehicle.IsArrivedPoint)
                {
                    if (vehicle.pathPointIdx < smgr.enterPoints[ps.routeIdx].Length)
                    {
                        vehicle.SetAgentDestination(smgr.enterPoints[ps.routeIdx][vehicle.pathPointIdx++]);
                    }
                    else
                    {
                        vehicle.pointState = 2;
                    }
                }
            }
            else if (vehicle.pointState == 2)
            {
                if (vehicle.IsArrivedPoint)
                {
                    // The vehicle first reaches the approach point beside the seat, then drives
                    // straight in, so it enters along the seat's heading.
                    vehicle.pointState = 3;
                    vehicle.SetAgentDestination(ps.targetPoint0);
                }
            }
            else if (vehicle.pointState == 3)
            {
                if (vehicle.IsArrivedPoint)
                {
                    vehicle.pointState = 4;
                    vehicle.SetAgentDestination(ps.targetPoint1);
                }
            }
            else if (vehicle.pointState == 4)
            {
                if (vehicle.IsArrivedPoint)
                {
                    // Parking snaps the vehicle exactly onto the seat with the parked heading and
                    // turns off its agent. The vehicle then sits in no list until ReadyLeaving,
                    // and pointState is reset to 0 for the leaving machine.
                    vehicle.pointState = 0;
                    vehicle.isAgentStopped = true;
                    vehicle.isAgentEnabled = false;
                    vehicle.transform.position = ps.targetPoint1;
                    vehicle.transform.rotation = ps.correctDirt;
                    smgr.gotoSeatToSeateds.Add(vehicle);
                    // During the first guide, the guide is rebound to the driver of the first
                    // vehicle once that vehicle parks.
                    if (GuideManager.IsGuide && !UserDataHelper.User.CheckFinishGuide(0) && vehicle == CharctorManager.firstVehicle)
                    {
                        GuideManager.Instance.ReBindingHuman(vehicle.driver);
                    }
                    vehicle.PlayTailgas(false);
                    // The driver leaves the vehicle and starts its own journey, and the animator
                    // speed of 0 freezes the parked vehicle's animation.
                    vehicle.driver.OutVehicle();
                    vehicle.driver.StartJourney();
                    vehicle.animatorSpeed = 0;
                    vehicle.driver.AutoPlayHeadEmoji(EmojiType.Happy);
                }
            }
        }
        /// <summary>
        /// The driver walks back to the main back point, then along the seat's back path, then to
        /// the vehicle's dropoff point. The waypoint index is stored on the vehicle, not on the
        /// human, and is reset here, since the enter path left it at that path's length.
        /// </summary>
        private void ByVehicle_Backing(Human hm)
        {
            if (hm.pointState == 0)
            {
                hm.pointState = 1;
                hm.vehicle.pathPointIdx = 0;
                hm.SetAgentDestination(mainBackPoint);
            }
            else if (hm.pointState == 1)
            {
                if (hm.IsArrivedPoint)
                {
                    ParkingSeat ps = hm.vehicle.servedSeat as ParkingSeat;
                    SeatManager smgr = seatManagers[(int)hm.vehicle.charcterType];
                    if (hm.vehicle.pathPointIdx < smgr.backPoints[ps.routeIdx].Length)
                    {
                        hm.SetAgentDestination(smgr.backPoints[ps.routeIdx][hm.vehicle.pathPointIdx++]);
                    }
                    else
                    {
                        hm.pointState = 2;
                        hm.SetAgentDestination(hm.vehicle.dropoffPoint);
                    }
                }
            }
            else if (hm.pointState == 2)
            {
                if (hm.IsArrivedPoint)
                {
                    SeatManager smgr = seatManagers[(int)hm.vehicle.charcterType];
                    smgr.backedHumans.Add(hm);
                }
            }
        }
        /// <summary>
        /// servedSeat selects the branch: null means the vehicle was turned away at the entrance,
        /// otherwise it is leaving its seat. Both branches drive an exit route, then a per-type
        /// exit point, then mainLeavePoints, and end in leavedVehicles, where FixedUpdate frees
        /// them.
        /// </summary>
        private void ByVehicle_Leaving(Vehicle vehicle)
        {
            if (vehicle.servedSeat == null)
            {
                //车到达公共区边缘
                if (vehicle.pointState == 0)
                {
                    vehicle.pointState = 1;
                    vehicle.isAgentEnabled = true;
                    // Turned-away vehicles always take exit route 0, since they have no seat to
                    // take a route from.
                    vehicle.agentAngularSpeed = 720;
                    vehicle.pathPointIdx = 0;
                    if (seatManagers[(int)vehicle.charcterType].exitPoints[0].Length > 0)
                    {
                        vehicle.SetAgentDestination(seatManagers[(int)vehicle.charcterType].exitPoints[0][vehicle.pathPointIdx++]);
                    }
                    else
                    {
                        // With an empty route, the method calls itself so that the state-1 branch
                        // runs in this same step instead of the next one.
                        ByVehicle_Leaving(vehicle);
                    }
                }
                else if (vehicle.pointState == 1)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        if (seatManagers[(int)vehicle.charcterType].exitPoints[0].Length > vehicle.pathPointIdx)
                        {
                            vehicle.SetAgentDestination(seatManagers[(int)vehicle.charcterType].exitPoints[0][vehicle.pathPointIdx++]);
                        }
                        else
                        {
                            vehicle.pointState = 2;
                            // Cars leave through the third slot, filled from CarExit2, and bikes
                            // through the ordinary exit.
                            if (vehicle.charcterType == CharcterType.Car)
                                vehicle.SetAgentDestination(seatManagers[(int)vehicle.charcterType].mainEnterExitPoints[2]);
                            else
                                vehicle.SetAgentDestination(seatManagers[(int)vehicle.charcterType].mainEnterExitPoints[1]);
                        }
                    }
                }
                //车到达公共离开区边缘
                else if (vehicle.pointState == 2)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        vehicle.pointState = 3;
                        vehicle.SetAgentDestination(mainLeavePoints[(int)vehicle.charcterType]);
                        // The angry emoji is shown only on this branch, for vehicles that found no
                        // seat.
                        vehicle.AutoPlayHeadEmoji(EmojiType.Angry);
                    }
                }
                else if (vehicle.pointState == 3)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        SeatManager smgr = seatManagers[(int)vehicle.charcterType];
                        vehicle.pointState = 0;
                        vehicle.isAgentStopped = true;
                        smgr.leavedVehicles.Add(vehicle);
                    }
                }
            }
            else
            {
                //车到车位点
                if (vehicle.pointState == 0)
                {
                    vehicle.pointState = 1;
                    vehicle.isAgentEnabled = true;
                    // Angular speed 0 keeps the vehicle from turning while it moves back out to
                    // the approach point. For bikes, the bike is turned to the reversed heading
                    // and the driver to the parked one.
                    vehicle.agentAngularSpeed = 0;
                    ParkingSeat ps = vehicle.servedSeat as ParkingSeat;
                    if ((int)vehicle.charcterType == 0)
                    {
                        vehicle.driver.transform.rotation = ps.correctDirt;
                        vehicle.transform.rotation = ps.reverseCorrectDirt;
                    }
                    vehicle.SetAgentDestination(ps.targetPoint0);
                }
                else if (vehicle.pointState == 1)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        // The seat is freed as soon as the vehicle is back at the approach point,
                        // so another vehicle can take it right away. servedSeat stays set because
                        // the exit route still depends on its routeIdx. No destination is set
                        // here; state 2 starts the exit route once IsArrivedPoint holds.
                        vehicle.pointState = 2;
                        vehicle.pathPointIdx = 0;
                        vehicle.agentAngularSpeed = 720;
                        vehicle.PlayTailgas(true);
                        ParkingSeat ps = vehicle.servedSeat as ParkingSeat;
                        AutoBackSeat(seatManagers[(int)vehicle.charcterType], ps);
                        UpdateSeatLeftCount();
                    }
                }
                //车出来到车辆出来点
                else if (vehicle.pointState == 2)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        ParkingSeat ps = vehicle.servedSeat as ParkingSeat;
                        SeatManager smgr = seatManagers[(int)vehicle.charcterType];
                        Vector3[] exitPoints = smgr.exitPoints[ps.routeIdx];
                        if (exitPoints.Length > vehicle.pathPointIdx)
                        {
                            vehicle.SetAgentDestination(exitPoints[vehicle.pathPointIdx++]);
                        }
                        else
                        {
                            vehicle.pointState = 3;
                            vehicle.SetAgentDestination(seatManagers[(int)vehicle.charcterType].mainEnterExitPoints[1]);
                        }
                    }
                }
                //车到车辆出来边缘点
                else if (vehicle.pointState == 3)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        vehicle.pointState = 4;
                        vehicle.SetAgentDestination(mainLeavePoints[(int)vehicle.charcterType]);
                    }
                }
                //车到车辆离开点
                else if (vehicle.pointState == 4)
                {
                    if (vehicle.IsArrivedPoint)
                    {
                        SeatManager smgr = seatManagers[(int)vehicle.charcterType];
                        vehicle.pointState = 0;
                        vehicle.isAgentStopped = true;
                        // servedSeat is cleared only now, after the last read of its routeIdx.
                        vehicle.servedSeat = null;
                        smgr.leavedVehicles.Add(vehicle);
                    }
                }
            }
        }
        /// <summary>
        /// This runs one state per step. The first step places the human at the spawn point with
        /// its agent enabled but stopped. The next step sets the walk target, and arrival there
        /// adds the human to playingHumans.
        /// </summary>
        private void ByWalk_Coming(Human hm)
        {
            if (hm.pointState == 0)
            {
                hm.pointState = 1;
                hm.position = walkManager.enterPoints[0];
                hm.isAgentEnabled = true;
                hm.isAgentStopped = true;
            }
            else if (hm.pointState == 1)
            {
                hm.pointState = 2;
                hm.SetAgentDestination(walkManager.enterPoints[1]);
            }
            else if (hm.pointState == 2)
            {
                if (hm.IsArrivedPoint)
                {
                    walkManager.playingHumans.Add(hm);
                }
            }
        }
        /// <summary>
        /// Leaving walkers go to the two exit points in order. After the second, FixedUpdate hides
        /// them, frees them and lowers the walker count.
        /// </summary>
        private void ByWalk_Backing(Human hm)
        {
            //离开
            if (hm.pointState == 0)
            {
                hm.pointState = 1;
                hm.SetAgentDestination(walkManager.exitPoints[0]);
            }
            else if (hm.pointState == 1)
            {
                if (hm.IsArrivedPoint)
                {
                    hm.pointState = 2;
                    hm.SetAgentDestination(walkManager.exitPoints[1]);
                }
            }
            else if (hm.pointState == 2)
            {
                if (hm.IsArrivedPoint)
                {
                    walkManager.backedHumans.Add(hm);
                }
            }
        }
        /// <summary>
        /// Humans go to the walk queue and are counted. Any other type is treated as a vehicle and
        /// goes to the seat manager indexed by its type. pointState is not changed here.
        /// </summary>
        public override void Comming(Charcter c)
        {
            if(c.charcterType == CharcterType.Human)
            {
                walkManager.comingHumans.Add(c as Human);
                walkManager.walkPlayingHumanCount++;
            }
            else
            {
                SeatManager smgr = seatManagers[(int)c.charcterType];
                smgr.comingVehicles.Add(c as Vehicle);
            }
        }
        /// <summary>
        /// Expects a Human. A human whose vehicle is null walks out on foot; one with a vehicle is
        /// routed back to it through that vehicle type's manager.
        /// </summary>
        public void Backing(Charcter c)
        {
            Human hm = c as Human;
            if (hm.vehicle == null)
            {
                walkManager.backingHumans.Add(hm);
            }
            else
            {
                SeatManager smgr = seatManagers[(int)hm.vehicle.charcterType];
                smgr.backingHumans.Add(hm);
            }
        }
        /// <summary>
        /// Resetting pointState makes ByVehicle_Leaving start at state 0. Whether servedSeat is set
        /// decides which leaving branch the vehicle takes.
        /// </summary>
        public void ReadyLeaving(Vehicle vehicle)
        {
            SeatManager smgr = seatManagers[(int)vehicle.charcterType];
            smgr.leavingVehicles.Add(vehicle);
            vehicle.pointState = 0;
        }
        /// <summary>
        /// The label shows free car seats only, even when it was a bike seat that changed.
        /// </summary>
        private void UpdateSeatLeftCount()
        {
            carSeatCountText.text = carLeftSeatCount.ToString();
            Main.SendUIMessage("StatisticsUI", UIMsgType.ChangeSeat, 0, false);
        }

        /// <summary>
        /// Holds the state of one seat type. Character lists come in pairs: a working list that
        /// FixedUpdate walks, and a list of items that finished that stage and are removed
        /// afterward. In the shown code each seat lives in exactly one of allQueueSeats, leftSeats
        /// or usedSeats.
        /// </summary>
        public class SeatManager
        {
            public List<Vehicle> comingVehicles;
            public List<Vehicle> comingToSeats;
            public List<Vehicle> gotoSeats;
            public List<Vehicle> gotoSeatToSeateds;
            public List<ParkingSeat> usedSeats;
            public List<ParkingSeat> leftSeats;
            public Queue<ParkingSeat> allQueueSeats;
            /// <summary>
            /// One display entry per seat group, filled by Start by group index.
            /// </summary>
            public ParkingSeatEnv[] seatEnvs;
            public List<Human> backingHumans;
            public List<Human> backedHumans;
            public List<Vehicle> leavingVehicles;
            public List<Vehicle> leavedVehicles;
            public int realTimeLeftCount;
            public Vector3[] mainEnterExitPoints;
            /// <summary>
            /// Each path array is indexed first by route (0 or 1) and then by point order.
            /// </summary>
            public Vector3[][] enterPoints;
            public Vector3[][] backPoints;
            public Vector3[][] exitPoints;
            public SeatManager()
            {
                comingVehicles = new List<Vehicle>();
                comingToSeats = new List<Vehicle>();
                gotoSeats = new List<Vehicle>();
                gotoSeatToSeateds = new List<Vehicle>();
                usedSeats = new List<ParkingSeat>();
                leftSeats = new List<ParkingSeat>();
                allQueueSeats = new Queue<ParkingSeat>();
                backingHumans = new List<Human>();
                backedHumans = new List<Human>();
                leavingVehicles = new List<Vehicle>();
                leavedVehicles = new List<Vehicle>();
                seatEnvs = new ParkingSeatEnv[12];
            }
        }
        /// <summary>
        /// Holds the state of visitors on foot, using the same working and finished list pairs as
        /// SeatManager.
        /// </summary>
        public class WalkManager
        {
            public GameObject[] walkEnterObjs;
            public GameObject[] walkExitObjs;
            public List<Human> comingHumans;
            public List<Human> playingHumans;
            public List<Human> backingHumans;
            public List<Human> backedHumans;
            public Vector3[] enterPoints;
            public Vector3[] exitPoints;
            /// <summary>
            /// Walkers are placed here by ByWalk_Coming before they start walking.
            /// </summary>
            public Vector3 SpawnPoint { get { return enterPoints[0]; } }
            public int walkPlayingHumanCount;
            
            public WalkManager()
            {
                comingHumans = new List<Human>();
                playingHumans = new List<Human>();
                backingHumans = new List<Human>();
                backedHumans = new List<Human>();
                walkPlayingHumanCount = 0;
            }
        }
        #region suit3
        /// <summary>
        /// Set once the startup vehicles have been parked, so the coroutine does its work at most
        /// once.
        /// </summary>
        private bool is_Flyto_Seat = false;

        /// <summary>
        /// Waits for the end of the frame, then parks each startup vehicle at once in the first
        /// free seat of its type, provided parking has not run yet, the map is ready, guide 0 is
        /// finished and the seats are built. The end state matches state 4 of ByVehicle_GotoSeat,
        /// without the emoji and guide steps. If a condition fails, the flag stays false and a
        /// later call can try again. GenSeat returns null when no seat is free, so the startup
        /// vehicles of a type must not outnumber its free seats.
        /// </summary>
        public IEnumerator __Vehicles_Flyto_Seat()
        {
            yield return new WaitForEndOfFrame();
            if (!is_Flyto_Seat && MapManager.mapReady && UserDataHelper.User.CheckFinishGuide(0) && seatManagers != null)
            {
                is_Flyto_Seat = true;
                foreach (Vehicle v in CharctorManager.GetStartGenVehicles())
                {
                    SeatManager smgr = seatManagers[(int)v.charcterType];
                    var seat = GenSeat(smgr);
                    v.servedSeat = seat;
                    v.pointState = 0;
                    v.isAgentStopped = true;
                    v.isAgentEnabled = false;
                    v.transform.position = seat.targetPoint1;
                    v.transform.rotation = seat.correctDirt;
                    v.PlayTailgas(false);
                    v.driver.OutVehicle();
                    v.driver.StartJourney();
                    v.animatorSpeed = 0;
                }
                UpdateSeatLeftCount();
            }
        }

        private void _Vehicles_Flyto_Seat() => StartCoroutine(__Vehicles_Flyto_Seat());

        /// <summary>
        /// The static entry reaches the instance through BuildingManager.parkingBuilding, so that
        /// field must point to this building for the coroutine to run on it.
        /// </summary>
        public static void Vehicles_Flyto_Seat() => BuildingManager.parkingBuilding._Vehicles_Flyto_Seat();

        /// <summary>
        /// Returns true while the number of walkers is below the user's seat count minus the seats
        /// the map can show. For example, with 80 seats owned and 72 on the map, it returns true
        /// while there are fewer than 8 walkers.
        /// </summary>
        public bool IsParkingHumanCountOverflowed()
        {
            var max_count = UserDataHelper.User.GetParkingBuildingSeatCount();
            return WalkPlayingHumanCount < max_count - maxMapSeatCount;
        }

        /// <summary>
        /// Only AddParkingSeat is handled, and the state argument is ignored.
        /// </summary>
        public override void OnReceiveMessage(BuildingMsgType type, int state = 0)
        {
            if (type == BuildingMsgType.AddParkingSeat) UpdateSeatsCount();
        }
        #endregion
    }
}
