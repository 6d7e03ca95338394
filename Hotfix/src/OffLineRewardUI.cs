/*
 * Works out and shows the money earned while the player was away, with a claim button and an ad
 * button that doubles the amount. InitOffLineUI measures the gap from the saved leave time at
 * start. ReOffLineUI measures the real-time gap across a pause and resume. Either opens the panel
 * when the gap reaches five minutes. UpdateUI caps the minutes using a card buff and pays one unit
 * of the current output per six minutes. Closing saves the leave time and plays the money effect
 * with the final amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hotfix.TABLES;
using DragonBones;

namespace Hotfix
{
    public class OffLineRewardUI : AnimateUIBase
    {
        /// <summary>
        /// Both values are in minutes: the shortest absence that opens the panel, and the minutes
        /// per reward unit.
        /// </summary>
        const float offlineMinTime = 5f;
        const float subOfflineTime = 6f;
        /// <summary>
        /// A default cap in minutes; _Start replaces it with a config_ad value.
        /// </summary>
        static int baseOffLineMins = 480;
        public static bool isFirstGeted = false;
        /// <summary>
        /// Set by either claim so that one opening pays once. InitOffLineUI stays closed while it
        /// is set, and ReOffLineUI clears it before reopening.
        /// </summary>
        public static bool isGeted = false;
        static double leaveMinutes = 0.0;
        Text rewardText;
        Text tips;
        Text tips2;
        Button adsBtn;
        double totalReward = 0;
        Tween adsTweener;
        UnityArmatureComponent dragonBone;


        protected override void _Start()
        {
            baseOffLineMins = (int)config_ad.Tabs[4].effect;
            transform.Find("TitleText").GetComponent<Text>().text = UserDef.GetTextByID(13511).text;
            rewardText = transform.Find("RewardBg/Reward").GetComponent<Text>();

            tips = transform.Find("Tips1").GetComponent<Text>();
            tips2 = transform.Find("Tips2").GetComponent<Text>();

            Button getBtn = transform.Find("GetBtn").GetComponent<Button>();
            getBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(12303).text;
            getBtn.onClick.AddListener(() => GetClick());

            adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(12304).text;
            // Doubling happens only through AdsClick, which the ad callback invokes.
            adsBtn.onClick.AddListener(() => AdSDKCalls.ShowAd(() => AdsClick(), ""));
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);

            dragonBone = transform.Find("DAnim").GetComponent<UnityArmatureComponent>();
            dragonBone.animation.Stop(null);
            // OnEnable plays Anim0 once, and this handler then switches to Anim1 with a play count
            // of 0, which loops it.
            dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);

            UpdateUI();
        }

        void OnEnable()
        {
            // OnEnable can run before _Start has found the controls; inited guards against that.
            if (!inited) { return; }

            adsTweener.Play();
            UpdateUI();
            dragonBone.animation.Play("Anim0", 1);
        }

        public override void ClosePanel()
        {
            // The money effect gets whatever totalReward holds now, so the ad path hands over the
            // doubled value.
            adsTweener.Pause();
            TimeTool.SaveLeaveTime();
            EffectManager.PlayMoveMoneyUIEffect(totalReward, MainCanvas.allOutput_mu);
            base.ClosePanel();
        }

        public void UpdateUI()
        {
            double outTimeRate = UserDataHelper.User.GetCardBuffByRedion(CardType.OutTime, RegionType.Other);
            // outTimeRate is a multiplier: 1.5 with base 480 gives a cap of 720 minutes, shown as 240
            // extra.
            int addMins = (int)(baseOffLineMins * (outTimeRate - 1.0));
            int needMins = (int)(baseOffLineMins * outTimeRate);
            // Convert.ToInt32 rounds to the nearest value, with ties going to even; 7.5 becomes 8.
            int duration = Convert.ToInt32(leaveMinutes);
            if (duration >= needMins)
            {
                duration = needMins;
            }
            tips2.text = string.Format(UserDef.GetTextByID(12306).text, duration);
            // tips2 above shows minutes, while the reward uses six-minute units. 100 minutes gives
            // ceil(16.67) = 17 units; the 720-minute cap gives 120.
            duration = Mathf.CeilToInt(duration / subOfflineTime);
            tips.text = string.Format(UserDef.GetTextByID(12305).text, needMins, addMins);
            totalReward = duration * MainCanvas.allOutput_m;
            rewardText.text = UserDef.GetTextByID(12302).text + UserDef.MoneyString(totalReward, MainCanvas.allOutput_mu);
        }

        /// <summary>
        /// Counts the shown value up from half of totalReward to the full amount in 100 steps of
        /// 0.02 s, then adds the money and closes the base panel.
        /// </summary>
        IEnumerator UpdateRewardText()
        {
            int stepCount = 100;
            double startValue = totalReward / 2.0;
            double delta = startValue / stepCount;
            double result = startValue;
            for (int i = 0; i < stepCount; i++)
            {
                result += delta;
                rewardText.text = UserDef.GetTextByID(12302).text + UserDef.MoneyString(result, MainCanvas.allOutput_mu);
                yield return new WaitForSeconds(0.02f);
            }
            rewardText.text = UserDef.GetTextByID(12302).text + UserDef.MoneyString(totalReward, MainCanvas.allOutput_mu);
            StopCoroutine(UpdateRewardText());

            yield return 0.1f;
            UserDataHelper.User.AddMoney(totalReward, MainCanvas.allOutput_mu);
            yield return 0.2f;
            base.ClosePanel();
        }

        void GetClick()
        {
            if (!isGeted)
            {
                isGeted = true;
                ClosePanel();
            }
        }

        void AdsClick()
        {
            if (!isGeted)
            {
                isGeted = true;
                // Doubled before ClosePanel so the effect receives the doubled amount.
                totalReward *= 2.0;
                ClosePanel();
            }
        }

        public static void InitOffLineUI()
        {
            if (GuideManager.IsGuide || isGeted) { return; }
            // Compares the start time with the saved leave time. Under five minutes nothing opens,
            // but isFirstGeted is still set, which enables ReOffLineUI.
            TimeSpan ts = TimeTool.GetStartTime().Subtract(TimeTool.GetLeaveTime());
            if (ts.TotalMinutes >= offlineMinTime)
            {
                leaveMinutes = ts.TotalMinutes;
                Main.OpenUI("OffLineRewardUI");
            }
            isFirstGeted = true;
        }

        static float pausedTime;

        public static void ReOffLineUI(bool isPaused)
        {
            if (GuideManager.IsGuide || !isFirstGeted) { return; }
            if (isPaused)
            {
                pausedTime = Time.realtimeSinceStartup;
            }
            else
            {
                // For example, a 600-second gap is 10 minutes, which opens the panel with
                // leaveMinutes 10.
                float pausedMinutes = (Time.realtimeSinceStartup - pausedTime) / 60.0f;
                if (pausedMinutes >= offlineMinTime)
                {
                    isGeted = false;
                    leaveMinutes = pausedMinutes;
                    Main.OpenUI("OffLineRewardUI");
                }
                // Reset so that the next resume measures from this point.
                pausedTime = Time.realtimeSinceStartup;
            }
        }

        private void OnAnimationEventHandler(string type, EventObject eventObject)
        {
            if (type == EventObject.COMPLETE)
            {
                dragonBone.animation.Play("Anim1", 0);
            }
        }
    }
}
