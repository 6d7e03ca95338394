/*
 * Builds a scrolling list with one row per config_map.Tabs entry and one extra placeholder row,
 * and lets the player build the next map. _Start clones a template row for each table entry and
 * fills in its logo, multiplier, name, description and price. It records each row's build button,
 * current-map marker and status text in scrollItems, indexed like Tabs. UpdateStatus then sets
 * each row's state from the user's MapLv; it runs on enable, at the end of _Start, after a
 * successful build, and when a ChangeMoney message arrives with a positive state. A successful
 * build refreshes the main canvas and tasks, closes the panel and reloads the map background for
 * the new level.
 */
using UnityEngine;
using UnityEngine.UI;
using Hotfix.TABLES;

namespace Hotfix
{
    public class MapUI : AnimateUIBase
    {
        /// <summary>
        /// Holds the per-row controls that UpdateStatus toggles; scrollItems[i] belongs to
        /// config_map.Tabs[i].
        /// </summary>
        class ScrollItem
        {
            public SpriteSwapButton Build;
            public Transform NowMap;
            public Text BuildText;
        }

        RectTransform itemTemp;
        float itemHeight;
        /// <summary>
        /// Row pitch is the row height plus the shared Main.UIItemSpace gap, so row i sits at y =
        /// -itemFullHeight * i - 20.
        /// </summary>
        float itemFullHeight;
        ScrollItem[] scrollItems;
        RectTransform content;

        protected override void _Start()
        {
            //基础
            transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13502);

            //描述
            transform.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11401);

            //列表
            content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
            itemTemp = content.Find("ItemTemp").GetComponent<RectTransform>();
            itemHeight = itemTemp.sizeDelta.y;
            itemFullHeight = itemHeight + Main.UIItemSpace;
            // Reserves Tabs.Length + 1 rows so the placeholder row fits, plus one trailing gap;
            // e.g. 3 tabs, row height 200 and gap 10 give 210 * 4 + 10 = 850.
            content.sizeDelta = new Vector2(content.sizeDelta.x, itemFullHeight * (config_map.Tabs.Length + 1) + Main.UIItemSpace);

            scrollItems = new ScrollItem[config_map.Tabs.Length];
            for (int i = 0; i < config_map.Tabs.Length; i++)
            {
                config_map conf = config_map.Tabs[i];
                var item = Instantiate(itemTemp);
                // Appends the index so each clone gets a distinct name, e.g. "ItemTemp(Clone)0".
                item.name += i;
                item.SetParent(content, false);
                item.sizeDelta = new Vector2(item.sizeDelta.x, itemHeight);
                item.anchoredPosition = new Vector2(0, -itemFullHeight * i - 20);

                item.Find("Logo").GetComponent<Image>().sprite = UserDef.GetLargeSpriteByID(conf.pictureNum);

                string unitStr = (int)conf.buffMulUnit == 0 ? "" : conf.buffMulUnit.ToString();
                item.Find("Frame/Icon/Value").GetComponent<Text>().text = string.Format("X{0}{1}", conf.buffMul, unitStr);
                item.Find("Frame/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(11404);

                // Row text comes from ID 10001 + i, so table order must match text IDs: row 0 uses
                // 10001 and row 2 uses 10003.
                var tb_text = UserDef.GetTextByID((uint)(10001 + i));
                item.Find("BName").GetComponent<Text>().text = tb_text.title;
                item.Find("Desc").GetComponent<Text>().text = tb_text.text;

                item.Find("Build/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(11405);
                item.Find("Build/Price").GetComponent<Text>().text = string.Format("{0}{1}", conf.buildNeed, conf.moneyUnit);

                // Copies the loop index, because a C# for-loop variable is shared across
                // iterations; without the copy every listener would call OnBuiling(Tabs.Length).
                var idx = i;
                var btn = item.Find("Build").GetComponent<SpriteSwapButton>();
                btn.onClick.AddListener(() =>
                {
                    OnBuiling(idx);
                });

                scrollItems[i] = new ScrollItem
                {
                    Build = btn,
                    NowMap = item.Find("NowMap"),
                    BuildText = item.Find("BuildText").GetComponent<Text>(),
                };
            }

            // The placeholder row follows the real entries and is not stored in scrollItems, so
            // UpdateStatus never changes it; its build controls are hidden instead.
            var Dingzhi = Instantiate(itemTemp);

            Dingzhi.SetParent(content, false);
            Dingzhi.sizeDelta = new Vector2(Dingzhi.sizeDelta.x, itemHeight);
            Dingzhi.anchoredPosition = new Vector2(0, -itemFullHeight * config_map.Tabs.Length - 20);

            Dingzhi.Find("Logo").GetComponent<Image>().sprite = SpriteAtlasManager.GetSprite("daixiujian", "SpriteAtlasIcons");
            Dingzhi.Find("BName").GetComponent<Text>().text = UserDef.GetTextStringByID(11407);
            Dingzhi.Find("Desc").GetComponent<Text>().text = UserDef.GetTextStringByID(11408);
            Dingzhi.Find("Frame/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(11404);
            Dingzhi.Find("Frame/Icon/Value").GetComponent<Text>().text = "X???";
            Dingzhi.Find("Build").gameObject.SetActive(false);
            Dingzhi.Find("NowMap").gameObject.SetActive(false);
            Dingzhi.Find("BuildText").gameObject.SetActive(false);

            // The template is hidden only after cloning, so the clones, which copy its active
            // state, stay visible.
            itemTemp.gameObject.SetActive(false);

            // When OnEnable runs before scrollItems exists, the null guard in UpdateStatus makes
            // that call a no-op, so this call does the first real refresh.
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

        /// <summary>
        /// BuildMap decides whether the build succeeds; on failure nothing is refreshed and the
        /// panel stays open.
        /// </summary>
        void OnBuiling(int idx)
        {
            config_map config = config_map.Tabs[idx];
            if (UserDataHelper.User.BuildMap(config))
            {
                UpdateStatus();
                Main.UpdateMainCanvasOutput();
                Main.UpdateMainCanvasTopAnimBtns();
                TaskManager.Instance.CheckTask(0u);

                // Building the entry whose id is 2 also completes guide step 7.
                if (config.id == 2u)
                {
                    UserDataHelper.User.FinishGuide(7);
                }

                ClosePanel();

                //同步刷新背景
                MapManager.Load(UserDataHelper.User.MapLv);
            }
        }

        /// <summary>
        /// MapLv counts maps from 1. Rows below curLv - 1 are built, row curLv - 1 is in use, row
        /// curLv is the next one to build, and higher rows are locked. For example, with curLv = 2,
        /// row 0 is built, row 1 is in use, row 2 is buildable and row 3 onward is locked.
        /// </summary>
        void UpdateStatus()
        {
            if (scrollItems == null) return;
            var curLv = UserDataHelper.User.MapLv;
            for (int i = 0; i < scrollItems.Length; i++)
            {
                //已经建造
                if (i < curLv - 1)
                {
                    scrollItems[i].Build.gameObject.SetActive(false);
                    scrollItems[i].NowMap.gameObject.SetActive(false);
                    scrollItems[i].BuildText.gameObject.SetActive(true);
                    scrollItems[i].BuildText.rectTransform.anchoredPosition = new Vector2(210, -115);
                    scrollItems[i].BuildText.text = UserDef.GetTextStringByID(11403);
                }
                //正在使用
                else if (i == curLv - 1)
                {
                    scrollItems[i].Build.gameObject.SetActive(false);
                    scrollItems[i].NowMap.gameObject.SetActive(true);
                    scrollItems[i].BuildText.gameObject.SetActive(true);
                    // The in-use row places its text at (150, -90) next to the NowMap marker;
                    // built and locked rows use (210, -115).
                    scrollItems[i].BuildText.rectTransform.anchoredPosition = new Vector2(150, -90);
                    scrollItems[i].BuildText.text = UserDef.GetTextStringByID(11402);
                }
                //锁定
                else if (i > curLv)
                {
                    scrollItems[i].Build.gameObject.SetActive(false);
                    scrollItems[i].NowMap.gameObject.SetActive(false);
                    scrollItems[i].BuildText.gameObject.SetActive(true);
                    scrollItems[i].BuildText.rectTransform.anchoredPosition = new Vector2(210, -115);
                    scrollItems[i].BuildText.text = UserDef.GetTextStringByID(11406);
                }
                //可升级
                else
                {
                    scrollItems[i].Build.gameObject.SetActive(true);
                    scrollItems[i].NowMap.gameObject.SetActive(false);
                    scrollItems[i].BuildText.gameObject.SetActive(false);

                    var conf = config_map.Tabs[i];
                    // The button stays active whether or not the player can afford it; only its
                    // colour shows affordability, and BuildMap does the real check.
                    scrollItems[i].Build.interactableColor = UserDataHelper.User.CheckMoney(conf.buildNeed, conf.moneyUnit);
                }
            }
        }

        public override void OnReceiveMessage(UIMsgType msgType, int state)
        {
            if (msgType == UIMsgType.ChangeMoney)
            {
                // Only a positive state triggers a refresh; other ChangeMoney messages leave the
                // rows as they are.
                if (state > 0)
                {
                    UpdateStatus();
                }
            }
        }
    }
}
