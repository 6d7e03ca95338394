/*
 * Panel offering an efficiency buff in exchange for watching an ad, driven by the first config_ad
 * row. The buff's duration is that row's stayTime scaled by the player's speed-up card multiplier,
 * recomputed each time the panel is shown. Watching the ad runs AdsClick, which applies the buff
 * and starts a countdown. Declining goes through ClosePanel, which schedules the next ad popup.
 * OnHidePanelCompleted reports to the main canvas whether the buff was taken.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hotfix.TABLES;
using DragonBones;
namespace Hotfix
{
    public class SpeedUpUI : AnimateUIBase
    {
        private config_ad config;
        private bool geted;
        private float cardBuffUp;
        private Tween adsTweener;
        private UnityArmatureComponent dragonBone;
        /// <summary>
        /// Builds the texts and button handlers once. OnEnable refreshes them on later shows and
        /// does nothing until inited is set.
        /// </summary>
        protected override void _Start()
        { 
            config = config_ad.Tabs[0];
            cardBuffUp = (float)UserDataHelper.User.GetCardBuffByRedion(CardType.SpeedUpTime, RegionType.Other);
            transform.Find("TitleText").GetComponent<Text>().text = UserDef.GetTextByID(13513).text;
            // Example: stayTime 60 with a multiplier of 1.5 shows a duration formatted from 90.
            transform.Find("Des").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12101), config.effect) + TimeTool.FormatTime2(config.stayTime* cardBuffUp);
            transform.Find("InfoBg/Text").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12104), config.effect);
            var adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(12102);
            adsBtn.onClick.AddListener(() =>
            {
                // AdsClick runs only as the completion callback of the ad call.
                AdSDKCalls.ShowAd(()=> { AdsClick(); }, "SpeedUpUI");
            });
            var cancelBtn = transform.Find("NotNeedBtn").GetComponent<Button>();
            cancelBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(12103);
            cancelBtn.onClick.AddListener(() => { ClosePanel(); });
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);

            dragonBone = this.transform.Find("DAnim").GetComponent<UnityArmatureComponent>();
            // Stopped here so the intro animation only starts from OnEnable; the COMPLETE listener
            // chains the intro into the looping idle.
            dragonBone.animation.Stop(null);
            dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);
        }
        void OnEnable()
        {
            if (inited)
            {
                adsTweener.Play();
                cardBuffUp = (float)UserDataHelper.User.GetCardBuffByRedion(CardType.SpeedUpTime, RegionType.Other);
                transform.Find("Des").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12101), config.effect) + TimeTool.FormatTime2(config.stayTime * cardBuffUp);
                dragonBone.animation.Play("Anim0", 1);

            }

        }
        public override void ClosePanel()
        {
            adsTweener.Pause();
            // Resetting geted makes the hide animation report the panel as declined.
            geted = false;
            // No follow-up popup is scheduled while guide segment 1 is running.
            if (!GuideManager.guideSegRunning[1])
            {
                TimerManager.Instance.Timer("AdPop_" + config.id, config.nextTime, null, Main.mainCanvasInst.ShowPopBtn);
            }
            base.ClosePanel();
        }
        void AdsClick()
        {
            geted = true;
            EffectManager.PlayAddBuffUIEffect(Main.mainCanvasInst.AutoGetMoveBuffPosition(BuffType.Efficiency),
                () =>
                {
                    Main.SendMainCanvasMessage(UIMsgType.ChangeAllOutput, 0);
                    // The buff duration is truncated to an int while the timer is not: 60 * 1.5 =
                    // 90 on both, but 45.5 becomes 45 for the buff.
                    UserDataHelper.User.AddBuff(BuffType.Efficiency, (int)(config.stayTime* cardBuffUp), config.effect);
                    TimerManager.Instance.Timer("AdCountDown_" + config.id, config.stayTime * cardBuffUp, Main.mainCanvasInst.UpdatePopCountDown, Main.mainCanvasInst.SetAdPopTimer);
                });
            // Calls the base close directly, skipping this class's override, so geted stays true
            // and no AdPop timer is scheduled here.
            base.ClosePanel();
        }
        protected override void OnHidePanelCompleted()
        {
            // Ad ids start at 1, so id - 1 selects the button index.
            Main.mainCanvasInst.DoHideAdBtnAnim((int)config.id - 1, geted);
        }
        void OnAnimationEventHandler(string type, EventObject eventObject)
        {
            if (type == EventObject.COMPLETE)
            {
                // A play count of 0 loops Anim1 indefinitely after the single pass of Anim0.
                dragonBone.animation.Play("Anim1", 0);
            }
              
        }
    }


}
