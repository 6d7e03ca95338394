/*
 * Builds a shop panel with one entry per config_box.Tabs row and grants rewards paid for by ads,
 * diamonds or money. Each entry goes into the coin, diamond or card grid according to its getType.
 * InitUI creates the entries in Tabs order, so scrollItems[i] pairs with Tabs[i] and also with id
 * i+1, which GetClick relies on. A purchase runs GetClick then CheckCanGet; for ad entries
 * CheckCanGet starts an ad, and the ad callback AdsSuccess calls GetClick again once enough ads
 * are watched. Cooldowns are saved in user data and driven by TimerManager timers keyed "Shop_"
 * plus the id, which RemoveCountDown cancels on close.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Hotfix;
using Hotfix.TABLES;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Hotfix
{
	public class ShopUI : AnimateUIBase
	{
		protected override void _Start()
		{
			scrollItems = new List<Item>();
			transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13508U);
			cardContent = transform.Find("Scroll View/Viewport/Content/CardContent").GetComponent<RectTransform>();
			cardContent.Find("Image/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(12703U);
			diamondContent = transform.Find("Scroll View/Viewport/Content/DiamondContent").GetComponent<RectTransform>();
			diamondContent.Find("Image/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(12702U);
			coinContent = transform.Find("Scroll View/Viewport/Content/CoinContent").GetComponent<RectTransform>();
			coinContent.Find("Image/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13509U);
			cardItemTemp = transform.Find("CardItemTemp").GetComponent<RectTransform>();
			coinItemTemp = transform.Find("CoinItemTemp").GetComponent<RectTransform>();
			diamondItemTemp = transform.Find("DiamondItemTemp").GetComponent<RectTransform>();
			transform.Find("Des").GetComponent<Text>().text = UserDef.GetTextStringByID(12608U);
			// Each grid's cell takes its template's size so that instantiated copies fit without
			// rescaling.
			cardContent.GetComponent<GridLayoutGroup>().cellSize = cardItemTemp.sizeDelta;
			coinContent.GetComponent<GridLayoutGroup>().cellSize = coinItemTemp.sizeDelta;
			diamondContent.GetComponent<GridLayoutGroup>().cellSize = diamondItemTemp.sizeDelta;
			InitUI();
		}

		private void OnEnable()
		{
			// Refreshes entries and resumes saved cooldowns each time the panel is shown; UpdateUI
			// returns early until _Start has built the list.
			UpdateUI();
		}

		private void UpdateUI()
		{
			if (scrollItems == null || cardContent == null)
			{
				return;
			}
			// Indexes scrollItems by the Tabs index, which is valid because InitUI added exactly
			// one entry per tab in the same order.
			for (int i = 0; i < config_box.Tabs.Length; i++)
			{
				config_box config = config_box.Tabs[i];
				scrollItems[i].SetUI(config);
				scrollItems[i].ContinueCountDown(config);
			}
		}

		/// <summary>
		/// Creates one entry per tab: getType 0 goes to the coin grid, 1 to the diamond grid, and
		/// any other value (2, 3 or beyond) to the card grid.
		/// </summary>
		private void InitUI()
		{
			if (scrollItems == null || cardContent == null)
			{
				return;
			}
			for (int i = 0; i < config_box.Tabs.Length; i++)
			{
				// config is declared inside the loop, so each button's closure captures its own
				// tab rather than the last one.
				config_box config = config_box.Tabs[i];
				RectTransform rectTransform;
				if (config.getType == 0U)
				{
					rectTransform = Instantiate(coinItemTemp);
					rectTransform.SetParent(coinContent, false);
				}
				else if (config.getType == 1U)
				{
					rectTransform = Instantiate(diamondItemTemp);
					rectTransform.SetParent(diamondContent, false);
				}
				else
				{
					rectTransform = Instantiate(cardItemTemp);
					rectTransform.SetParent(cardContent, false);
				}
				rectTransform.gameObject.SetActive(true);
				Item item = new Item(rectTransform);
				item.getBtn.onClick.AddListener(delegate()
				{
					GetClick(config);
				});
				item.SetUI(config);
				scrollItems.Add(item);
			}
		}

		/// <summary>
		/// Grants the reward for one tab once CheckCanGet passes. The ad-watch count is reset and
		/// diamond-priced entries deduct their price. The reward is then played according to
		/// getType, and finally the entry starts its cooldown and redraws.
		/// </summary>
		private void GetClick(config_box config)
		{
			if (CheckCanGet(config))
			{
				UserDataHelper.User.ClearShopDataById(config.id);
				if (config.consumeType == 1U)
				{
					// Here frequency is the price, so frequency 50 removes 50 diamonds.
					UserDataHelper.User.ChangeDiamond(-(int)config.frequency);
				}
				// getType 0 pays coins, 1 pays diamonds, and 2 and 3 open card boxes; any other
				// value pays nothing but still starts the cooldown below.
				uint getType = config.getType;
				if (getType != 0U)
				{
					if (getType != 1U)
					{
						if (getType != 2U)
						{
							if (getType == 3U)
							{
								// getType 3 and 2 both open card boxes of config.number and differ
								// only in the two flags passed; a false result shows message
								// 12607.
								if (!CardboxUI.AutoShowSpecial((int)config.number, true, true, 5))
								{
									MessageBoxUI.Show(UserDef.GetTextStringByID(12607U));
								}
							}
						}
						else if (!CardboxUI.AutoShowSpecial((int)config.number, false, false, 5))
						{
							MessageBoxUI.Show(UserDef.GetTextStringByID(12607U));
						}
					}
					else
					{
						EffectManager.PlayMoveDiamondUIEffect((int)config.number);
					}
				}
				else
				{
					// Coin rewards scale with current output: number 10 with allOutput_m 3.5 pays
					// 35 in unit allOutput_mu.
					EffectManager.PlayMoveMoneyUIEffect(config.number * MainCanvas.allOutput_m, MainCanvas.allOutput_mu);
				}
				// Assumes ids are 1-based and in Tabs order, so id 1 maps to scrollItems[0].
				scrollItems[(int)config.id - 1].StartCountDown(config);
				scrollItems[(int)config.id - 1].SetUI(config);
			}
		}

		public void AdsShow(config_box config)
		{
			// AdsSuccess runs only when the ad SDK invokes this callback.
			AdSDKCalls.ShowAd(delegate()
			{
				AdsSuccess(config);
			}, "");
		}

		/// <summary>
		/// Records the watched ad through SetShopData. Once GetShopData reaches frequency it grants
		/// through GetClick; otherwise it only redraws so the watched/frequency progress updates.
		/// GetClick's own CheckCanGet then passes for the ad type, so no second ad starts.
		/// </summary>
		public void AdsSuccess(config_box config)
		{
			UserDataHelper.User.SetShopData(config.id, 1);
			if (UserDataHelper.User.GetShopData(config.id) >= config.frequency)
			{
				GetClick(config);
				return;
			}
			UpdateUI();
		}

		/// <summary>
		/// consumeType 0 compares the ad count, 1 diamonds and 2 money against frequency; any other
		/// type returns false. This is not a pure check: for an ad entry short of its count it also
		/// starts an ad and still returns false, leaving the grant to AdsSuccess.
		/// </summary>
		private bool CheckCanGet(config_box config)
		{
			uint consumeType = config.consumeType;
			if (consumeType != 0U)
			{
				if (consumeType != 1U)
				{
					if (consumeType == 2U)
					{
						if (UserDataHelper.User.Money >= config.frequency)
						{
							return true;
						}
					}
				}
				else if (UserDataHelper.User.Diamond >= config.frequency)
				{
					return true;
				}
			}
			else
			{
				if (UserDataHelper.User.GetShopData(config.id) >= config.frequency)
				{
					return true;
				}
				AdsShow(config);
			}
			return false;
		}

		public void RemoveCountDown()
		{
			if (scrollItems == null || cardContent == null)
			{
				return;
			}
			for (int i = 0; i < config_box.Tabs.Length; i++)
			{
				// Uses the same "Shop_" key as StartCountDown and ContinueCountDown so that each
				// registered timer is removed.
				InstanceMonoBase<TimerManager>.Instance.UnTimer("Shop_" + config_box.Tabs[i].id.ToString());
			}
		}

		/// <summary>
		/// Cancels timers before leaving and has CardUI refresh its status. When FormCardUI is set,
		/// CardUI reopens without animation, the flag is cleared, and this panel is only hidden
		/// instead of going through the base close.
		/// </summary>
		public override void ClosePanel()
		{
			RemoveCountDown();
			transform.parent.Find("CardUI").GetComponent<CardUI>().UpdateStatus();
			if (ShopUI.FormCardUI)
			{
				Main.OpenUINoAnim("CardUI");
				ShopUI.FormCardUI = false;
				HidePanel();
				return;
			}
			base.ClosePanel();
		}

		public override void OnReceiveMessage(UIMsgType msgType, int state)
		{
			// A diamond change can make diamond-priced entries affordable or unaffordable, and
			// SetUI reflects that in the button state.
			if (msgType == UIMsgType.ChangeDiamond)
			{
				UpdateUI();
			}
		}

		/// <summary>
		/// Static, so it keeps its value between openings; ClosePanel reads it and resets it.
		/// </summary>
		public static bool FormCardUI;

		private RectTransform cardItemTemp;

		private RectTransform coinItemTemp;

		private RectTransform diamondItemTemp;

		private List<Item> scrollItems;

		private RectTransform cardContent;

		private RectTransform diamondContent;

		private RectTransform coinContent;

		private class Item
		{
			public Item(RectTransform rtf)
			{
				this.rtf = rtf;
				title = rtf.Find("Title").GetComponent<Text>();
				lastCount = rtf.Find("LastCount").GetComponent<Text>();
				countDownText = rtf.Find("CountDownTime").GetComponent<Text>();
				rewardCount = rtf.Find("RewardCount").GetComponent<Text>();
				getBtn = rtf.Find("GetBtn").GetComponent<Button>();
				btnText = rtf.Find("GetBtn/Text").GetComponent<Text>();
				BtnImg = rtf.Find("GetBtn/TypeImg").GetComponent<Image>();
				rewardTypeImg = rtf.Find("RewardTypeImg").GetComponent<Image>();
			}

			/// <summary>
			/// Redraws one entry from its tab and the saved ad count, and keeps config for
			/// CountDownOver. The button text starts as text 12604; paid types replace it with the
			/// price, so frequency 20 shows text 12901 followed by "20".
			/// </summary>
			public void SetUI(config_box config)
			{
				this.config = config;
				int watchedAds = UserDataHelper.User.GetShopData(config.id);
				btnText.text = UserDef.GetTextStringByID(12604U);
				rewardTypeImg.sprite = UserDef.GetLargeSpriteByID(config.pictureNum);
				rewardTypeImg.SetNativeSize();
				uint consumeType = config.consumeType;
				if (consumeType != 0U)
				{
					if (consumeType != 1U)
					{
						if (consumeType == 2U)
						{
							BtnImg.sprite = SpriteAtlasManager.GetSprite("qian1", "SpriteAtlasIcons");
							lastCount.text = "";
							btnText.text = UserDef.GetTextByID(12901U).text + config.frequency.ToString();
						}
					}
					else
					{
						BtnImg.sprite = SpriteAtlasManager.GetSprite("zhuanshi", "SpriteAtlasIcons");
						lastCount.text = "";
						btnText.text = UserDef.GetTextByID(12901U).text + config.frequency.ToString();
					}
				}
				else
				{
					BtnImg.sprite = SpriteAtlasManager.GetSprite("guanggaotubiao", "SpriteAtlasIcons");
					lastCount.text = string.Format(UserDef.GetTextStringByID(12605U), config.frequency);
					// With frequency 3 and one ad watched, the label reads text 12604, a newline
					// and "1/3"; a single-ad entry keeps the plain label.
					if (config.frequency > 1U)
					{
						if (watchedAds >= config.frequency)
						{
							btnText.text = UserDef.GetTextStringByID(12604U);
						}
						else
						{
							btnText.text = string.Format("{0}\n{1}/{2}", UserDef.GetTextStringByID(12604U), watchedAds, config.frequency);
						}
					}
				}
				uint getType = config.getType;
				if (getType == 0U)
				{
					title.text = "";
					// Shows allOutput_m times number in allOutput_mu, the same amount GetClick
					// pays.
					rewardCount.text = UserDef.MoneyString(MainCanvas.allOutput_m * config.number, MainCanvas.allOutput_mu);
				}
				else if (getType != 1U)
				{
					if (getType == 2U)
					{
						rewardCount.text = "";
						title.text = string.Format(UserDef.GetTextStringByID(12601U), config.number);
					}
					else if (getType == 3U)
					{
						rewardCount.text = "";
						title.text = string.Format(UserDef.GetTextStringByID(12602U), config.number);
					}
				}
				else
				{
					title.text = "";
					rewardCount.text = UserDef.GetTextByID(12901U).text + config.number.ToString();
				}
				// Disabled while a cooldown is saved or while a diamond-priced entry is
				// unaffordable; money-priced entries are not checked here.
				if (UserDataHelper.User.GetShopCountDownData(config.id) > 0f || (config.consumeType == 1U && UserDataHelper.User.Diamond < config.frequency))
				{
					lastCount.text = "";
					getBtn.interactable = false;
					return;
				}
				getBtn.interactable = true;
			}

			/// <summary>
			/// Saves the cooldown before starting the timer so ContinueCountDown can resume it
			/// after the panel reopens; coolTime 0 leaves the entry usable at once.
			/// </summary>
			public void StartCountDown(config_box config)
			{
				if (config.coolTime > 0U)
				{
					UserDataHelper.User.SetCountDownData((int)config.id, (int)config.coolTime);
					InstanceMonoBase<TimerManager>.Instance.Timer("Shop_" + config.id.ToString(), config.coolTime, new Timer.EventHandler(SetCountDownText), new Timer.EventHandlerTimeOver(CountDownOver));
				}
			}

			/// <summary>
			/// Resumes a saved cooldown with its remaining time; otherwise clears the text and
			/// writes 0 as the saved cooldown.
			/// </summary>
			public void ContinueCountDown(config_box config)
			{
				float shopCountDownData = UserDataHelper.User.GetShopCountDownData(config.id);
				if (config.coolTime > 0U && shopCountDownData > 0f)
				{
					InstanceMonoBase<TimerManager>.Instance.Timer("Shop_" + config.id.ToString(), shopCountDownData, new Timer.EventHandler(SetCountDownText), new Timer.EventHandlerTimeOver(CountDownOver));
					return;
				}
				countDownText.text = "";
				UserDataHelper.User.SetCountDownData((int)config.id, 0);
			}

			public void SetCountDownText(string timerKey, float remainTime)
			{
				int.Parse(timerKey.Split(new char[]
				{
					'_'
				})[1]);
				// Shows the remaining time formatted by TimeTool, followed by text 12606.
				countDownText.text = TimeTool.FormatTime(remainTime) + UserDef.GetTextStringByID(12606U);
			}

			/// <summary>
			/// Runs when the timer finishes. It uses the config stored by the last SetUI call to
			/// restore the count text and re-enable the button.
			/// </summary>
			public void CountDownOver(string timerKey)
			{
				countDownText.text = "";
				lastCount.text = string.Format(UserDef.GetTextStringByID(12605U), config.frequency);
				getBtn.interactable = true;
			}

			public Text title;

			public Text lastCount;

			public Text countDownText;

			public Text btnText;

			public Text rewardCount;

			public Image BtnImg;

			public Image rewardTypeImg;

			public Button getBtn;

			public RectTransform rtf;

			private config_box config;
		}
	}
}
