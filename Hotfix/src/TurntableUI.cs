/*
 * Runs an ad-driven prize wheel: each ad watched uses one spin from a limited count that refills
 * on a cooldown. _Start builds cumulative odds from config_turntable, sets up the chasing ring of
 * lights and starts the cooldown timer if it has expired. UpdateUI keeps the button state, the
 * remaining-spins text, the reward labels and the countdown timer in step with the user's saved
 * count and end time. After an ad, AdsSuccess uses a spin, picks a slot by weighted draw and spins
 * the wheel to it, and ShowReward pays out when the tween ends. _isRotate blocks new spins until
 * then.
 */
using DG.Tweening;
using Hotfix.TABLES;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix
{
    public class TurntableUI : AnimateUIBase
    {
        public float Speed = 1000f;
        /// <summary>
        /// Set when a spin starts and cleared in ShowReward, which is the tween's OnComplete.
        /// </summary>
        bool _isRotate;
        string countDownPrefix = "";

        /// <summary>
        /// Chosen in AdsSuccess and read by ShowReward once the tween finishes.
        /// </summary>
        public int rewardIdx;

        /// <summary>
        /// Spin duration in seconds.
        /// </summary>
        public const float ContinuousTime = 3f;


        Text text_turntable_downTime;
        Text des;
        RectTransform rotateGo;
        Button adsBtn;
        /// <summary>
        /// Cumulative probabilities. For example, probabilities 10, 20, 30 and 40 give 10, 30, 60
        /// and 100.
        /// </summary>
        int[] rates;


        protected override void _Start()
        {
            countDownPrefix = UserDef.GetTextStringByID(12403);
            Speed = 1000f;

            text_turntable_downTime = transform.Find("CountDownText").GetComponent<Text>();
            transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13506);
            rotateGo = transform.Find("TurntableBody/RotateGo").GetComponent<RectTransform>();
            des = transform.Find("Des").GetComponent<Text>();
            adsBtn = transform.Find("AdsBtn").GetComponent<Button>();
            adsBtn.transform.GetChild(0).GetComponent<Text>().text = UserDef.GetTextStringByID(12401);

            adsBtn.onClick.AddListener(() => {
                // Clicks during a spin are ignored, so no ad is shown and no spin is used.
                if (_isRotate) { return; }    //转动时点击了按钮
                AdSDKCalls.ShowAd(() =>
                {
                    WatchAdsClick();
                }, "");
            });
            // The tween is kept so that OnEnable and ClosePanel can play and pause it.
            adsTweener = EffectManager.GetScaleBtnTween(adsBtn.transform);

            //效果初始化
            Transform tlights = transform.Find("TurntableBody/Lights");
            LightOns = new Image[tlights.childCount];
            LightOffs = new Image[tlights.childCount];
            for (int i = 0; i < tlights.childCount; i++)
            {
                LightOns[i] = tlights.GetChild(i).Find("On").GetComponent<Image>();
                LightOffs[i] = tlights.GetChild(i).Find("Off").GetComponent<Image>();

                // Every light starts invisible and at zero scale, and LightEffects grows them in
                // one by one.
                LightOns[i].color = new Color(1, 1, 1, 0);
                LightOns[i].rectTransform.localScale = Vector3.zero;
                LightOffs[i].color = new Color(1, 1, 1, 0);
                LightOffs[i].rectTransform.localScale = Vector3.zero;
            }
            lightSpeedScale = 1f;
            LightEffects(0);

            rates = new int[config_turntable.Tabs.Length];
            int rateSum = 0;
            for (int i = 0; i < config_turntable.Tabs.Length; i++)
            {
                rateSum += (int)config_turntable.Tabs[i].probability;
                rates[i] = rateSum;
            }
            // Starts a new cooldown window when the saved end time has passed: the count resets
            // and the end time becomes now plus the first entry's coolTime.
            if (UserDataHelper.User.turntableEndTime <= TimeTool.GetServerTimeSpanSecondsNow())
            {
                UserDataHelper.User.ResetTurntableCount();
                UserDataHelper.User.turntableEndTime = TimeTool.GetServerTimeSpanSecondsNow() + config_turntable.Tabs[0].coolTime;
                InstanceMonoBase<TimerManager>.Instance.Timer("TurntableCountDown", Convert.ToSingle(config_turntable.Tabs[0].coolTime), UpdateTurntableCountDown, TurntableCountDownEnd);
            }

        }

      


        /// <summary>
        /// The inited guard skips the first enable, before _Start has found the button and text
        /// references.
        /// </summary>
        void OnEnable()    //每次打开界面都调用一次
        {
            if (!inited) { return; }
            
            adsTweener.Play();

            UpdateUI();
        }
        public override void ClosePanel()
        {
            adsTweener.Pause();
            base.ClosePanel();
        }

        public void UpdateUI()
        {
            double curTime = TimeTool.GetServerTimeSpanSecondsNow();
            // An expired window is reset here as well, so reopening the panel after the cooldown
            // gives fresh spins.
            if (UserDataHelper.User.turntableEndTime <= curTime)
            {
                UserDataHelper.User.ResetTurntableCount();
                UserDataHelper.User.turntableEndTime = curTime + config_turntable.Tabs[0].coolTime;
                adsBtn.interactable = true;
                InstanceMonoBase<TimerManager>.Instance.Timer("TurntableCountDown", Convert.ToSingle(config_turntable.Tabs[0].coolTime), UpdateTurntableCountDown, TurntableCountDownEnd);
            }
            else
            {
                // Within the window the button works only while spins remain. The timer counts the
                // seconds still left.
                adsBtn.interactable = UserDataHelper.User.turntableCount > 0;
                InstanceMonoBase<TimerManager>.Instance.Timer("TurntableCountDown", (float)(UserDataHelper.User.turntableEndTime - curTime), UpdateTurntableCountDown, TurntableCountDownEnd);
            }


            des.text = string.Format(UserDef.GetTextStringByID(12402), UserDataHelper.User.turntableCount);
            for (int i = 0; i < config_turntable.Tabs.Length; i++)
            {
                config_turntable config = config_turntable.Tabs[i];
                // Label objects are matched to table entries by index, so entry i fills "Reward" +
                // i.
                Image icon = rotateGo.Find("Reward" + i + "/Type").GetComponent<Image>();
                icon.sprite = SpriteAtlasManager.GetSprite(UserDef.GetLargePictureByID(config.pictureNum), "SpriteAtlasIcons");
                icon.SetNativeSize();
                switch (config.getType)
                {
                    case 0:
                        // Money rewards are shown scaled by MainCanvas.allOutput_m with its unit.
                        // Diamonds and card packs show the raw number.
                        rotateGo.Find("Reward" + i + "/Count").GetComponent<Text>().text = UserDef.MoneyString(config.number * MainCanvas.allOutput_m, MainCanvas.allOutput_mu);
                        break;
                    case 1:
                        rotateGo.Find("Reward" + i + "/Count").GetComponent<Text>().text = config.number.ToString();
                        break;
                    case 2:
                        rotateGo.Find("Reward" + i + "/Count").GetComponent<Text>().text = config.number.ToString();
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// UpdateUI sees the end time has passed and opens a new window. This restarts the timer,
        /// so the cooldown repeats.
        /// </summary>
        private void TurntableCountDownEnd(string timerKey)
        {
            UpdateUI();
        }

        private void UpdateTurntableCountDown(string timerKey, float remainTime)
        {
            // The timer keeps running while the panel is hidden; only the label update is skipped.
            if(gameObject.activeSelf)
            {
                text_turntable_downTime.text = countDownPrefix + TimeTool.FormatTime(remainTime);
            }
        }

        public void WatchAdsClick()
        {
            if (UserDataHelper.User.turntableCount <= 0) { Debug.Log("次数不足!"); return; }
            AdsSuccess();

        }

        public void AdsSuccess()
        {
            // The spin is used before the draw. When it was the last one, the cooldown restarts
            // from now.
            UserDataHelper.User.SubTurntableCount();
            if (UserDataHelper.User.turntableCount <= 0)
            {
                UserDataHelper.User.turntableEndTime = TimeTool.GetServerTimeSpanSecondsNow() + config_turntable.Tabs[0].coolTime;
            }
            UpdateUI();

            System.Random random = new System.Random();
            // Draws from 0 to 99, treating the probabilities as percentages. The loop picks the
            // highest slot whose lower bound the draw reaches, and a draw below rates[0] stays on
            // slot 0. With rates 10, 30, 60 and 100, a draw of 45 checks 60 (no) and then 30
            // (yes), giving slot 2.
            int draw = random.Next(0, 100);
            rewardIdx = 0;
            for (int i = rates.Length - 1; i > 0; i--)
            {
                if (draw >= rates[i - 1])
                {
                    rewardIdx = i;
                    break;
                }
            }
            float oneSection = 360f / config_turntable.Tabs.Length;
            // The angle aims at the slot's center and is shifted by up to one section width to
            // vary where it lands. For example, with 8 slots and slot 2, a section is 45 degrees
            // and the target is 360 - (112.5 - r) for r from 0 to 44.
            float landingAngle = 360f - (oneSection * rewardIdx + oneSection / 2f - random.Next(0, (int)oneSection));
            // Resetting to zero first makes the end angle absolute rather than relative to the
            // last spin.
            rotateGo.localRotation = Quaternion.Euler(0f, 0f, 0f);
            _isRotate = true;

            lightSpeedScale = showPanelAnimTime;
            // Four full turns (1440 degrees) plus the landing angle, turned negatively over three
            // seconds. FastBeyond360 makes it travel the whole distance instead of the shortest
            // path.
            rotateGo.DOLocalRotate(new Vector3(0f, 0f, -(1440 + landingAngle)), ContinuousTime, RotateMode.FastBeyond360).OnComplete(ShowReward);
        }

        public void ShowReward()
        {
            lightSpeedScale = 1f;
            config_turntable config = config_turntable.Tabs[rewardIdx];
            Debug.Log("获得奖励" + config.name + config.number);

            // Type 0 pays money scaled by current output, type 1 pays diamonds and type 2 opens
            // that many card packs. Other types pay nothing.
            switch (config.getType)
            {
                case 0://金币
                    EffectManager.PlayMoveMoneyUIEffect(config.number * MainCanvas.allOutput_m, MainCanvas.allOutput_mu);
                    break;
                case 1://钻石
                    EffectManager.PlayMoveDiamondUIEffect((int)config.number);
                    break;
                case 2://卡包
                    CardboxUI.AutoShow((int)config.number, false);
                    break;
                default:
                    break;
            }
            _isRotate = false;
        }

        DG.Tweening.Tween adsTweener;

        Image[] LightOns;
        Image[] LightOffs;
        const float intervalLightTime = .15f;
        /// <summary>
        /// Each step fades in and grows light idx over intervalLightTime. When the grow finishes,
        /// it starts the next light (wrapping to 0), so the chase never stops. After a 0.2s delay
        /// the lit image fades and shrinks, and the off image then fades out and shrinks to half.
        /// </summary>
        void LightEffects(int idx)
        {
            if (idx >= LightOns.Length) { idx = 0; }

            Image lighton = LightOns[idx];
            Image lightoff = LightOffs[idx];
            // Stops tweens left on this light from the previous lap before resetting it, so they
            // do not fight the new ones.
            lighton.DOKill();
            lighton.color = new Color(1, 1, 1, 0);
            lighton.rectTransform.localScale = Vector3.zero;

            lightoff.DOKill();
            lightoff.color = new Color(1, 1, 1, 0);
            lightoff.rectTransform.localScale = Vector3.zero;

            lighton.rectTransform.DOScale(1, intervalLightTime * lightSpeedScale).SetEase(Ease.Linear).OnComplete(() =>
              {
                  LightEffects(++idx);

                  lighton.DOFade(0, showPanelAnimTime * lightSpeedScale).SetEase(Ease.InQuint).SetDelay(.2f).OnComplete(() =>
                 {
                     lightoff.DOFade(0, .5f * lightSpeedScale).SetEase(Ease.InQuint);
                     lightoff.rectTransform.DOScale(.5f, .5f * lightSpeedScale).SetEase(Ease.Linear);
                 });
                  lighton.rectTransform.DOScale(.25f, showPanelAnimTime * lightSpeedScale).SetEase(Ease.Linear).SetDelay(.2f);

              });
            lighton.DOFade(1, intervalLightTime * lightSpeedScale * .5f).SetEase(Ease.OutQuint);
            lightoff.rectTransform.DOScale(1, intervalLightTime * lightSpeedScale).SetEase(Ease.Linear);
            lightoff.DOFade(1, intervalLightTime * lightSpeedScale * .5f).SetEase(Ease.OutQuint);
        }
        /// <summary>
        /// Multiplies every light duration. It is 1 normally and showPanelAnimTime during a spin,
        /// and it applies to tweens started after it changes.
        /// </summary>
        float lightSpeedScale = 1f;
    }
}
