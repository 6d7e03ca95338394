/*
 * Drives the reception panel. It shows one row per hired receptionist, placed at a fixed height by
 * receptionist id, followed by an add row while more can be hired. _Start builds the rows from
 * user data, then UpdateScrollItems sets each row's upgrade or max state, the add price and the
 * content height, and UpdateAllEfficiency sums the per-row efficiency. Hiring and upgrading go
 * through the user data object and then refresh the rows, the building, the main canvas output and
 * tasks. Messages about money, queues and efficiency buffs refresh the matching parts, and each
 * ScrollItem ties a row's widgets to the receptionist it shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Hotfix
{
    //前台界面
    public class CheckinUI : AnimateUIBase
    {
        Text allReceptionistCount;      //前台人数
        Text allEfficiency;             //前台效率
        RectTransform RTFLvUpTemp;      //等级模版
        /// <summary>
        /// Height of one receptionist row, read from the template.
        /// </summary>
        float itemHeight;
        /// <summary>
        /// Row height plus the shared UI spacing; rows and the add row are stacked at multiples of
        /// it.
        /// </summary>
        float itemFullHeight;
        /// <summary>
        /// Rows in creation order; a row's position here equals its idx and is also used as the
        /// seat index for queue counts.
        /// </summary>
        List<ScrollItem> scrollItems;

        RectTransform content;
        RectTransform RTFItemAdd;       //添加前台item
        /// <summary>
        /// Height of the add row, added below the receptionist rows when content is sized.
        /// </summary>
        float offset_y;
        SpriteSwapButton Add;           //添加按钮
        Text addReceptionistCost;       //添加按钮价格

        /// <summary>
        /// Gives the base class the check-in building's look-at position.
        /// </summary>
        protected override Vector3 lookAtBuildingPosition
        {
            get
            {
                return BuildingManager.checkinBuilding.lookAtPosition;
            }
        }

        //类别
        class ScrollItem
        {
            public int idx;                         //索引
            public LongClickSSButton LvUp;          //升级按钮          
            public GameObject LvMax;                //等级上限提示           
            public Text level;                      //等级           
            public Text text_efficiency;            //效率Text
            /// <summary>
            /// Last computed output of this row, summed by UpdateAllEfficiency.
            /// </summary>
            public double efficiency;            //效率数值      
            public Text waitting;                   //排队人数
            public Text need;                       //需要资金           
            public UserData.Receptionist receptionist;  //对应服务器数据
        }

        protected override void _Start()
        {
            scrollItems = new List<ScrollItem>();
            transform.Find("Name").GetComponent<Text>().text = UserDef.Checkin.Config.name;
            transform.Find("TopItem/Renshu").GetComponent<Text>().text = UserDef.GetTextStringByID(10302);
            transform.Find("TopItem/Frame/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(10303);
            allReceptionistCount = transform.Find("TopItem/Renshu/Value").GetComponent<Text>();
            allEfficiency = transform.Find("TopItem/Frame/Value").GetComponent<Text>();
            transform.Find("TopItem/Desc").GetComponent<Text>().text = UserDef.GetTextByID(10301).text + "\n" + UserDef.GetTextByID(10302).text;

            content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();

            RTFItemAdd = content.Find("ItemAdd").GetComponent<RectTransform>();
            RTFItemAdd.Find("Desc").GetComponent<Text>().text = UserDef.GetTextStringByID(10316);

            Add = RTFItemAdd.Find("Add").GetComponent<SpriteSwapButton>();
            Add.transform.Find("Name").GetComponent<Text>().text = UserDef.GetTextStringByID(10314);
            Add.onClick.AddListener(() => { OnAddReceptionist(); });
            addReceptionistCost = Add.transform.Find("Price").GetComponent<Text>();

            offset_y = RTFItemAdd.sizeDelta.y;

            RTFItemAdd.Find("BName").GetComponent<Text>().text = UserDef.GetTextStringByID(10315);
            RTFLvUpTemp = content.Find("ItemLvUpTemp").GetComponent<RectTransform>();
            itemHeight = RTFLvUpTemp.sizeDelta.y;
            // With a height of 120 and a spacing of 10, each slot takes 130.
            itemFullHeight = itemHeight + Main.UIItemSpace;
            List<UserData.Receptionist> receptionistsInfo = UserDataHelper.User.receptionists;
            for (int i = 0; i < receptionistsInfo.Count; i++)
            {
                AddReceptionistItem(receptionistsInfo[i]);
            }
            // The template is hidden only after the initial rows are cloned; UpdateScrollItems and
            // UpdateAllEfficiency then run once for all of them.
            RTFLvUpTemp.gameObject.SetActive(false);
            UpdateScrollItems();
            UpdateAllEfficiency();
        }

        private void OnEnable()
        {
            UpdateScrollItems();
        }

        //添加前台
        void AddReceptionistItem(UserData.Receptionist r, bool updated = false)
        {
            TABLES.config_building building = UserDef.Checkin.Config;
            RectTransform rtfItem = Instantiate(RTFLvUpTemp);
            // Later hires clone the template while it is inactive, so each clone must be activated
            // explicitly.
            rtfItem.gameObject.SetActive(true);
            rtfItem.SetParent(content, false);
            rtfItem.sizeDelta = new Vector2(rtfItem.sizeDelta.x, itemHeight);
            // Position comes from the receptionist id, not the list position: with a 130 slot, id
            // 2 sits at y = -260.
            rtfItem.anchoredPosition = new Vector2(0, -itemFullHeight * r.id);
            // Shows the hired count over capacity, where capacity is one more than the number of
            // hire prices; 3 prices give 3/4.
            allReceptionistCount.text = $"{UserDataHelper.User.receptionists.Count}/{building.positionNeed.Length + 1}";
            // Portrait ids start at 14001 for receptionist id 0.
            rtfItem.Find("Logo").GetComponent<Image>().sprite = UserDef.GetLargeSpriteByID(14001 + (int)r.id);  //顶替图片为: 前台1配置,2.....
            // Names and badge numbers are 1-based, so id 0 shows as 1.
            rtfItem.Find("BName").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(10304), r.id + 1);
            rtfItem.Find("Efficiency").GetComponent<Text>().text = UserDef.GetTextStringByID(10311);
            rtfItem.Find("Waitting").GetComponent<Text>().text = UserDef.GetTextStringByID(10312);
            rtfItem.Find("LvUp/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(10313);
            rtfItem.Find("Logo/Num/Text").GetComponent<Text>().text = (r.id + 1).ToString();

            LongClickSSButton LvUp = rtfItem.Find("LvUp").GetComponent<LongClickSSButton>();
            ScrollItem sitem = new ScrollItem
            {
                idx = scrollItems.Count,
                LvUp = LvUp,
                LvMax = rtfItem.Find("LvMax").gameObject,
                level = rtfItem.Find("Logo/Level").GetComponent<Text>(),
                efficiency = 0,
                text_efficiency = rtfItem.Find("Efficiency/Value").GetComponent<Text>(),
                waitting = rtfItem.Find("Waitting/Value").GetComponent<Text>(),
                need = LvUp.transform.Find("Price").GetComponent<Text>(),
                receptionist = r
            };
            // Queue text starts at 0 until a ChecinChangeQueue message for this seat arrives.
            sitem.waitting.text = "0";
            scrollItems.Add(sitem);

            // The lambda captures this row's ScrollItem, so each button upgrades its own
            // receptionist.
            LvUp.onLongClick.AddListener(() => { OnLvUp(sitem); });
            UpdateEfficiency(sitem);
            // Only hires made at runtime refresh the rows here; _Start refreshes once after
            // building all rows.
            if (updated)
            {
                UpdateScrollItems();
            }
        }

        //添加前台
        void OnAddReceptionist()
        {
            // A null result means no receptionist was added, and nothing is refreshed.
            UserData.Receptionist r = UserDataHelper.User.AddReceptionist();
            if (r != null)
            {
                AddReceptionistItem(r, true);
                BuildingManager.checkinBuilding.UpdateSeatsCount(true);
                UpdateAllEfficiency();
                Main.UpdateMainCanvasOutput();
                InstanceMonoBase<TaskManager>.Instance.CheckTask(4);
            }
        }

        //前台升级
        void OnLvUp(ScrollItem sitem)
        {
            TABLES.config_building building = UserDef.Checkin.Config;
            // Stops when output at the current level already reaches efficMax, the same test
            // UpdateScrollItems uses to show LvMax.
            if (building.efficMax <= UserDef.LvUpOutput(sitem.receptionist.level, building.efficImp[(int)sitem.receptionist.id]))
            {
                return;
            }
            // The false flag performs the upgrade, and a result of 1 counts as success.
            // UpdateScrollItems calls the same method with true and uses its result only to color
            // the button.
            int ret = UserDataHelper.User.LvUpReceptionist(sitem.receptionist, building, false);
            if (ret == 1) //成功
            { 
                BuildingManager.PlayAddLvEffect(building.id);//升级特效
                UpdateEfficiency(sitem);
                UpdateAllEfficiency();
                Main.UpdateMainCanvasOutput();
                InstanceMonoBase<TaskManager>.Instance.CheckTask(2);
            }
        }

        //更新ScrollItmes
        void UpdateScrollItems()
        {
            // Nothing to do before _Start has built any rows, for example when OnEnable fires
            // first.
            if (scrollItems == null || scrollItems.Count == 0)
            {
                return;
            }
            TABLES.config_building building = UserDef.Checkin.Config;
            //已经存在的前台状态
            for (int i = 0; i < scrollItems.Count; i++)
            {
                ScrollItem sitem = scrollItems[i];
                // Below the cap the upgrade button shows and is colored usable when the trial call
                // returns 1; at the cap LvMax replaces it.
                if (building.efficMax > UserDef.LvUpOutput(sitem.receptionist.level, building.efficImp[(int)sitem.receptionist.id]))
                {
                    sitem.LvUp.gameObject.SetActive(true);
                    sitem.LvMax.SetActive(false);
                    sitem.LvUp.interactableColor = UserDataHelper.User.LvUpReceptionist(sitem.receptionist, building, true) == 1;
                }
                else
                {
                    sitem.LvUp.gameObject.SetActive(false);
                    sitem.LvMax.SetActive(true);
                }
            }

            //可添加前台状态
            if (building.positionNeed.Length + 1 > scrollItems.Count)
            {
                addReceptionistCost.text = UserDef.MoneyString(building.positionNeed[scrollItems.Count - 1], building.positionNeedUnit[scrollItems.Count - 1]);
                Add.interactableColor = UserDataHelper.User.CheckAddReceptionist(building) == 1;
                RTFItemAdd.anchoredPosition = new Vector2(RTFItemAdd.anchoredPosition.x, -scrollItems.Count * itemFullHeight);
                content.sizeDelta = new Vector2(content.sizeDelta.x, itemFullHeight * scrollItems.Count + offset_y);
            }
            else
            {
                // At capacity the add row is destroyed once and the field cleared, so later calls
                // skip this. The content height then uses Count - 1 slots plus the add-row height.
                if (RTFItemAdd)
                {
                    GameObject.Destroy(RTFItemAdd.gameObject);  //删掉无用的GameObject
                    RTFItemAdd = null;
                }
                content.sizeDelta = new Vector2(content.sizeDelta.x, itemFullHeight * (scrollItems.Count - 1) + offset_y);
            }
        }

        //更新单个item的效率值
        void UpdateEfficiency(ScrollItem sitem)
        {
            TABLES.config_building building = UserDef.Checkin.Config;
            sitem.level.text = string.Format("Lv{0}", sitem.receptionist.level);
            // Output for this level and seat factor is multiplied by the building's efficiency
            // bonus; output 10 with a bonus of 1.5 shows 15.0.
            sitem.efficiency = UserDef.LvUpOutput(sitem.receptionist.level, building.efficImp[(int)sitem.receptionist.id]) * UserProperty.GetEfficiencyAddition(building.id);
            sitem.text_efficiency.text = string.Format("{0:f1}{1}", sitem.efficiency, UserDef.GetTextStringByID(13415));
            // The upgrade cost is converted to a value and a money unit for display.
            UserDef.LvUpNeedConvertMax(sitem.receptionist.level, building.efficImpNeed[(int)sitem.receptionist.id], building.efficImpNeedUnit[(int)sitem.receptionist.id], out double needValue, out MoneyUnitType moneyType);
            sitem.need.text = UserDef.MoneyString(needValue, moneyType);
        }

        //更新全部item的效率值
        void UpdateAllEfficiency()
        {
            double total = 0;
            for (int i = 0; i < scrollItems.Count; i++)
                total += scrollItems[i].efficiency;
            // The total is formatted with one decimal.
            allEfficiency.text = string.Format("{0:f1}/分", total);
        }

        //更新前台排队
        void UpdateQueuedHumanCount(int idx)
        {
            if (scrollItems == null)
            {
                return;
            }
            // idx is both the row's list position and the seat index passed to the building.
            scrollItems[idx].waitting.text = BuildingManager.checkinBuilding.GetSeatQueuedHumanCount(idx).ToString();
        }

        public override void OnReceiveMessage(UIMsgType msgType, int state)
        {
            switch (msgType)
            {
                case UIMsgType.ChangeMoney: //钱数目发生变化
                    UpdateScrollItems();        //升级按钮状态发生变化
                    break;
                case UIMsgType.ChecinChangeQueue:   //计算前台排队人数
                    {
                        // Negative states name no seat and are ignored.
                        if (state >= 0)
                        {
                            UpdateQueuedHumanCount(state);
                        }
                    }
                    break;
                case UIMsgType.Buff_Efficiency: //增益卡等级变化
                    if (scrollItems == null)
                    {
                        return;
                    }
                    for (int i = 0; i < scrollItems.Count; i++)
                    {
                        // A buff change alters every row's multiplier, so all rows and then the
                        // total are recomputed.
                        UpdateEfficiency(scrollItems[i]);
                    }
                    UpdateAllEfficiency();
                    break;
            }
        }
    }
}
