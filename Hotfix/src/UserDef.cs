/*
 * Constants and helpers for in-game money, held as a mantissa plus a MoneyUnitType where each unit
 * step is a factor of BaseRadix, 1000. The arithmetic helpers multiply, add, raise to powers and
 * normalize such pairs, carrying values of 1000 or more into the next unit and, in some variants,
 * borrowing back down when below 1. Format helpers turn a pair into text with the unit's enum name
 * appended. Lookup helpers read text and picture rows from the config tables and return
 * placeholders for unknown ids.
 */
using System;
using Hotfix.TABLES;
using UnityEngine;
using System.Collections.Generic;

namespace Hotfix
{
    public static class UserDef
    {
        public static HashSet<string> whiteUsedVideos = new HashSet<string>
        {
            "TouzhirenUI",
            "FreeCarUI",
            "SpeedUpUI",
            "AddBuffUI",
        };
        public const double BaseRadix = 1000;

        public const int BaseUnit = 2;

        /// <summary>
        /// Divisor turning per-mille table values into ratios, e.g. 1500 becomes 1.5.
        /// </summary>
        public const float Qpermillage = 1000f;

        public static class Parking
        {
            public const int configId = 1;
            /// <summary>
            /// configId is 1-based here, so this reads table index 0.
            /// </summary>
            public static config_building Config => config_building.Tabs[configId - 1];
            public const int textConfigId = 1;

            /// <summary>
            /// The counts agree: 48 bike plus 24 car seats make 72, and the ratios 2/3 and 1/3 are
            /// 48/72 and 24/72.
            /// </summary>
            public const int defMaxMapSeatCount = 72;
            public const int maxBikeSeatCount = 48;
            public const int maxCarSeatCount = 24;
            public const int allAdd = 6;
            public const float bikeRatio = 2f / 3f;
            public const float carRatio = 1f / 3f;

            public const int seatEnvCount = 12;
        }

        public static class Checkin
        {
            private const int configId = 1;
            /// <summary>
            /// This indexes Tabs by configId directly, so it reads table index 1, the second row.
            /// </summary>
            public static config_building Config => config_building.Tabs[configId];
        }

        public const int NormalGuideSegCount = 6;

        #region 算法

        /// <summary>
        /// 得到一个钱数，最到单位
        /// </summary>
        /// <param name="pow">指数</param>
        /// <param name="in_m">底数</param>
        /// <param name="out_m">输出钱数</param>
        /// <param name="out_mu">输出单位</param>
        public static void MathPow_UnitG_ConvertMax(uint pow, double in_m, out double out_m, out MoneyUnitType out_mu, double times = 1)
        {
            // Computes times * in_m^pow, dividing by 1000 after each multiplication so the
            // mantissa stays below 1000. For example, pow 2, in_m 50 and times 1 give 50, then
            // 2500, stored as 2.5 one unit above G. With pow 0 the result is times at unit G, not
            // normalized.
            out_mu = MoneyUnitType.G;
            out_m = times;
            if (pow > 0)
            {
                out_mu = MoneyUnitType.G;
                for (int i = 0; i < pow; i++)
                {
                    out_m *= in_m;
                    while (out_m >= BaseRadix)
                    {
                        out_m = out_m / BaseRadix;
                        ++out_mu;
                    }
                }
            }
        }

        /// <summary>
        /// 钱数
        /// </summary>
        /// <param name="in_m">输入数</param>
        /// <param name="out_m">输出钱数</param>
        /// <param name="out_mu">输出单位</param>
        public static void UnitG_ConvertMax(double in_m, out double out_m, out MoneyUnitType out_mu)
        {
            // Divides by 1000 from unit G upward, e.g. 1234567 becomes 1.234567 two units above G;
            // values below 1000 stay as given.
            out_m = in_m;
            out_mu = MoneyUnitType.G;
            while (out_m >= BaseRadix)
            {
                out_m = out_m / BaseRadix;
                ++out_mu;
            }
        }

        /// <summary>
        /// Adds the two units' numeric values, which matches multiplying their scales.
        /// </summary>
        public static MoneyUnitType MergeMoneyUnits(MoneyUnitType in_mu0, MoneyUnitType in_mu1)
        {
            return in_mu0 + (int) in_mu1;
        }


        #region 单位精度转化

        /// <summary>
        /// 两个钱数量相乘
        /// </summary>
        /// <param name="in_m0">第一个数量值</param>
        /// <param name="in_mu0">第一个哪些量类型</param>
        /// <param name="in_m1">第二个数量值</param>
        /// <param name="in_mu1">第二个钱数量类型</param>
        public static void MergeMoneyUnits(double in_m0, MoneyUnitType in_mu0, double in_m1, MoneyUnitType in_mu1,
            out double out_m,
            out MoneyUnitType out_mu)
        {
            // Multiplies the mantissas and adds the units, then carries; e.g. 40 and 50 give 2000,
            // stored as 2 one unit higher.
            out_m = in_m0 * in_m1;
            out_mu = in_mu0 + (int) in_mu1;
            while (out_m >= BaseRadix)
            {
                out_m = out_m / BaseRadix;
                ++out_mu;
            }
        }

        /// <summary>
        /// 统一起来钱数量单位
        /// </summary>
        /// <param name="out_m"></param>
        /// <param name="out_mu"></param>
        public static void MoneyUnitConvertMax(ref double out_m, ref MoneyUnitType out_mu)
        {
            // Normalizes both ways. Below 1 it borrows down while the unit value is above 0, e.g.
            // 0.0005 at unit 2 becomes 0.5 at unit 1, then 500 at unit 0. At unit 0 a value below
            // 1 is left as is.
            if (out_m < 1)
            {
                while (out_mu > 0 && out_m < 1)
                {
                    out_m *= BaseRadix;
                    --out_mu;
                }

                return;
            }

            while (out_m >= BaseRadix)
            {
                out_m = out_m / BaseRadix;
                ++out_mu;
            }
        }

        public static void MoneyUnitConvertMaxII(ref double out_m, ref MoneyUnitType out_mu)
        {
            // Borrows at most one unit when below 1, so 0.0005 at unit 2 only becomes 0.5 at unit
            // 1; at unit 0 the value is raised to 1.
            if (out_m < 1)
            {
                if (out_mu > 0)
                {
                    out_m = out_m * BaseRadix;
                    --out_mu;
                }
                else
                {
                    out_m = 1;
                }

                return;
            }

            if (out_m >= BaseRadix)
            {
                while (out_m >= BaseRadix)
                {
                    out_m = out_m / BaseRadix;
                    ++out_mu;
                }
            }
        }

        public static void LowMoneyUnitConvertMax(ref double out_m, ref MoneyUnitType out_mu)
        {
            // Handles only values below 1, with one borrow or a floor of 1; values of 1000 or more
            // are left as they are.
            if (out_m < 1)
            {
                if (out_mu > 0)
                {
                    out_m = out_m * BaseRadix;
                    --out_mu;
                    return;
                }

                out_m = 1;
            }
        }

        public static void LvUpNeedConvertMax(uint level, float[] AQ, MoneyUnitType in_mu, out double out_m,
            out MoneyUnitType out_mu)
        {
            // AQ[0] is the base amount and AQ[1] a per-mille growth factor applied level-1 times.
            // For example, level 3 with AQ {100, 1500} gives 100*1.5*1.5 = 225 at G, and in_mu is
            // then added to the unit.
            MathPow_UnitG_ConvertMax(level - 1, AQ[1] / Qpermillage, out out_m, out out_mu, AQ[0]);
            out_mu = MergeMoneyUnits(in_mu, out_mu);
        }

        public static void LvUpNeedConvertMax(uint level, int[] AQ, MoneyUnitType in_mu, out double out_m,
            out MoneyUnitType out_mu)
        {
            // Dividing the int by the float constant gives float division, so 1500 still becomes
            // 1.5.
            MathPow_UnitG_ConvertMax(level - 1,  AQ[1] / Qpermillage, out out_m, out out_mu, AQ[0]);
            out_mu = MergeMoneyUnits(in_mu, out_mu);
        }

        public static void LvUpOutputConvertMax(uint level, float[] MN, MoneyUnitType in_mu, out double out_m,
            out MoneyUnitType out_mu)
        {
            // Linear growth: level 4 with MN {10, 5} gives 10 + 3*5 = 25, normalized from G and
            // then offset by in_mu.
            UnitG_ConvertMax(MN[0] + (level - 1) * MN[1], out out_m, out out_mu);
            out_mu = MergeMoneyUnits(in_mu, out_mu);
        }

        public static double LvUpOutput(uint level, float[] MN)
        {
            // Same linear formula with no unit handling.
            return MN[0] + (level - 1) * MN[1];
        }

        #endregion

        #region 精度变字符串

        public static string MoneyString(double in_m, MoneyUnitType in_mu)
        {
            // Carries upward first, so 1500 at unit 0 prints as "1.5" followed by the next unit's
            // enum name; values below 1 are not borrowed down.
            while (in_m >= BaseRadix)
            {
                in_m /= BaseRadix;
                ++in_mu;
            }

            // Unit value 0 prints a whole number with no suffix.
            if (in_mu == 0)
            {
                return $"{in_m.ToString("f0")}";
            }

            return $"{in_m.ToString("f1")}{in_mu}";
        }

        public static string MoneyStringII(double in_m, MoneyUnitType in_mu)
        {
            // Prints the pair as given without carrying, so 1500 at unit 0 shows "1500".
            if (in_mu == 0)
            {
                return $"{in_m.ToString("f0")}";
            }

            return $"{in_m.ToString("f1")}{in_mu}";
        }

        public static string MoneyStringIII(double in_m, MoneyUnitType in_mu)
        {
            if (in_mu == 0)
            {
                return $"{in_m.ToString("f0")}";
            }

            // Whole-number form even at named units, so 1.4 prints as "1" followed by the unit
            // name.
            return $"{in_m.ToString("f0")}{in_mu}";
        }

        public static string MoneyStringIIII(double in_m, MoneyUnitType in_mu)
        {
            if (in_mu == 0)
            {
                // Same layout as MoneyStringII with a leading plus sign.
                return $"+{in_m.ToString("f0")}";
            }

            return $"+{in_m.ToString("f1")}{in_mu}";
        }

        #endregion

        #region 钱数量加减乘除运算

        public static void TwoMoneyAdd(double m, MoneyUnitType mu, ref double out_m, ref MoneyUnitType out_mu)
        {
            // delt is how many units m sits above the total. For example, adding 200 one unit
            // below a total of 5 gives delt -1 and 5 + 0.2 = 5.2; m three or more units smaller is
            // ignored.
            int delt = mu - out_mu;
            //小的多余3个则跳过
            if (delt < -2)
            {
                //小的多余3个则跳过
            }
            else if (delt < 0)
            {
                out_m += m / Math.Pow(BaseRadix, -delt);
            }
            else if (delt == 0)
            {
                out_m += m;
            }
            else if (delt > 2)
            {
                // When m is three or more units larger, the old total is negligible and is
                // replaced outright.
                out_m = m;
                out_mu = mu;
            }
            else
            {
                // delt is 1 or 2 here; e.g. adding 3 one unit above a total of 400 gives 400 +
                // 3000 = 3400, carried below to 3.4 one unit up.
                out_m += m * Math.Pow(BaseRadix, delt);
            }

            //变大判断
            while (out_m >= BaseRadix)
            {
                out_m = out_m / BaseRadix;
                ++out_mu;
            }

            return;
        }

        public static void TwoMoneyMultiply(double m, MoneyUnitType mu, ref double out_m, ref MoneyUnitType out_mu)
        {
            // Multiplies into the total and adds the units, e.g. 20 times 80 is 1600, stored as
            // 1.6 one unit higher. Nothing borrows down, so factors below 1 can leave a mantissa
            // below 1.
            out_m = m * out_m;
            out_mu = mu + (int) out_mu;
            //变大
            while (out_m >= BaseRadix)
            {
                out_m = out_m / BaseRadix;
                ++out_mu;
            }
        }


        #endregion

        #region 配置表信息获取

        public static config_text GetTextByID(uint id)
        {
            // Returns null for unknown ids, while the string getters below return "<id> == null"
            // text instead.
            if (config_text.dicTabs.TryGetValue(id, out var textConfig))
            {
                return textConfig;
            }

            return null;
        }

        public static string GetTextStringByID(uint id)
        {
            if (config_text.dicTabs.TryGetValue(id, out var textConfig))
            {
                return textConfig.text;
            }

            return $"{id} == null";
        }
        
        public static string GetTitleStringByID(uint id)
        {
            if (config_text.dicTabs.TryGetValue(id, out var textConfig))
            {
                return textConfig.title;
            }

            return $"{id} == null";
        }

        public static string GetTextStringByID(int id)
        {
            if (config_text.dicTabs.TryGetValue((uint)id, out var textConfig))
            {
                return textConfig.text;
            }

            return $"{id} == null";
        }

        public static string GetTextStringByIDParseN(uint id)
        {
            if (config_text.dicTabs.TryGetValue(id, out var textConfig))
            {
                // Turns the two-character backslash-n sequence stored in the table into a real
                // newline.
                return textConfig.text.Replace("\\n", "\n");
            }

            return $"{id} == null";
        }

        public static config_picture GetPictureByID(int id)
        {
            if (config_picture.dicTabs.TryGetValue((uint)id, out var pictureConfig))
            {
                return pictureConfig;
            }

            return null;
        }

        #endregion

        #region 图片相关

        public static string GetLargePictureByID(int id)
        {
            if (config_picture.dicTabs.TryGetValue((uint)id, out var pictureConfig))
            {
                return pictureConfig.largePicture;
            }

            // Unknown ids fall back to the picture name "default".
            return "default";
        }

        public static string GetSmallPictureByID(int id)
        {
            if (config_picture.dicTabs.TryGetValue((uint)id, out var pictureConfig))
            {
                return pictureConfig.smallPicture;
            }

            return "default";
        }

        public static Sprite GetLargeSpriteByID(int id)
        {
            if (config_picture.dicTabs.TryGetValue((uint)id, out var pictureConfig))
            {
                // Found and missing ids both resolve through the "SpriteAtlasIcons" atlas, the
                // missing ones under the name "default".
                return SpriteAtlasManager.GetSprite(pictureConfig.largePicture, "SpriteAtlasIcons");
            }

            return SpriteAtlasManager.GetSprite("default", "SpriteAtlasIcons");
        }

        #endregion

        #region 钱相关

        public static bool IsM0BigerM1(double m0, MoneyUnitType mu0, double m1, MoneyUnitType mu1)
        {
            // Compares units before mantissas, so both pairs must be normalized below 1000: 999 at
            // one unit loses to 1 at the next. Equal pairs return false.
            if (mu0 > mu1)
            {
                return true;
            }

            if (mu0 < mu1)
            {
                return false;
            }

            return m0 > m1;
        }

        #endregion

        #endregion
    }
}
