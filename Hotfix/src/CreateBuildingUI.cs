/*
 * Shows a scrolling list of buildable buildings from config_building and lets the player start
 * building one. _Start measures a hidden template row. AddAllScrollItems clones that row once per
 * config entry from index 2 onward and keeps each row's parts in scrollItems. UpdateStatus then
 * decides which of each row's Build, Tips and Builded parts are visible. It runs again when the
 * panel is re-enabled, when a money-change message arrives, and after a build animation finishes.
 * A Build click goes through OnBuiling, which starts the build, moves the camera, plays the build
 * animation and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace Hotfix
{
    public class CreateBuildingUI : AnimateUIBase
    {
        //scrollView中的Item
        private class ScrollItem
        {
            public uint id;
            public SpriteSwapButton Build;
            public GameObject Tips;
            public GameObject Builded;
        }

        RectTransform RTFtemp;
        /// <summary>
        /// Height of one row, taken from the template.
        /// </summary>
        float itemHeight;
        /// <summary>
        /// Row height plus Main.UIItemSpace, giving the vertical step between row tops.
        /// </summary>
        float itemFullHeight;
        
        /// <summary>
        /// One entry per list row. Index k holds config_building row k + 2.
        /// </summary>
        ScrollItem[] scrollItems;
        RectTransform content;

        protected override void _Start()
        {
            transform.Find("Title/Text").GetComponent<UnityEngine.UI.Text>().text = UserDef.GetTextStringByID(11506);
            transform.Find("Des").GetComponent<UnityEngine.UI.Text>().text = UserDef.GetTextStringByID(11505);

            content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
            RTFtemp = content.Find("ItemTemp").GetComponent<RectTransform>();
            
            itemHeight = RTFtemp.sizeDelta.y;
            itemFullHeight = itemHeight + Main.UIItemSpace;

            // The template stays hidden; only its clones are shown.
            RTFtemp.gameObject.SetActive(false);

            AddAllScrollItems();
            UpdateStatus();
        }

        void OnEnable()
        {
            // Skips refreshing until initialisation has run, because scrollItems is only built in
            // _Start, which does the first refresh itself.
            if (inited)
            {
                UpdateStatus();
            }
        }

        void OnBuiling(int idx)
        {
            // idx is a config_building index, not a scrollItems index.
            var cfg = TABLES.config_building.Tabs[idx];
            
            //开始建造
            var status = UserDataHelper.User.CreateCommonBuilding(cfg.id);
            // Status 0 means the build was accepted. Any other value leaves the panel open and
            // changes nothing.
            if (status == 0)
            {
                //镜头动画切换
                CameraController.MoveCameraDefaultOrthographicSize(BuildingManager.GetCommonBuildingLookAt(cfg.id),
                    () =>
                    {
                        // Blocks player input for the whole build animation. The mask is lifted
                        // only as the last step of the completion callback.
                        Main.ShieldOperationMask(true);
                        BuildingManager.DoCommonCreateBuilding(cfg.id, () =>
                        {
                            UpdateStatus();

                            BuildingManager.SendMessage(cfg.id, BuildingMsgType.Create);
                            
                            Main.UpdateMainCanvasOutput();
                            Main.UpdateMainCanvasTopAnimBtns();

                            // Tells every open UI that money changed, so their displays refresh
                            // after the build cost is paid.
                            Main.SendAllUIMessage(UIMsgType.ChangeMoney);

                            TaskManager.Instance.CheckTask(1);
                            Main.ShieldOperationMask(false);
                        });
                    });

                // Building id 4 also completes guide step 6.
                if (cfg.id == 4u)
                {
                    UserDataHelper.User.FinishGuide(6);
                }

                // Runs right after the camera move is started, not after it ends. The panel is
                // therefore closed while the camera and build callbacks are still playing.
                ClosePanel();
            }
        }

        private void AddAllScrollItems()
        {
            // The first two config rows are left out of the list, so its length is Tabs.Length -
            // 2. With 7 config rows the list holds 5.
            scrollItems = new ScrollItem[TABLES.config_building.Tabs.Length - 2];
            // Content height is rows times step so the scroll range covers every row, e.g. 5 rows
            // with a 110 step give 550.
            content.sizeDelta = new Vector2(content.sizeDelta.x, itemFullHeight * (TABLES.config_building.Tabs.Length - 2));
            for (int i = 2; i < TABLES.config_building.Tabs.Length; ++i)
            {
                var cfg = TABLES.config_building.Tabs[i];
                
                var rtf = Object.Instantiate(RTFtemp);
                rtf.name += i.ToString();
                rtf.gameObject.SetActive(true);
                rtf.SetParent(content, false);
                rtf.sizeDelta = new Vector2(rtf.sizeDelta.x, itemHeight);
                // Rows stack downward from the top: config row 2 sits at y 0, row 3 at
                // -itemFullHeight, and so on.
                rtf.anchoredPosition = new Vector2(0, -itemFullHeight * (i -2));

                rtf.Find("Logo").GetComponent<Image>().sprite = UserDef.GetLargeSpriteByID(cfg.titlePicture);
                rtf.Find("BName").GetComponent<Text>().text = UserDef.GetTextStringByID((uint)cfg.text);
                // Description text ids count up from 10101 for config row 2, so row 5 uses 10104.
                rtf.Find("Desc").GetComponent<Text>().text = UserDef.GetTextStringByID(10101 + (uint)i-2);

                // Copies i so each listener captures its own row index rather than the shared loop
                // variable's final value.
                int idx = i;
                var build = rtf.Find("Build").GetComponent<SpriteSwapButton>();
                build.transform.Find("Price").GetComponent<Text>().text = string.Format("{0}{1}",cfg.buildNeed, cfg.moneyUnit);
                build.transform.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11506);
                build.onClick.AddListener(() => OnBuiling(idx));

                scrollItems[i-2] = new ScrollItem()
                {
                    id = cfg.id,
                    Build = build,
                    Builded = rtf.Find("Builded").gameObject,
                    Tips = rtf.Find("Tips").gameObject,
                };
            }
        }

        /// <summary>
        /// 更新购买条件和已购买的条件
        /// </summary>
        private void UpdateStatus()
        {
            for (int i = 0; i < scrollItems.Length; ++i)
            {
                var item = scrollItems[i];
                // An owned building shows only the Builded marker, whatever
                // CheckCreateCommonBuilding would return.
                if (UserDataHelper.User.HasBuilding(item.id))
                {
                    item.Build.gameObject.SetActive(false);
                    item.Tips.SetActive(false);
                    item.Builded.SetActive(true);
                }
                else
                {
                    var status = UserDataHelper.User.CheckCreateCommonBuilding(item.id);
                    switch (status)
                    {
                        case 0:
                            //可购买
                            item.Build.gameObject.SetActive(true);
                            item.Build.interactableColor = true;
                            item.Tips.SetActive(false);
                            item.Builded.SetActive(false);
                            break;
                        case -1:
                            {
                                // Tabs[item.id - 2] is the row just before Tabs[item.id - 1],
                                // which the -3 branch reads for this same item. The tip therefore
                                // names the preceding building.
                                var preNameID = TABLES.config_building.Tabs[item.id - 2].text;
                                item.Tips.GetComponent<UnityEngine.UI.Text>().text =
                                    string.Format(UserDef.GetTextStringByID(11507), UserDef.GetTextStringByID((uint)preNameID));
                                item.Build.gameObject.SetActive(false);
                                item.Tips.SetActive(true);
                                item.Builded.SetActive(false);
                            }
                            break;
                        case -2:
                            {
                                //钱不够
                                item.Build.gameObject.SetActive(true);
                                // The button stays visible but is drawn as unavailable. It keeps
                                // its click listener, so a click still reaches OnBuiling, which
                                // checks the status again.
                                item.Build.interactableColor = false;
                                item.Tips.SetActive(false);
                                item.Builded.SetActive(false);
                            }
                            break;
                        case -3:
                            {
                                // The building's map field is 1-based, hence the - 1 when indexing
                                // config_map. The tip names that map's title.
                                var mapCfg = TABLES.config_map.Tabs[TABLES.config_building.Tabs[item.id - 1].map - 1];
                                item.Tips.GetComponent<UnityEngine.UI.Text>().text = 
                                    string.Format(UserDef.GetTextStringByID(11508), UserDef.GetTitleStringByID((uint)mapCfg.textNum));
                                item.Build.gameObject.SetActive(false);
                                item.Tips.SetActive(true);
                                item.Builded.SetActive(false);
                            }
                            break;

                        // Any other status leaves the row's parts as they were.
                        default:
                            break;
                    }
                }
            }
        }
        
        

        public override void OnReceiveMessage(UIMsgType msgType, int state)
        {
            // Only ChangeMoney messages with a positive state refresh the list.
            if (msgType == UIMsgType.ChangeMoney && state > 0)
            {
                UpdateStatus();
            }
        }
    }
}
