/*
 * On iOS, maps each building id to one configured level. When CheckCommnet sees that building at
 * exactly that level, it calls UnityCalliOS.GoToCommnet.
 */
using Hotfix;
using Hotfix.TABLES;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class iOSCommnetManager
    {
        private static Dictionary<int, uint> buildingLvs = new Dictionary<int, uint>();



        public static void Init()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
                return;

            for (int i = 0; i < config_commnet.Tabs.Length; i++)
            {
                // Dictionary.Add throws on a repeated building, so each building may appear once
                // in the table and Init must run only once.
                buildingLvs.Add(config_commnet.Tabs[i].building, (uint)config_commnet.Tabs[i].level);
            }
        }

        public static void CheckCommnet(int bid, uint clv)
        {
            if (buildingLvs.TryGetValue(bid, out uint level) && clv == level)
            {
                Debug.Log($"开始ios评星 bid={bid} clv={clv}");
                UnityCalliOS.GoToCommnet();
            }
        }
    }
}
