/*
 * Panel offering a money reward for watching an ad, using the second config_ad row. The reward is
 * the current total output times the row's effect times the ad-money card multiplier. It is
 * recomputed when the panel is shown and whenever output changes, until the reward is taken. Both
 * accepting and declining schedule the next ad popup, and the hide callback reports whether the
 * reward was taken.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Hotfix.TABLES;
using DragonBones;

namespace Hotfix
{
    public class TouzhirenUI : AnimateUIBase
    {
        private Text rewardText;
        private config_ad config;
        private bool geted;
        private Tween adsTweener;
        private double money;
        private MoneyUnitType moneyUnitType;
        private UnityArmatureComponent dragonBone;
        protected override void _Start()
        {
            transform.Find("TitleText").GetComponent<Text>().text = UserDef.GetTextByID(13512).text;
            transform.Find("Des").GetComponent<Text>().text = UserDef.GetTextByID(11901).text;
            rewardText = transform.Find("InfoBg/Text").GetComponent<Text>();
            var adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(11902).text;
            adsBtn.onClick.AddListener(() =>
            {
                AdSDKCalls.ShowAd(() => { AdsClick(); }, "TouzhirenUI");
            });
            var cancelBtn = transform.Find("NotNeedBtn").GetComponent<Button>();
            cancelBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextByID(11904).text;
            cancelBtn.onClick.AddListener(() => { ClosePanel(); });
            // config must be set before the InitReward call below, which reads config.effect.
            config = config_ad.Tabs[1];
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);
            
            dragonBone = this.transform.Find("DAnim").GetComponent<UnityArmatureComponent>();
            dragonBone.animation.Stop(null);
            dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);
            InitReward();
        }
        void OnEnable()
        {
            // Before _Start has run, the fields are unset, so the first show relies on _Start
            // alone.
            if (!inited)
                return;
            adsTweener.Play();
            InitReward();
            dragonBone.animation.Play("Anim0", 1);
        }
        public override void ClosePanel()
        {
            adsTweener.Pause();
            geted = false;
            if (!GuideManager.guideSegRunning[1])
            {
                TimerManager.Instance.Timer("AdPop_" + config.id.ToString(), config.nextTime,null, Main.mainCanvasInst.ShowPopBtn);
            }
            base.ClosePanel();
        }
        void AdsClick()
        {
            geted = true;
            // Pays out the amount last computed by InitReward.
            EffectManager.PlayMoveMoneyUIEffect(money, moneyUnitType);
            if (!GuideManager.guideSegRunning[1])
            {
                TimerManager.Instance.Timer("AdPop_" + config.id.ToString(), config.nextTime, null, Main.mainCanvasInst.ShowPopBtn);
            }
            // The base close skips the override, so geted stays true for OnHidePanelCompleted;
            // that is why the popup timer is scheduled here.
            base.ClosePanel();
        }
        public void InitReward()
        {
            // Example: output 1000 with effect 5 and multiplier 1.2 gives 6000 in the current
            // output's money unit.
            money = MainCanvas.allOutput_m * config.effect * UserDataHelper.User.GetCardBuffByRedion(CardType.AdsMoney, RegionType.Other);
            // The unit is captured together with the amount so the payout uses a matching pair.
            moneyUnitType = MainCanvas.allOutput_mu;
            rewardText.text = UserDef.GetTextByID(12302).text + UserDef.MoneyString(money, moneyUnitType);
        }
        protected override void OnHidePanelCompleted()
        {
            Main.mainCanvasInst.DoHideAdBtnAnim((int)config.id - 1, geted);
        }
        public override void OnReceiveMessage(UIMsgType msgType, int state)
        {
            // Once the reward is taken, output changes no longer alter the amount.
            if(msgType== UIMsgType.ChangeAllOutput && !geted)
            {
                InitReward();
            }
        }
        void OnAnimationEventHandler(string type, EventObject eventObject)
        {
            if (type == EventObject.COMPLETE)
            {
                dragonBone.animation.Play("Anim1", 0);
            }
        }
    }

}
