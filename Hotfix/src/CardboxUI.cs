/*
 * Runs the card-box reward panel: a chest opens, up to five cards are drawn, and each card's
 * progress toward its next level is animated one card at a time. _Show resets every slot and then
 * either runs a confetti phase (FixedUpdate, then PlayNoticeAnim) or starts the chest DragonBones
 * animation directly. The chest's "GiveCards" frame event, or a tap, calls StartGenCards, which
 * draws ids, records pre-draw levels and counts, and credits the cards. Each card's finishing
 * tween calls AutoGiveNextOneCard for the next slot, and a slot with cardId 0 ends the chain.
 * Taps, and ClosePanel, complete or advance cards through the shared playState, effectPlay and
 * fastForwardStep.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Hotfix
{
    public class CardboxUI : UIBase
    {
        /// <summary>
        /// One card slot: cached UI references plus the numbers for the current draw, which
        /// StartGenCards fills and the animation methods read.
        /// </summary>
        public class Card
        {
            public int idx;
            public RectTransform main;
            public Image Logo;
            public Image LogoMin;
            public Image Level;
            public Text Name;
            public Image Frame;

            public Text BuffName;
            public Text Buff0;
            public GameObject Arrow;
            public Text Buff1;
            /// <summary>
            /// Buff1's original x position and width, so UpdateBuffs can restore them after using
            /// the centred max-level layout.
            /// </summary>
            public float src_Buff1_x, src_Buff1_w;

            public Slider slider;
            public Text Progress;

            /// <summary>
            /// Counter tween that writes Progress during the first fill. OnFastForwardDOComplete
            /// kills it with completion, and _Show kills it without completion.
            /// </summary>
            public Tween to;
            /// <summary>
            /// Counter tween that writes Progress while the slider refills after a level-up.
            /// </summary>
            public Tween to2;


            /// <summary>
            /// 0 marks an unused slot. StartGenCards fills slots from index 0 and stops at the
            /// first id of 0, so used slots always form a prefix, and the dealing loops stop at the
            /// first 0.
            /// </summary>
            public uint cardId;
            /// <summary>
            /// Level before this draw. The display shows currlv + 1 after a level-up, but this
            /// field itself is not incremented.
            /// </summary>
            public int currlv;
            /// <summary>
            /// Copies owned before this draw, read before AddCard credits the gift.
            /// </summary>
            public int has_count;
            /// <summary>
            /// Requirement for the current level, used as the denominator of the first fill.
            /// </summary>
            public int curr_count;
            /// <summary>
            /// Requirement for the next level. StartGenCards assigns it only when the gift reaches
            /// curr_count, and PlayLevelAnim reads it.
            /// </summary>
            public int next_count;

            //0表示效果未播放，1播放中，2播放完成
            public int playState;
            /// <summary>
            /// Set by OnFastForwardDOComplete so that the scale-in callback writes final values at
            /// once instead of starting counter tweens.
            /// </summary>
            public bool fastForward;
        }

        /// <summary>
        /// Number of slots, and also the default number of card types per draw in AutoShow and
        /// AutoShowSpecial.
        /// </summary>
        private const int CardTypeCount = 5;

        /// <summary>
        /// The static Show methods all act on this instance.
        /// </summary>
        public static CardboxUI inst;
        private DragonBones.UnityArmatureComponent dragonBone;
        private DragonBones.UnityArmatureComponent dragonBone_golden;
        private Transform guangxiao;
        private Transform guangxiao_golden;

        private GameObject bg;
        private Card[] cards;

        private int giveType;
        private int giveCount;
        /// <summary>
        /// 0 idle, 1 confetti bursts running, 2 notice animation running. OnFastForward ignores
        /// taps while it is non-zero.
        /// </summary>
        private int effectPlay = 0;
        /// <summary>
        /// Final anchored positions by slot index: three cards on a top row at y 550 and two below
        /// at y 0.
        /// </summary>
        private static readonly Vector2[] postions = new Vector2[]
        {
            new Vector2(-350, 550),
            new Vector2(0, 550),
            new Vector2(350, 550),
            new Vector2(-200, 0),
            new Vector2(200, 0)
        };

        private Image imgNotice;
        /// <summary>
        /// Each of these three pairs is a (min, max) range for Random.Range when placing and sizing
        /// a confetti burst.
        /// </summary>
        private static readonly Vector2 effectPlayScales = new Vector2(150, 200);
        private static readonly Vector2 effectPlayPositionX = new Vector2(-300, 300);
        private static readonly Vector2 effectPlayPositionY = new Vector2(100, 400);
        /// <summary>
        /// Seconds between confetti bursts, checked in FixedUpdate.
        /// </summary>
        const float effectPlayInterval = 0.3f;
        /// <summary>
        /// Random.Range with ints excludes the maximum, so 3 to 5 bursts are played.
        /// </summary>
        const int effectPlayMinCount = 3;
        const int effectPlayMaxCount = 6;

        private float effectPlayTime;
        private int effectPlayCount;

        private int giveSpecial;
        private bool isGolden;

        /// <summary>
        /// 0 while the chest opening plays. It becomes 1 once cards are generated, so later taps
        /// advance cards instead of generating again.
        /// </summary>
        private int fastForwardStep;

        /// <summary>
        /// Target scale of the closing shrink; ClosePanel also passes it as that tween's duration.
        /// </summary>
        const float startScale = 0.1f;
        const float x0 = 350;
        const float y0 = 550;
        const float x1 = 200;
        const float y1 = 0;

        /// <summary>
        /// Timings in seconds: card move, card scale-in, slider fill, and the delay before fills
        /// start.
        /// </summary>
        const float moveTime = 0.5f;
        const float scaleTime = 0.6f;
        const float sliderTime = 1.5f;
        const float offsetTime = 0.1f;

        /// <summary>
        /// Cards start at 0.3 scale below the centre and grow to 1 while moving to their slot.
        /// </summary>
        const float cardStartScale = 0.3f;

        protected void Start()
        {
            // Both chests register the same handler, which tells the opening and per-card
            // animations apart by animation name.
            dragonBone = transform.Find("Baoxiang").GetComponent<DragonBones.UnityArmatureComponent>();

            dragonBone.animation.Stop();

            dragonBone.AddDBEventListener(DragonBones.EventObject.COMPLETE, OnAnimationEventHandler);
            dragonBone.AddDBEventListener(DragonBones.EventObject.FRAME_EVENT, OnAnimationEventHandler);
            dragonBone.gameObject.SetActive(false);

            guangxiao = dragonBone.transform.Find("guangxiao");


            dragonBone_golden = transform.Find("Baoxiang_golden").GetComponent<DragonBones.UnityArmatureComponent>();

            dragonBone_golden.animation.Stop();

            dragonBone_golden.AddDBEventListener(DragonBones.EventObject.COMPLETE, OnAnimationEventHandler);
            dragonBone_golden.AddDBEventListener(DragonBones.EventObject.FRAME_EVENT, OnAnimationEventHandler);
            dragonBone_golden.gameObject.SetActive(false);

            guangxiao_golden = dragonBone_golden.transform.Find("guangxiao");


            bg = transform.Find("bg").gameObject;
            var cardRoot = transform.Find("bg/cards");

            // Only Item (0) exists in the hierarchy. The other slots are clones of it, so
            // NewCard's child paths hold for every slot.
            cards = new Card[CardTypeCount];
            cards[0] = NewCard(cardRoot.Find("Item (0)"), 0);
            // The original x position and width of Buff1 are saved before UpdateBuffs can change
            // them.
            cards[0].src_Buff1_x = cards[0].Buff1.rectTransform.anchoredPosition.x;
            cards[0].src_Buff1_w = cards[0].Buff1.rectTransform.sizeDelta.x;
            for (int i = 1; i < cards.Length; i++)
            {
                cards[i] = NewCard(Instantiate(cards[0].main, cards[0].main.parent), i);
                // Captured right after cloning, before any UpdateBuffs call, so each slot keeps
                // the prefab layout.
                cards[i].src_Buff1_x = cards[i].Buff1.rectTransform.anchoredPosition.x;
                cards[i].src_Buff1_w = cards[i].Buff1.rectTransform.sizeDelta.x;
            }

            transform.Find("bg/OK/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13519);
            transform.Find("bg/OK").GetComponent<Button>().onClick.AddListener(ClosePanel);
            // The panel's root Button makes a tap anywhere on the panel skip ahead.
            GetComponent<Button>().onClick.AddListener(OnFastForward);

            // The panel stays hidden until _Show activates it.
            gameObject.SetActive(false);

            imgNotice = transform.Find("notice").GetComponent<Image>();

            inited = true;
        }

        void FixedUpdate()
        {
            // Polled every physics step; while effectPlay is 1, a burst fires at most once every
            // effectPlayInterval.
            if (effectPlay == 1 && Time.time > effectPlayTime)
            {
                effectPlayTime = Time.time + effectPlayInterval;

                // Post-decrement: with a count of 3, bursts fire on the ticks that see 3, 2 and 1,
                // and the fourth tick, which sees 0, ends the phase.
                if (effectPlayCount-- > 0)
                {
                    var scale = UnityEngine.Random.Range(effectPlayScales.x, effectPlayScales.y);
                    EffectManager.PlayUIEffect("L11_ConfettiBlastRainbow", transform,
                        new Vector3(UnityEngine.Random.Range(effectPlayPositionX.x, effectPlayPositionX.y), UnityEngine.Random.Range(effectPlayPositionY.x, effectPlayPositionY.y), 0),
                        new Vector3(scale, scale, scale));
                }
                else
                {
                    // Set to 2 before PlayNoticeAnim so this branch stops running and taps stay
                    // blocked until the notice ends.
                    effectPlay = 2;
                    PlayNoticeAnim();
                }
            }
        }

        void PlayNoticeAnim()
        {
            // The notice rises from y -200 to 100 while fading in. It then settles from 1.1 scale
            // back to its current scale, and fades out after a 0.5 s hold, about 2.3 s in total.
            imgNotice.gameObject.SetActive(true);
            imgNotice.rectTransform.anchoredPosition = new Vector2(0, -200);
            imgNotice.color = new Color(1, 1, 1, 0);
            imgNotice.DOFade(1, 0.5f);
            imgNotice.rectTransform.DOAnchorPosY(100, 1f).OnComplete(() => {
                imgNotice.transform.DOScale(1.1f, 0.5f).SetEase(Ease.InOutQuad).From().OnComplete(() => {
                    imgNotice.DOFade(0, 0.3f).SetDelay(0.5f).OnComplete(() => {
                        // Taps are accepted again only here, from the moment the chest animation
                        // starts.
                        effectPlay = 0;
                        PlayDragonBoneAnim();
                    });
                });
            });

        }

        private Card NewCard(Transform ob, int _idx)
        {
            // Resolves each part by child path, so renaming a child in the card prefab breaks this
            // lookup.
            return new Card
            {
                idx = _idx,
                main = ob.GetComponent<RectTransform>(),
                Logo = ob.Find("Logo").GetComponent<Image>(),
                LogoMin = ob.Find("Logo/LogoMin").GetComponent<Image>(),
                Level = ob.Find("Level").GetComponent<Image>(),
                Name = ob.Find("Name").GetComponent<Text>(),
                Frame = ob.Find("Frame").GetComponent<Image>(),

                BuffName = ob.Find("Buffs/BuffName").GetComponent<Text>(),
                Buff0 = ob.Find("Buffs/Buff0").GetComponent<Text>(),
                Arrow = ob.Find("Buffs/A").gameObject,
                Buff1 = ob.Find("Buffs/Buff1").GetComponent<Text>(),

                slider = ob.Find("Slider").GetComponent<Slider>(),
                Progress = ob.Find("Slider/Progress").GetComponent<Text>(),
            };
        }

        public void ClosePanel()
        {
            // count ends as the number of dealt slots, the prefix before the first cardId of 0.
            int count = cards.Length;
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i].cardId == 0)
                {
                    count = i;
                    break;
                }
            }

            // If the last dealt card is unfinished, each GiveNextOneCard call starts the next
            // unplayed card or, once all have started, completes the last. count calls cover the
            // case where only the first card has started. Otherwise the panel shrinks and hides.
            if (cards[count - 1].playState < 2)
            {
                for (int i = 0; i < count; i++)
                {
                    GiveNextOneCard();
                }
            }
            else transform.DOScale(startScale, startScale).SetEase(Ease.Linear).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }

        void OnFastForward()
        {
            //正在播放特效时不能点击空白处跳过
            if (effectPlay > 0)
                return;

            // The first tap jumps the chest to its final frame and generates cards without waiting
            // for the "GiveCards" frame event. Setting fastForwardStep first sends later taps to
            // GiveNextOneCard.
            if (fastForwardStep == 0)
            {
                fastForwardStep = 1;
                if (isGolden) dragonBone_golden.animation.GotoAndStopByProgress("newAnimation", 1);
                else dragonBone.animation.GotoAndStopByProgress("newAnimation", 1);
                StartGenCards();
            }
            else
            {
                GiveNextOneCard();
            }
        }

        public uint GetRandomCardId()
        {
            // _Show treats a return value of 0 as "nothing to give". Mode 0 draws plainly, modes 1
            // and 2 pass true or false to the special draw, and higher modes return a fixed id.
            if (giveSpecial == 0)
                return UserDataHelper.User.GiveRandomCard(giveCount);

            if (giveSpecial > 2)
                return 38;

            return UserDataHelper.User.GiveRandomCardWithSpecial(giveCount, giveSpecial == 1);
        }

        public static int GetCurrCount(int count, uint cardId)
        {
            // Tabs is indexed by cardId - 1, so ids start at 1. The method returns the first
            // threshold above count: for thresholds {2, 5, 10}, count 3 gives 5, and count 10 or
            // more gives 0.
            var config = TABLES.config_cards.Tabs[cardId - 1];
            for (int i = 0; i < config.lvlupNeedUnit.Length; i++)
            {
                if (count < config.lvlupNeedUnit[i])
                    return config.lvlupNeedUnit[i];
            }
            return 0;
        }

        public static int GetLastCount(int count, uint cardId)
        {
            // Returns the threshold just below count: for {2, 5, 10}, count 3 gives 2, count 1
            // gives 0, and count 12 gives the top threshold, 10.
            var config = TABLES.config_cards.Tabs[cardId - 1];
            for (int i = 0; i < config.lvlupNeedUnit.Length; i++)
            {
                if (count < config.lvlupNeedUnit[i])
                {
                    if (i != 0)
                        return config.lvlupNeedUnit[i - 1];

                    return 0;
                }
            }
            return config.lvlupNeedUnit[config.lvlupNeedUnit.Length - 1];
        }

        void GiveNextOneCard()
        {
            // last tracks the final dealt slot. It stays -1 when slot 0 is unused, which the guard
            // below checks.
            int last = cards.Length - 1;
            for (int i = 0; i < cards.Length; i++)
            {
                var card = cards[i];
                //停止下一个
                if (card.cardId == 0) { last = i - 1; break; }

                //第一个未播放的卡牌开始播放
                if (card.playState == 0)
                {
                    // Passing the previous card lets AutoGiveOneCard complete it first, so only
                    // one card animates at a time.
                    AutoGiveOneCard(card, i > 0 ? cards[i - 1] : null);
                    return;
                }
            }

            // Every dealt card has started, so the only work left is to complete the last one if
            // it is still animating.
            if (last >= 0 && cards[last].playState == 1)
                OnFastForwardDOComplete(cards[last]);
        }

        void AutoGiveNextOneCard(int nextIdx)
        {
            // Continues the automatic chain. A card that a tap has already started is no longer 0
            // and is left alone.
            if (nextIdx < cards.Length)
            {
                var card = cards[nextIdx];
                //停止下一个
                if (card.cardId == 0) return;

                //第一个未播放的卡牌开始播放
                if (card.playState == 0)
                {
                    AutoGiveOneCard(card, nextIdx > 0 ? cards[nextIdx - 1] : null);
                }
            }
        }

        void UpdateBuffs(Card card, TABLES.config_cards config, int lv)
        {
            string unit = config.describe.Substring(config.describe.Length - 1, 1);//解析要使用的单位
            var nextBuff = UserData.GetNextCardBuff(config, lv);              //查询下一级Buff增量
            string per = config.region == 1 && config.type == 9 ? "" : "%";//特定类目增量百分比或不显示
            if (nextBuff < 0)                                                 //若下一级不存在
            {
                // At max level Buff1 is centred across a width of 300 and shows the current value
                // with "(Max)", and the arrow and Buff0 are hidden.
                card.Buff1.rectTransform.anchoredPosition = new Vector2(0, card.Buff1.rectTransform.anchoredPosition.y);
                card.Buff1.rectTransform.sizeDelta = new Vector2(300, card.Buff1.rectTransform.sizeDelta.y);
                card.Buff1.alignment = TextAnchor.MiddleCenter;
                card.Buff1.text = string.Format("{0}{1}{2} (Max)", unit, UserData.GetCurrCardBuff(config, lv), per);
                card.Buff0.gameObject.SetActive(false);
                card.Arrow.gameObject.SetActive(false);
            }
            else
            {
                card.Buff0.gameObject.SetActive(true);
                card.Arrow.gameObject.SetActive(true);
                card.Buff0.text = string.Format("{0}{1}{2}", unit, UserData.GetCurrCardBuff(config, lv), per);
                card.Buff1.text = string.Format("{0}{1}{2}", unit, nextBuff, per);
                // Restores the layout saved in Start, since a previous draw on this slot may have
                // used the max layout.
                card.Buff1.rectTransform.anchoredPosition = new Vector2(card.src_Buff1_x, card.Buff1.rectTransform.anchoredPosition.y);
                card.Buff1.rectTransform.sizeDelta = new Vector2(card.src_Buff1_w, card.Buff1.rectTransform.sizeDelta.y);
                card.Buff1.alignment = TextAnchor.MiddleLeft;
            }
        }

        void OnFastForwardDOComplete(Card card)
        {
            // Only a card still animating is affected, and null covers slot 0, which has no
            // predecessor. playState and fastForward are set before completing so that the
            // callbacks see them.
            if (card != null && card.playState == 1)
            {
                card.playState = 2;
                card.fastForward = true;
                // DOComplete(true) also fires the tweens' OnComplete callbacks, so the level-up
                // and next-card chains still run, just instantly. The untargeted counter is
                // completed too, so it stops writing the Progress text.
                card.to?.Kill(true);
                card.main.DOComplete(true);
                card.slider.DOComplete(true);
                card.Level.DOComplete(true);
                card.Buff0.DOComplete(true);
                card.Buff1.DOComplete(true);
            }
        }
        void PlayLevelAnim(Card card, TABLES.config_cards config, int moreCount)
        {
            // Set to 2 at the start, so a card in its level-up phase counts as finished for
            // ClosePanel and is not force-completed by OnFastForwardDOComplete.
            card.playState = 2;
            // Sequence: the slider pulses, then the Level icon and both buff texts pulse. At the
            // Level peak the icon swaps to currlv + 1, and at the Buff0 peak the buffs update to
            // the new level.
            card.slider.transform.DOScale(new Vector3(1.4f, 1.2f, 1), 0.15f).SetEase(Ease.OutQuint).OnComplete(() =>
            {
                card.slider.transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.InQuint).SetDelay(0.15f).OnComplete(() =>
                {
                    card.Level.transform.DOScale(1.3f, 0.15f).SetEase(Ease.OutQuint).SetDelay(0.1f).OnComplete(() =>
                    {
                        card.Level.sprite = SpriteAtlasManager.GetSprite(string.Format("LV{0}", card.currlv + 1), "SpriteAtlasIcons");
                        card.Level.transform.DOScale(1, 0.15f).SetEase(Ease.InQuint).SetDelay(0.15f);

                    });
                    card.Buff0.transform.DOScale(1.3f, 0.15f).SetEase(Ease.Linear).SetDelay(0.1f).OnComplete(() =>
                    {
                        card.Buff0.transform.DOScale(1, 0.15f).SetEase(Ease.Linear).SetDelay(0.15f).OnComplete(() =>
                        {
                            // With no next requirement there is no refill, so the end of the Buff0
                            // pulse moves on to the next card.
                            if (card.next_count == 0) AutoGiveNextOneCard(card.idx + 1);
                        });
                        card.Buff1.transform.DOScale(1, 0.15f).SetEase(Ease.Linear).SetDelay(0.15f);

                        UpdateBuffs(card, config, card.currlv + 1);
                    });
                    card.Buff1.transform.DOScale(1.3f, 0.15f).SetEase(Ease.Linear).SetDelay(0.1f);

                    // Example: has 3, give 4, curr 5 gives moreCount 2. With next_count 10 the
                    // slider refills from 0 to 0.2 and the text counts 0/10 to 2/10, then the next
                    // card starts.
                    if (card.next_count > 0)
                    {
                        card.slider.value = 0;
                        card.slider.DOValue((float)moreCount / card.next_count, sliderTime).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            AutoGiveNextOneCard(card.idx + 1);
                        });
                        card.Progress.text = string.Format("0/{0}", card.next_count);
                        // No counter is needed when the surplus is 0, since the text already reads
                        // 0/next_count.
                        if (moreCount > 0)
                        {
                            card.to2 = DOTween.To(() => { return 0; }, x => { card.Progress.text = string.Format("{0}/{1}", x, card.next_count); }, moreCount, sliderTime).SetEase(Ease.Linear);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// 自动给卡，一次给一张
        /// </summary>
        void AutoGiveOneCard(Card card, Card lastCard = null)
        {

            // Completing the previous card fires its callbacks right away, so its final values are
            // in place before this card appears.
            OnFastForwardDOComplete(lastCard);

            // Each dealt card replays the chest's per-card animation once, and its completion
            // restarts the glow rotation.
            if (isGolden) dragonBone_golden.animation.Play("newAnimation_1", 1);
            else dragonBone.animation.Play("newAnimation_1", 1);

            card.playState = 1;
            card.main.gameObject.SetActive(true);
            // Visuals come from config row cardId - 1, and LogoMin is hidden when the card has no
            // small picture.
            var config = TABLES.config_cards.Tabs[card.cardId - 1];
            card.Logo.sprite = SpriteAtlasManager.GetSprite(UserDef.GetLargePictureByID(config.Picture), "SpriteAtlasIcons");
            if (UserDef.GetSmallPictureByID(config.Picture) == "")
            {
                card.LogoMin.gameObject.SetActive(false);
            }
            else
            {
                card.LogoMin.gameObject.SetActive(true);
                card.LogoMin.sprite = SpriteAtlasManager.GetSprite(UserDef.GetSmallPictureByID(config.Picture), "SpriteAtlasIcons");
            }

            card.Level.sprite = SpriteAtlasManager.GetSprite(string.Format("LV{0}", card.currlv), "SpriteAtlasIcons");

            card.Name.text = UserDef.GetTextStringByID((uint)config.text);
            card.Frame.color = new Color(config.frameColor[0], config.frameColor[1], config.frameColor[2], 1);
            card.BuffName.text = UserDef.GetTitleStringByID((uint)config.text).Substring(0, config.describe.Length - 1) ?? "";

            // Buffs show the pre-draw level. PlayLevelAnim moves them to the next level if the
            // gift crosses the requirement.
            UpdateBuffs(card, config, card.currlv);

            // Surplus beyond the current requirement. For has 3, curr 5: give 4 gives 2, a
            // level-up with 2 carried into the next bar; give 1 gives -1, a fill to 4/5 only.
            int moreCount = card.has_count + giveCount - card.curr_count;
            card.Progress.text = string.Format("{0}/{1}", card.has_count, card.curr_count);
            card.slider.value = (float)card.has_count / card.curr_count;

            // The move takes 0.5 s and the scale 0.6 s; the fill logic hangs on the longer scale
            // tween, so it starts after the card has landed.
            card.main.anchoredPosition = new Vector2(0, -450);
            card.main.localScale = new Vector3(cardStartScale, cardStartScale, cardStartScale);

            card.main.DOAnchorPos(postions[card.idx], moveTime);
            card.main.DOScale(1, scaleTime).OnComplete(() =>
            {
                if (moreCount >= 0)
                {
                    // When fast-forwarded, the bar is shown full and the level animation starts at
                    // once without counter tweens.
                    if (card.fastForward)
                    {
                        card.Progress.text = string.Format("{0}/{1}", card.curr_count, card.curr_count);
                        card.slider.value = 1;
                        PlayLevelAnim(card, config, moreCount);
                    }
                    else
                    {
                        // Integer counter from has_count to curr_count that writes the Progress
                        // text in step with the slider fill.
                        card.to = DOTween.To(() =>
                        {
                            return card.has_count;
                        }, x =>
                        {
                            card.Progress.text = string.Format("{0}/{1}", x, card.curr_count);
                        }, card.curr_count, sliderTime).SetDelay(offsetTime).SetEase(Ease.Linear);

                        card.slider.DOValue(1, sliderTime).SetEase(Ease.Linear).SetDelay(offsetTime).OnComplete(() =>
                        {
                            PlayLevelAnim(card, config, moreCount);
                        });
                    }
                }
                else
                {
                    // No level-up. If the card was skipped, the slider and text jump to has +
                    // give, and playState is already 2.
                    if (card.fastForward)
                    {
                        card.Progress.text = string.Format("{0}/{1}", (card.has_count + giveCount), card.curr_count);
                        card.slider.value = (float)(card.has_count + giveCount) / card.curr_count;
                    }
                    else
                    {
                        card.to = DOTween.To(() =>
                        {
                            return card.has_count;
                        }, x =>
                        {
                            card.Progress.text = string.Format("{0}/{1}", x, card.curr_count);
                        }, card.has_count + giveCount, sliderTime).SetDelay(offsetTime).SetEase(Ease.Linear);

                        card.slider.DOValue((float)(card.has_count + giveCount) / card.curr_count, sliderTime).SetDelay(offsetTime).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            // Without a level-up the card is finished when its fill ends, and the
                            // chain moves to the next slot.
                            card.playState = 2;
                            AutoGiveNextOneCard(card.idx + 1);
                        });
                    }
                }
            });
        }

        private void StartGenCards()
        {
            bool isCharactorSpeedlevel = false;
            bool isParkingLevel = false;
            bg.SetActive(true);

            // Draws up to giveType ids and stops at the first 0, leaving later slots at cardId 0
            // from _Show's reset.
            for (int i = 0; i < giveType; i++)
            {
                var id = GetRandomCardId();
                if (id == 0) break;

                var card = cards[i];
                var config = TABLES.config_cards.Tabs[id - 1];

                card.cardId = id;
                // cardInfos is indexed by id - 1. Level and count are read before AddCard below,
                // so the animation starts from pre-draw values; reversing that order would show
                // counts that already include the gift.
                card.currlv = (int)(UserDataHelper.User.cardInfos[(int)id - 1].level);
                card.has_count = (int)(UserDataHelper.User.cardInfos[(int)id - 1].count);
                card.curr_count = UserData.GetCardCurrLevelNeed(config, card.currlv);
                // Assigned only when the gift reaches the current requirement.
                if (card.has_count + giveCount >= card.curr_count)
                    card.next_count = UserData.GetCardNextLevelNeed(config, card.currlv);


                UserDataHelper.User.AddCard(id, giveCount);

                // Id 33 sets the speed flag and id 1 sets the parking flag, so each follow-up runs
                // once after the loop even if it matches several draws.
                if (card.cardId - 1 == 32)
                {
                    isCharactorSpeedlevel = true;
                }

                if (card.cardId - 1 == 0)
                {
                    isParkingLevel = true;
                }
            }

            //若抽到角色移动速度影响，更改走路速度
            if (isCharactorSpeedlevel)
            {
                CharctorManager.UpdateHumansMoveSpeed();
            }
            //抽取到车位升级意外险，再抽卡后需要重置车位
            if (isParkingLevel)
            {
                BuildingManager.SendMessage(1u, BuildingMsgType.AddParkingSeat, 0);
            }

            // Deals the first card immediately; the rest follow through the completion chain or
            // taps.
            GiveNextOneCard();
        }

        void guangxiao_DOLocalRotate()
        {
            // Endless 5 s full turns of the glow on whichever chest is showing. _Show kills these
            // loops on the next opening.
            if (isGolden) guangxiao_golden.DOLocalRotate(new Vector3(0f, 0f, -360f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            else guangxiao.DOLocalRotate(new Vector3(0f, 0f, -360f), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
        }

        private void OnAnimationEventHandler(string type, DragonBones.EventObject eventObject)
        {
            // "newAnimation" is the chest opening, and "newAnimation_1" is the per-card replay
            // started in AutoGiveOneCard.
            if (eventObject.animationState.name == "newAnimation")
            {
                if (type == DragonBones.EventObject.FRAME_EVENT)
                {
                    if (eventObject.name == "GiveCards")
                    {
                        // Reached when the opening plays untouched; a tap instead generates the
                        // cards in OnFastForward.
                        fastForwardStep = 1;
                        StartGenCards();
                    }
                }
                else if (type == DragonBones.EventObject.COMPLETE)
                {
                    guangxiao_DOLocalRotate();
                }
            }
            else if (eventObject.animationState.name == "newAnimation_1")
            {
                if (type == DragonBones.EventObject.COMPLETE)
                {
                    guangxiao_DOLocalRotate();
                }
            }
        }

        void PlayDragonBoneAnim()
        {
            // Plays the opening once on the chest chosen by isGolden, after hiding both chests in
            // _Show.
            if (isGolden)
            {
                dragonBone_golden.gameObject.SetActive(true);
                dragonBone_golden.animation.Play("newAnimation", 1);
            }
            else
            {
                dragonBone.gameObject.SetActive(true);
                dragonBone.animation.Play("newAnimation", 1);
            }

        }

        /// <returns>如果没有卡，返回false</returns>
        bool _Show(int cardType, int countPerCard, bool effect, int special = 0, bool golden = false)
        {
            // These three fields are set before the probe below, since GetRandomCardId reads
            // giveSpecial.
            effectPlay = effect ? 1 : 0;
            giveSpecial = special;
            isGolden = golden;

            // Returns before any visible change when no card can be given, so callers can skip
            // showing the panel.
            if (GetRandomCardId() == 0)
                return false;

            fastForwardStep = 0;
            gameObject.SetActive(true);
            transform.localScale = Vector3.one;

            // Stops glow loops and chest animations from a previous opening.
            guangxiao.DOKill(false);
            guangxiao_golden.DOKill(false);
            dragonBone.gameObject.SetActive(false);
            dragonBone.animation.Stop();
            dragonBone_golden.animation.Stop();
            dragonBone_golden.gameObject.SetActive(false);
            bg.SetActive(false);

            giveCount = countPerCard;
            giveType = cardType;
            imgNotice.gameObject.SetActive(false);
            // Tweens are killed without completion, so no old OnComplete callback can chain into
            // this draw; cardId 0 marks every slot unused until StartGenCards.
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].main.gameObject.SetActive(false);
                cards[i].cardId = 0;
                cards[i].main.DOKill(false);
                cards[i].slider.DOKill(false);
                cards[i].Level.DOKill(false);
                cards[i].Buff0.DOKill(false);
                cards[i].Buff1.DOKill(false);
                cards[i].to?.Kill();
                cards[i].to2?.Kill();
                cards[i].playState = 0;
                cards[i].fastForward = false;
            }

            // With confetti, FixedUpdate runs the bursts and the notice, which then starts the
            // chest; otherwise the chest starts now.
            if (effectPlay == 1)
            {
                effectPlayCount = UnityEngine.Random.Range(effectPlayMinCount, effectPlayMaxCount);
                effectPlayTime = Time.time + effectPlayInterval;
            }
            else
            {
                PlayDragonBoneAnim();
            }

            return true;
        }

        public static bool AutoShow(int count, bool effect, bool golden = false, int cardType = CardTypeCount)
        {
            // count is split evenly with integer division: 10 over 5 types gives 2 each, and 7
            // gives 1 each, dropping the remainder.
            return inst._Show(cardType, count / cardType, effect, 0, golden);
        }

        public static bool AutoShowSpecial(int count, bool special, bool golden = false, int cardType = CardTypeCount)
        {
            // Never plays confetti. special true selects mode 1 and false selects mode 2 in
            // GetRandomCardId.
            return inst._Show(cardType, count / cardType, false, special ? 1 : 2, golden);
        }

        public static bool AutoShowSign(int count)
        {
            // One card of one copy in mode 3, which draws the fixed id, shown in the golden chest
            // without confetti.
            return inst._Show(1, 1, false, 3, true);
        }

        public static void TargetShow(uint id, int count)
        {
            // Credits the card without showing the panel, and always runs both follow-ups that
            // StartGenCards runs only for the matching ids.
            UserDataHelper.User.AddCard(id, count);
            CharctorManager.UpdateHumansMoveSpeed();
            BuildingManager.SendMessage(1u, BuildingMsgType.AddParkingSeat, 0);
        }
    }
}
