/*
 * Shows a list of at most three task rows built from config_task, where the player can claim a
 * finished task's reward directly or after an ad, or pass an unfinished task to
 * TaskManager.Goupto. Awake registers task info for every table entry. _Start hooks TaskManager
 * events, localizes the labels, hides the row template, loads one shared click effect and then
 * calls UpdateStatus. UpdateStatus walks the table in order, puts eligible tasks into free rows,
 * registers them with TaskManager as shown and refreshes every row. A claim marks its row free and
 * runs UpdateStatus again, so the next eligible task takes the row over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hotfix.TABLES;

namespace Hotfix
{
    public class TaskUI : AnimateUIBase
    {
        /// <summary>
        /// Hidden row template; each row is an Instantiate copy of it, so its localized button
        /// labels are set once in _Start and carried into every copy.
        /// </summary>
        RectTransform RTFtemp;
        /// <summary>
        /// Row pool in display order. It never holds more than three rows, because UpdateStatus
        /// only creates a row while the count is below three.
        /// </summary>
        List<ScrollItem> scrollItems;
        RectTransform content;
        /// <summary>
        /// One effect instance shared by every button, so a new click restarts it at the new button
        /// instead of spawning another.
        /// </summary>
        ParticleSystem clickEffect;

        protected override void _Start()
        {
            // Both handlers stay subscribed on the TaskManager instance for the life of this
            // panel.
            InstanceMonoBase<TaskManager>.Instance.FinishTaskEvent += OnTaskFinished;
            InstanceMonoBase<TaskManager>.Instance.RewardTaskEvent += OnTaskRewarded;

            transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13505);
            transform.Find("des").GetComponent<Text>().text = UserDef.GetTextStringByID(11706);

            scrollItems = new List<ScrollItem>();
            content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();

            RTFtemp = transform.Find("ItemTemp").GetComponent<RectTransform>();
            RTFtemp.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11701);
            RTFtemp.Find("GouptoBtn/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11702);
            RTFtemp.Find("GetBtn/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11703);
            RTFtemp.Find("AdsBtn/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11704);
            RTFtemp.gameObject.SetActive(false);

            // The effect is parented to this panel, so it shows and hides with it.
            clickEffect = ResourcesMgr.LoadPrefabWithInstance_Effect("L6_NukeVerticalExplosionBlue", transform).GetComponent<ParticleSystem>();
            clickEffect.gameObject.SetActive(false);

            UpdateStatus();
        }

        /// <summary>
        /// Only rows whose config matches the id are refreshed. A freed row that still holds that
        /// config just stays hidden, because SetUI hides rows that are not used.
        /// </summary>
        private void OnTaskFinished(object sender, uint id)
        {
            for (int i = 0; i < scrollItems.Count; i++)
            {
                if (scrollItems[i].config.id == id)
                {
                    scrollItems[i].SetUI();
                }
            }
        }

        private void OnTaskRewarded(object sender, uint id)
        {
        }

        /// <summary>
        /// Time is reset to zero before Play(true) so that a repeat click restarts the effect and
        /// its children from the start rather than carrying on from where they were.
        /// </summary>
        private void PlayClickEffect(Transform t)
        {
            clickEffect.gameObject.SetActive(true);
            clickEffect.time = 0;
            clickEffect.Play(true);
            // The position is the center of the clicked button's bounds, computed in the space of
            // the top canvas's transform.
            clickEffect.transform.localPosition = RectTransformUtility.CalculateRelativeRectTransformBounds(Main.mostTopCanvasInst.transform, t).center;
         }

      

        /// <summary>
        /// Registers task info for every table id, so later GetTask lookups in CheckTaskShow and
        /// SetUI have an entry for any config.
        /// </summary>
        void InitData()
        {
            for (int i = 0; i < config_task.Tabs.Length; i++)
            {
                UserDataHelper.User.InitTaskInfos(config_task.Tabs[i].id);
            }
        }

        private void Awake()
        {
            InitData();
        }

        /// <summary>
        /// Refreshes rows each time the panel is shown. On an enable before _Start has built the
        /// pool, UpdateStatus returns without doing anything.
        /// </summary>
        void OnEnable()
        {
            UpdateStatus();
        }

        /// <summary>
        /// The order is reward, then free the row, then remove it from TaskManager's shown set,
        /// then refill. UpdateStatus can then hand the freed row to the next eligible task, and
        /// CheckTaskType no longer counts the claimed one.
        /// </summary>
        void GetClick(ScrollItem item)
        {

            InstanceMonoBase<TaskManager>.Instance.GetReward(item.config, false);
            item.DesItem();
            InstanceMonoBase<TaskManager>.Instance.RemoveShowTask(item.config);

            UpdateStatus();
        }


        void AdsClick(ScrollItem item)
        {
            AdsSuccess(item);
        }

        /// <summary>
        /// Runs from the ad callback. It matches GetClick except that it passes true to GetReward.
        /// </summary>
        void AdsSuccess(ScrollItem item)
        {
            InstanceMonoBase<TaskManager>.Instance.GetReward(item.config, true);
            item.DesItem();
            InstanceMonoBase<TaskManager>.Instance.RemoveShowTask(item.config);
            UpdateStatus();
        }

        void GouptoClick(ScrollItem item)
        {
            InstanceMonoBase<TaskManager>.Instance.Goupto(item.config);
            HidePanel();
        }


        /// <summary>
        /// A task is listed only if the user's map level has reached config.map, the building for
        /// config.region exists (CreateBuilding tasks are exempt from this check), and its reward
        /// has not been collected yet.
        /// </summary>
        public bool CheckTaskShow(config_task config)
        {
            if (config.map > UserDataHelper.User.MapLv)
            {
                return false;
            }

            if (UserDataHelper.User.GetBuildingInfo(config.region) == null && config.taskType != (uint)TaskType.CreateBuilding)
            {
                return false;
            }

            if (UserDataHelper.User.GetTask(config.id).getStatus)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true if any used row already has this type and region, so that pair gets no
        /// second row; a freed row does not count.
        /// </summary>
        public bool CheckTaskType(config_task config)
        {
            bool found = false;
            for (int i = 0; i < scrollItems.Count; i++)
            {
                if (scrollItems[i].used && scrollItems[i].config.taskType == config.taskType && scrollItems[i].config.region == config.region)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
        public void UpdateStatus()
        {

            // Both fields are assigned only in _Start.
            if (scrollItems == null || content == null)
            {
                return;
            }

            // Table order sets priority: earlier entries claim rows first, and the loop stops at
            // the first entry that finds all three rows in use.
            for (int i = 0; i < config_task.Tabs.Length; i++)
            {
                config_task config = config_task.Tabs[i];

                ScrollItem freeItem = null;
                // While there are fewer than three rows, freeItem stays null and a new row is made
                // even if an existing row is free. After that only free rows are reused.
                if (scrollItems.Count >= 3)
                {
                    for (int j = 0; j < scrollItems.Count; j++)
                    {
                        if (scrollItems[j].used == false)
                        {
                            freeItem = scrollItems[j];
                            break;
                        }
                    }
                    if (freeItem == null)
                    {
                        break;
                    }
                }
                // CheckTaskType also keeps a task that is already on screen from being added
                // twice, because its own row has the same type and region.
                if (CheckTaskShow(config) && !CheckTaskType(config) )
                {
                    InstanceMonoBase<TaskManager>.Instance.AddShowTask(config);
                    if (freeItem == null)
                    {
                        RectTransform rtf = Instantiate(RTFtemp);
                        rtf.gameObject.SetActive(true);
                        ScrollItem item = new ScrollItem
                        {
                            slider = rtf.Find("Slider").GetComponent<Slider>(),
                            awardType = rtf.Find("AwardType").GetComponent<Image>(),
                            logo = rtf.Find("Logo").GetComponent<Image>(),
                            corner = rtf.Find("Logo/Corner").GetComponent<Image>(),
                            title = rtf.Find("Title").GetComponent<Text>(),
                            des = rtf.Find("Des").GetComponent<Text>(),
                            progress = rtf.Find("Logo/Progress").GetComponent<Text>(),
                            awardCount = rtf.Find("AwardCount").GetComponent<Text>(),
                            getBtn = rtf.Find("GetBtn").GetComponent<Button>(),
                            adsBtn = rtf.Find("AdsBtn").GetComponent<Button>(),
                            goupto = rtf.Find("GouptoBtn").GetComponent<Button>(),

                            rtf = rtf,
                            config = config,
                            used = true
                        };

                        rtf.SetParent(content, false);
                        // Each lambda captures the item of its own iteration. When the row is
                        // reused later, its buttons act on whatever config the row then holds.
                        item.getBtn.onClick.AddListener(() => { PlayClickEffect(item.getBtn.transform); GetClick(item); });
                        item.adsBtn.onClick.AddListener(() => {
                            PlayClickEffect(item.adsBtn.transform);
                            // The reward is granted only in the ad's completion callback. The
                            // click effect plays at once, whether or not an ad is shown.
                            AdSDKCalls.ShowAd(() => {
                                AdsClick(item);
                            }, "");
                        });
                        item.goupto.onClick.AddListener(() => { PlayClickEffect(item.goupto.transform); GouptoClick(item); });
                        scrollItems.Add(item);
                    }
                    else
                    {
                        freeItem.used = true;
                        freeItem.config = config;
                        // A reused row moves to the end of both the hierarchy and the list, so a
                        // newly assigned task appears below the older ones.
                        freeItem.rtf.SetAsLastSibling();
                        scrollItems.Remove(freeItem);
                        scrollItems.Add(freeItem);
                    }
                }
            }
            // Walking backwards while SetUI moves finished rows to the front keeps their list
            // order. For example, with A, B and C all finished, C goes first, then B ahead of it,
            // then A, giving A, B, C.
            for (int i = scrollItems.Count - 1; i >= 0; i--)
            {
                // This also runs for freed rows with their leftover config before SetUI hides
                // them.
                InstanceMonoBase<TaskManager>.Instance.Check(scrollItems[i].config);
                scrollItems[i].SetUI();
            }
        }

        /// <summary>
        /// One pooled row. When used is false the row is hidden, and its config is left until the
        /// row is reused.
        /// </summary>
        class ScrollItem
        {
            /// <summary>
            /// Indexed by taskType - 2 below. The three building task types must therefore have
            /// values 2, 3 and 4 to land in this array's three entries.
            /// </summary>
            static string[] cornerPictures = new string[] { "dengji_rw", "xiaolv_rw", "zuowei_rw" };

            public Slider slider;
            public Image awardType;
            public Image logo, corner;
            public Text title, des, progress, awardCount;
            public Button getBtn, adsBtn, goupto;
            public RectTransform rtf;
            public config_task config;
            /// <summary>
            /// Cleared only by DesItem and set again when UpdateStatus assigns a config.
            /// </summary>
            public bool used;

            public void SetUI()
            {
                if (!used)
                {
                    rtf.gameObject.SetActive(false);
                    return;
                }
				else
				{
                    rtf.gameObject.SetActive(true);
                }

                // A finished task shows the claim and ad buttons. An unfinished one shows only the
                // go-to button.
                bool succeed = UserDataHelper.User.GetTask(config.id).successStatus;
                this.getBtn.gameObject.SetActive(succeed);
                this.adsBtn.gameObject.SetActive(succeed);
                this.goupto.gameObject.SetActive(!succeed);
                if (succeed)
                {
                    // Puts claimable rows at the top of the scroll content.
                    rtf.SetAsFirstSibling();
                }

                title.text = UserDef.GetTextStringByID((uint)config.LanguageText);
                if (config.taskType == (uint)TaskType.CreateBuilding)
                {
                    des.text = UserDef.GetTitleStringByID((uint)config.LanguageText);
                }
                else
                {
                    // Every type other than CreateBuilding fills the demand level into the text's
                    // {0} placeholder.
                    des.text = string.Format(UserDef.GetTitleStringByID((uint)config.LanguageText), config.demandLevel);
                }
                if (config.rewardType == CurrencyType.Money)
                {
                    awardType.sprite = SpriteAtlasManager.GetSprite("qian1", "SpriteAtlasIcons");
                    awardCount.text = string.Format("{0}{1}", config.reward, config.rewardUnit);
                }
                else
                {
                    awardType.sprite = SpriteAtlasManager.GetSprite("zhuanshi", "SpriteAtlasIcons");
                    awardCount.text = string.Format("{0}", config.reward);
                }

                switch (config.taskType)
                {
                    case (uint)TaskType.UpMap:
                        // config.map is 1-based, so map 1 reads config_map entry 0. config.region
                        // is used the same way for config_building below.
                        logo.sprite = UserDef.GetLargeSpriteByID(config_map.Tabs[config.map - 1].pictureNum);
                        corner.gameObject.SetActive(false);
                        break;
                    case (uint)TaskType.CreateBuilding:
                        logo.sprite = UserDef.GetLargeSpriteByID(config_building.Tabs[config.region - 1].titlePicture);
                        corner.gameObject.SetActive(false);
                        break;
                    case (uint)TaskType.BuildingLevelUp:
                    case (uint)TaskType.BuildingOutPut:
                    case (uint)TaskType.BuildingStaffNum:
                        logo.sprite = UserDef.GetLargeSpriteByID(config_building.Tabs[config.region - 1].titlePicture);
                        corner.gameObject.SetActive(true);
                        corner.sprite = SpriteAtlasManager.GetSprite(cornerPictures[config.taskType - 2], "SpriteAtlasIcons");
                        break;
                }

                awardType.SetNativeSize();

                // Defaults of 0 and 1 hold if GetNowAndNeedBy leaves the refs untouched, showing
                // "0/1" and an empty bar.
                uint now = 0, need = 1;
                UserDataHelper.User.GetNowAndNeedBy(config, ref now, ref need);
                progress.text = string.Format("{0}/{1}", now, need);
                slider.minValue = 0f;
                slider.maxValue = need;
                slider.value = now;
                // The fill turns green once progress meets the need (for example 5/5) and is white
                // otherwise.
                slider.transform.Find("Fill Area/Fill").GetComponent<Image>().color = now >= need ? new Color(31f / 255f, 1, 0, 1) : Color.white;
            }

            /// <summary>
            /// Only flags the row. It stays in the list and under content until UpdateStatus reuses
            /// it, or hides it through SetUI.
            /// </summary>
            public void DesItem()
            {
                used = false;
            }
        }
    }
}
