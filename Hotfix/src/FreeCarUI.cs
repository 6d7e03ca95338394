/*
 * Offers a timed passenger buff in return for watching an ad, with strength, duration and re-show
 * delay taken from row 2 of config_ad. _Start looks up the controls and wires the buttons, and
 * OnEnable refreshes the duration text and replays the intro animation on each show. A finished ad
 * runs AdsClick, which applies the buff and starts its countdown, while declining goes through
 * ClosePanel, which schedules the popup button to return. When hiding completes, the main canvas
 * learns whether the buff was taken.
 */
using DG.Tweening;
using UnityEngine.UI;
using DragonBones;

namespace Hotfix
{
    public class FreeCarUI : AnimateUIBase
    {
        private Button adsBtn;
        private Hotfix.TABLES.config_ad config;
        /// <summary>
        /// True only between a finished ad and the next declined close; read by
        /// OnHidePanelCompleted.
        /// </summary>
        private bool geted;
        private float cardBuffUp;
        private Tween adsTweener;
        private UnityArmatureComponent dragonBone;
        protected override void _Start()
        {
            config = Hotfix.TABLES.config_ad.Tabs[2];
            cardBuffUp = (float)UserDataHelper.User.GetCardBuffByRedion(CardType.Passenger, RegionType.Other);
            transform.Find("TitleText").GetComponent<Text>().text = UserDef.GetTextByID(13514).text;
            transform.Find("InfoBg/Text").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12004), config.effect);
            transform.Find("Des").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12001), config.effect) + TimeTool.FormatTime2((float)config.stayTime * UserDataHelper.User.GetCardBuffByRedion(CardType.Passenger, RegionType.Other));
            adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(12002).text;
            adsBtn.onClick.AddListener(() =>
            {
                AdSDKCalls.ShowAd(new AdSDKCalls.CallBack(() =>
                {
                    AdsClick();
                }), "FreeCarUI");
            });
            Button noNeedBtn = transform.Find("NotNeedBtn").GetComponent<Button>();
            noNeedBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(12003).text;
            noNeedBtn.onClick.AddListener(() =>
            {
                ClosePanel();
            });
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);

            dragonBone = transform.Find("DAnim").GetComponent<UnityArmatureComponent>();
            dragonBone.animation.Stop(null);
            dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);
        }
        private void OnEnable()
        {
            // Does nothing until inited is set, because the tween, config and armature are only
            // assigned in _Start.
            if (!inited) return;
            adsTweener.Play();

            cardBuffUp = (float)UserDataHelper.User.GetCardBuffByRedion(CardType.Passenger, RegionType.Other);
            transform.Find("Des").GetComponent<Text>().text = string.Format(UserDef.GetTextStringByID(12001), config.effect) + TimeTool.FormatTime2(config.stayTime * cardBuffUp);
            dragonBone.animation.Play("Anim0", 1);
        }
        public override void ClosePanel()
        {
            adsTweener.Pause();
            geted = false;
            // Unless guide segment 1 is running, re-shows the popup button after config.nextTime,
            // using a timer keyed by the config id.
            if(!GuideManager.guideSegRunning[1])
                TimerManager.Instance.Timer("AdPop_" + config.id, config.nextTime, null, Main.mainCanvasInst.ShowPopBtn);
            base.ClosePanel();
        }
        /// <summary>
        /// Calls base.ClosePanel, so the override's tween pause and re-show timer are skipped and
        /// geted stays true. The buff lasts stayTime * cardBuffUp seconds, e.g. 300 * 1.5 = 450;
        /// that value is truncated to int for AddBuff but passed unrounded to the countdown timer.
        /// </summary>
        private void AdsClick()
        {
            geted = true;
            EffectManager.PlayAddBuffUIEffect( Main.mainCanvasInst.AutoGetMoveBuffPosition(BuffType.Passenger),()=> {
                Main.SendMainCanvasMessage(UIMsgType.ChangeAllOutput, 0);
                UserDataHelper.User.AddBuff(BuffType.Passenger, (int)(config.stayTime * cardBuffUp), config.effect);
                TimerManager.Instance.Timer("AdCountDown_" + config.id, config.stayTime * cardBuffUp, Main.mainCanvasInst.UpdatePopCountDown, Main.mainCanvasInst.SetAdPopTimer);
            });
            base.ClosePanel();
        }
        protected override void OnHidePanelCompleted()
        {
            Main.mainCanvasInst.DoHideAdBtnAnim(config.id - 1, geted);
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
