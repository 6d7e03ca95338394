/*
 * Caches money multipliers for the map and for each building id from 3 to 11, each held as a
 * mantissa and unit pair. Init must run after the user is loaded, because it binds the user and
 * installs an Update function for each slot. A slot is recomputed only on the next Check after its
 * dirty flag is set, and SetPropertyDirty sets that flag. GetMoneyAddition chains the cached
 * multipliers with card, ad and sign buffs read from the user; the other getters read buffs from
 * the user without caching.
 */
using Hotfix.TABLES;
using UnityEngine;

namespace Hotfix
{
    public static class UserProperty
    {
        private static UserData User;

        public static void Init(UserData u)
        {
            User = u;

            // The map multiplier is tab 0's buffMul times that of every later tab whose index is
            // below MapLv. For example, MapLv 3 multiplies tabs 0, 1 and 2, carrying into the unit
            // after each step.
            properties[(int) ProType.Map] = new Property
            {
                proType = ProType.Map,
                Update = (p) =>
                {
                    p.m = config_map.Tabs[0].buffMul;
                    p.mu = config_map.Tabs[0].buffMulUnit;
                    for (int i = 1; i < config_map.Tabs.Length; i++)
                    {
                        if (i < User.MapLv)
                        {
                            p.m *= config_map.Tabs[i].buffMul;
                            p.mu += (int) config_map.Tabs[i].buffMulUnit;
                            while (p.m >= UserDef.BaseRadix)
                            {
                                p.m /= UserDef.BaseRadix;
                                ++p.mu;
                            }
                        }
                    }
                }
            };


            // Slots 1 and 2 get no Property, so only Map and ids 3 to 11 can be queried.
            for (int i = (int) ProType.Building3; i < (int) ProType.Max; i++)
            {
                properties[i] = new Property()
                {
                    proType = (ProType) i,
                    Update = BuildingUpdate
                };
            }
        }

        private static void BuildingUpdate(Property p)
        {
            uint bid = (uint) p.proType;
            // Building ids are 1-based against the table, so id 3 reads Tabs[2].
            var config = config_building.Tabs[bid - 1];
            uint lv = UserDataHelper.User.GetBuildingInfo(bid).level;
            p.m = config.lvlSplitBuff[0];
            p.mu = config.lvlSplitBuffUnit[0];

            // lvlSplit holds rising level thresholds: each one reached multiplies in its buff, and
            // the first one above the level stops the loop. For example, thresholds {1, 10, 20}
            // and level 15 give lvlSplitBuff[0] * lvlSplitBuff[1].
            for (int i = 1; i < config.lvlSplit.Length; ++i)
            {
                if (lv < config.lvlSplit[i])
                {
                    break;
                }

                p.m *= config.lvlSplitBuff[i];
                p.mu += (int) config.lvlSplitBuffUnit[i];
                while (p.m >= UserDef.BaseRadix)
                {
                    p.m /= UserDef.BaseRadix;
                    ++p.mu;
                }
            }
        }


        /// <summary>
        /// Static field initializers run before any static method, so this array exists when Init
        /// fills it although it is declared later.
        /// </summary>
        private static Property[] properties = new Property[(int) ProType.Max];

        public class Property
        {
            public ProType proType;
            public bool dirtyFlag;

            public double m;
            public MoneyUnitType mu;

            public delegate void delegateUpdate(Property p);

            public delegateUpdate Update;

            public Property()
            {
                // Starts dirty so the first Check computes the value.
                dirtyFlag = true;
                m = 0;
                mu = MoneyUnitType.G;
            }

            public void Check()
            {
                if (dirtyFlag)
                {
                    // A null Update is skipped, but the flag is still cleared.
                    Update?.Invoke(this);
                    dirtyFlag = false;
                }
            }
        }

        /// <summary>
        /// The numeric values are used as building ids and as array indexes, and Max sizes the
        /// array.
        /// </summary>
        public enum ProType
        {
            Map = 0,
            Building3 = 3,
            Building4,
            Building5,
            Building6,
            Building7,
            Building8,
            Building9,
            Building10,
            Building11,
            Max = 12
        }

        public static void GetMoneyAddition(uint bid, ref double out_m, ref MoneyUnitType out_mu)
        {
            int index = (int) bid;
            // bid is used as the array index, so it must be a building id from 3 to 11.
            properties[index].Check();
            UserDef.TwoMoneyMultiply(properties[index].m, properties[index].mu, ref out_m, ref out_mu);
            index = (int) ProType.Map;
            properties[index].Check();
            UserDef.TwoMoneyMultiply(properties[index].m, properties[index].mu, ref out_m, ref out_mu);

            // The same bid is cast to RegionType to pick the region's price card buff. Each buff
            // factor is passed at unit G, so it scales only the mantissa before carrying.
            UserDef.TwoMoneyMultiply(User.GetCardBuffByRedion(CardType.Price, (RegionType)(int)bid), MoneyUnitType.G, ref out_m, ref out_mu);

            UserDef.TwoMoneyMultiply(User.GetAd(), MoneyUnitType.G, ref out_m, ref out_mu);
            UserDef.TwoMoneyMultiply(User.GetRedionOtherBuffById(CardIdType.Sign), MoneyUnitType.G, ref out_m, ref out_mu);
        }

        public static double GetEfficiencyAddition(uint bid) // 效率 工作时间
        {
            return User.GetCardBuffByRedion(CardType.Work, (RegionType)(int)bid) * User.GetBuffAd(BuffType.Efficiency);
        }

        /// <summary>
        /// 升级时间减免 ==倍数
        /// </summary>
        /// <param name="bid"></param>
        public static double GetLvUpReduceAddition(uint bid)
        {
            // Returns 2 minus the buff, e.g. a buff of 1.2 gives 0.8 and a buff of 1 gives 1.
            return 2 - User.GetCardBuffByRedion(CardType.LvUp, (RegionType)(int)bid);
        }

        public static double GetPassengerAddition()
        {
            return User.GetRedionOtherBuffById(CardIdType.Passenger) * User.GetBuffAd(BuffType.Passenger);
        }

        public static float GetEfficiencyAdditionTime()
        {
            return (float)User.GetRedionOtherBuffById(CardIdType.Other36);
        }

        public static float GetHumanSpeedAddition()
        {
            return (float)User.GetRedionOtherBuffById(CardIdType.Other33);
        }

        public static int GetParkingSeatCountAddition()
        {
            return User.GetRedionParkingCardTypeCarSeat();
        }

        public static int GetParkingSeatLevelAddition()
        {
            // Integer division: 13 extra seats give 2 levels.
            return User.GetRedionParkingCardTypeCarSeat() / 6;
        }


        public static void SetPropertyDirty(ProType proType)
        {
            properties[(int) proType].dirtyFlag = true;
        }
    }
}
