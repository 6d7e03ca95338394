/*
 * Runs a timed diamond reward panel. The player claims the diamonds for the current loot level and
 * then waits out a cooldown, and may first watch an ad for a chance to raise the level. Claim
 * state lives on UserDataHelper.User as lootLv and as lootEndTime in server seconds. UpdateUIData
 * reads both to choose between the cooldown view, the claim view and the max-level view. During a
 * cooldown a named timer drives the countdown text and, on expiry, resets the level and redraws.
 * Closing the panel pauses its looping tweens and removes the timer; re-enabling resumes both.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Random = System.Random;

namespace Hotfix
{
    public class DiamondIndianaUI : AnimateUIBase
    {
        private UnityEngine.UI.Text diamondCountText;

        /// <summary>
        /// 倒计时显示文字
        /// </summary>
        private UnityEngine.UI.Text text_diamond_downTime;

        /// <summary>
        /// 倒计时全通知文字
        /// </summary>
        string getDownTimeStr = "";

        private UnityEngine.UI.Text desText;

        private UnityEngine.UI.Button getBtn;
        private UnityEngine.UI.Button getBtn2;
        private UnityEngine.UI.Button adsBtn;

        private UnityEngine.Transform lightBg;
        private UnityEngine.UI.Image imgDiamond;

        /// <summary>
        /// A percentage compared against a 0–99 roll in CheckDouble. It is reloaded from
        /// config_loot on every UpdateUIData.
        /// </summary>
        private int nowOdds; //当前掉落概率
        private Tween adsTweener;
        private Tween lightTweener;

        protected override void _Start()
        {
            getDownTimeStr = UserDef.GetTextStringByID(12505);
            transform.Find("Title/Text").GetComponent<UnityEngine.UI.Text>().text = UserDef.GetTextStringByID(13507);

            transform.Find("Text").GetComponent<Text>().text = UserDef.GetTextByID(12501).text;

            desText = transform.Find("DesText").GetComponent<Text>();

            diamondCountText = transform.Find("DiamondCountbg/DiamondCountText").GetComponent<Text>();
            text_diamond_downTime = transform.Find("CountDownText").GetComponent<Text>();

            getBtn = transform.Find("GetBtn").GetComponent<UnityEngine.UI.Button>();
            getBtn.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = UserDef.GetTextByID(12504).text;
            getBtn.onClick.AddListener(delegate
            {
                GetDiamondClick(); //直接领取
            });

            getBtn2 = transform.Find("GetBtn2").GetComponent<UnityEngine.UI.Button>();
            getBtn2.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = UserDef.GetTextByID(12604).text;
            getBtn2.onClick.AddListener(delegate
            {
                GetDiamondClick(); //直接领取
            });
            adsBtn = transform.Find("AdsBtn").GetComponent<UnityEngine.UI.Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(12503).text;
            adsBtn.onClick.AddListener(delegate
            {
                AdSDKCalls.ShowAd(()=>{AdsClick();},"");
            });
            //播放按钮特效
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);
            lightBg = transform.Find("LightBg");
            lightTweener = EffectManager.GetRotateLightTween(lightBg);
            imgDiamond = transform.Find("ImgDiamond").GetComponent<UnityEngine.UI.Image>();
            //更新UI数据
            UpdateUIData();
        }

        public override void ClosePanel()
        {
            // Pauses rather than kills, so OnEnable can resume the same tweens.
            adsTweener.Pause();
            lightTweener.Pause();
            
            // Removing the timer stops countdown callbacks while closed. If the cooldown is still
            // running, OnEnable restarts the timer through UpdateUIData.
            TimerManager.Instance.UnTimer("DiamondCountDown"); //移除倒计时
            
            base.ClosePanel();
        }

        private void OnEnable()
        {
            // Does nothing until initialisation has run, since the tweens and buttons are only set
            // in _Start.
            if (!inited)
                return;
            adsTweener.Play();
            lightTweener.Play();
            UpdateUIData();
        }

        private void UpdateUIData(bool withAnim = false)
        {
            // Cooldown branch: a claim was made and its end time is still in the future.
            if (UserDataHelper.User.lootEndTime > 0 && UserDataHelper.User.lootEndTime > TimeTool.GetServerTimeSpanSecondsNow())
            {
                getBtn.interactable = false;
                adsBtn.interactable = false;
                //正在领取中
                adsBtn.gameObject.SetActive(true); //观看广告翻倍按钮
                getBtn.gameObject.SetActive(false); //领取按钮
                getBtn2.gameObject.SetActive(false); //领取按钮
                desText.text = "";
                // The timer runs for the remaining seconds, e.g. an end time 90 seconds ahead
                // gives a 90-second countdown. It calls UpdateDiamondCountDown with the remaining
                // time and DiamondCountDownEnd when it ends.
                TimerManager.Instance.Timer("DiamondCountDown",
                    (float)(UserDataHelper.User.lootEndTime - TimeTool.GetServerTimeSpanSecondsNow()),
                    UpdateDiamondCountDown, DiamondCountDownEnd); 
            }
            else
            {
                // A positive end time that has already passed means the cooldown expired while no
                // timer was running. InitLootLv is called here, as the timer's end handler would
                // have done.
                if (UserDataHelper.User.lootEndTime > 0)
                {
                    UserDataHelper.User.InitLootLv();
                }

                //没有领取
                getBtn.interactable = true;
                adsBtn.interactable = true;
                text_diamond_downTime.text = "";
                var lv = UserDataHelper.User.lootLv;
                // At the last config_loot level no further doubling is offered, and only the
                // second claim button shows.
                if (lv >= TABLES.config_loot.Tabs.Length - 1)
                {
                    //已经到最大级了
                    adsBtn.gameObject.SetActive(false); //观看广告翻倍按钮
                    getBtn.gameObject.SetActive(false); //领取按钮
                    getBtn2.gameObject.SetActive(true); //领取按钮
                    lv = TABLES.config_loot.Tabs.Length - 1;
                    desText.text = UserDef.GetTextStringByID(12506);
                }
                else
                {
                    adsBtn.gameObject.SetActive(true);  //观看广告翻倍按钮
                    getBtn.gameObject.SetActive(true);  //领取按钮
                    getBtn2.gameObject.SetActive(false); //领取按钮
                    // The level's probability is shown with a percent sign. The extra argument 2
                    // fills slot {1} if the text uses one.
                    desText.text = string.Format(UserDef.GetTextByID(12502).text, TABLES.config_loot.Tabs[lv].probability + "%", 2);
                }
            }

            // Shows the diamonds the current level pays and loads that level's probability as
            // nowOdds for CheckDouble.
            diamondCountText.text = UserDef.GetTextByID(12901).text + TABLES.config_loot.Tabs[UserDataHelper.User.lootLv].number.ToString();
            nowOdds = (int)TABLES.config_loot.Tabs[UserDataHelper.User.lootLv].probability;
        }

        /// <summary>
        /// 倒计时监听
        /// </summary>
        /// <param name="timerKey"></param>
        /// <param name="remainTime"></param>
        private void UpdateDiamondCountDown(string timerKey, float remainTime)
        {
            text_diamond_downTime.text = getDownTimeStr + TimeTool.FormatTime(remainTime);
        }

        /// <summary>
        /// //倒计时结束重新刷新页面
        /// </summary>
        /// <param name="timerKey"></param>
        private void DiamondCountDownEnd(string timerKey)
        {
            UserDataHelper.User.InitLootLv();
            UpdateUIData();
        }

        private void GetDiamondClick()
        {
            UserDataHelper.User.isLoot = true;
            // The cooldown always uses level 0's coolTime, whatever the current level. The reward
            // amount uses the current level.
            UserDataHelper.User.lootEndTime = TimeTool.GetServerTimeSpanSecondsNow() + TABLES.config_loot.Tabs[0].coolTime;
            EffectManager.PlayMoveDiamondUIEffect((int)TABLES.config_loot.Tabs[UserDataHelper.User.lootLv].number);
            // The redraw now takes the cooldown branch, because lootEndTime was just set in the
            // future.
            UpdateUIData();
        }

        /// <summary>
        /// 判断是否翻倍成功
        /// </summary>
        private bool CheckDouble()
        {
            bool isDoubleTrue = false;
            // Next(0, 100) returns 0 to 99, so a probability of 30 succeeds on 30 of 100 values. A
            // probability of 0 never succeeds; 100 or more always does.
            if (new System.Random().Next(0, 100) < nowOdds)
            {
                isDoubleTrue = true;
            }

            return isDoubleTrue;
        }

        private void AdsClick()
        {
            // Both buttons stay disabled until AdsSucceed's animations re-enable them, so a second
            // roll cannot start mid-animation.
            getBtn.interactable = false;
            adsBtn.interactable = false;
            imgDiamond.color = Color.white;
            // DOKill(true) completes any running tween on the image's transform first, so the
            // shake starts from that tween's end state.
            imgDiamond.transform.DOKill(true);
            // The roll happens only after the 1.5-second shake completes.
            imgDiamond.transform.DOShakePosition(1.5f, new Vector3(15,15,0),40,180,false,false).OnComplete(() =>
            {
                AdsSucceed();
            });
        }


        //广告观看成功回调
        public void AdsSucceed()
        {
            if (CheckDouble())
            {
                Debug.Log("翻倍成功!!!");
                MessageBoxUI.Show(UserDef.GetTextStringByID(12507));
                // Raising the level makes the next UpdateUIData show the next config_loot row's
                // number and probability.
                UserDataHelper.User.lootLv += 1;
                imgDiamond.transform.DOScale(1.5f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    imgDiamond.transform.DOScale(1, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack);
                });

                diamondCountText.transform.DOScale(1.5f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    diamondCountText.transform.DOScale(1, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack);
                    // The redraw and re-enabling wait for the first 0.5-second scale-up of the
                    // count text to finish.
                    UpdateUIData();
                    getBtn.interactable = true;
                    adsBtn.interactable = true;
                });
            }
            else
            {
                MessageBoxUI.Show(UserDef.GetTextStringByID(12508));
                // On failure the image dims to grey over 1 second. The buttons then come back, and
                // the image fades back to white after a further 1-second delay.
                imgDiamond.DOColor(new Color(0.5f, 0.5f, 0.5f, 1), 1f).OnComplete(() =>
                {
                    imgDiamond.DOColor(Color.white, 1f).SetDelay(1f);
                    getBtn.interactable = true;
                    adsBtn.interactable = true;
                });
            }
        }
    }
}
