/*
 * Holds one player's saved game state as a single serializable object. It covers timed buffs,
 * buildings, receptionists, map level, cards, tasks, guide progress, shop, sign-in and money,
 * where money is stored as a mantissa plus a unit step. Mutators set UserDataHelper.DirtyFlag, and
 * many also notify the UI through Main.SendAllUIMessage or the buildings through BuildingManager.
 * Purchases follow a check-then-spend pattern: the CheckMoney-based paths (or isCheck=true) only
 * report whether something is affordable, while ReduceMoney deducts the cost and returns false
 * when the player is short. Output, efficiency and seat values are derived from stored levels
 * through UserDef helpers, TABLES config rows, UserProperty additions and card multipliers. Inited
 * fills defaults that many positional lookups here depend on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// Marked serializable along with its nested Buff, BuildingInfo, Receptionist, CardInfo and
    /// TaskInfo classes, so the public fields make up the saved state. The private bufferId and
    /// bufferLv fields are only scratch holders reused by two card lookups.
    /// </summary>
    [Serializable]
    public class UserData
    {
        /// <summary>
        /// AddBuff extends an existing entry instead of adding a second one, so this list holds at
        /// most one entry per BuffType.
        /// </summary>
        public List<Buff> buffs = new List<Buff>();
        /// <summary>
        /// Position i holds building id i+1, because buildings are appended in id order.
        /// FastBuildingInfo, FastBuildingLevel and HasBuilding all rely on this. The summing loops
        /// start at index 2, which skips ids 1 and 2.
        /// </summary>
        public List<BuildingInfo> buildingInfos = new List<BuildingInfo>();
        /// <summary>
        /// A receptionist's id equals its list position: InitCheckin adds id 0 and AddReceptionist
        /// uses Count as the new id. The efficiency lookups index both this list and efficImp by
        /// that id.
        /// </summary>
        public List<Receptionist> receptionists = new List<Receptionist>();
        /// <summary>
        /// Starts at 1 and only rises one step at a time, through BuildMap.
        /// </summary>
        public int MapLv = 1;
        /// <summary>
        /// Parallel to TABLES.config_cards.Tabs: element i belongs to Tabs[i], and lookups by card
        /// id use id-1.
        /// </summary>
        public List<CardInfo> cardInfos = new List<CardInfo>();
        /// <summary>
        /// InitTaskInfos re-sorts this list by id every time it is called.
        /// </summary>
        public List<TaskInfo> TaskInfos = new List<TaskInfo>();

        #region 广告广告！
        /// <summary>
        /// Counts ad buff activations and is capped at 3 by addAdLv.
        /// </summary>
        public int adLv;
        /// <summary>
        /// An absolute deadline in TimeTool server time. GetAd applies its bonus only while this
        /// value is later than now.
        /// </summary>
        public double ad_Buff_Time;

        //宝箱广告
        public double ad_GetBuffBox_CountDownTime;


        //摇钱树广告
        public int GetMoneyCount;
        /// <summary>
        /// Deadline set to now + coolTime once GetMoneyCount reaches 8. InitGetMoneyData clears it
        /// to 0.
        /// </summary>
        public double ad_GetMoney_CountDownTime;

        /// <summary>
        /// Extends the ad buff or restarts it, then clamps the deadline. Example: with stayTime
        /// 1800 and maxTimes 3600, a deadline at now+3000 becomes now+4800 and is then clamped to
        /// now+3600.
        /// </summary>
        public void addAdLv()
        {
            UserDataHelper.DirtyFlag = true;
            adLv++;
            // An unset or already expired deadline restarts from now, so the added stayTime is
            // never spent on time that has already passed.
            if (ad_Buff_Time <= 0 || ad_Buff_Time < TimeTool.GetServerTimeSpanSecondsNow())
            {
                ad_Buff_Time = TimeTool.GetServerTimeSpanSecondsNow() + TABLES.config_ad.Tabs[3].stayTime;
            }
            else
            {
                ad_Buff_Time += TABLES.config_ad.Tabs[3].stayTime;
            }

            // The cap is measured from the current time, not from the old deadline, so repeated
            // calls can never bank more than maxTimes ahead.
            var maxTime = TimeTool.GetServerTimeSpanSecondsNow() + TABLES.config_ad.Tabs[3].maxTimes;
            if (ad_Buff_Time > maxTime)
            {
                ad_Buff_Time = maxTime;
            }

            // The cap is applied after the increment, so once adLv is at 3 further calls still
            // extend the time but leave the level at 3.
            if (adLv > 3) adLv = 3;
        }

        /// <summary>
        /// Returns exactly 1 when no ad bonus is active, so callers can multiply by the result
        /// unconditionally.
        /// </summary>
        public float GetAd()
        {
            // While ad_Buff_Time lies in the future, the multiplier is the ad effect times the
            // Activity card bonus.
            return ad_Buff_Time > TimeTool.GetServerTimeSpanSecondsNow() ? TABLES.config_ad.Tabs[3].effect * (float)UserDataHelper.User.GetCardBuffByRedion(CardType.Activity) : 1;
        }

        /// <summary>
        /// Every 8th call starts the cooldown and resets the counter. Calls 1 to 7 only increment
        /// it; the 8th sets the deadline to now + coolTime and sets the count back to 0.
        /// </summary>
        public void AddGetMoney()
        {
            UserDataHelper.DirtyFlag = true;
            GetMoneyCount++;
            if (GetMoneyCount >= 8)
            {
                ad_GetMoney_CountDownTime = TimeTool.GetServerTimeSpanSecondsNow() + TABLES.config_ad.Tabs[5].coolTime;
                GetMoneyCount = 0;
            }
        }

        /// <summary>
        /// Clears only the cooldown deadline; GetMoneyCount keeps its value.
        /// </summary>
        public void InitGetMoneyData()
        {
            UserDataHelper.DirtyFlag = true;
            ad_GetMoney_CountDownTime = 0;
        }
        #endregion


        #region buff
        [Serializable]
        public class Buff
        {
            public BuffType type;
            /// <summary>
            /// Absolute end time, in the same time base as TimeTool.GetServerTimeSpanSecondsNow.
            /// </summary>
            public double etime;
            public double ad;

            /// <summary>
            /// Becomes negative once the buff has expired; the result is not clamped.
            /// </summary>
            public double GetLeftTime()
            {
                return etime - TimeTool.GetServerTimeSpanSecondsNow();
            }
            public string GetLeftTimeString()
            {
                // The remaining time is truncated to int and passed on as-is, so an expired buff
                // formats a negative value.
                return TimeTool.SecondsToTimeString((int)(etime - TimeTool.GetServerTimeSpanSecondsNow()));
            }
        }

        /// <summary>
        /// If a buff of this type already exists, it is extended and the method returns at once,
        /// leaving its ad multiplier unchanged and sending no messages. Otherwise a new entry is
        /// appended, ending at now + second, with the UI and building notifications.
        /// </summary>
        public void AddBuff(BuffType type, int second, float ad)
        {
            UserDataHelper.DirtyFlag = true;
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].type == type)
                {
                    // The extension is second scaled by UserProperty.GetEfficiencyAdditionTime.
                    // Example: an entry ending at now+100, with second 60 and a factor of 1.5,
                    // ends at now+190. An entry that is still listed but already past its end is
                    // extended from its old end time, not from now.
                    buffs[i].etime += second*UserProperty.GetEfficiencyAdditionTime();
                    return;
                }
            }

            buffs.Add(new Buff
            {
                type = type,
                etime = TimeTool.GetServerTimeSpanSecondsNow() + second,
                ad = ad
            });

            // The UI is notified only when a new entry is created, not when an existing one is
            // extended.
            SendBuffUIMessage(type);

            if (type == BuffType.Efficiency)
            {
                // Starting an Efficiency buff sends +1 to the buildings. CheckBuffs sends -1 when
                // it removes the buff, so the two messages pair up.
                BuildingManager.SendMessage(BuildingMsgType.Buff, 1);
            }

            UserDataHelper.DirtyFlag = true;
        }

        /// <summary>
        /// Only Efficiency and Passenger buffs have a UI message; other types change nothing
        /// visible here. The same message is used both when a buff starts and when it ends.
        /// </summary>
        void SendBuffUIMessage(BuffType type)
        {
            if (type == BuffType.Efficiency)
            {
                Main.SendAllUIMessage(UIMsgType.Buff_Efficiency, 0, true);
            }
            else if (type == BuffType.Passenger)
            {
                Main.SendAllUIMessage(UIMsgType.Buff_Passenger, 0, true);
            }
        }

        /// <summary>
        /// Expired entries are first gathered into a separate list and then removed, so the index
        /// loop never runs over a list that is shrinking. DirtyFlag is set only when something was
        /// actually removed.
        /// </summary>
        public void CheckBuffs()
        {
            List<Buff> over = new List<Buff>();

            for (int i = 0; i < buffs.Count; i++)
            {
                // The test is strictly less than, so a buff whose end equals the current time
                // survives until the next check.
                if (buffs[i].etime < TimeTool.GetServerTimeSpanSecondsNow())
                {
                    over.Add(buffs[i]);
                }
            }
            if (over.Count > 0)
            {
                for (int i = 0; i < over.Count; i++)
                {
                    buffs.Remove(over[i]);
                    SendBuffUIMessage(over[i].type);
                    if (over[i].type == BuffType.Efficiency)
                    {
                        BuildingManager.SendMessage(BuildingMsgType.Buff, -1);
                    }
                }
                UserDataHelper.DirtyFlag = true;
            }
        }

        /// <summary>
        /// Returns the stored multiplier without checking expiry. An expired entry that CheckBuffs
        /// has not yet removed still reports its value. Returns 1 when there is no entry of that
        /// type.
        /// </summary>
        public double GetBuffAd(BuffType type)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].type == type)
                {
                    return buffs[i].ad;
                }
            }
            return 1;
        }

        /// <summary>
        /// Remaining time clamped at 0; a missing type also gives 0.
        /// </summary>
        public double GetBuffTime(BuffType type)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].type == type)
                {
                    if (buffs[i].etime < TimeTool.GetServerTimeSpanSecondsNow())
                    {
                        return 0;
                    }
                    return buffs[i].GetLeftTime();
                }
            }
            return 0;
        }

        #endregion

        #region 建筑
        [Serializable]
        public class BuildingInfo
        {
            public uint id;
            /// <summary>
            /// Level, seat count and efficiency all start at 1, so the seat and efficiency costs
            /// below begin at index 0 or at level 1.
            /// </summary>
            public uint level = 1;
            public uint seatNum = 1;
            public uint efficiency = 1;
        }

        /// <summary>
        /// Seeds buildings 1 to 3 only when the list is empty, so a loaded save keeps its own
        /// buildings. InitCheckin runs and DirtyFlag is set in every case.
        /// </summary>
        void InitBuiling()
        {
            if (buildingInfos.Count == 0)
            {
                buildingInfos.Add(new BuildingInfo { id = 1 });//停车场
                buildingInfos.Add(new BuildingInfo { id = 2 });//测试场
                buildingInfos.Add(new BuildingInfo { id = 3 });//礼品店
            }
            InitCheckin();
            UserDataHelper.DirtyFlag = true;
        }

        /// <summary>
        /// Linear search by id; returns null when the building has not been built.
        /// </summary>
        public BuildingInfo GetBuildingInfo(uint id)
        {
            for (int i = 0; i < buildingInfos.Count; i++)
            {
                if (buildingInfos[i].id == id)
                {
                    return buildingInfos[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Assumes building id sits at position id-1. Passing id 0 indexes -1 and throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public BuildingInfo FastBuildingInfo(uint id)
        {
            return buildingInfos[(int)id - 1];
        }
        public uint FastBuildingLevel(int id)
        {
            // Same positional assumption as FastBuildingInfo, with an int id.
            return buildingInfos[id - 1].level;
        }

        /// <summary>
        /// 是否拥有某建筑，公用建筑，从1开始
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool HasBuilding(uint id)
        {
            // Ownership follows from the id-order layout: id is owned when id-1 < Count. Example:
            // with 3 buildings, ids 1 to 3 are true and 4 is false. For id 0 the unsigned
            // subtraction wraps to uint.MaxValue, so the result is false.
            return id - 1 < buildingInfos.Count;
        }

        /// <summary>
        /// Dry run with no money spent. It tests in this order: map level (-3), prerequisite (-1),
        /// affordability (-2), and returns 0 when buildable.
        /// </summary>
        public int CheckCreateCommonBuilding(uint id)
        {
            var config_building = TABLES.config_building.Tabs[id - 1];
            if (MapLv < config_building.map)
            {
                return -3;//地图等级不够
            }
            // HasBuilding(config id - 1) is true when building id-1 exists. Example: building 5
            // needs at least 4 buildings present.
            if (config_building.buildRequire && !HasBuilding(config_building.id - 1))
            {
                return -1;//前置不够
            }

            if (!CheckMoney(config_building.buildNeed, config_building.moneyUnit))
            {
                return -2;//没钱
            }
            return 0;
        }

        /// <summary>
        /// Repeats the prerequisite and money checks but not the map-level check, then spends and
        /// appends. Positional lookups stay correct only when id equals Count+1.
        /// </summary>
        public int CreateCommonBuilding(uint id)
        {
            var config_building = TABLES.config_building.Tabs[id - 1];
            if (config_building.buildRequire && !HasBuilding(config_building.id - 1))
            {
                return -1;//前置不够
            }

            if (!ReduceMoney(config_building.buildNeed, config_building.moneyUnit))
            {
                return -2;//没钱
            }
            buildingInfos.Add(new BuildingInfo { id = id });
            return 0;
        }

        /// <summary>
        /// 公用建筑添加等级，如果成功返回1
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isCheck"></param>
        /// <param name="mstring"></param>
        /// <returns></returns>
        public int AddCommonBuildingLevel(uint id, bool isCheck, ref string mstring)
        {
            // Returns -2 if the building is missing, -1 at max level, 1 if affordable or upgraded,
            // 0 otherwise. mstring receives the formatted cost in both check and spend mode.
            var bi = GetBuildingInfo(id);
            if (bi == null)
            {
                return -2;//不合理的添加
            }

            var config_building = TABLES.config_building.Tabs[id - 1];
            // The level cap is the last entry of lvlSplit.
            if (bi.level >= config_building.lvlSplit[config_building.lvlSplit.Length - 1])
            {
                return -1;//满级了，再升就因该加机器了
            }

            MoneyUnitType out_mu;
            double out_m;

            UserDef.LvUpNeedConvertMax(bi.level, config_building.lvlupNeed, config_building.lvlupNeedUnit, out out_m, out out_mu);
            // The reduction multiplier is applied before LowMoneyUnitConvertMax re-normalizes,
            // because scaling can move the amount into a different unit step.
            out_m *= UserProperty.GetLvUpReduceAddition(id);
            UserDef.LowMoneyUnitConvertMax(ref out_m, ref out_mu);

            mstring = UserDef.MoneyString(out_m, out_mu);
            // Check mode returns before anything is spent.
            if (isCheck)
            {
                if (CheckMoney(out_m, out_mu))
                    return 1;
                else
                    return 0;
            }

            if (ReduceMoney(out_m, out_mu))
            {
                bi.level++;
                UserDataHelper.DirtyFlag = true;
                // Marks dirty the UserProperty.ProType whose numeric value equals this building's
                // id.
                UserProperty.SetPropertyDirty((UserProperty.ProType)bi.id);

                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Seat n (starting at 1) costs positionNeed[n-1], and the seat count tops out at
        /// positionNeed.Length+1. Example: with 3 prices, seats go from 1 to 4 using indices 0, 1
        /// and 2, and at 4 the method returns -1.
        /// </summary>
        public int AddCommonBuildingSeat(uint id, bool isCheck, ref string mstring)
        {
            var bi = GetBuildingInfo(id);
            if (bi == null)
            {
                return -2;//不合理的添加
            }

            var config_building = TABLES.config_building.Tabs[id - 1];
            if (bi.seatNum >= config_building.positionNeed.Length + 1)
            {
                return -1;//已经解锁了
            }
            mstring = UserDef.MoneyString(config_building.positionNeed[bi.seatNum - 1], config_building.positionNeedUnit[bi.seatNum - 1]);
            if (isCheck)
            {
                if (CheckMoney(config_building.positionNeed[bi.seatNum - 1], config_building.positionNeedUnit[bi.seatNum - 1]))
                    return 1;
                else
                    return 0;
            }

            if (ReduceMoney(config_building.positionNeed[bi.seatNum - 1], config_building.positionNeedUnit[bi.seatNum - 1]))
            {
                bi.seatNum++;
                UserDataHelper.DirtyFlag = true;

                return 1;
            }
            return 0;
        }

        public int AddCommonBuildingEfficiency(uint id, bool isCheck, ref string mstring)
        {
            var bi = GetBuildingInfo(id);
            if (bi == null)
            {
                return -2;//不合理的添加
            }

            var config_building = TABLES.config_building.Tabs[id - 1];
            // The cap compares the output at the current efficiency level, from efficImp[0],
            // against efficMax. So the check is on the produced value, not on the level number.
            if (UserDef.LvUpOutput(bi.efficiency, config_building.efficImp[0]) >=
                config_building.efficMax)
            {
                return -1;//满级了，再升就因该加机器了
            }

            MoneyUnitType out_mu;
            double out_m;

            // Unlike the level upgrade, this cost is not scaled by
            // UserProperty.GetLvUpReduceAddition.
            UserDef.LvUpNeedConvertMax(bi.efficiency, config_building.efficImpNeed[0], config_building.efficImpNeedUnit[0],
                out out_m, out out_mu);
            mstring = UserDef.MoneyString(out_m, out_mu);
            if (isCheck)
            {
                if (CheckMoney(out_m, out_mu))
                    return 1;
                else
                    return 0;
            }

            if (ReduceMoney(out_m, out_mu))
            {
                bi.efficiency++;
                UserDataHelper.DirtyFlag = true;

                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 得到停车场的座位数
        /// </summary>
        /// <returns></returns>
        public int GetParkingBuildingSeatCount(out int bike, out int car)
        {
            // Seats come from the parking level's lvlupOutput, truncated to int, plus the property
            // addition. The bike and car shares are each truncated, so they can sum to less than
            // the total. Example: a total of 10 with ratios 0.35 and 0.65 gives 3 and 6.
            var reValue =
                (int)UserDef.LvUpOutput(GetBuildingInfo(1).level, UserDef.Parking.Config.lvlupOutput) + UserProperty.GetParkingSeatCountAddition();
            bike = (int)(UserDef.Parking.bikeRatio * reValue);
            car = (int)(UserDef.Parking.carRatio * reValue);
            return reValue;
        }
        /// <summary>
        /// 得到停车场的座位数，12.16改
        /// </summary>
        /// <returns></returns>
        public int GetParkingBuildingSeatCount()
        {
            // Uses FastBuildingInfo(1), which is position 0, instead of the search, so it depends
            // on the parking building being first in the list.
            return (int)UserDef.LvUpOutput(FastBuildingInfo(1).level, UserDef.Parking.Config.lvlupOutput) + UserProperty.GetParkingSeatCountAddition();
        }

        /// <summary>
        /// 得到停车场人均停车费，2小时一次，2小时候内的该费用，12.16改
        /// </summary>
        /// <returns></returns>
        public float GetParkingBuildingEfficiency()
        {
            // The efficiency output is capped at efficMax.
            float reValue =
                (float)UserDef.LvUpOutput(GetBuildingInfo(1).efficiency, UserDef.Parking.Config.efficImp[0]);

            return reValue < UserDef.Parking.Config.efficMax ? reValue : UserDef.Parking.Config.efficMax;
        }

        /// <summary>
        /// 得到停车场人均停车费，2小时一次，2小时候内的该费用，并通过属性加成
        /// </summary>
        /// <returns></returns>
        public float GetParkingBuildingEfficiencyAd()
        {
            float reValue =
                (float)UserDef.LvUpOutput(GetBuildingInfo(1).efficiency, UserDef.Parking.Config.efficImp[0]);

            reValue = reValue < UserDef.Parking.Config.efficMax ? reValue : UserDef.Parking.Config.efficMax;

            // The passenger addition is applied after the cap, so the result can exceed efficMax.
            return reValue * (float)UserProperty.GetPassengerAddition();
        }

        /// <summary>
        /// 得到座位数，不算停车场
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetCommonBuildingSeatcount(uint id)
        {
            var bi = GetBuildingInfo(id);
            // Returns 0 for a building that has not been built.
            return (int)(bi?.seatNum ?? 0);
        }

        public void GetCommonBuildingOutputAd(BuildingInfo bi, out Double m, out MoneyUnitType mu)
        {
            // Base output comes from the level through LvUpOutputConvertMax.
            // UserProperty.GetMoneyAddition then adjusts the amount and unit in place. bi must not
            // be null.
            var config_building = TABLES.config_building.Tabs[bi.id - 1];
            UserDef.LvUpOutputConvertMax(bi.level, config_building.lvlupOutput, config_building.lvlupOutputUnit, out m, out mu);
            UserProperty.GetMoneyAddition(bi.id, ref m, ref mu);
        }
        public void GetCommonBuildingOutputAd(uint id, out Double m, out MoneyUnitType mu)
        {
            // A missing id passes null, and the bi.id access in the other overload then throws.
            GetCommonBuildingOutputAd(GetBuildingInfo(id), out m, out mu);
        }

        public float GetCommonBuildingEfficiencyAd(uint id)
        {
            // Efficiency output times the property addition, with no efficMax cap, unlike the
            // parking version. GetBuildingInfo must find the building.
            return (float)(UserDef.LvUpOutput(GetBuildingInfo(id).efficiency, TABLES.config_building.Tabs[id - 1].efficImp[0]) * UserProperty.GetEfficiencyAddition(id));
        }

        /// <summary>
        /// Throughput is the smaller of the shared rate min and this building's capacity, seats ×
        /// efficiency. Example: 2 seats at efficiency 3 give a capacity of 6; with min 4 the output
        /// is multiplied by 4.
        /// </summary>
        public void GetCommonBuildingOutputWithMinAd(BuildingInfo bi, Double min, out Double m, out MoneyUnitType mu)
        {
            min = Math.Min(min, bi.seatNum * GetCommonBuildingEfficiencyAd(bi.id));
            GetCommonBuildingOutputAd(bi, out m, out mu);
            m *= min;
            // Carry normalization: an amount of 2.5×BaseRadix is divided once to 2.5 and the unit
            // rises one step.
            while (m >= UserDef.BaseRadix)
            {
                m /= UserDef.BaseRadix;
                mu += 1;
            }
        }
        public void GetAllCommonBuildingOutputWithMinAd(out Double out_m, out MoneyUnitType out_mu)
        {
            out_m = 0;
            out_mu = MoneyUnitType.G;
            // The shared limit is the bottleneck between parking throughput and total reception
            // throughput; both include their property additions.
            var parMin = Math.Min(GetParkingBuildingEfficiencyAd(), GetAllReceptionistEfficiencyAd());
            // Starting at index 2 skips buildings 1 and 2. The sum starts at 0 in unit G and is
            // accumulated by TwoMoneyAdd.
            for (int i = 2; i < this.buildingInfos.Count; i++)
            {
                double m;
                MoneyUnitType mu;
                GetCommonBuildingOutputWithMinAd(this.buildingInfos[i], parMin, out m, out mu);

                UserDef.TwoMoneyAdd(m, mu, ref out_m, ref out_mu);
            }

        }
        /// <summary>
        /// Same sum as above but without the throughput limit: each building's raw output with
        /// additions.
        /// </summary>
        public void GetAllCommonBuildingOutputAd(out Double out_m, out MoneyUnitType out_mu)
        {
            out_m = 0;
            out_mu = MoneyUnitType.G;
            for (int i = 2; i < this.buildingInfos.Count; i++)
            {
                double m;
                MoneyUnitType mu;
                GetCommonBuildingOutputAd(this.buildingInfos[i], out m, out mu);

                UserDef.TwoMoneyAdd(m, mu, ref out_m, ref out_mu);
            }

        }

        public string GetAllCommonBuildingOutputAdString()
        {
            GetAllCommonBuildingOutputAd(out var m, out var mu);
            return UserDef.MoneyString(m, mu);
        }

        #endregion

        #region 接待处
        [Serializable]
        public class Receptionist
        {
            public uint id;
            public uint level;
        }

        /// <summary>
        /// Returns -1 when every slot is filled (Count == positionNeed.Length+1), 0 when the next
        /// slot is unaffordable, 1 when it is affordable. The next slot costs
        /// positionNeed[Count-1], so Count must be at least 1, which InitCheckin ensures.
        /// </summary>
        public int CheckAddReceptionist(TABLES.config_building config)
        {
            if (receptionists.Count == config.positionNeed.Length + 1)
            {
                return -1;
            }

            if (!CheckMoney(config.positionNeed[receptionists.Count - 1],
                config.positionNeedUnit[receptionists.Count - 1]))
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Guarantees the first receptionist, with id 0 and level 1, exists.
        /// </summary>
        public void InitCheckin()
        {
            if (receptionists.Count == 0)
            {
                receptionists.Add(new Receptionist { id = 0, level = 1 });
                UserDataHelper.DirtyFlag = true;
            }
        }

        /// <summary>
        /// Same slot and cost rule as CheckAddReceptionist, but pays and appends. Example: with 2
        /// receptionists it pays positionNeed[1] and adds id 2. Returns null when full or
        /// unaffordable.
        /// </summary>
        public Receptionist AddReceptionist()
        {
            var config_building = UserDef.Checkin.Config;
            if (receptionists.Count == config_building.positionNeed.Length + 1)
            {
                return null;
            }

            if (ReduceMoney(config_building.positionNeed[receptionists.Count - 1], config_building.positionNeedUnit[receptionists.Count - 1]))
            {
                var re = new Receptionist { id = (uint)receptionists.Count, level = 1 };
                receptionists.Add(re);
                UserDataHelper.DirtyFlag = true;
                return re;
            }

            return null;
        }

        public Receptionist GetReceptionist(uint id)
        {
            foreach (var r in receptionists)
            {
                if (r.id == id)
                {
                    return r;
                }
            }

            return null;
        }

        /// <summary>
        /// The cost depends on the current level and this receptionist's own efficImpNeed[r.id]
        /// row. This overload has no max-level check. Returns 1 when affordable or upgraded and 0
        /// otherwise.
        /// </summary>
        public int LvUpReceptionist(Receptionist r, TABLES.config_building config, bool isCheck = true)
        {
            MoneyUnitType out_mu;
            double out_m;

            UserDef.LvUpNeedConvertMax(r.level, config.efficImpNeed[r.id], config.efficImpNeedUnit[r.id], out out_m,
                out out_mu);

            if (isCheck)
            {
                if (CheckMoney(out_m, out_mu))
                    return 1;
                else
                    return 0;
            }

            if (ReduceMoney(out_m, out_mu))
            {
                r.level++;

                // Re-evaluates task type 3, which GetNowAndNeedBy reads as the highest
                // receptionist level when the region is 2.
                TaskManager.Instance.CheckTask(3);

                UserDataHelper.DirtyFlag = true;

                return 1;
            }
            return 0;
        }

        public int LvUpReceptionist(uint id, TABLES.config_building config, bool isCheck = true)
        {
            // Returns -2 for an unknown id and -1 once the level reaches efficMax. In check mode
            // it returns 1 when affordable.
            var r = GetReceptionist(id);
            if (r == null)
                return -2;

            if (r.level >= config.efficMax)
            {
                return -1;
            }

            MoneyUnitType out_mu;
            double out_m;

            UserDef.LvUpNeedConvertMax(r.level, config.efficImpNeed[r.id], config.efficImpNeedUnit[r.id], out out_m, out out_mu);

            if (isCheck)
            {
                if (CheckMoney(out_m, out_mu))
                    return 1;
                else
                    return 0;
            }

            if (ReduceMoney(out_m, out_mu))
            {
                r.level++;
                TaskManager.Instance.CheckTask(3);
                UserDataHelper.DirtyFlag = true;
                return 0;
            }
            return 1;
        }

        public int LvUpReceptionist(uint id, bool isCheck = false)
        {
            // Defaults isCheck to false, unlike the other overloads, so calling it without the
            // flag spends money.
            var config_building = UserDef.Checkin.Config;
            return LvUpReceptionist(id, config_building, isCheck);
        }

        public float GetReceptionistEfficiency(int id)
        {
            // Indexes the list by position and efficImp by the same number, relying on id matching
            // position.
            float out_value = (float)UserDef.LvUpOutput(receptionists[id].level, UserDef.Checkin.Config.efficImp[id]);
            return out_value;
        }

        public float GetReceptionistEfficiencyAd(int id)
        {
            float out_value = (float)UserDef.LvUpOutput(receptionists[id].level, UserDef.Checkin.Config.efficImp[id]);
            // Multiplied by the efficiency addition of the check-in building's config id.
            return (float)(out_value * UserProperty.GetEfficiencyAddition(UserDef.Checkin.Config.id));
        }

        /// <summary>
        /// Each receptionist's output is cast to float and summed, then the total is multiplied by
        /// the check-in addition. Example: outputs of 2 and 3 with an addition of 1.2 give 6.
        /// </summary>
        public double GetAllReceptionistEfficiencyAd()
        {
            double out_value = 0;
            foreach (var r in receptionists)
            {
                out_value += (float)UserDef.LvUpOutput(receptionists[(int)r.id].level, UserDef.Checkin.Config.efficImp[r.id]);
            }

            return out_value * UserProperty.GetEfficiencyAddition(UserDef.Checkin.Config.id);
        }

        #endregion

        #region 新手引导
        /// <summary>
        /// Per-segment completion flags; InitGuidePlan makes sure there are at least 10.
        /// </summary>
        public bool[] guideSegs;
        /// <summary>
        /// While this is negative, FinishGuide records nothing.
        /// </summary>
        public int guideSeg;
        public int nowGuideId;
        /// <summary>
        /// Marks every segment done and grants 1 in unit Bz through RealAddMoney.
        /// </summary>
        void GuidePlanTest()
        {
            for (int i = 0; i < guideSegs.Length; i++)
            {
                guideSegs[i] = true;
            }
            RealAddMoney(1, MoneyUnitType.Bz);
        }
        public void InitGuidePlan()
        {
            // A null or shorter array is replaced, not extended, so any flags in a shorter saved
            // array are lost.
            if (guideSegs == null || guideSegs.Length < 10)
            {
                guideSegs = new bool[10];
            }

            // Segments 1 and 2 register video entries through CheckFreeVideo. It adds each name
            // only once, so later loads leave usedVideos unchanged.
            if (guideSegs[1])
            {
                CheckFreeVideo("TouzhirenUI");
                CheckFreeVideo("FreeCarUI");
                CheckFreeVideo("SpeedUpUI");
            }
            if (guideSegs[2])
            {
                CheckFreeVideo("AddBuffUI");
            }
        }

        public bool CheckFinishGuide(int plan)
        {
            // No bounds check; a plan at or beyond the array length throws.
            return guideSegs[plan];
        }

        public void FinishGuide(int plan)
        {
            if (guideSeg < 0)
            {
                return;
            }
            UserDataHelper.DirtyFlag = true;
            guideSegs[plan] = true;
        }

        public void SetNowGuideUI(int guiID)
        {
            UserDataHelper.DirtyFlag = true;
            nowGuideId = guiID;
        }

        /// <summary>
        /// Returns the first unfinished segment below upsegId, or -1 when all are finished.
        /// Example: flags T, T, F with upsegId 5 gives 2.
        /// </summary>
        public int GetNormalGuidedSeg(int upsegId)
        {
            for (int i = 0; i < upsegId; i++)
            {
                if (!guideSegs[i])
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region 地图升级
        /// <summary>
        /// 解锁地图，注意从1开始
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public bool BuildMap(uint idx)
        {
            // Indexes Tabs[idx] directly, with no -1 offset, unlike the building and card lookups.
            var config_map = TABLES.config_map.Tabs[idx];
            return BuildMap(config_map);
        }

        public bool BuildMap(TABLES.config_map config)
        {
            // Only the next map is accepted. Example: at MapLv 2 only config id 3 passes.
            if (MapLv + 1 != config.id)
            {
                return false;
            }

            // Money is taken before the level rises; ReduceMoney sets DirtyFlag on its deduction
            // path.
            if (!ReduceMoney(config.buildNeed, config.moneyUnit))
            {
                return false;
            }

            MapLv++;
            UserProperty.SetPropertyDirty(UserProperty.ProType.Map);
            return true;
        }




        #endregion

        #region CardInfo
        [Serializable]
        public class CardInfo
        {
            public uint id;
            public uint level;
            public int count;
            /// <summary>
            /// lvlupNeedUnit[level] is the count needed to leave that level; leftovers carry over
            /// and are cleared at max level. Example: needs [2, 5, 10] at level 0 plus 8 gives 8→6
            /// at level 1, 6→1 at level 2, then stops.
            /// </summary>
            public void AddCount(int _count)
            {
                var config_cards = TABLES.config_cards.Tabs[id - 1];
                // A maxed card ignores new copies.
                if (level >= config_cards.lvlupNeedUnit.Length)
                    return;

                count += _count;
                while (count >= config_cards.lvlupNeedUnit[level])
                {
                    count -= config_cards.lvlupNeedUnit[level];
                    level++;
                    if (level >= config_cards.lvlupNeedUnit.Length)
                    {
                        count = 0;
                        break;
                    }
                }
                UserDataHelper.DirtyFlag = true;
            }
        }

        public void InitCardInfos()
        {
            // Saved cards keep their entries, and only table rows beyond the saved count are
            // appended. This keeps position alignment as long as new cards appear only at the end
            // of the table.
            if (cardInfos.Count > 0)
            {
                if (cardInfos.Count < TABLES.config_cards.Tabs.Length)
                {
                    for (int i = cardInfos.Count; i < TABLES.config_cards.Tabs.Length; i++)
                    {
                        cardInfos.Add(new CardInfo { id = TABLES.config_cards.Tabs[i].id });
                    }
                }
                return;
            }
            for (int i = 0; i < TABLES.config_cards.Tabs.Length; i++)
            {
                cardInfos.Add(new CardInfo { id = TABLES.config_cards.Tabs[i].id });
            }
        }

        /// <summary>
        /// Returns 0 past the last level.
        /// </summary>
        public static int GetCardCurrLevelNeed(TABLES.config_cards config_Cards, int lv)
        {
            if (lv < config_Cards.lvlupNeedUnit.Length)
            {
                return config_Cards.lvlupNeedUnit[lv];
            }
            return 0;
        }
        public static int GetCardNextLevelNeed(TABLES.config_cards config_Cards, int lv)
        {
            // Looks one level ahead; returns 0 when there is none.
            lv += 1;
            if (lv < config_Cards.lvlupNeedUnit.Length)
            {
                return config_Cards.lvlupNeedUnit[lv];
            }
            return 0;
        }

        /// <summary>
        /// Looks the card up at position config id - 1. Level 0 gives 0; otherwise it returns
        /// lvlSplitBuff[level-1].
        /// </summary>
        public int GetCurrCardBuff(TABLES.config_cards config_Cards)
        {
            var lv = cardInfos[(int)config_Cards.id - 1].level;
            if (lv <= 0)
            {
                return 0;
            }
            return config_Cards.lvlSplitBuff[lv - 1];
        }

        public static int GetCurrCardBuff(TABLES.config_cards config_Cards, int lv)
        {
            if (lv <= 0)
            {
                return 0;
            }
            return config_Cards.lvlSplitBuff[lv - 1];
        }
        public static int GetNextCardBuff(TABLES.config_cards config_Cards, int lv)
        {
            // Returns -1 when no next level exists. Example: with 3 entries, lv 3 gives -1 and lv
            // 2 reads index 2.
            if (lv + 1 > config_Cards.lvlSplitBuff.Length)
            {
                return -1;
            }
            return config_Cards.lvlSplitBuff[lv];
        }

        /// <summary>
        /// Turns a percentage into a multiplier: a buff of 25 gives 1.25. Level 0 and no match both
        /// give 1.
        /// </summary>
        public double GetCardBuffByRedion(CardType type, RegionType region = RegionType.Other)
        {
            if (type >= CardType.Activity)
            {
                // For Activity and higher types the region is ignored and the search runs from the
                // end, so the last matching row wins.
                for (int i = TABLES.config_cards.Tabs.Length - 1; i >= 0; i--)
                {
                    var config = TABLES.config_cards.Tabs[i];
                    if (config.type == (int)type)
                    {
                        if (cardInfos[i].level <= 0)
                        {
                            return 1;
                        }
                        return config.lvlSplitBuff[cardInfos[i].level - 1] / 100f + 1;
                    }
                }
            }
            else
            {
                // Other types must also match the region, and the first matching row wins.
                for (int i = 0; i < TABLES.config_cards.Tabs.Length; i++)
                {
                    var config = TABLES.config_cards.Tabs[i];
                    if (config.region == (int)region && config.type == (int)type)
                    {
                        if (cardInfos[i].level <= 0)
                        {
                            return 1;
                        }
                        return config.lvlSplitBuff[cardInfos[i].level - 1] / 100f + 1;
                    }
                }
            }

            return 1;
        }

        int bufferId;
        uint bufferLv;
        public double GetRedionOtherBuffById(CardIdType type)
        {
            // The enum value is used directly as the index, not value-1.
            bufferId = (int)type;
            bufferLv = cardInfos[bufferId].level;
            return bufferLv < 1 ? 1 : TABLES.config_cards.Tabs[bufferId].lvlSplitBuff[bufferLv - 1] / 100f + 1;
        }

        public int GetRedionParkingCardTypeCarSeat()
        {
            bufferId = (int)CardIdType.CarSeat;
            bufferLv = cardInfos[bufferId].level;
            // Returns the raw buff value as a seat count, not a multiplier; level 0 gives 0.
            return bufferLv < 1 ? 0 : TABLES.config_cards.Tabs[bufferId].lvlSplitBuff[bufferLv - 1];
        }

        /// <summary>
        /// 得到随机卡
        /// </summary>
        /// <returns></returns>
        public uint GiveRandomCard(int count)
        {
            // Candidates are unmaxed cards whose region is at most the building count.
            // Random.Range with int bounds excludes the upper bound, so every candidate is equally
            // likely. Returns 0 when there is no candidate.
            List<uint> out_ids = new List<uint>();
            for (int i = 0; i < TABLES.config_cards.Tabs.Length; i++)
            {
                var config = TABLES.config_cards.Tabs[i];
                if (config.region <= buildingInfos.Count)
                {
                    if (cardInfos[i].level < config.lvlupNeedUnit.Length)
                    {
                        out_ids.Add(config.id);
                    }
                }
            }

            if (out_ids.Count > 0)
            {
                return out_ids[UnityEngine.Random.Range(0, out_ids.Count)];
            }
            return 0;
        }

        /// <summary>
        /// 得到随机 是否特殊Special， 是特殊卡还是其他卡
        /// </summary>
        /// <returns></returns>
        public uint GiveRandomCardWithSpecial(int count, bool special)
        {
            List<uint> out_ids = new List<uint>();
            for (int i = 0; i < TABLES.config_cards.Tabs.Length; i++)
            {
                var config = TABLES.config_cards.Tabs[i];
                // Special draws take only region 0 cards; normal draws take nonzero regions up to
                // the building count. Both skip maxed cards.
                if (cardInfos[i].level < config.lvlupNeedUnit.Length)
                {
                    if (special)
                    {
                        if (config.region == 0)
                        {
                            out_ids.Add(config.id);
                        }
                    }
                    else if (config.region != 0 && config.region <= buildingInfos.Count)
                    {
                        out_ids.Add(config.id);
                    }
                }
            }

            if (out_ids.Count > 0)
            {
                return out_ids[UnityEngine.Random.Range(0, out_ids.Count)];
            }
            return 0;
        }

        public void AddCard(uint id, int count)
        {
            // Card ids map to position id-1.
            cardInfos[(int)id - 1].AddCount(count);
        }
        #endregion

        #region 服务器时间
        public long LeaveTime;//离线时间
        #endregion


        #region 提现抽奖
        public int lootLv;
        /// <summary>
        /// 暂时屏蔽提现
        /// </summary>
        public bool isLoot = false;
        public double lootEndTime;

        /// <summary>
        /// Resets the loot state without setting DirtyFlag.
        /// </summary>
        public void InitLootLv()
        {
            lootLv = 0;
            lootEndTime = 0;
            isLoot = false;
        }
        #endregion


        #region 逻辑
        public string Guid;
        /// <summary>
        /// Mantissa of the balance. After each add or reduce it is kept below BaseRadix, and at
        /// least 1 unless CurrUnit is the lowest step.
        /// </summary>
        public double Money;
        /// <summary>
        /// Unit step of the balance: each step up multiplies the value by BaseRadix.
        /// </summary>
        public MoneyUnitType CurrUnit;

        /// <summary>
        /// Fills defaults for saves that lack them: buildings and the first receptionist, guide
        /// flags, shop arrays, sign-in flags, card entries.
        /// </summary>
        public void Inited()
        {
            InitBuiling();
            InitGuidePlan();
            InitShopData();
            InitSignData();
            InitCardInfos();
        }

        /// <summary>
        /// Advances the sign-in day and refreshes its UI, so the UI must already exist.
        /// </summary>
        public void InitAm()
        {
            InitSignNum();
        }

        /// <summary>
        /// Leaves Money untouched and only starts the canvas money effect. Negative amounts are
        /// rejected.
        /// </summary>
        public bool AddMoney(double m, MoneyUnitType mu)
        {
            if (m < 0)
            {
                return false;
            }

            Main.mainCanvasInst.AddMoneyEfftect(m, mu);
            return true;
        }

        /// <summary>
        /// Normalizes the amount first, then compares its unit with CurrUnit through the gap. Let R
        /// be BaseRadix: adding 5 one unit above the balance adds 5R to Money, and the carry loop
        /// then normalizes.
        /// </summary>
        public bool RealAddMoney(double m, MoneyUnitType mu)
        {
            while (m >= UserDef.BaseRadix)
            {
                m /= UserDef.BaseRadix;
                mu += 1;
            }

            int unitGap = mu - CurrUnit;

            // Amounts more than two units below the balance are dropped.
            if (unitGap < -2)
            {

            }
            else if (unitGap < 0)
            {
                Money += m / Math.Pow(UserDef.BaseRadix, -unitGap);
            }
            else if (unitGap == 0)
            {
                Money += m;
            }
            else if (unitGap > 2)
            {
                // More than two units above: the old balance is discarded as negligible and
                // replaced.
                Money = m;
                CurrUnit = mu;
            }
            else
            {
                Money += m * Math.Pow(UserDef.BaseRadix, unitGap);
            }

            // Carry loop; the unit enum is stepped through an int cast.
            while (Money >= UserDef.BaseRadix)
            {
                Money /= UserDef.BaseRadix;
                CurrUnit = (MoneyUnitType)((int)CurrUnit + 1);
            }
            UserDataHelper.DirtyFlag = true;

            Main.SendAllUIMessage(UIMsgType.ChangeMoney, 1);

            return true;
        }

        /// <summary>
        /// 注意角色需要扣钱时要调用这个
        /// </summary>
        /// <param name="v"></param>
        /// <param name="inUint"></param>
        /// <param name="isShowAd"></param>
        /// <returns></returns>
        public bool ReduceMoney(double v, MoneyUnitType inUint, bool isShowAd = true)
        {
            // Negative costs fail; GetMoneyUI opens only when isShowAd is true.
            if (v < 0)
            {
                if (isShowAd)
                {
                    Main.OpenUI("GetMoneyUI");
                }
                return false;
            }

            // A positive gap means the balance unit is above the cost unit; a negative gap means
            // the cost is in a higher unit, so it always fails.
            int unitGap = CurrUnit - inUint;

            if (unitGap < 0)
            {
                if (isShowAd)
                {
                    Main.OpenUI("GetMoneyUI");
                }
                return false;
            }
            if (unitGap == 0)
            {
                if (v > Money)
                {
                    if (isShowAd)
                    {
                        Main.OpenUI("GetMoneyUI");
                    }
                    return false;
                }
                Money -= v;
            }
            else if (unitGap > 2)
            {
                // A cost more than two units below the balance counts as negligible: it returns
                // true without deducting, setting DirtyFlag or sending a message.
                return true;
            }
            else if (unitGap <= 2)
            {
                // A gap of 1 or 2 scales the cost down into the balance unit before subtracting.
                Money -= v / Math.Pow(UserDef.BaseRadix, unitGap);
            }
            // Borrow loop: Money 0.25 in unit u becomes 0.25×BaseRadix in unit u-1. It stops at
            // unit 0.
            while (Money < 1 && (int)CurrUnit > 0)
            {
                Money *= UserDef.BaseRadix;
                CurrUnit = (MoneyUnitType)((int)CurrUnit - 1);
            }

            UserDataHelper.DirtyFlag = true;

            Main.SendAllUIMessage(UIMsgType.ChangeMoney, -1);

            return true;
        }

        /// <summary>
        /// Same tests as ReduceMoney without changing anything or opening UI; a balance in a higher
        /// unit than the cost always passes.
        /// </summary>
        public bool CheckMoney(double v, MoneyUnitType inUint)
        {
            if (v < 0)
                return false;

            int unitGap = CurrUnit - inUint;

            if (unitGap < 0)
                return false;

            if (unitGap == 0 && v > Money)
                return false;

            return true;
        }

        /// <summary>
        /// 钻石
        /// </summary>
        public int Diamond;

        public bool RealChangeDiamond(int v)
        {
            // Works on a copy so a result below 0 leaves Diamond untouched and returns false.
            var newDiamond = Diamond;
            newDiamond += v;
            if (newDiamond < 0)
            {
                return false;
            }
            Diamond = newDiamond;
            UserDataHelper.DirtyFlag = true;

            Main.SendAllUIMessage(UIMsgType.ChangeDiamond, v);
            return true;
        }

        /// <summary>
        /// Positive amounts only start the canvas effect; zero and negative amounts are applied at
        /// once through RealChangeDiamond.
        /// </summary>
        public bool ChangeDiamond(int v)
        {
            if (v > 0)
            {
                Main.mainCanvasInst.AddDiamondEfftect(v);
                return true;
            }
            else
            {
                return RealChangeDiamond(v);
            }
        }

        /// <summary>
        /// Unit G prints a whole number; other units print one decimal followed by the enum name,
        /// for example 12.5 followed by the unit.
        /// </summary>
        public string MoneyString()
        {
            if (CurrUnit == MoneyUnitType.G)
            {
                return Money.ToString("f0");
            }

            return Money.ToString("f1") + CurrUnit;
        }
        #endregion

        #region 积分商店
        /// <summary>
        /// Per-box counters, indexed by box id-1.
        /// </summary>
        public int[] shopData;
        /// <summary>
        /// Per-box absolute deadlines, indexed by box id-1; 0 means none.
        /// </summary>
        public double[] shopCountDownData;

        /// <summary>
        /// Arrays missing or shorter than the box table are grown to its length, keeping the
        /// saved entries.
        /// </summary>
        public void InitShopData()
        {
            if (shopData == null||shopData.Length < TABLES.config_box.Tabs.Length)
            {
                // Array.Resize also accepts a null array and allocates a new one of the requested
                // length.
                Array.Resize(ref shopData, TABLES.config_box.Tabs.Length);
            }
            if (shopCountDownData == null|| shopCountDownData.Length < TABLES.config_box.Tabs.Length)
            {
                Array.Resize(ref shopCountDownData, TABLES.config_box.Tabs.Length);
            }
        }

        public float GetShopCountDownData(uint id)
        {
            // Remaining time, or 0 when there is no deadline or it has passed.
            if (shopCountDownData[id - 1] > 0 && shopCountDownData[id - 1] > TimeTool.GetServerTimeSpanSecondsNow())
            {
                return (float)(shopCountDownData[id - 1] - TimeTool.GetServerTimeSpanSecondsNow());
            }
            return 0;
        }
        public int GetShopData(uint id)
        {
            return shopData[id - 1];
        }
        public void SetCountDownData(int id, int CountDown)
        {
            UserDataHelper.DirtyFlag = true;
            // A zero CountDown clears the deadline; any other value sets now + CountDown.
            if (CountDown == 0)
            {
                shopCountDownData[id - 1] = CountDown;
            }
            else
            {
                shopCountDownData[id - 1] = TimeTool.GetServerTimeSpanSecondsNow() + CountDown;
            }
        }
        public void SetShopData(uint id, int count)
        {
            UserDataHelper.DirtyFlag = true;
            // Adds to the counter rather than setting it, so a negative count lowers it.
            shopData[id - 1] += count;
        }

        public void ClearShopDataById(uint id)
        {
            UserDataHelper.DirtyFlag = true;
            shopData[id - 1] = 0;
        }
        #endregion


        #region 七日签
        /// <summary>
        /// Sign-in days reached, capped at 7 by InitSignNum.
        /// </summary>
        public int signNum;
        /// <summary>
        /// Claimed flags, one per day; InitSignData creates 7.
        /// </summary>
        public bool[] GetSignAwardStatus;

        public void InitSignNum()
        {
            if (signNum < 7)
            {
                signNum += 1;
            }
            // The as-cast yields null if the SevenSignUI lookup returns another type, and
            // UpdateItems would then throw.
            Main.mainCanvasInst.UpdateSevenSignBtn();
            (Main.GetUI("SevenSignUI") as SevenSignUI).UpdateItems();
        }

        public void InitSignData()
        {
            // Only a null or empty array is replaced, so saved claims survive.
            if (GetSignAwardStatus == null || GetSignAwardStatus.Length == 0)
            {
                GetSignAwardStatus = new bool[7];
            }
        }

        public bool CheckShowSevenSignBtn()
        {
            // The button stays visible while fewer than 7 days are reached, or while any day is
            // unclaimed.
            if (signNum >= 7)
            {
                for (int i = 0; i < GetSignAwardStatus.Length; i++)
                {
                    if (GetSignAwardStatus[i] == false)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public bool CheckShowSevenSignLight()
        {
            // Lights up when any reached day is unclaimed; assumes signNum does not exceed the
            // flag array length.
            for (int i = 0; i < signNum; i++)
            {
                if (GetSignAwardStatus[i] == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rewards are claimed in order: day 0 needs only to be reached and unclaimed, and day n
        /// also needs day n-1 claimed. Example: signNum 3 with only day 0 claimed gives true for
        /// idx 1 and false for idx 2.
        /// </summary>
        public bool CheckSignAwardByIdx(int idx)
        {
            if (idx == 0)
            {
                if (idx < signNum && GetSignAwardStatus[idx] == false)
                {
                    return true;
                }
                return false;
            }

            if (idx < signNum && GetSignAwardStatus[idx - 1] && GetSignAwardStatus[idx] == false)
            {
                return true;
            }
            return false;
        }

        public void UpdateGetStatus(int dayNum)
        {
            UserDataHelper.DirtyFlag = true;
            // No range or order check; the caller passes a valid day.
            GetSignAwardStatus[dayNum] = true;
        }



        #endregion
        #region 任务
        [Serializable]
        public class TaskInfo
        {
            public uint id;
            public bool successStatus;
            public bool getStatus;
            /// <summary>
            /// Set once by AutoDoNoticed.
            /// </summary>
            public bool noticed; //已经提示过的

            public void SetGetStatus(bool getStatus)
            {
                UserDataHelper.DirtyFlag = true;
                this.getStatus = getStatus;
            }
            public void SetSuccessStatus(bool successStatus)
            {
                UserDataHelper.DirtyFlag = true;
                this.successStatus = successStatus;
            }
        }
        public TaskInfo InitTaskInfos(uint id)
        {
            var reValue = GetTask(id);
            if (reValue == null)
            {
                reValue = new TaskInfo { id = id, successStatus = false, getStatus = false };
                TaskInfos.Add(reValue);
            }

            // The unsigned difference wraps and the cast turns it back into a signed result.
            // Example: ids 3 and 5 give 4294967294, which casts to -2, so 3 sorts first.
            TaskInfos.Sort((TaskInfo a, TaskInfo b) =>
            {
                return (int)(a.id - b.id);
            });

            return reValue;
        }
        public TaskInfo GetTask(uint id)
        {
            foreach (var item in TaskInfos)
            {
                if (item.id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public TABLES.config_task GetConfigTaskByID(uint id)
        {
            foreach (var item in TABLES.config_task.Tabs)
            {
                if (item.id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// True only on the first call for an existing task; false when the task is missing or was
        /// already noticed.
        /// </summary>
        public bool AutoDoNoticed(uint id)
        {
            for (int i = 0; i < TaskInfos.Count; i++)
            {
                if (TaskInfos[i].id == id)
                {
                    if (TaskInfos[i].noticed)
                    {
                        return false;
                    }
                    TaskInfos[i].noticed = true;
                    UserDataHelper.DirtyFlag = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 比较状态
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public void GetNowAndNeedBy(TABLES.config_task config, ref uint nowValue, ref uint needValue)
        {
            // Reads the global UserDataHelper.User rather than this instance. Branches that do not
            // assign needValue, or either value, leave the caller's values in place.
            switch (config.taskType)
            {
                case 0:
                    //地图
                    nowValue = (uint)UserDataHelper.User.MapLv;
                    needValue = config.map;
                    break;
                case 1:
                    //解锁建筑
                    if (UserDataHelper.User.GetBuildingInfo(config.region) != null)
                    {
                        nowValue = 1;
                    }
                    break;
                case 2:
                    {
                        //店铺等级
                        nowValue = UserDataHelper.User.GetBuildingInfo(config.region).level;
                        needValue = config.demandLevel;
                    }
                    break;
                case 3:
                    // Region 2 reads the receptionists: the highest level here, the count in case
                    // 4.
                    if (config.region == 2)
                    {
                        uint maxLevel = 0;
                        for (int i = 0; i < UserDataHelper.User.receptionists.Count; i++)
                        {
                            if (UserDataHelper.User.receptionists[i].level > maxLevel)
                            {
                                maxLevel = UserDataHelper.User.receptionists[i].level;
                            }
                        }
                        nowValue = maxLevel;
                    }
                    else
                    {
                        nowValue = UserDataHelper.User.GetBuildingInfo(config.region).efficiency;
                    }

                    needValue = config.demandLevel;
                    break;
                case 4:
                    if (config.region == 2)
                    {
                        nowValue = (uint)UserDataHelper.User.receptionists.Count;
                    }
                    else
                    {
                        nowValue = UserDataHelper.User.GetBuildingInfo(config.region).seatNum;
                    }
                    needValue = config.demandLevel;
                    //店铺座位
                    break;
                case 5:
                    //回复体力
                    break;

                default:
                    break;
            }
        }

        public enum TextID
        {
            MapDes = 100,
            BuildingDes = 101,
        }

        public string GetTextByID(uint id, TextID textID)
        {
            switch (textID)
            {
                case TextID.BuildingDes:
                    string idSuffix;
                    // Building descriptions use id 101 followed by id-1 padded to two digits.
                    // Example: id 4 gives 10103 and id 12 gives 10111. id must be at least 1.
                    if (id - 1 >= 10)
                    {
                        idSuffix = (id - 1).ToString();
                    }
                    else
                    {
                        idSuffix = "0" + (id - 1).ToString();
                    }
                    id = uint.Parse(((int)TextID.BuildingDes).ToString() + idSuffix);
                    break;
                default:
                    break;
            }
            // Linear search of the text table; returns an empty string when the id is absent.
            for (int i = 0; i < TABLES.config_text.Tabs.Length; i++)
            {
                if (TABLES.config_text.Tabs[i].id == id)
                {
                    return TABLES.config_text.Tabs[i].text;
                }
            }
            return "";
        }
        #endregion

        #region 大转盘
        public int turntableCount;
        public double turntableEndTime;
        public void ResetTurntableCount()
        {
            // Each reset restores 8 spins.
            turntableCount = 8;
            UserDataHelper.DirtyFlag = true;
        }
        public void SubTurntableCount()
        {
            // Decrements without checking the current value.
            turntableCount -= 1;
            UserDataHelper.DirtyFlag = true;
        }
        #endregion

        #region 视频
        /// <summary>
        /// 已经使用过的视频
        /// </summary>
        public Dictionary<string, bool> usedVideos = new Dictionary<string, bool>();
        public bool CheckFreeVideo(string src)
        {
            // Returns true only the first time for a name on UserDef.whiteUsedVideos and records
            // it. Later calls and names off the list return false. DirtyFlag is not set here.
            if (!UserDef.whiteUsedVideos.Contains(src))
            {
                return false;
            }
            if (usedVideos.ContainsKey(src))
            {
                return false;
            }
            usedVideos.Add(src, true);
            return true;
        }
        #endregion
    }
}
