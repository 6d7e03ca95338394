/*
 * Runs the parking building panel with two upgrade tracks: seat level at index 0 and efficiency at
 * index 1. _Start fills the static text, hooks each panel's long-click upgrade button to OnLvUp
 * with its index, and stores the panel controls in parkingItems. OnLvUp reads building info 1u,
 * prices the upgrade from the current level through LvUpNeedConvertMax, and raises level or
 * efficiency only when ReduceMoney succeeds. After that it refreshes the panels and checks tasks.
 * Both panels refresh on enable and on a ChangeMoney message with a positive state; a
 * Buff_Passenger message refreshes only the efficiency panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Hotfix
{
    public class ParkingUI : AnimateUIBase
    {
        /// <summary>
        /// Holds one panel's controls. The efficiency panel leaves LvValue unset, and only the
        /// seat-count update reads it.
        /// </summary>
        class ParkingItem
        {
            public LongClickSSButton LvUp;
            public Text LvNeed;
            public GameObject LvMax;
            public Text Lv;
            public Text LvValue;
            public Text statValue;
        }
        private ParkingItem[] parkingItems;

        protected override void _Start()
        {
            // Index 0 is NumPanel and index 1 is EfficiencyPanel, matching the argument that each
            // button passes to OnLvUp.
            parkingItems = new ParkingItem[2];

            //基础
            transform.Find("TopItem/TitleDesc").GetComponent<Text>().text = UserDef.GetTextByID(10201).text;
            transform.Find("Name").GetComponent<Text>().text = UserDef.Parking.Config.name;

            //数量
            var panel = transform.Find("NumPanel");
            panel.Find("TitleText").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(10202), 6);
            panel.Find("LvValue").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(10204), 6);
            panel.Find("LeftSeat").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(10205), 6);
            var btn = panel.Find("LvUp").GetComponent<LongClickSSButton>();
            // The seat upgrade fires from the button's onLongClick event, not from a plain click.
            btn.onLongClick.AddListener(delegate () { OnLvUp(0); });
            btn.transform.Find("Name").GetComponent<Text>().text = UserDef.GetTextStringByID(13407);
            parkingItems[0] = new ParkingItem
            {
                LvUp = btn,
                LvNeed = btn.transform.Find("Price").GetComponent<Text>(),
                LvMax = panel.Find("LvMax").gameObject,
                Lv = panel.Find("Logo/Level").GetComponent<Text>(),
                LvValue = panel.Find("LvValue/Text").GetComponent<Text>(),
                statValue = panel.Find("LeftSeat/Text").GetComponent<Text>(),
            };

            //效率
            var panel2 = transform.Find("EfficiencyPanel");
            panel2.Find("TitleText").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(10206), 6);
            panel2.Find("Customs").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(10208), 6);
            btn = panel2.Find("LvUp").GetComponent<LongClickSSButton>();
            btn.onLongClick.AddListener(delegate () { OnLvUp(1); });
            btn.transform.Find("Name").GetComponent<Text>().text = UserDef.GetTextStringByID(13407);
            parkingItems[1] = new ParkingItem
            {
                LvUp = btn,
                LvNeed = btn.transform.Find("Price").GetComponent<Text>(),
                LvMax = panel2.Find("LvMax").gameObject,
                Lv = panel2.Find("Logo/Level").GetComponent<Text>(),
                statValue = panel2.Find("Customs/Text").GetComponent<Text>(),
            };

            UpdateStatus();
        }

        void OnEnable()
        {
            UpdateStatus();
        }

        public override void ClosePanel()
        {
            base.ClosePanel();
        }

        void OnLvUp(int idx)
        {
            var info = UserDataHelper.User.GetBuildingInfo(1u);
            var conf = UserDef.Parking.Config;
            if (idx == 0)
            {
                // The cost is computed from the level before the increment, with the same call
                // that UpdateStatus_NumPanel uses, so the charge matches the displayed price.
                UserDef.LvUpNeedConvertMax(info.level, conf.lvlupNeed, conf.lvlupNeedUnit, out double cost, out MoneyUnitType unit);
                if (UserDataHelper.User.ReduceMoney(cost, unit, true))
                {
                    BuildingManager.PlayAddLvEffect(conf.id);
                    info.level++;
                    // The seat message is sent after the level rises, so the building sees the new
                    // level.
                    BuildingManager.SendMessage(1u, BuildingMsgType.AddParkingSeat, 0);
                    UpdateStatus();
                    TaskManager.Instance.CheckTask(2u);
                }
            }
            else
            {
                // The efficiency cost uses only the first entries of efficImpNeed and
                // efficImpNeedUnit.
                UserDef.LvUpNeedConvertMax(info.efficiency, conf.efficImpNeed[0], conf.efficImpNeedUnit[0], out double cost, out MoneyUnitType unit);
                if (UserDataHelper.User.ReduceMoney(cost, unit, true))
                {
                    info.efficiency++;
                    UpdateStatus();
                    // Efficiency feeds the main canvas output, so it is refreshed here; the seat
                    // branch does not do this.
                    Main.UpdateMainCanvasOutput();
                    TaskManager.Instance.CheckTask(3u);
                }
            }
        }

        void UpdateStatus()
        {
            UpdateStatus_NumPanel();
            UpdateStatus_EfficiencyPanel();
        }
        void UpdateStatus_NumPanel()
        {
            if (parkingItems == null) return;
            var conf = UserDef.Parking.Config;
            var info = UserDataHelper.User.GetBuildingInfo(1u);
            var parkingItem = parkingItems[0];
            parkingItem.Lv.text = string.Format("Lv{0}", info.level);
            parkingItem.LvValue.text = UserDataHelper.User.GetParkingBuildingSeatCount().ToString();

            // If the parking building is absent or not yet initialised, the left-seat field is set
            // to an empty string.
            if (BuildingManager.parkingBuilding && BuildingManager.parkingBuilding.inited)
            {
                parkingItem.statValue.text = string.Format("{0}", BuildingManager.parkingBuilding.allLeftSeatCount);
            }
            else
            {
                parkingItem.statValue.text = string.Format("{0}", "");
            }
            // The maximum level is the last entry of lvlSplit; e.g. {10, 20, 30} gives 30, at
            // which the button is swapped for the LvMax marker.
            var maxLevel = conf.lvlSplit[conf.lvlSplit.Length - 1];
            if (info.level == maxLevel)
            {
                parkingItem.LvUp.gameObject.SetActive(false);
                parkingItem.LvMax.SetActive(true);
            }
            else
            {
                parkingItem.LvUp.gameObject.SetActive(true);
                parkingItem.LvMax.SetActive(false);
                UserDef.LvUpNeedConvertMax(info.level, conf.lvlupNeed, conf.lvlupNeedUnit, out double cost, out MoneyUnitType unit);
                parkingItem.LvNeed.text = UserDef.MoneyString(cost, unit);
                parkingItem.LvUp.interactableColor = UserDataHelper.User.CheckMoney(cost, unit);
            }
        }
        void UpdateStatus_EfficiencyPanel()
        {
            if (parkingItems == null) return;
            var conf = UserDef.Parking.Config;
            var info = UserDataHelper.User.GetBuildingInfo(1u);
            var parkingItem = parkingItems[1];
            parkingItem.Lv.text = string.Format("Lv{0}", info.efficiency);

            float baseEff = UserDataHelper.User.GetParkingBuildingEfficiency();
            var buffValue = (float)UserProperty.GetPassengerAddition();
            // The shown value is base efficiency times the passenger addition with one decimal,
            // followed by text 13415; e.g. 2.5 * 1.2 shows "3.0".
            parkingItem.statValue.text = string.Format("{0:f1}{1}", baseEff * buffValue, UserDef.GetTextStringByID(13415));

            // The max check compares the unbuffed base efficiency with efficMax, so a buff never
            // hides the upgrade button.
            if (baseEff >= conf.efficMax)
            {
                parkingItem.LvUp.gameObject.SetActive(false);
                parkingItem.LvMax.SetActive(true);
            }
            else
            {
                parkingItem.LvUp.gameObject.SetActive(true);
                parkingItem.LvMax.SetActive(false);
                UserDef.LvUpNeedConvertMax(info.efficiency, conf.efficImpNeed[0], conf.efficImpNeedUnit[0], out double cost, out MoneyUnitType unit);
                parkingItem.LvNeed.text = UserDef.MoneyString(cost, unit);
                parkingItem.LvUp.interactableColor = UserDataHelper.User.CheckMoney(cost, unit);
            }
        }

        public override void OnReceiveMessage(UIMsgType msgType, int state)
        {
            if (msgType == UIMsgType.ChangeMoney)
            {
                if (state > 0)
                {
                    UpdateStatus();
                }
            }
            else
            {
                // The passenger buff affects only the efficiency figure, so only that panel is
                // refreshed.
                if (msgType == UIMsgType.Buff_Passenger)
                {
                    UpdateStatus_EfficiencyPanel();
                }
            }
        }

        /// <summary>
        /// Supplies the base panel with the parking building's look-at point.
        /// </summary>
        protected override Vector3 lookAtBuildingPosition
        {
            get
            {
                return BuildingManager.parkingBuilding.lookAtPosition;
            }
        }
    }
}
