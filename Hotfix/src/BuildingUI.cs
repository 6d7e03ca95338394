/*
 * Shows one common building at a time, lets the player page between buildings and buy three kinds
 * of upgrade for it: level, seat and efficiency. The static currSelectedIdx holds the selection.
 * The config table row is currSelectedIdx + pageIdxsStart, and the building id is one more than
 * that. _Start binds the UI parts and listeners and then calls UpdateItems, which redraws the
 * whole panel. UpdateItems also asks each upgrade call, with its flag set to true, for a status
 * code and price text. OnLvUp calls the same upgrade with the flag false and, on a result of 1,
 * redraws with addLvUpSecc set. OnReceiveMessage refreshes all or part of the panel when money,
 * queue or buff messages arrive.
 */
using System.Collections.Generic;
using DG.Tweening;
using Hotfix.TABLES;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix
{
    public class BuildingUI : AnimateUIBase
    {
        /// <summary>
        /// Widgets of one upgrade row; the three rows are indexed 0 level, 1 seat, 2 efficiency,
        /// matching fitemnames and the idx passed to OnLvUp.
        /// </summary>
        private class UpItem
        {
            public SpriteSwapButton Btn;
            public GameObject LvMax;
            /// <summary>
            /// lv is bound only for the efficiency row (index 2) and stays null for the other two.
            /// </summary>
            public Text name, desc, cost, lv;
            /// <summary>
            /// Desc text colour read once at setup, so a pulse that was cut short can still restore
            /// the real colour.
            /// </summary>
            public Color descColor;
        }

        private Image Icon;
        private Text Name, Desc;
        private Slider LvSlider;
        private Text LvCurr, LvMax;
        private Text NextTimes;
        private Text profitValue;//资源的效益
        /// <summary>
        /// Two values: [0] the building's output, [1] its queued human count, which ChangeQueue
        /// messages update on their own.
        /// </summary>
        private Text[] showItems; //头顶显示的属性

        private RectTransform pageContent, pageIdxTemp;
        /// <summary>
        /// Page indicator dots; the template itself is the first entry, so the list holds one dot
        /// per pageable building.
        /// </summary>
        private List<RectTransform> pageIdxs;
        private RectTransform pageSelected;
        /// <summary>
        /// Count of leading entries in the user's building list that this panel never pages to;
        /// config row = selection + this.
        /// </summary>
        public const int pageIdxsStart = 2;
        public static int currSelectedIdx; //0 is loungue

        private UpItem[] upItems;
        private string[] fitemnames;

        private Transform Info;
        private RectTransform RTFtemp_Info, infoContent;
        private Button infoBtn, hideInfoBtn;
        private List<RectTransform> infoList;

        private GameObject[] seatImgs, noSeatImgs;

        private Text MainTitle;
        private ParticleSystem _levelUpSliderEffect;
        /// <summary>
        /// Created on first use at the slider fill's EffectPoint, so the slider must already be
        /// bound when this is first read.
        /// </summary>
        private ParticleSystem levelUpSliderEffect
        {
            get
            {
                if(!_levelUpSliderEffect)
                {
                    _levelUpSliderEffect = EffectManager.CreateUIEffect("L6_ExplosionNovaBlue", LvSlider.transform.Find("Fill Area/Fill/EffectPoint"));
                }
                return _levelUpSliderEffect;
            }
        }

        /// <summary>
        /// Number of pageable buildings; with seven building infos this is 5 and currSelectedIdx
        /// ranges 0..4.
        /// </summary>
        private int realBuildingCount { get { return UserDataHelper.User.buildingInfos.Count - pageIdxsStart; } }
        /// <summary>
        /// Building id here is currSelectedIdx + 1 + pageIdxsStart, the same id used by the other
        /// methods.
        /// </summary>
        protected override Vector3 lookAtBuildingPosition { get { return BuildingManager.GetBuildingLookAtPostion((uint)(currSelectedIdx + 1 + pageIdxsStart)); } }

        /// <summary>
        /// Milestone index and config row from the previous refresh; the icon animates only when
        /// the same building's index has grown.
        /// </summary>
        int lastLvIdx;
        int lastCongigId;
        /// <summary>
        /// Profit value and unit from the previous refresh, compared after a successful upgrade to
        /// decide whether to flash the profit text.
        /// </summary>
        double last_my_min_efficiency;
        MoneyUnitType last_my_min_mu;
        protected override void _Start()
        {
            // Child object names of the three upgrade rows; their order fixes which upgrade each
            // index means.
            fitemnames = new string[] { "LvUpItem", "AddItem" ,"EfficiencyItem"};
            this.upItems = new UpItem[this.fitemnames.Length];

            infoList = new List<RectTransform>();

            MainTitle = transform.Find("MainTitle").GetComponent<Text>();

            Icon = transform.Find("TopItem/Left/Icon").GetComponent<Image>();
            Name = transform.Find("TopItem/Left/Name").GetComponent<Text>();
            Desc = transform.Find("TopItem/Left/Desc").GetComponent<Text>();
            LvSlider = transform.Find("TopItem/LvValue").GetComponent<Slider>();
            LvCurr = LvSlider.transform.Find("LvCurr").GetComponent<Text>();
            LvMax = LvSlider.transform.Find("LvMax").GetComponent<Text>();
            NextTimes = transform.Find("TopItem/LvValue/value").GetComponent<Text>();
            profitValue = transform.Find("profitBg/profit/Value").GetComponent<Text>();

            pageContent = transform.Find("Pages").GetComponent<RectTransform>();
            pageIdxTemp = pageContent.Find("Idx").GetComponent<RectTransform>();
            pageSelected = pageContent.Find("Selected").GetComponent<RectTransform>();
            pageIdxs = new List<RectTransform>();
            pageIdxs.Add(pageIdxTemp);

            Info = transform.Find("Info");
            infoContent = Info.Find("bg/ScrollInfo/Viewport/Content").GetComponent<RectTransform>();
            RTFtemp_Info = Info.Find("Item").GetComponent<RectTransform>();
            infoBtn = transform.Find("TopItem/LvValue/infoImg/infoBtn").GetComponent<Button>();
            infoBtn.onClick.AddListener(() => { InfoClick(); });
            hideInfoBtn = Info.Find("HideInfoBtn").GetComponent<Button>();
            hideInfoBtn.onClick.AddListener(() => { HideInfoClick(); });

            this.showItems = new Text[2];
            for (int i = 0; i < this.showItems.Length; i++)
            {
                // Binds the value texts of "Item (0)" and "Item (1)" under the items panel.
                this.showItems[i] = transform.Find(string.Format("TopItem/ItemsPanel/Item ({0})/Value", i)).GetComponent<Text>();
            }
            showItems[0].transform.parent.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13403);
            showItems[1].transform.parent.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13405);

            transform.Find("TopItem/LvValue/Next").GetComponent<Text>().text = UserDef.GetTextStringByID(13402);
            transform.Find("profitBg/profit/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11404);

            this.upItems = new UpItem[this.fitemnames.Length];
            for (int i = 0; i < this.fitemnames.Length; i++)
            {
                Transform sfather = transform.Find(fitemnames[i]);
                var lvUpBtn = sfather.Find("LvUp").GetComponent<SpriteSwapButton>();
                // Each row's button label takes a localized text whose ID is 13407 plus the row
                // index.
                lvUpBtn.transform.Find("Text (1)").GetComponent<Text>().text = UserDef.GetTextByID((uint)(13407 + i)).text;
                // The level row keeps its name and desc under "bg" while the other rows use
                // different paths; only the efficiency row has a level label.
                upItems[i] = new UpItem()
                {
                    Btn = lvUpBtn,
                    LvMax = sfather.Find("LvMax").gameObject,
                    name = i == 0 ? sfather.Find("bg/Name").GetComponent<Text>() : sfather.Find("Name").GetComponent<Text>(),
                    desc = i == 0 ? sfather.Find("bg/Desc").GetComponent<Text>() : sfather.Find("Image/Desc").GetComponent<Text>(),
                    cost = lvUpBtn.transform.Find("Price").GetComponent<Text>(),
                    lv = i == 2 ? sfather.Find("Image/LvBG/Level").GetComponent<Text>() : null
                };
                upItems[i].descColor = upItems[i].desc.color;

                //添加长按按钮脚本的点击监听
                int idx = i;
                // A button with a long-click component fires on that event instead of onClick, so
                // only one listener is registered per button.
                if(lvUpBtn.GetComponent<LongClickSSButton>())
                {
                    lvUpBtn.GetComponent<LongClickSSButton>().onLongClick.AddListener(() => { OnLvUp(idx); });
                }
                else
                {
                    lvUpBtn.onClick.AddListener(() => { OnLvUp(idx); });
                }
            }

            transform.Find("PreBtn").GetComponent<Button>().onClick.AddListener(() => { OnPre(); });
            transform.Find("NextBtn").GetComponent<Button>().onClick.AddListener(() => { OnNext(); });

            Transform sAddItem = transform.Find("AddItem");
            // Five seat slots, each with a filled and an empty image that UpdateItems toggles
            // against the seat count.
            this.seatImgs = new GameObject[5];
            noSeatImgs = new GameObject[seatImgs.Length];
            for(int i = 0; i < this.seatImgs.Length; i++)
            {
                seatImgs[i] = sAddItem.Find(string.Format("Seat ({0})", i)).gameObject;
                noSeatImgs[i] = sAddItem.Find(string.Format("NoSeat ({0})", i)).gameObject;
            }

            // -1 makes the first UpdateItems set the icon directly instead of running the
            // milestone animation.
            lastLvIdx = -1;
            lastCongigId = -1;
            UpdateItems();
        }

        /// <summary>
        /// Can run before _Start has bound anything; UpdateItems returns early in that case because
        /// showItems is still null.
        /// </summary>
        private void OnEnable()
        {
            UpdateItems();
        }
        public void HideInfoClick()
        {
            Info.gameObject.SetActive(false);
        }
        private void InfoClick()
        {
            // Milestone list popup for the selected building, built from the config's lvlSplit
            // thresholds and reusing rows from infoList.
            int configid = currSelectedIdx + pageIdxsStart;
            var buildingInfo = UserDataHelper.User.GetBuildingInfo((uint)(configid + 1));
            config_building config = config_building.Tabs[configid];
            int nextLv = -1;
            for (int i = 0; i < config.lvlSplit.Length; i++)
            {
                RectTransform addObj;
                if(infoList.Count > i)
                {
                    addObj = infoList[i];
                }
                else
                {
                    addObj = Object.Instantiate(RTFtemp_Info);
                    addObj.SetParent(infoContent, false);
                    infoList.Add(addObj);
                }
                // Reached milestones lose their lock; the first unreached one becomes the "next
                // level" shown in the title. A pooled row may come from another building, so its
                // lock, line and the row itself are shown again first.
                addObj.gameObject.SetActive(true);
                addObj.Find("Lock").gameObject.SetActive(true);
                addObj.Find("Line").gameObject.SetActive(true);
                if(buildingInfo.level >= config.lvlSplit[i])
                {
                    addObj.Find("Lock").gameObject.SetActive(false);
                }
                else if(nextLv < 0)
                {
                    nextLv = config.lvlSplit[i];
                }
                // Each milestone row shows its own picture, offset from pictureNum[0] by the
                // milestone index, plus the threshold level and its buff value.
                addObj.Find("Logo").GetComponent<Image>().sprite = SpriteAtlasManager.GetSprite(UserDef.GetSmallPictureByID(config.pictureNum[0] + i), "SpriteAtlasIcons");
                addObj.Find("BName").GetComponent<Text>().text = config.lvlSplit[i].ToString() ;
                addObj.Find("Frame/Value").GetComponent<Text>().text = UserDef.GetTextByID(12901).text + UserDef.MoneyStringIII(config.lvlSplitBuff[i], config.lvlSplitBuffUnit[i]);
                // The last row hides its connecting line.
                if(i == config.lvlSplit.Length - 1)
                {
                    addObj.Find("Line").gameObject.SetActive(false);
                }
            }
            // Rows left over from a building with more milestones are hidden.
            for (int i = config.lvlSplit.Length; i < infoList.Count; i++)
            {
                infoList[i].gameObject.SetActive(false);
            }
            // The title is empty once every milestone is reached.
            Info.Find("bg/Name").GetComponent<Text>().text = (nextLv < 0 ? "" : nextLv.ToString() + UserDef.GetTextByID(13418).text);
            Info.gameObject.SetActive(true);
        }
        /// <summary>
        /// Applies upgrade idx (0 level, 1 seat, 2 efficiency) to the selected building; only a
        /// result of 1 counts as success and triggers effects, task checks and a redraw.
        /// </summary>
        void OnLvUp(int idx)
        {
            var upItem = upItems[idx];
            int configID = currSelectedIdx + pageIdxsStart;
            int buildingID = configID + 1;

            int ok = -100;
            string errStr = "";
            if (idx == 0)
            {
                ok = UserDataHelper.User.AddCommonBuildingLevel((uint)(buildingID), false, ref errStr);
                if(ok == 1)
                {
                    BuildingManager.PlayAddLvEffect((uint)(buildingID));
                    PlayLevelupSliderEffect();
                    TaskManager.Instance.CheckTask(2);//升级类资源
                    if(Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        // On iOS, a level up passes the building id and its current level to the
                        // comment check.
                        iOSCommnetManager.CheckCommnet(buildingID, UserDataHelper.User.FastBuildingLevel(buildingID));
                    }
                }
            }
            else if (idx == 1)
            {
                ok = UserDataHelper.User.AddCommonBuildingSeat((uint)(buildingID), false, ref errStr);
                if (ok == 1)
                {
                    BuildingManager.SendMessage((uint)(buildingID), BuildingMsgType.AddSeat, 0);
                    TaskManager.Instance.CheckTask(4);//事业单位买岗位

                    // Stops a pulse still running so two pulses don't stack on the text scale.
                    upItem.desc.rectTransform.DOKill();
                    // The colour restored is the one read at setup, as a pulse cut short leaves the
                    // highlight colour on the text.
                    var srcColor = upItem.descColor;
                    upItem.desc.color = config_colors.Tabs[2].color;
                    // Seat pulse: grows the text to 1.2 over 0.1s, holds for showPanelAnimTime,
                    // shrinks back, then restores the colour.
                    upItem.desc.rectTransform.DOScale(1.2f, 0.1f).OnComplete(() =>
                    {
                        upItem.desc.rectTransform.DOScale(1f, 0.1f).SetDelay(showPanelAnimTime).OnComplete(() =>
                        {
                            upItem.desc.color = srcColor;
                        });
                    });
                }
            }
            else{
                ok = UserDataHelper.User.AddCommonBuildingEfficiency((uint)(buildingID), false, ref errStr);
                if(ok == 1)
                {
                    TaskManager.Instance.CheckTask(3);//生产建筑升级效率
                }
            }

            if (ok == 1)
            {
                Main.UpdateMainCanvasOutput();
                // Passing true lets the profit text flash if the upgrade raised the shown profit.
                UpdateItems(true);
            }
        }

        /// <summary>
        /// Steps to the previous building and wraps from 0 to the last one; the camera is then
        /// forced onto the new building.
        /// </summary>
        void OnPre()
        {
            if (--currSelectedIdx < 0)
            {
                currSelectedIdx = this.realBuildingCount - 1;
            }
            UpdateItems();
            ForceLookAtBuilding();
        }

        void OnNext()
        {
            // Wraps past the last building back to 0.
            if (++currSelectedIdx >= this.realBuildingCount)
            {
                currSelectedIdx = 0;
            }
            UpdateItems();
            ForceLookAtBuilding();
        }

        /// <summary>
        /// Adds indicator dots until there is one per pageable building; it starts counting from
        /// the dots already present, so calling it again adds only dots for newly added buildings.
        /// </summary>
        void CheckAddItems()
        {
            for (int i = pageIdxsStart + this.pageIdxs.Count; i < UserDataHelper.User.buildingInfos.Count; i++)
            {
                RectTransform obj = Object.Instantiate(this.pageIdxTemp);
                obj.gameObject.SetActive(true);
                obj.SetParent(this.pageContent, false);
                pageIdxs.Add(obj);
            }
            // Keeps the selection marker drawn above every dot, including ones just created.
            pageSelected.SetAsLastSibling();
        }

        /// <summary>
        /// Redraws the panel for the selected building; addLvUpSecc is true only after a successful
        /// upgrade and enables the profit flash.
        /// </summary>
        public void UpdateItems(bool addLvUpSecc = false)
        {
            if (this.showItems == null)
            {
                return;
            }

            CheckAddItems();

            // The marker slides to the selected dot in 0.1s and is then placed exactly on it.
            pageSelected.transform.DOLocalMove(this.pageIdxs[currSelectedIdx].localPosition, 0.1f).OnComplete(() =>
            {
                pageSelected.localPosition = this.pageIdxs[currSelectedIdx].localPosition;
            });

            int configID = currSelectedIdx + pageIdxsStart;
            config_building myConfig = config_building.Tabs[configID];
            var myInfo = UserDataHelper.User.GetBuildingInfo((uint)(configID + 1));

            MainTitle.text = UserDef.GetTextStringByID((uint)myConfig.text);

            int curBuildingNextLevel = -1;
            int curBuildingCurLevel = 0;
            float curBuildingNextLevelTimes = -1;
            MoneyUnitType curBuildingNextLevelTimesUnit = MoneyUnitType.G;
            int curLvlIdx = 0;
            // Finds the first milestone threshold above the current level. With lvlSplit
            // {1,25,50,100} and level 30, i is 2: current 25, next 50, curLvlIdx 1, and the slider
            // shows (30-25)/(50-25) = 0.2. If no threshold is higher, next stays -1 and the
            // building counts as maxed.
            for (int i = 0; i < myConfig.lvlSplit.Length; i++)
            {
                if (myInfo.level < myConfig.lvlSplit[i])
                {
                    curBuildingCurLevel = myConfig.lvlSplit[i - 1];
                    curBuildingNextLevel = myConfig.lvlSplit[i];
                    curBuildingNextLevelTimes = myConfig.lvlSplitBuff[i];
                    curBuildingNextLevelTimesUnit = myConfig.lvlSplitBuffUnit[i];
                    curLvlIdx = i - 1;
                    break;
                }
            }
            // Picture offset is the reached milestone index, or the last index when maxed.
            int pictureId = myConfig.pictureNum[0] + (curBuildingNextLevel < 0 ? myConfig.lvlSplit.Length - 1 : curLvlIdx);
            // Animates only for a milestone gain on the building shown last time; paging to
            // another building swaps the sprite at once.
            if (lastLvIdx >= 0 && lastLvIdx < curLvlIdx && lastCongigId == configID)
            {
                //lvlup
                Icon.transform.DOComplete();
                // Any running icon tween is completed first, so the scale read here is not taken
                // partway through an earlier animation.
                float srcScale = Icon.rectTransform.localScale.x;
                // Shrinks to 0 over 0.35s, swaps the sprite while the icon is hidden, then grows
                // back to the saved scale.
                Icon.rectTransform.DOScale(0f, 0.35f).OnComplete(()=>{
                    Icon.sprite = SpriteAtlasManager.GetSprite(UserDef.GetLargePictureByID(pictureId), "SpriteAtlasIcons");
                    Icon.rectTransform.DOScale(srcScale, 0.35f);
                });
            }
            else
            {
                Icon.sprite = SpriteAtlasManager.GetSprite(UserDef.GetLargePictureByID(pictureId), "SpriteAtlasIcons");
            }
            lastLvIdx = curLvlIdx;
            lastCongigId = configID;

            // Maxed building: every level label reads "Max" and the slider is full.
            if (curBuildingNextLevel < 0)
            {                
                NextTimes.text = "Max";
                LvMax.text = "Max";
                LvCurr.text = "Max";
                LvSlider.value = 1;
            }
            else
            {                
                LvMax.text = string.Format("{0}{1}", UserDef.GetTextByID(13401).text, curBuildingNextLevel);
                LvCurr.text = string.Format("{0}{1}", UserDef.GetTextByID(13401).text, myInfo.level);
                LvSlider.value = (float)(myInfo.level - curBuildingCurLevel) / (curBuildingNextLevel - curBuildingCurLevel);
                // Shows the next milestone's buff as a multiplier.
                NextTimes.text = "x" + UserDef.MoneyStringIII(curBuildingNextLevelTimes, curBuildingNextLevelTimesUnit);
            }

            // Name and description texts use the same milestone offset as the picture, starting at
            // lvlNum[0]; they are skipped if the lookup returns null.
            var ctl = UserDef.GetTextByID((uint)(myConfig.lvlNum[0] + (curBuildingNextLevel < 0 ? myConfig.lvlSplit.Length - 1 : curLvlIdx)));
            if (ctl != null)
            {
                Name.text = ctl.title;
                Desc.text = ctl.text;
            }

            //产出和排队人数
            UserDataHelper.User.GetCommonBuildingOutputAd(myInfo, out double myOutput, out MoneyUnitType outputUnit);
            showItems[0].text = UserDef.MoneyString(myOutput, outputUnit);
            showItems[1].text = BuildingManager.GetCommonBuildingQueuedHumanCount((uint)(configID + 1)).ToString();

            //计算最多的收益
            double parkingBuilding_parking = UserDataHelper.User.GetParkingBuildingEfficiencyAd();//限制收益  停车场
            double receptioningBuilding_efficiency = UserDataHelper.User.GetAllReceptionistEfficiencyAd();//限制收益 接待
            // Shown profit is capped by the smallest of three rates: this building's efficiency
            // times its seats, the receptionist efficiency and the parking efficiency. The result
            // is then multiplied by the building's output.
            double show_my_min_efficiency = System.Math.Min(UserDataHelper.User.GetCommonBuildingEfficiencyAd(myInfo.id) * myInfo.seatNum, System.Math.Min(receptioningBuilding_efficiency, parkingBuilding_parking));
            show_my_min_efficiency *= myOutput;
            var show_my_min_mu = outputUnit;
            // Normalises into the next money unit per factor of 1000. For example, 2,500,000 in
            // unit U becomes 2.5 in unit U+2.
            while (show_my_min_efficiency >= 1000)
            {
                show_my_min_efficiency /= 1000;
                show_my_min_mu = (MoneyUnitType)((int)show_my_min_mu + 1);
            }
            if (addLvUpSecc)
            {//加过等级并且收益增加或者单位涨了
                // Flashes when the normalised value or the unit went up compared with the previous
                // refresh.
                if (this.last_my_min_efficiency < show_my_min_efficiency || (int)last_my_min_mu < (int)show_my_min_mu)
                {
                    profitValue.rectTransform.DOKill();
                    profitValue.color = config_colors.Tabs[1].color;
                    profitValue.rectTransform.DOScale(1.2f, 0.1f).OnComplete(() =>
                    {
                        // Grows the text to 1.2, holds for 0.1s, shrinks back, then resets the
                        // colour to white.
                        profitValue.rectTransform.DOScale(1f, 0.1f).SetDelay(0.1f).OnComplete(() =>
                        {
                            profitValue.color = Color.white;
                        });
                    });
                }
            }
            profitValue.text = UserDef.MoneyString(show_my_min_efficiency, show_my_min_mu) + UserDef.GetTextStringByID(13419);
            // Saved after every refresh, not only upgrades, so the next comparison is against what
            // was last shown.
            last_my_min_efficiency = show_my_min_efficiency;
            last_my_min_mu = show_my_min_mu;



            //升级和购买
            int ok = -100;
            string priceText = "";
            // For each upgrade, -1 hides the button and shows the max marker. Any other result
            // shows the price, with the button's interactable colour on only for 1.
            for (int i = 0; i < this.upItems.Length; i++)
            {
                var upItem = this.upItems[i];

                if (i == 0)
                {
                    ok = UserDataHelper.User.AddCommonBuildingLevel((uint)(configID + 1), true, ref priceText);
                }
                else if (i == 1)
                {
                    ok = UserDataHelper.User.AddCommonBuildingSeat((uint)(configID + 1), true, ref priceText);
                }
                else
                {
                    ok = UserDataHelper.User.AddCommonBuildingEfficiency((uint)(configID + 1), true, ref priceText);
                }

                if (ok == -1)
                {
                    upItem.Btn.gameObject.SetActive(false);
                    upItem.LvMax.SetActive(true);
                }
                else
                {
                    upItem.Btn.gameObject.SetActive(true);
                    upItem.LvMax.SetActive(false);
                    upItem.cost.text = priceText;
                    upItem.Btn.interactableColor = ok == 1;
                }
            }

            //升级信息
            upItems[0].name.text = string.Format(UserDef.GetTextByID(13416).text, myConfig.name);
            upItems[1].name.text = UserDef.GetTextByID(13410).text;
            upItems[2].name.text = UserDef.GetTextByID(13412).text;

            upItems[0].desc.text = string.Format(UserDef.GetTextByID(13417).text, myConfig.name);
            // Seat count over capacity, where capacity is one more than the length of
            // positionNeed.
            upItems[1].desc.text = string.Format("{0}/{1}",myInfo.seatNum,(myConfig.positionNeed.Length + 1));
            upItems[2].lv.text = string.Format("Lv{0}",myInfo.efficiency);
            // Efficiency gain from the efficiency level and efficImp[0], scaled by the building's
            // efficiency addition and shown with one decimal.
            upItems[2].desc.text = string.Format("{0:f1}{1}", UserDef.LvUpOutput(myInfo.efficiency, myConfig.efficImp[0]) * UserProperty.GetEfficiencyAddition(myInfo.id), UserDef.GetTextByID(13415).text);

            // The first seatNum slots show the filled image and the rest the empty one; with
            // seatNum 3, slots 0-2 are filled and 3-4 are empty.
            for (int i = 0; i < this.seatImgs.Length; i++)
            {
                seatImgs[i].SetActive(i < myInfo.seatNum);
                noSeatImgs[i].SetActive(i >= myInfo.seatNum);
            }
        }

        /// <summary>
        /// Restarts the effect from time 0 so repeated level ups replay it from the beginning,
        /// including child systems.
        /// </summary>
        protected void PlayLevelupSliderEffect()
        {
            if (levelUpSliderEffect)
            {
                levelUpSliderEffect.gameObject.SetActive(true);
                levelUpSliderEffect.time = 0;
                levelUpSliderEffect.Play(true);
            }
        }

        public override void OnReceiveMessage(UIMsgType msgType, int state)
        {
            if (msgType == UIMsgType.ChangeMoney)
            {
                // Only a positive money state triggers the full redraw.
                if (state > 0)
                {
                    UpdateItems();
                }
            }
            else if (msgType == UIMsgType.ChangeQueue)
            {
                int vbuildingid = (currSelectedIdx + pageIdxsStart + 1);
                // The queue count is refreshed only when the message names the building currently
                // shown.
                if (state == vbuildingid)
                {
                    showItems[1].text = BuildingManager.GetCommonBuildingQueuedHumanCount((uint)(vbuildingid)).ToString();
                }
            }
            else if (msgType == UIMsgType.Buff_Efficiency && showItems != null)
            {
                int vcfgBulidingId = (currSelectedIdx + pageIdxsStart);
                config_building myConfig = config_building.Tabs[vcfgBulidingId];
                var myInfo = UserDataHelper.User.GetBuildingInfo((uint)(vcfgBulidingId + 1));
                upItems[2].desc.text = string.Format("{0:f1}{1}", UserDef.LvUpOutput(myInfo.efficiency, myConfig.efficImp[0]) * UserProperty.GetEfficiencyAddition(myInfo.id), UserDef.GetTextByID(13415).text);
            }
        }
    }
}
