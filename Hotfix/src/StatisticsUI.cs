/*
 * Shows a statistics panel with four totals at the top and one row per building from
 * buildingInfos, skipping the first two entries. CheckAddItems creates rows from a hidden
 * template, and UpdateScrollItems calls it on each refresh so that buildings added later gain
 * rows. Each refresh takes the smallest of the building, receptionist and parking efficiencies as
 * a row's efficiency and multiplies it by the building's output. The result is normalised to a
 * money unit, and the best and worst rows are marked. Seat messages update only the seat text,
 * while buff and queue messages redraw every row.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hotfix;
using Hotfix.TABLES;
namespace Hotfix
{
	public class StatisticsUI : AnimateUIBase
	{
		protected override void _Start()
		{
			scrollItems = new List<ScrollItem>();
			transform.Find("TopItem/Desc").GetComponent<Text>().text = UserDef.GetTextStringByID(11601U);
			transform.Find("Title/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(13504U);
			profits = new Text[4];
			for (int i = 0; i < profits.Length; i++)
			{
				// Names come from consecutive text ids, so frame 2 uses 11604; profits[i] keeps
				// the value text for later refreshes.
				transform.Find(string.Format("TopItem/Frame ({0})/Name", i)).GetComponent<Text>().text = UserDef.GetTextStringByID((uint)(11602 + i));
				profits[i] = transform.Find(string.Format("TopItem/Frame ({0})/Icon/Value", i)).GetComponent<Text>();
			}
			content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
			itemTemp = content.Find("ItemTemp").GetComponent<RectTransform>();
			itemHeight = itemTemp.sizeDelta.y;
			// The row step is the template height plus Main.UIItemSpace; both AddItem positions
			// and the content height use it.
			itemFullHeight = itemHeight + Main.UIItemSpace;
			itemTemp.gameObject.SetActive(false);
			// crowdTexts matches crowdColors in length and order, so one index from
			// GetCrowdImgColorIdx picks both.
			crowdTexts = new string[crowdColors.Length];
			crowdTexts[0] = UserDef.GetTextStringByID(11610U);
			crowdTexts[1] = UserDef.GetTextStringByID(11611U);
			crowdTexts[2] = UserDef.GetTextStringByID(11612U);
			CheckAddItems();
			UpdateScrollItems();
		}

		private void OnEnable()
		{
			UpdateScrollItems();
		}

		private void CheckAddItems()
		{
			if (scrollItems.Count < UserDataHelper.User.buildingInfos.Count)
			{
				// The row count trails buildingInfos by two because the loop starts two past the
				// rows already made. With 5 infos and no rows it adds entries 2 to 4; a later call
				// with 6 infos and 3 rows adds only entry 5.
				for (int i = scrollItems.Count + 2; i < UserDataHelper.User.buildingInfos.Count; i++)
				{
					AddItem(UserDataHelper.User.buildingInfos[i]);
				}
			}
		}

		private void AddItem(UserData.BuildingInfo bi)
		{
			// config_building is indexed by id minus one, so building ids are 1-based.
			config_building buildingConfig = config_building.Tabs[(int)bi.id - 1];
			RectTransform rectTransform = Instantiate(itemTemp);
			rectTransform.gameObject.SetActive(true);
			rectTransform.SetParent(content, false);
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, itemHeight);
			// Rows are placed by id rather than by list position: id 3 sits at the top and id 5
			// sits two itemFullHeight steps below it.
			rectTransform.anchoredPosition = new Vector2(0f, -itemFullHeight * (bi.id - 3U));
			rectTransform.Find("Logo").GetComponent<Image>().sprite = UserDef.GetLargeSpriteByID(buildingConfig.titlePicture);
			rectTransform.Find("Title").GetComponent<Text>().text = UserDef.GetTextStringByID((uint)buildingConfig.text);
			ScrollItem scrollItem = new ScrollItem
			{
				worthMin = rectTransform.Find("WorthMin").gameObject,
				worthMax = rectTransform.Find("WorthMax").gameObject,
				crowdImg = rectTransform.Find("Crowd").GetComponent<Image>(),
				level = rectTransform.Find("Logo/Lv/Text").GetComponent<Text>(),
				bi = bi
			};
			scrollItem.crowdValue = scrollItem.crowdImg.transform.Find("Text").GetComponent<Text>();
			scrollItem.crowdCount = scrollItem.crowdImg.transform.Find("Count").GetComponent<Text>();
			// Four label/value pairs; values[i] is the child Text of descs[i] and is filled by
			// UpdateScrollItems.
			scrollItem.descs = new Text[4];
			scrollItem.values = new Text[scrollItem.descs.Length];
			for (int i = 0; i < scrollItem.descs.Length; i++)
			{
				scrollItem.descs[i] = rectTransform.Find(string.Format("Desc ({0})", i)).GetComponent<Text>();
				scrollItem.values[i] = scrollItem.descs[i].transform.Find("Text").GetComponent<Text>();
			}
			scrollItem.descs[0].text = UserDef.GetTextStringByID(11606U);
			scrollItem.descs[1].text = UserDef.GetTextStringByID(11607U);
			scrollItem.descs[2].text = UserDef.GetTextStringByID(11608U);
			scrollItem.descs[3].text = UserDef.GetTextStringByID(11609U);
			scrollItems.Add(scrollItem);
		}

		private void UpdateScrollItems()
		{
			// Does nothing before _Start has run; with no row yet, CheckAddItems still adds the
			// buildings built since.
			if (scrollItems == null)
			{
				return;
			}
			CheckAddItems();
			// Content height is set to exactly fit all rows, so the scroll range follows the row
			// count.
			content.sizeDelta = new Vector2(content.sizeDelta.x, itemFullHeight * scrollItems.Count);
			profits[0].text = UserDataHelper.User.GetAllCommonBuildingOutputAdString();
			// parkingEfficiency stays 0 without a parking building, which makes every row's
			// effective output 0 through the Math.Min below.
			double parkingEfficiency = 0.0;
			if (BuildingManager.parkingBuilding)
			{
				// Seat usage is shown only after the parking building reports inited, while its
				// efficiency is read regardless.
				if (BuildingManager.parkingBuilding && BuildingManager.parkingBuilding.inited)
				{
					profits[1].text = string.Format("{0}/{1}", BuildingManager.parkingBuilding.allUsedSeatCount, UserDataHelper.User.GetParkingBuildingSeatCount());
				}
				parkingEfficiency = UserDataHelper.User.GetParkingBuildingEfficiencyAd();
				profits[2].text = string.Format("{0:f1}{1}", parkingEfficiency, UserDef.GetTextStringByID(13415U));
			}
			double receptionistEfficiency = UserDataHelper.User.GetAllReceptionistEfficiencyAd();
			profits[3].text = string.Format("{0:f1}{1}", receptionistEfficiency, UserDef.GetTextStringByID(13415U));
			int bestIdx = 0;
			double bestOutput = 0.0;
			MoneyUnitType bestUnit = MoneyUnitType.G;
			int worstIdx = 0;
			double worstOutput = 0.0;
			MoneyUnitType worstUnit = MoneyUnitType.G;
			for (int i = 0; i < scrollItems.Count; i++)
			{
				ScrollItem scrollItem = scrollItems[i];
				double commonBuildingOutputAd;
				MoneyUnitType commonBuildingOutputUnitAd;
				UserDataHelper.User.GetCommonBuildingOutputAd(scrollItem.bi, out commonBuildingOutputAd, out commonBuildingOutputUnitAd);
				float buildingEfficiency = UserDataHelper.User.GetCommonBuildingEfficiencyAd(scrollItem.bi.id) * scrollItem.bi.seatNum;
				// For example, building efficiency 2 with 3 seats gives 6; with receptionists at
				// 4.5 and parking at 5 the minimum is 4.5. Multiplied by an output of 300 this
				// gives 1350, which the loop below turns into 1.35 of the next unit.
				double effectiveOutput = Math.Min(buildingEfficiency, Math.Min(receptionistEfficiency, parkingEfficiency));
				effectiveOutput *= commonBuildingOutputAd;
				MoneyUnitType effectiveUnit = commonBuildingOutputUnitAd;
				// Adds one to the unit per division, which relies on consecutive MoneyUnitType
				// values.
				while (effectiveOutput >= 1000.0)
				{
					effectiveOutput /= 1000.0;
					effectiveUnit += 1;
				}
				// Both markers are hidden on every pass so that marks from an earlier refresh do
				// not linger.
				scrollItem.worthMax.SetActive(false);
				scrollItem.worthMin.SetActive(false);
				scrollItem.values[0].text = UserDef.MoneyString(commonBuildingOutputAd, commonBuildingOutputUnitAd);
				scrollItem.values[1].text = UserDef.MoneyString(effectiveOutput, effectiveUnit) + UserDef.GetTextStringByID(13419U);
				scrollItem.values[2].text = string.Format("{0:f1}{1}", buildingEfficiency, UserDef.GetTextStringByID(13415U));
				scrollItem.values[3].text = scrollItem.bi.seatNum.ToString();
				int commonBuildingQueuedHumanCount = BuildingManager.GetCommonBuildingQueuedHumanCount(scrollItem.bi.id);
				int crowdImgColorIdx = GetCrowdImgColorIdx(commonBuildingQueuedHumanCount);
				scrollItem.crowdImg.color = crowdColors[crowdImgColorIdx];
				scrollItem.crowdValue.text = crowdTexts[crowdImgColorIdx];
				scrollItem.crowdCount.text = string.Format(UserDef.GetTextStringByID(13420U), commonBuildingQueuedHumanCount);
				scrollItem.level.text = "Lv" + scrollItem.bi.level.ToString();
				// The first row seeds both best and worst; later rows replace them only when
				// IsM0BigerM1, comparing value and unit together, reports them larger or smaller.
				if (i == 0)
				{
					bestOutput = effectiveOutput;
					worstOutput = effectiveOutput;
					bestUnit = effectiveUnit;
					worstUnit = effectiveUnit;
				}
				else
				{
					if (UserDef.IsM0BigerM1(effectiveOutput, effectiveUnit, bestOutput, bestUnit))
					{
						bestIdx = i;
						bestOutput = effectiveOutput;
						bestUnit = effectiveUnit;
					}
					if (UserDef.IsM0BigerM1(worstOutput, worstUnit, effectiveOutput, effectiveUnit))
					{
						worstIdx = i;
						worstOutput = effectiveOutput;
						worstUnit = effectiveUnit;
					}
				}
			}
			// With one row, or when no later row replaces either extreme, both indices stay equal
			// and no marker is shown.
			if (bestIdx != worstIdx)
			{
				scrollItems[bestIdx].worthMax.SetActive(true);
				scrollItems[worstIdx].worthMin.SetActive(true);
				scrollItems[bestIdx].worthMax.transform.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11613U);
				scrollItems[worstIdx].worthMin.transform.Find("Text").GetComponent<Text>().text = UserDef.GetTextStringByID(11614U);
			}
		}

		/// <summary>
		/// Maps queue size to a crowd level: up to 2 gives 0, 3 to 6 gives 1, and above 6 gives 2.
		/// </summary>
		private int GetCrowdImgColorIdx(int count)
		{
			if (count > 6)
			{
				return 2;
			}
			if (count <= 2)
			{
				return 0;
			}
			return 1;
		}

		public override void OnReceiveMessage(UIMsgType msgType, int state)
		{
			// A seat change rewrites only the seat text, and only while a parking building exists.
			if (msgType == UIMsgType.ChangeSeat)
			{
				if (BuildingManager.parkingBuilding)
				{
					profits[1].text = string.Format("{0}/{1}", BuildingManager.parkingBuilding.allUsedSeatCount, UserDataHelper.User.GetParkingBuildingSeatCount());
					return;
				}
			}
			else
			{
				if (msgType == UIMsgType.Buff_Efficiency || msgType == UIMsgType.Buff_Passenger)
				{
					// Buff and queue changes redraw every row but are ignored until at least one
					// row exists.
					if (scrollItems == null || scrollItems.Count == 0)
					{
						return;
					}
					UpdateScrollItems();
					return;
				}
				else if (msgType == UIMsgType.ChangeQueue)
				{
					if (scrollItems == null || scrollItems.Count == 0)
					{
						return;
					}
					UpdateScrollItems();
				}
			}
		}

		/// <summary>
		/// Holds [0] total output, [1] used/total parking seats, [2] parking efficiency and [3]
		/// receptionist efficiency.
		/// </summary>
		public Text[] profits;

		private RectTransform itemTemp;

		private float itemHeight;

		private float itemFullHeight;

		private List<ScrollItem> scrollItems;

		private RectTransform content;

		private string[] crowdTexts;

		/// <summary>
		/// Ordered from short to long queue: green, light orange, then red.
		/// </summary>
		private static UnityEngine.Color[] crowdColors = new UnityEngine.Color[]
		{
			new UnityEngine.Color(0.34f, 0.7921569f, 0.3176471f),
			new UnityEngine.Color(1f, 0.7686275f, 0.5254902f),
			new UnityEngine.Color(1f, 0.3568628f, 0.3490196f)
		};

		private class ScrollItem
		{
			/// <summary>
			/// A row's id is its building's id from the BuildingInfo.
			/// </summary>
			public uint id
			{
				get
				{
					return bi.id;
				}
			}

			public GameObject worthMin;

			public GameObject worthMax;

			public Text[] descs;

			public Text[] values;

			public Image crowdImg;

			public Text crowdValue;

			public Text crowdCount;

			public Text level;

			public UserData.BuildingInfo bi;
		}
	}
}
