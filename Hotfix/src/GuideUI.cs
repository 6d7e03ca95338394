/*
 * Drives the tutorial overlay. SetDataById reads one guide entry, resets the overlay, and uses the
 * entry's showMask value to pick what to show: a cloned copy of the target button above a mask
 * with a pointing arrow, a marker over a world object, a transition animation, or text only.
 * Dialog text types itself out; SkipClick fills it in at once, and later taps go to ClickNext.
 * ClickNext counts taps up to clickCount, destroys the clones, fires the end event and moves to
 * nextID. The static currGuideId and the target field link these methods, and _Start must run
 * first to look up every child node.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using DragonBones;

namespace Hotfix
{
	public class GuideUI : AnimateUIBase
	{
		private Transform rectMask;
		private Transform human;
		private Transform allScreen;
		private Transform btnContent;
		private Text dialogText;
		private RectTransform arrow;
		private RectTransform closeNotice;
		private RectTransform freeNotice;
		private RectTransform buildingArrow;
		private Button fullPanelClick, skipPanelClick;
		private ParticleSystem clickEffect;
		/// <summary>
		/// Typing speed of the dialog text in characters per second; a 60-character line takes 60 /
		/// 20 = 3 seconds.
		/// </summary>
		private const float PlayWordCountPerSec = 20f;
		/// <summary>
		/// Fixed local y used for showMask 6 by both CopyButton and ShowArrow, so the clone and its
		/// arrow line up.
		/// </summary>
		private const float GuideSegIButtonOffsetY = 600f;
		/// <summary>
		/// Local x the first transition image bounces out to before it returns to where it started.
		/// </summary>
		public const float zhuanchang_cs0_movex = -160;
		public const float zhuanchang_cs1_movex = 200;
		/// <summary>
		/// Id of the entry on screen; SkipClick, ClickNext and ShowBuildingArrow read it back, and
		/// ClickNext resets it to 0 when the chain ends.
		/// </summary>
		public static int currGuideId;
		/// <summary>
		/// Taps since the last SetDataById, compared with the entry's clickCount.
		/// </summary>
		private int ClickCount;
		private const float arrowRange = 20f;
		/// <summary>
		/// Original node behind the current clone; CopyButton sets it, ClickNext clears it, and
		/// ShowArrow and ShowCloseArrow measure from it.
		/// </summary>
		private Transform target;
		/// <summary>
		/// Invoked before each click forwarded from a clone, so GuideManager is told before the
		/// original button's handler runs.
		/// </summary>
		private UnityAction cacheAction;
		private const float closeArrowOffsetY = 200f;
		private const float arrowScale = 1.5f;
		private const float arrowRotate = -15f;
		protected override void _Start()
		{
			base._Start();
			rectMask = transform.Find("Mask");
			human = transform.Find("Human");
			dialogText = human.Find("bg/DialogText").GetComponent<Text>();
			var trans = human.Find("bg/Next");
			// From() makes the Next marker start 10 units higher and move down to its own y, then
			// bounce back and forth forever.
			trans.DOLocalMoveY(trans.localPosition.y + 10, 0.5f).From().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			allScreen = transform.Find("AllScreen");
			btnContent = transform.Find("BtnContent");
			arrow = transform.Find("Arrow").GetComponent<RectTransform>();
			closeNotice = transform.Find("CloseNotice").GetComponent<RectTransform>();
			freeNotice = transform.Find("FreeNotice").GetComponent<RectTransform>();
			buildingArrow = transform.Find("BuildingArrow").GetComponent<RectTransform>();
			fullPanelClick = transform.Find("FullPanelClick").GetComponent<Button>();
			fullPanelClick.onClick.AddListener(() =>
			{
				ClickNext();
			});
			skipPanelClick = transform.Find("SkipPanelClick").GetComponent<Button>();
			skipPanelClick.onClick.AddListener(() =>
			{
				SkipClick();
			});
			cacheAction = () =>
			{
				InstanceMonoBase<GuideManager>.Instance.CanClickInGuide();
			};
			zhuanchang = transform.Find("zhuanchang").gameObject;
			zhuanchang_bg = zhuanchang.transform.Find("bg").gameObject;
			zhuanchang_cs0 = zhuanchang.transform.Find("Cs0");
			zhuanchang_cs1 = zhuanchang.transform.Find("Cs1");
			// The click effect is created once and kept hidden; the arrow methods move it and
			// restart it from time 0.
			clickEffect = EffectManager.CreateUIEffect("L11_MagicNova", transform);
			clickEffect.transform.localScale = new Vector3(220, 220, 220);
			clickEffect.gameObject.SetActive(false);

			dragonBone = zhuanchang.transform.Find("Anim").GetComponent<UnityArmatureComponent>();
			// Stopped so the transition only plays when Zhuangchang(true) starts it; both
			// DragonBones events go to one handler.
			dragonBone.animation.Stop();
			dragonBone.AddDBEventListener(EventObject.COMPLETE, OnAnimationEventHandler);
			dragonBone.AddDBEventListener(EventObject.FRAME_EVENT, OnAnimationEventHandler);
			Zhuangchang(false);
		}

		/// <summary>
		/// 刷新引导界面
		/// </summary>
		/// <param name="id"></param>
		public void SetDataById(int id)
		{
			// Every overlay piece (text tween, skip button, mask, all three arrows) is reset
			// before the new entry is applied, so nothing is left over from the previous step.
			var guideInfo = GuideManager.GetGuideInfo(id);
			GuideManager.IsGuide = true;
			UserDataHelper.User.SetNowGuideUI(id);
			ClickCount = 0;
			currGuideId = id;
			dialogText.DOKill();
			dialogText.text = "";
			skipPanelClick.gameObject.SetActive(false);
			rectMask.gameObject.SetActive(false);
			HideArrow();
			HideBuildingArrow();
			HideCloseArrow();
			Main.mainCanvasInst.ShowUIPart(guideInfo.mainUIPart);
			// The entry's time scale stays in force until another entry sets a new one.
			Time.timeScale = guideInfo.timeScale;
			// Modes 1, 6, 7 and 8 clone and point at a button, differing only in the clone's entry
			// animation. Mode 2 moves the camera and shows the building marker after 0.5 s. Mode 4
			// plays the transition, and mode 5 clones with the close arrow. Modes 0 and 3, and any
			// other value, add nothing here.
			switch (guideInfo.showMask)
			{
				case 1:
				case 6:
				case 7:
				case 8:
					CopyButton(guideInfo);
					ShowArrow(guideInfo);
					break;
				case 2:
					CameraController.MoveCameraDefaultOrthographicSize(guideInfo.trans.position);
					InstanceMonoBase<TimerManager>.Instance.Timer("ShowBuildingArrow", 0.5f, null, ShowBuildingArrow);
					break;
				case 4:
					//专场
					Zhuangchang(true);
					break;
				case 5:
					CopyButton(guideInfo);
					ShowCloseArrow();
					break;
				case 0:
					break;
			}
			// A guideText of 0 means the step has no text, so all text and tap layers are hidden.
			if (guideInfo.guideText != 0)
			{
				fullPanelClick.gameObject.SetActive(true);
				// Mode 3 swaps the speaker box for the full-screen text and hides the main
				// canvas's top layer.
				if (guideInfo.showMask == 3)
				{
					skipPanelClick.gameObject.SetActive(true);
					human.gameObject.SetActive(false);
					allScreen.gameObject.SetActive(true);
					//直接隐藏掉MainCanvas顶层的UI
					Main.mainCanvasInst.ShowTopCanvas(false);
					allScreen.GetComponentInChildren<Text>().DOText(UserDef.GetTextStringByID((uint)guideInfo.guideText), 5f).SetEase(Ease.Linear).OnComplete(SkipClick);//allscreen的文本阅读速度均以5秒为准
				}
				else
				{
					skipPanelClick.gameObject.SetActive(true);
					human.gameObject.SetActive(true);
					allScreen.gameObject.SetActive(false);
					Main.mainCanvasInst.ShowTopCanvas(true);
					string text_to_show = UserDef.GetTextStringByID((uint)guideInfo.guideText);
					// The typing time grows with length: 40 characters take 40 / 20 = 2 s.
					// Finishing calls SkipClick, which has the same effect as tapping skip.
					dialogText.DOText(text_to_show, text_to_show.Length / PlayWordCountPerSec).SetEase(Ease.Linear).OnComplete(SkipClick);
				}
			}
			else
			{
				fullPanelClick.gameObject.SetActive(false);
				human.gameObject.SetActive(false);
				allScreen.gameObject.SetActive(false);
				skipPanelClick.gameObject.SetActive(false);
			}
			// The timer key includes the guide id so that ClickNext can cancel it; after
			// guiderStay seconds it advances without a tap.
			if (guideInfo.isAuto == true)
			{
				InstanceMonoBase<TimerManager>.Instance.Timer("ClickNext_" + currGuideId.ToString(), guideInfo.config.guiderStay, null, ClickNext);
			}
			InstanceMonoBase<GuideManager>.Instance.CallStartEvent(guideInfo);
		}
		/// <summary>
		/// 寻找到Canvas层的Transform
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		private Transform FindTransformByCanvas(Transform t)
		{
			// The search starts at t's parent, not t itself, and climbs until a Canvas is found,
			// so t must sit under one.
			Transform parent = t.parent;
			while (parent.GetComponent<Canvas>() == null)
			{
				parent = parent.parent;
			}
			return parent;
		}
		/// <summary>
		/// 寻找到UIBase层的Transform
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		private Transform FindTransformByUIBase(Transform t)
		{
			// Like FindTransformByCanvas, but it stops at the nearest UIBase ancestor; that panel
			// is the frame in which button positions are measured.
			Transform parent = t.parent;
			while (parent.GetComponent<UIBase>() == null)
			{
				parent = parent.parent;
			}
			return parent;
		}
		/// <summary>
		/// 在展示遮罩时音复制指定按钮
		/// </summary>
		/// <param name="guideInfo"></param>
		public void CopyButton(GuideInfo guideInfo)
		{
			// When the entry has no transform, the node is looked up by its clickUrl path.
			var ts = guideInfo.trans;
			if (ts == null && guideInfo.clickUrl != "")//该引导查找UI路径获取目标节点功能
			{
				ts = GuideManager.FindHideGo(guideInfo.clickUrl);
			}
			if (ts != null)
			{
				// srcPos is the center of ts's bounds relative to its UIBase panel, and it becomes
				// the clone's local position under btnContent.
				Vector3 srcPos = RectTransformUtility.CalculateRelativeRectTransformBounds(FindTransformByUIBase(ts), ts).center;
				rectMask.gameObject.SetActive(true);
				target = ts;
				// The clone lives in btnContent until ClickNext destroys every child there.
				Transform btn = GameObject.Instantiate<Transform>(ts, btnContent);
				btn.localPosition = srcPos;
				// Example: srcPos (100, -200) in mode 6 starts at (270, 600) and slides to (100,
				// 600) in 0.35 s.
				if (guideInfo.showMask == 6)
				{
					srcPos.y = GuideSegIButtonOffsetY;
					btn.localPosition = srcPos + new Vector3(170, 0, 0);
					btn.DOLocalMove(srcPos, 0.35f).SetEase(Ease.Linear);
				}
				else if (guideInfo.showMask == 7)
				{
					// Mode 7 enlarges the clone to 1.1 and drops it from UIPanelRange above; the
					// default branch does the same drop at normal scale.
					btn.localScale = new Vector3(1.1f, 1.1f, 1.1f);
					btn.localPosition += new Vector3(0, Main.UIPanelRange, 0);
					btn.DOLocalMove(srcPos, showPanelAnimTime).SetEase(Ease.OutBack);
				}
				else if (guideInfo.showMask != 8) //8无变化
				{
					btn.localPosition += new Vector3(0, Main.UIPanelRange, 0);
					btn.DOLocalMove(srcPos, showPanelAnimTime).SetEase(Ease.OutBack);
				}
				// Long-press buttons forward onLongClick and then copy the original's Price text
				// onto the clone, so the clone shows the price after the press. Other clones
				// forward onClick and need a Button component.
				if (ts.GetComponent<LongClickSSButton>() != null)
				{
					btn.GetComponent<LongClickSSButton>().onLongClick.AddListener(() =>
					{
						//主线任务长按功能
						cacheAction.Invoke();
						ts.GetComponent<LongClickSSButton>().onLongClick.Invoke();
						var t = ts.Find("Price");
						if (t)
						{
							btn.Find("Price").GetComponent<Text>().text = t.GetComponent<Text>().text;
						}
					});
				}
				else
				{
					btn.GetComponent<Button>().onClick.AddListener(() =>
					{
						cacheAction.Invoke();
						ts.GetComponent<Button>().onClick.Invoke();
					});
				}
			}
			else
			{
				// With no node found, the mask stays off and target keeps its old value.
				Debug.LogError(string.Format("guideInfo.trans == null guideID={0}", guideInfo.guideID));
			}
		}
		/// <summary>
		/// 隐藏PanelUI后的显示引导
		/// </summary>
		/// <param name="id"></param>
		public void ShowGuideById(int id)
		{
			// Other UIs are hidden and this panel shown before it is filled.
			Main.HideAllUis();
			ShowPanel();
			SetDataById(id);
		}
		/// <summary>
		/// 跳过点击回调
		/// </summary>
		public void SkipClick()
		{
			// Stops the typing and shows the whole text. Hiding the skip button afterwards lets
			// the next tap reach fullPanelClick.
			var guideInfo = GuideManager.GetGuideInfo(currGuideId);
			if (guideInfo.showMask == 3)
			{
				allScreen.GetComponentInChildren<Text>().DOKill();
				allScreen.GetComponentInChildren<Text>().text = UserDef.GetTextStringByID((uint)guideInfo.guideText);
			}
			else
			{
				dialogText.DOKill();
				dialogText.text = UserDef.GetTextStringByID((uint)guideInfo.guideText);
			}
			fullPanelClick.gameObject.SetActive(true);
			skipPanelClick.gameObject.SetActive(false);
		}
		/// <summary>
		/// 引导触发点击的回调
		/// </summary>
		/// <param name="keyString"></param>
		public void ClickNext(string keyString = "")
		{
			// Pending auto-advance and building-marker timers are cancelled first so they cannot
			// fire for a step already left; keyString matches the timer callback signature.
			InstanceMonoBase<TimerManager>.Instance.UnTimer("ClickNext_" + currGuideId.ToString());
			InstanceMonoBase<TimerManager>.Instance.UnTimer("ShowBuildingArrow");
			dialogText.DOKill();
			allScreen.GetComponentInChildren<Text>(true).DOKill();
			dialogText.text = "";
			ClickCount++;
			var guideInfo = GuideManager.GetGuideInfo(currGuideId);
			// With clickCount 3, the first two taps only clear the text and return; the third
			// advances.
			if (ClickCount < guideInfo.clickCount)
				return;
			target = null;
			foreach (var it in btnContent)
			{
				GameObject.Destroy((it as Transform).gameObject);
			}
			InstanceMonoBase<GuideManager>.Instance.CallEndEvent(guideInfo);
			// A positive nextID either starts a new segment through GuideManager or reuses this
			// panel. Zero ends the whole guide and resets the id. A negative value stops guiding,
			// sets IsTips and hides the panel while keeping currGuideId.
			if (guideInfo.nextID > 0)
			{
				var nextGuideInfo = GuideManager.GetGuideInfo(guideInfo.nextID);
				if (nextGuideInfo.startEvent == "NewSeg")
				{
					InstanceMonoBase<GuideManager>.Instance.StartGuideSeg(nextGuideInfo);
				}
				else
				{
					SetDataById(guideInfo.nextID);
				}
			}
			else if (guideInfo.nextID == 0)
			{
				currGuideId = 0;
				InstanceMonoBase<GuideManager>.Instance.AllGuideOver();
				HidePanel();
			}
			else
			{
				GuideManager.IsGuide = false;
				InstanceMonoBase<GuideManager>.Instance.IsTips = true;
				HidePanel();
			}
		}

		/// <summary>
		/// 显示关闭箭头
		/// </summary>
		public void ShowCloseArrow()
		{
			arrow.gameObject.SetActive(true);
			// Example: a panel height of 1920 and a target offsetMin.y of 900 give 200 - (960 -
			// 900) = 140, so the arrow goes to (width, 140 - height). target must have been set by
			// CopyButton.
			float offsetY = closeArrowOffsetY - ((transform as RectTransform).rect.height * 0.5f - target.GetComponent<RectTransform>().offsetMin.y);//左键点击坐标 + (UIBase的高度 / 2 - 主界面关闭按钮的中心位置Y)
			arrow.DOKill();
			arrow.localRotation = Quaternion.identity;
			arrow.DOAnchorPos(new Vector3(arrow.sizeDelta.x, offsetY - arrow.sizeDelta.y, 0), 0.5f).OnComplete(() =>
			{
				arrow.DOLocalRotate(new Vector3(0, 0, arrowRotate), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
				closeNotice.gameObject.SetActive(true);
				// Once the arrow arrives, the notice sits 100 units plus its own height above
				// offsetY, and the effect plays at (0, offsetY).
				closeNotice.anchoredPosition = new Vector3(0, offsetY + closeNotice.sizeDelta.y + 100, 0);
				clickEffect.gameObject.SetActive(true);
				clickEffect.transform.localPosition = new Vector3(0, offsetY, 0);
				clickEffect.time = 0;
				clickEffect.Play();
			});
		}
		/// <summary>
		/// 显示箭头引导
		/// </summary>
		/// <param name="guideInfo"></param>
		public void ShowArrow(GuideInfo guideInfo)
		{
			arrow.gameObject.SetActive(true);
			freeNotice.gameObject.SetActive(false);
			arrow.DOKill();
			arrow.localRotation = Quaternion.identity;
			if (target == null)
			{
				Debug.Log("ShowArrow : target == null");
				HideArrow();
				return;
			}
			Vector3 srcPos = RectTransformUtility.CalculateRelativeRectTransformBounds(FindTransformByUIBase(target), target).center;
			if (guideInfo.showMask == 6)
			{
				// Matches the y CopyButton forced for mode 6, so the arrow points at where the
				// clone ends up.
				srcPos.y = GuideUI.GuideSegIButtonOffsetY;
			}
			var pos = new Vector3(srcPos.x, srcPos.y, srcPos.z);
			// Type 0 puts the arrow below-right of the center; type 1 mirrors it below-left.
			// Example: center (100, 50) with arrow size (80, 120) gives (180, -70) for type 0. Any
			// other type points at the center itself and keeps the previous scale.
			if (guideInfo.arrowType == 0)
			{
				arrow.localScale = Vector3.one;
				pos.x += arrow.sizeDelta.x;
				pos.y -= arrow.sizeDelta.y;
			}
			else if (guideInfo.arrowType == 1)
			{
				arrow.localScale = new Vector3(-1, 1, 1);
				pos.x -= arrow.sizeDelta.x;
				pos.y -= arrow.sizeDelta.y;
			}
			arrow.DOAnchorPos(pos, 0.5f).OnComplete(() =>
			{
				if (guideInfo.arrowType == 0)
				{
					arrow.DOLocalRotate(new Vector3(0, 0, arrowRotate), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
				}
				else if (guideInfo.arrowType == 1)
				{
					arrow.DOLocalRotate(new Vector3(0, 0, -arrowRotate), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
				}
				clickEffect.transform.localPosition = srcPos;
				clickEffect.gameObject.SetActive(true);
				clickEffect.time = 0;
				clickEffect.Play();
				// Mode 7 also shows the free notice 50 units below the arrow's height under the
				// center.
				if (guideInfo.showMask == 7)
				{
					freeNotice.gameObject.SetActive(true);
					freeNotice.anchoredPosition = new Vector2(srcPos.x, srcPos.y - arrow.sizeDelta.y - 50);
				}
			});
		}
		/// <summary>
		/// 在玩家身上加入箭头
		/// </summary>
		/// <param name="timerKey"></param>
		public void ShowBuildingArrow(string timerKey = "")
		{
			buildingArrow.gameObject.SetActive(true);
			buildingArrow.DOKill();
			var guideInfo = GuideManager.GetGuideInfo(currGuideId);
			// The entry's world position is copied straight into the marker's local position.
			buildingArrow.localPosition = new Vector3(guideInfo.trans.position.x, guideInfo.trans.position.y, guideInfo.trans.position.z);
			// The building marker bobs up and down, 20 above its anchored y, for as long as it is shown.
			buildingArrow.DOAnchorPosY(buildingArrow.anchoredPosition.y + arrowRange, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
		public void HideCloseArrow()
		{
			arrow.DOKill();
			arrow.gameObject.SetActive(false);
			closeNotice.gameObject.SetActive(false);
			clickEffect.gameObject.SetActive(false);
		}
		/// <summary>
		/// Stops the building marker's motion but leaves it visible; HideBuildingArrow hides it.
		/// </summary>
		public void HideArrow()
		{
			buildingArrow.DOKill();
			arrow.DOKill();
			arrow.gameObject.SetActive(false);
			freeNotice.gameObject.SetActive(false);
			clickEffect.gameObject.SetActive(false);
		}
		public void HideBuildingArrow()
		{
			buildingArrow.DOKill();
			buildingArrow.gameObject.SetActive(false);
		}
		/// <summary>
		/// 专场引导
		/// </summary>
		GameObject zhuanchang;
		UnityArmatureComponent dragonBone;
		GameObject zhuanchang_bg;
		Transform zhuanchang_cs0;
		Transform zhuanchang_cs1;
		/// <summary>
		/// Hiding turns the whole transition off. Showing hides the two side images and plays the
		/// armature animation once; its "End" frame event drives the rest.
		/// </summary>
		private void Zhuangchang(bool show)
		{
			zhuanchang.SetActive(show);
			if (show)
			{
				zhuanchang_cs0.gameObject.SetActive(false);
				zhuanchang_cs1.gameObject.SetActive(false);
				dragonBone.animation.Play("newAnimation", 1);
			}
		}

		private void OnAnimationEventHandler(string type, EventObject eventObject)
		{
			Debug.Log("OnAnimationEventHandler " + type + "  " + eventObject.name);
			// On "End", both side images bounce out over 1 s to their fixed x values. The
			// background and armature hide once that outward move ends, while the images spring
			// back to their saved x. When the second image is back, the transition root is
			// destroyed and ClickNext advances. COMPLETE only logs.
			if (type == EventObject.FRAME_EVENT)
			{
				if (eventObject.name == "End")
				{
					zhuanchang_cs0.gameObject.SetActive(true);
					zhuanchang_cs1.gameObject.SetActive(true);
					var x0 = zhuanchang_cs0.transform.localPosition.x;
					var x1 = zhuanchang_cs1.transform.localPosition.x;
					zhuanchang_cs0.DOLocalMoveX(zhuanchang_cs0_movex, 1f).SetEase(Ease.OutBounce);
					zhuanchang_cs1.DOLocalMoveX(zhuanchang_cs1_movex, 1f).SetEase(Ease.OutBounce).OnComplete(() =>
					{
						zhuanchang_cs0.DOLocalMoveX(x0, 1f).SetEase(Ease.InElastic);
						zhuanchang_cs1.DOLocalMoveX(x1, 1f).SetEase(Ease.InElastic).OnComplete(() =>
						{
							GameObject.Destroy(zhuanchang.gameObject);
							ClickNext();
						});
						zhuanchang_bg.SetActive(false);
						dragonBone.gameObject.SetActive(false);
					});
				}
			}
			else if (type == EventObject.COMPLETE)
			{
				Debug.Log("专场动画结束");
			}
		}
	}
}
