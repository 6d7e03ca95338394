/*
 * Drives a seven-day sign-in panel whose slots map by index to config_sign rows. _Start binds the
 * slots. UpdateItems fills in each slot's icon, text and check mark from config and the user's
 * sign status, and UpdateItemsEffect pulses the slots that can be claimed. A click on a claimable
 * slot grants the reward by getType, records it, and refreshes this panel and the main canvas
 * button. The seventh slot has its own award text, scale and card-pack display.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Hotfix.TABLES;

namespace Hotfix
{
    public class SevenSignUI : AnimateUIBase
    {
        private UpItem[] upItems;

        protected override void _Start()
        {
            transform.Find("Items/Title").GetComponent<Text>().text = UserDef.GetTextStringByID(13501);
            upItems = new UpItem[7];
            for (int i = 0; i < upItems.Length; i++)
            {
                // The children must be named "ItemTemp (0)" through "ItemTemp (6)"; a missing one
                // fails at GetComponent.
                Transform trans = transform.Find(string.Format("Items/ItemTemp ({0})", i));
                Button btn = trans.GetComponent<Button>();
                trans.Find("DayNum").GetComponent<Text>().text = (i + 1).ToString();
                upItems[i] = new UpItem
                {
                    Btn = btn,
                    logo = trans.Find("Logo").GetComponent<Image>(),
                    Gou = trans.Find("GouBg").GetComponent<Image>(),
                    desc = trans.Find("Desc").GetComponent<Text>(),
                    Can = trans.Find("Can").GetComponent<Image>(),
                };
                // A per-iteration copy, so that each listener keeps its own index rather than the
                // final loop value.
                int idx = i;
                btn.onClick.AddListener(() => ItemClick(idx));
            }
            upItems[6].logo.transform.Find("Title2").GetComponent<Text>().text = UserDef.GetTextStringByID(12704);

            UpdateItems();
            UpdateItemsEffect();
        }

        void OnEnable()
        {
            UpdateItems();
        }

        void DoItemEffect(int i, bool claimable)
        {
            // Running tweens are killed and the color and scale are reset first, so repeated calls
            // don't stack loops or start from a mid-tween value.
            upItems[i].Can.DOKill();
            upItems[i].Can.color = Color.white;
            upItems[i].Can.transform.DOKill();
            upItems[i].Can.transform.localScale = Vector3.one;
            upItems[i].Can.gameObject.SetActive(claimable);
            if (claimable)
            {
                // From() starts at alpha 0 and enlarged, and yoyo with -1 repeats forever, giving
                // a pulse. The seventh slot scales less: 1.05 against 1.1.
                upItems[i].Can.DOFade(0.0f, 1f).From().SetLoops(-1, LoopType.Yoyo);
                upItems[i].Can.transform.DOScale(i == 6 ? 1.05f : 1.1f, 1f).From().SetLoops(-1, LoopType.Yoyo);
            }
        }

        void UpdateItemsEffect()
        {
            for (int i = 0; i < upItems.Length; i++)
            {
                DoItemEffect(i, UserDataHelper.User.CheckSignAwardByIdx(i));
            }
        }

        public void UpdateItems()
        {
            // Before _Start, upItems is unset, and OnEnable can call this early.
            if (!inited) { return; }
            for (int i = 0; i < upItems.Length; i++)
            {
                config_sign config = config_sign.Tabs[i];
                // The seventh slot hides its description and shows the finish-award text with a
                // percent from config_cards row 37; a value of 5 shows "5%".
                if (i == upItems.Length - 1)
                {
                    upItems[i].desc.gameObject.SetActive(false);
                    upItems[i].desc.transform.parent.Find("bg/FinishAward").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12705),
                        config_cards.Tabs[37].lvlSplitBuff[0].ToString() + "%");
                }
                upItems[i].logo.sprite = SpriteAtlasManager.GetSprite(UserDef.GetLargePictureByID(config.pictureNum), "SpriteAtlasIcons");
                upItems[i].logo.SetNativeSize();
                upItems[i].desc.text = UserDef.GetTextStringByID(config.text) + UserDef.GetTextByID(12901).text + config.number.ToString();
                // The check mark shows for each slot already claimed.
                upItems[i].Gou.gameObject.SetActive(UserDataHelper.User.GetSignAwardStatus[i]);
            }

            UpdateItemsEffect();
        }

        public void ItemClick(int index)
        {
            // Clicks on unclaimable slots do nothing, so the buttons are never disabled.
            if (!UserDataHelper.User.CheckSignAwardByIdx(index))
            {
                return;
            }
            config_sign sc = config_sign.Tabs[index];
            // 0 plays the diamond effect and 1 opens a card pack. Case 2 grants nothing here, but
            // the claim is still recorded.
            switch (sc.getType)
            {
                case 0: // 钻石奖励
                    EffectManager.PlayMoveDiamondUIEffect((int)sc.number); // 播放钻石掉落动画
                    break;
                case 1: // 卡包奖励
                    if (index == upItems.Length - 1)
                    {
                        CardboxUI.AutoShowSign((int)sc.number);
                    }
                    else
                    {
                        CardboxUI.AutoShow((int)sc.number, false, true, 5); // 打开卡包
                    }
                    break;
                case 2:
                    break;
            }
            // UpdateItems reruns UpdateItemsEffect, so the claimed slot stops pulsing once
            // CheckSignAwardByIdx reports false for it.
            UserDataHelper.User.UpdateGetStatus(index);
            UpdateItems();
            Main.mainCanvasInst.UpdateSevenSignBtn();
        }

        private class UpItem
        {
            public Text desc;
            public Image logo;
            public Image Can;
            public Image Gou;
            public Button Btn;
        }
    }
}
