/*
 * Offers a money reward worth config.effect times the current total output for watching an ad. Use
 * is limited by maxFrequency in row 5 of config_ad and by a cooldown timestamp stored on the user.
 * _Start wires the buttons and calls UpdateUI, and OnEnable calls it again on every show. UpdateUI
 * either disables the ad button and runs a keyed countdown timer until the stored timestamp, or
 * shows how many uses remain. ClosePanel cancels that timer, so it only runs while the panel is
 * visible.
 */
using DG.Tweening;
using UnityEngine.UI;
using DragonBones;

namespace Hotfix
{
    public class GetMoneyUI: AnimateUIBase
    {
        private Text rewardText;
        private Text countDownText;
        private Button adsBtn;
        private Hotfix.TABLES.config_ad config;
        private Tween adsTweener;
        private UnityArmatureComponent dragonBone;
        protected override void _Start()
        {
            config = Hotfix.TABLES.config_ad.Tabs[5];
            transform.Find("TitleText").GetComponent<Text>().text = UserDef.GetTextByID(13516).text;
            transform.Find("Des").GetComponent<Text>().text = UserDef.GetTextStringByID(11801);
            rewardText = transform.Find("InfoBg/Text").GetComponent<Text>();
            countDownText = transform.Find("CountDownText").GetComponent<Text>();
            adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(11802);
            adsBtn.onClick.AddListener(() =>
            {
                AdSDKCalls.ShowAd(new AdSDKCalls.CallBack(() =>
                {
                    UserDataHelper.User.AddGetMoney();
                    EffectManager.PlayMoveMoneyUIEffect(MainCanvas.allOutput_m * config.effect, MainCanvas.allOutput_mu); 
                }), "");
                // Closes right after ShowAd returns, without waiting for the reward callback.
                ClosePanel();
            });
            Button noNeedBtn = transform.Find("NotNeedBtn").GetComponent<Button>();
            noNeedBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(11804);
            noNeedBtn.onClick.AddListener(() =>
            {
                ClosePanel();
            });
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);

            dragonBone = transform.Find("DAnim").GetComponent<UnityArmatureComponent>();
            dragonBone.animation.Stop(null);
            dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);
            UpdateUI();
        }
        private void OnEnable()
        {
            if (!inited) return;
            adsTweener.Play();
            UpdateUI();
            dragonBone.animation.Play("Anim0", 1);
        }
        public override void ClosePanel()
        {
            adsTweener.Pause();
            TimerManager.Instance.UnTimer("AdGetMoneyCountDownTimer");
            base.ClosePanel();
        }
        public void UpdateUI()
        {
            // A timestamp of 0 means no cooldown. For example, timestamp 1000 and server time 940
            // give a 60-second timer that ticks UpdateDownTimeText and ends in DowntimeOver.
            if (UserDataHelper.User.ad_GetMoney_CountDownTime> 0 && UserDataHelper.User.ad_GetMoney_CountDownTime > TimeTool.GetServerTimeSpanSecondsNow())
            {
                transform.Find("AdsBtn").GetComponent<Button>().interactable = false;
                TimerManager.Instance.Timer("AdGetMoneyCountDownTimer", (float)(UserDataHelper.User.ad_GetMoney_CountDownTime - TimeTool.GetServerTimeSpanSecondsNow()), UpdateDownTimeText, DowntimeOver);
            }
            else
            {
                // Clears an expired timestamp so later checks take this branch directly. The count
                // text shows maxFrequency - GetMoneyCount, e.g. 5 - 2 = 3.
                UserDataHelper.User.ad_GetMoney_CountDownTime = 0;
                countDownText.text = UserDef.GetTextStringByID(11805) + string.Format("{0}", config.maxFrequency - UserDataHelper.User.GetMoneyCount);
                adsBtn.GetComponent<Button>().interactable = true;
            }
            // Read on each call from MainCanvas's current output, matching the amount the ad
            // callback pays.
            rewardText.text = UserDef.GetTextByID(12302).text + UserDef.MoneyString(MainCanvas.allOutput_m * config.effect, MainCanvas.allOutput_mu);
        }
        void UpdateDownTimeText(string timerKey, float remainTime)
        {
            countDownText.text = string.Format(UserDef.GetTextStringByID(12603), TimeTool.FormatTime(remainTime));
        }
        void DowntimeOver(string timerKey)
        {
            // InitGetMoneyData runs before the count is rebuilt, so the text reflects the data as
            // it leaves it.
            UserDataHelper.User.InitGetMoneyData();
            adsBtn.GetComponent<Button>().interactable = true;
            countDownText.text = UserDef.GetTextStringByID(11805) + string.Format("{0}", config.maxFrequency - UserDataHelper.User.GetMoneyCount);
        }
        void OnAnimationEventHandler(string type, EventObject eventObject)
        {
            if (type == EventObject.COMPLETE)
            {
                // After the one-shot Anim0 completes, switches to Anim1 with 0 play times, which
                // DragonBones treats as looping.
                dragonBone.animation.Play("Anim1", 0);
            }
        }
    }
}
