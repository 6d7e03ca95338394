/*
 * Runs a panel where watching ads fills three progress steps and, once all three are filled, lets
 * the player open a reward box, which starts a cooldown. The panel also shows a timed buff with a
 * countdown and slider, and the current output as the reward. UpdateUI reads both deadlines and
 * the ad level from user data on each call and picks which widgets to show. It restarts the named
 * TimerManager timers, whose tick and end callbacks keep the texts current. The ad and box buttons
 * change user data and then call UpdateUI again, and ClosePanel removes both timers.
 */
using Hotfix.TABLES;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix
{
    public class AddBuffUI : AnimateUIBase
    {
        Text buffCountDownTime;  //  广告buff持续时间
        Text getCountDownText;   //  获得buff须宝箱 须冷却时间 (广告派发buffCD)

        Text awardText;

        Text des;
        Button adsBtn;
        Button getBtn;
        Slider slider;

        /// <summary>
        /// Filled from the children of bg/Planbg in hierarchy order, and UpdateUI sets entries 0 to
        /// 2, so that node needs at least three toggles.
        /// </summary>
        Toggle[] toggles;
        Transform planbg;

        /// <summary>
        /// The same row that UpdateUI and _Start read through config_ad.Tabs[3]; OpenBoxClick takes
        /// its coolTime from here.
        /// </summary>
        config_ad config;
        protected override void _Start()
        {
            // Caches every widget and wires both buttons, and ends with UpdateUI so the first
            // frame already shows the current state.
            config = config_ad.Tabs[3];
            getDownTimeStr = UserDef.GetTextStringByID(12206);
            transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(12201);
            transform.Find("bg/Tips").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12205), 3);  //  进度3个 产出3次
            transform.Find("GiveBg/text").GetComponent<Text>().text = UserDef.GetTextStringByID(12208);
            buffCountDownTime = transform.Find("bg/TimeImg/BuffCountDownTime").GetComponent<Text>();
            getCountDownText = transform.Find("bg/GetCountDownText").GetComponent<Text>();
            awardText = transform.Find("GiveBg/AwardText").GetComponent<Text>();
            des = transform.Find("Des").GetComponent<Text>();

            planbg = transform.Find("bg/Planbg");
            toggles = transform.Find("bg/Planbg").GetComponentsInChildren<Toggle>();

            adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(12207);
            adsBtn.onClick.AddListener(() =>
                                       {
                                           AdSDKCalls.ShowAd(() =>
                                                             {
                                                                 AdsSuccess();
                                                             },"AddBuffUI");
                                       });

            getBtn = transform.Find("bg/GetBtn").GetComponent<Button>();
            getBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(12204);
            getBtn.onClick.AddListener(() =>
                                       {
                                           OpenBoxClick();
                                       });

            // maxTimes is shown as a time and also becomes the slider maximum, because the slider
            // value is the buff's remaining seconds.
            transform.Find("bg/BuffSumCountDown").GetComponent<Text>().text = UserDef.GetTextStringByID(12203) + TimeTool.FormatTime2(config_ad.Tabs[3].maxTimes);

            slider = transform.Find("bg/Slider").GetComponent<Slider>();
            slider.maxValue = config_ad.Tabs[3].maxTimes;
            slider.minValue = 0;

            UpdateUI();
        }

        /// <summary>
        /// Prefix for the cooldown countdown, loaded in _Start and put before each formatted
        /// remaining time.
        /// </summary>
        private string getDownTimeStr = "";

        private void OnEnable()
        {
            // UpdateUI returns early until inited is set, so an enable before setup does nothing
            // but that early return.
            if (inited)
            {
                GuideManager.Instance.StartGuideSegBySegId(2);
            }
            UpdateUI();
        }

        public override void ClosePanel()
        {
            // Marks both timers removed so their callbacks stop writing to this panel's texts
            // after it closes.
            TimerManager.Instance.UnTimer("BuffTimer");
            TimerManager.Instance.UnTimer("AdGetCountDownTimer");
            base.ClosePanel();
        }

        public void UpdateUI()
        {
            if (!inited)
            {
                return;
            }

            string buffStr = $"{config_ad.Tabs[3].effect * UserDataHelper.User.GetCardBuffByRedion(CardType.Activity, RegionType.Other):f1}";

            des.text = string.Format(UserDef.GetTextStringByID(12202), buffStr);

            transform.Find("bg/AwardEff").GetComponent<Text>().text = UserDef.GetTextStringByID(12901) + buffStr;

            // Three exclusive states: a cooldown still in the future hides both the box button and
            // the progress; otherwise ad level 3 or more shows the box button; otherwise the
            // progress toggles show.
            if (UserDataHelper.User.ad_GetBuffBox_CountDownTime > 0 && UserDataHelper.User.ad_GetBuffBox_CountDownTime > TimeTool.GetServerTimeSpanSecondsNow())  //  禁止获得卡带时
            {
                getBtn.gameObject.SetActive(false);
                planbg.gameObject.SetActive(false);
                getCountDownText.gameObject.SetActive(true);
            }
            else if(UserDataHelper.User.adLv >= 3)
            {
                getBtn.gameObject.SetActive(true);
                getCountDownText.gameObject.SetActive(false);
                planbg.gameObject.SetActive(false);
            }
            else
            {
                getBtn.gameObject.SetActive(false);
                getCountDownText.gameObject.SetActive(false);
                planbg.gameObject.SetActive(true);
                for (int i = 0; i < 3; i++)
                {
                    // Toggle i is on once adLv reaches i + 1, so adLv 2 turns on the first two and
                    // leaves the third off.
                    if (UserDataHelper.User.adLv >= i + 1)
                    {
                        toggles[i].isOn = true;
                    }
                    else
                    {
                        toggles[i].isOn = false;
                    }
                }
            }

            if (UserDataHelper.User.ad_Buff_Time > 0 && UserDataHelper.User.ad_Buff_Time > TimeTool.GetServerTimeSpanSecondsNow())  //  广告buff
            {
                // Remaining seconds are the deadline minus server time now; with ad_Buff_Time at
                // now + 600, the timer runs 600 seconds and the slider starts at 600. An existing
                // BuffTimer only has its time reset.
                TimerManager.Instance.Timer("BuffTimer", (float)(UserDataHelper.User.ad_Buff_Time - TimeTool.GetServerTimeSpanSecondsNow()), UpdateDownTimeText, DowntimeOver);
                slider.value = (float)(UserDataHelper.User.ad_Buff_Time - TimeTool.GetServerTimeSpanSecondsNow());
            }
            else
            {
                // An expired deadline is written back as 0 in user data, so later checks treat the
                // buff as absent.
                UserDataHelper.User.ad_Buff_Time = 0;
                buffCountDownTime.text = "";
                slider.value = 0;
            }

            if (UserDataHelper.User.ad_GetBuffBox_CountDownTime > 0 && UserDataHelper.User.ad_GetBuffBox_CountDownTime > TimeTool.GetServerTimeSpanSecondsNow())  //  禁止获得
            {
                // Same pattern for the cooldown; GetCountDownOver fires when it runs out.
                TimerManager.Instance.Timer("AdGetCountDownTimer", (float)(UserDataHelper.User.ad_GetBuffBox_CountDownTime - TimeTool.GetServerTimeSpanSecondsNow()), UpdateGetCountDownText, GetCountDownOver);
            }
            else
            {
                UserDataHelper.User.ad_GetBuffBox_CountDownTime = 0;
                getCountDownText.text = "";
            }

            awardText.text = UserDef.MoneyString(MainCanvas.allOutput_m, MainCanvas.allOutput_mu);
        }

        public void OpenBoxClick()
        {
            // Opening the box uses up the ad progress and sets the cooldown deadline to now plus
            // coolTime, so the UpdateUI call below takes the cooldown branch whenever coolTime is
            // above zero.
            UserDataHelper.User.adLv = 0;
            UserDataHelper.User.ad_GetBuffBox_CountDownTime = TimeTool.GetServerTimeSpanSecondsNow() + config.coolTime;
            EffectManager.PlayMoveDiamondUIEffect(50);
            CardboxUI.AutoShow(100, false, false, 5);
            UpdateUI();
        }

        public void AdsSuccess()
        {
            // The level rises before UpdateUI, so the toggles or box button already reflect this
            // ad, and the buff timer is restarted or reset from the new deadline.
            UserDataHelper.User.addAdLv();
            UpdateUI();
            Main.mainCanvasInst.UpdateAddBuffDownTimeText();

            EffectManager.PlayMoveMoneyUIEffect(MainCanvas.allOutput_m, MainCanvas.allOutput_mu);
            Main.UpdateMainCanvasOutput();
        }

        void UpdateGetCountDownText(string timerKey, float remainTime)
        {
            getCountDownText.text = getDownTimeStr + TimeTool.FormatTime(remainTime);
        }

        void GetCountDownOver(string timerKey="")
        {
            // Clears the deadline before UpdateUI so it leaves the cooldown branch and shows the
            // progress or box button again.
            UserDataHelper.User.ad_GetBuffBox_CountDownTime = 0;
            getCountDownText.text = "";
            UpdateUI();
        }

        void UpdateDownTimeText(string timerKey, float remainTime)
        {
            // Runs on each timer tick with the seconds left, which keeps the slider in step with
            // the text.
            slider.value = remainTime;
            buffCountDownTime.text = $"{TimeTool.FormatTime(remainTime)}";
        }

        void DowntimeOver(string timerKey)
        {
            buffCountDownTime.text = "";
        }
    }
}
