/*
 * Builds a card collection panel. On first start it groups every card config row by region, making
 * one section per region sorted by key. It fills each card item from a template with its art,
 * frame color, name and buff text. Sections sit under the scroll content in the sorted
 * dictionary's order, and each card is a child of its section in list order, so UpdateStatus can
 * find them again by child index. UpdateStatus runs on each enable once the panel is initialized,
 * hides sections for buildings the user does not have yet, and refreshes level, buff and progress
 * through SetItemUI. The bottom button closes this panel and opens the shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix
{
    //卡牌界面
    public class CardUI : AnimateUIBase
    {
        RectTransform RTFtemp;
        RectTransform RTFtempContent;
        RectTransform content;
        Button getCardBtn;
        /// <summary>
        /// Maps a region key to the ids of the cards in that region; rows with region 100 are
        /// stored under key 0. After sorting, its order must match the order of the section
        /// children under content.
        /// </summary>
        Dictionary<int, List<uint>> rtfIdDic;
        protected override void _Start()
        {
            rtfIdDic = new Dictionary<int, List<uint>>();
            transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13510);
            transform.Find("Des").GetComponent<Text>().text = UserDef.GetTextStringByID(13003);
            content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
            RTFtemp = transform.Find("ItemTemp").GetComponent<RectTransform>();
            RTFtempContent = transform.Find("ItemTempContent").GetComponent<RectTransform>();
            // The templates stay hidden; only their clones are activated and shown.
            RTFtemp.gameObject.SetActive(false);
            RTFtempContent.gameObject.SetActive(false);
            for (int i = 0; i < TABLES.config_cards.Tabs.Length; i++)
            {
                // A list is created the first time a region appears; region 100 never gets a key
                // of its own.
                if (!rtfIdDic.ContainsKey(TABLES.config_cards.Tabs[i].region) && TABLES.config_cards.Tabs[i].region != 100)
                {
                    rtfIdDic[TABLES.config_cards.Tabs[i].region] = new List<uint>();
                }
                if (TABLES.config_cards.Tabs[i].region == 100)
                {
                    // Region 100 cards are grouped with key 0 rather than under 100.
                    rtfIdDic[0].Add(TABLES.config_cards.Tabs[i].id);
                }
                else
                {
                    rtfIdDic[TABLES.config_cards.Tabs[i].region].Add(TABLES.config_cards.Tabs[i].id);
                }
            }
            // Sorting by key fixes the section order, and UpdateStatus relies on that same order
            // when it reads content children by index. For example, keys 3, 1, 0 become children
            // 0, 1, 2 holding keys 0, 1, 3.
            rtfIdDic = rtfIdDic.OrderBy(p => p.Key).ToDictionary(p => p.Key, o => o.Value);
            for (int i = 0; i < rtfIdDic.Count; i++)
            {
                var rtfId = rtfIdDic.ElementAt(i);
                int building = rtfId.Key;
                List<uint> cardIdList = rtfId.Value;
                RectTransform rtfContent = Instantiate(RTFtempContent);
                rtfContent.gameObject.SetActive(true);
                rtfContent.SetParent(content, false);
                for (int j = 0; j < cardIdList.Count; j++)
                {
                    // The card row is looked up by id minus one, so id 5 reads Tabs[4].
                    TABLES.config_cards config = TABLES.config_cards.Tabs[(int)cardIdList[j] - 1];
                    RectTransform rtfItem = Instantiate(RTFtemp);
                    rtfItem.gameObject.SetActive(true);
                    rtfItem.SetParent(rtfContent, false);
                    rtfItem.transform.Find("Logo").GetComponent<Image>().sprite = SpriteAtlasManager.GetSprite(UserDef.GetLargePictureByID(config.Picture), "SpriteAtlasIcons");
                    Image mini = rtfItem.transform.Find("Logo/LogoMin").GetComponent<Image>();
                    // Cards without a small picture hide the overlay; otherwise it is shown and
                    // given its sprite. The activeSelf checks skip SetActive when the state
                    // already matches.
                    if (UserDef.GetSmallPictureByID(config.Picture) == "")
                    {
                        if (mini.gameObject.activeSelf)
                        {
                            mini.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (!mini.gameObject.activeSelf)
                        {
                            mini.gameObject.SetActive(true);
                        }
                        mini.sprite = SpriteAtlasManager.GetSprite(UserDef.GetSmallPictureByID(config.Picture), "SpriteAtlasIcons");
                    }
                    // The first three frameColor values are used as RGB, with alpha fixed at 1.
                    rtfItem.transform.Find("Frame").GetComponent<Image>().color = new Color(config.frameColor[0], config.frameColor[1], config.frameColor[2], 1);
                    rtfItem.transform.Find("Name").GetComponent<Text>().text = UserDef.GetTextStringByID((uint)config.text);
                    rtfItem.transform.Find("Buffs/BuffName").GetComponent<Text>().text = UserDef.GetTitleStringByID((uint)config.text).Substring(0, config.describe.Length - 1) ?? "";
                    SetItemUI(rtfItem, config);
                }
                // Keys 1 to 14 take their title from building table row key - 1; key 0 and any
                // other key use a shared text.
                if (building > 0 && building <= 14)
                {
                    rtfContent.transform.Find("Title/Text").GetComponent<Text>().text = TABLES.config_building.Tabs[building - 1].name;
                }
                else
                {
                    rtfContent.transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13002);
                }
                // Moving Title to the last sibling leaves the card items at child indices 0 to
                // n-1, which UpdateStatus reads through GetChild(j).
                rtfContent.transform.Find("Title").SetAsLastSibling();
            }
            getCardBtn = transform.Find("GetCardBtn").GetComponent<Button>();
            getCardBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(13001);
            getCardBtn.onClick.AddListener(() => { GetCardClick(); });
        }
        void GetCardClick()
        {
            AudioManager.Play(2);
            // The panel hides first, and ShopUI.FormCardUI is set before OpenUI so the flag is
            // already in place when the shop opens.
            HidePanel();
            ShopUI.FormCardUI = true;
            Main.OpenUI("ShopUI");
        }
        private void OnEnable()
        {
            // Refreshes every time the panel is shown; before initialization UpdateStatus returns
            // at once.
            UpdateStatus();
        }
        //检查状态
        public void UpdateStatus()
        {
            // Returns until the base class marks the panel initialized, because rtfIdDic and the
            // section children are built in _Start.
            if (!this.inited)
            {
                return;
            }
            for (int i = 0; i < rtfIdDic.Count; i++)
            {
                var rtfId = rtfIdDic.ElementAt(i);
                int building = rtfId.Key;
                List<uint> cardIdList = rtfId.Value;
                // Child i of content is the section built for the i-th sorted key.
                RectTransform rtfContent = content.GetChild(i).GetComponent<RectTransform>();
                // A section is shown when its key is 100 or not above the number of buildings the
                // user has, so key 0 is always shown. With 3 buildings, keys 0 to 3 show, while
                // key 4 is hidden and its items are skipped.
                if (building == 100 || building <= UserDataHelper.User.buildingInfos.Count)
                {
                    rtfContent.gameObject.SetActive(true);
                }
                else
                {
                    rtfContent.gameObject.SetActive(false);
                    continue;
                }
                for (int j = 0; j < cardIdList.Count; j++)
                {
                    TABLES.config_cards config = TABLES.config_cards.Tabs[(int)cardIdList[j] - 1];
                    RectTransform rtfItem = rtfContent.GetChild(j).GetComponent<RectTransform>();
                    SetItemUI(rtfItem, config);
                }
            }
        }
        //设置item
        public void SetItemUI(RectTransform rtf, TABLES.config_cards config)
        {
            // The user's progress for this card is read from cardInfos at id - 1.
            UserData.CardInfo ci = UserDataHelper.User.cardInfos[(int)config.id - 1];
            rtf.transform.Find("Level").GetComponent<Image>().sprite = SpriteAtlasManager.GetSprite("LV" + ci.level, "SpriteAtlasIcons");
            // The last character of describe is used as the sign written before each value.
            string sign = config.describe.Substring(config.describe.Length - 1, 1);
            // Region 1 cards of type 9 show plain numbers; all other cards get a percent sign.
            string symble = config.region == 1 && config.type == 9 ? "" : "%";
            int nextBuff = UserData.GetNextCardBuff(config, (int)ci.level);
            int currBuff = UserData.GetCurrCardBuff(config, (int)ci.level);
            // A negative next buff marks the max level. The next-value text is then centered and
            // widened to 300 so it shows the current value alone with (Max).
            if (nextBuff < 0f)
            {
                RectTransform tran = rtf.transform.Find("Buffs/Buff1") as RectTransform;
                tran.anchoredPosition = new Vector2(0, tran.anchoredPosition.y);
                tran.sizeDelta = new Vector2(300, tran.sizeDelta.y);
                tran.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                tran.GetComponent<Text>().text = string.Format("{0}{1}{2} (Max)", sign, currBuff, symble);
                // The current-value text and A are destroyed only while A still exists, so later
                // refreshes of a maxed card skip this step.
                if (rtf.transform.Find("Buffs/A"))
                {
                    UnityEngine.Object.Destroy(rtf.transform.Find("Buffs/Buff0").gameObject);
                    UnityEngine.Object.Destroy(rtf.transform.Find("Buffs/A").gameObject);
                }
            }
            else
            {
                // Below max, Buff0 shows the current value and Buff1 the next one; with sign + and
                // buffs 5 and 8 they read +5% and +8%.
                rtf.transform.Find("Buffs/Buff0").GetComponent<Text>().text = string.Format("{0}{1}{2}", sign, currBuff, symble);
                rtf.transform.Find("Buffs/Buff1").GetComponent<Text>().text = string.Format("{0}{1}{2}", sign, nextBuff, symble);
            }

            Slider slider = rtf.transform.Find("Slider").GetComponent<Slider>();
            // At max the slider is shown full on a 0 to 1 range, and the method returns before the
            // level requirement is read.
            if (nextBuff < 0f)
            {
                rtf.transform.Find("Slider/Progress").GetComponent<Text>().text = "Max";
                slider.minValue = 0f;
                slider.maxValue = 1f;
                slider.value = 1f;
                return;
            }
            // Otherwise the slider runs from 0 to the count the current level needs; 7 owned out
            // of 20 shows 7/20 and fills 35%.
            int cardLvFinalNeed = UserData.GetCardCurrLevelNeed(config, (int)ci.level);
            rtf.transform.Find("Slider/Progress").GetComponent<Text>().text = string.Format("{0}/{1}", ci.count, cardLvFinalNeed);

            slider.minValue = 0f;
            slider.maxValue = cardLvFinalNeed;
            slider.value = ci.count;
        }
    }
}
