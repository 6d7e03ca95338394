/*
 * Drives the main game screen. Start finds child widgets by path, wires button clicks, subscribes
 * to TaskManager events, builds the top-canvas references, then fills texts and starts the ad
 * timers. Later updates arrive through OnReceiveMessage, task events and TimerManager callbacks.
 * Ad buttons cycle through timers keyed "AdPop_n", then ShowPopBtn, then "ShowAdPop_n", then
 * HidePopBtn, then "AdPop_n" again, where n is read back from the key as a 1-based position in
 * config_ad.Tabs and adBtns. The static mainTopCanvas must be assigned before Start runs. The
 * floating "+amount" texts are pooled in queues, and the real currency credit happens when their
 * rise tween ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;
using DG.Tweening;
using Hotfix.TABLES;

namespace Hotfix
{
    /// <summary>
    /// A UIBase subclass that reacts to UI messages through its OnReceiveMessage override and
    /// exposes public methods that timers, Main and other screens call back into.
    /// </summary>
    public class MainCanvas : UIBase
    {
        /// <summary>
        /// Every Button under this object, collected once in Start. It also includes the nested
        /// console speed buttons, which the parent-name check in Start keeps away from OnClickBtn.
        /// </summary>
        private Button[] buttons;

        private Text text_money;
        private Text text_diamond;
        private Text text_allOutput;
        private GameObject img_up;
        private Text text_taskTips;
        private Text text_taskCountTips;
        private Text text_downTime;

        /// <summary>
        /// Start position restored on a pooled money text before reuse, because its previous run
        /// left it at y -35. The color is also reapplied each time because the fade left alpha at
        /// 0.
        /// </summary>
        private static Vector2 ameAnchoredPosition = new Vector2(50f, -80f);
        public static Color ameColor = new Color(0.4f, 0.8f, 0.467f, 1f);
        private static Vector2 adeAnchoredPosition = new Vector2(35f, -80f);
        public static Color adeColor = new Color(0.96f, 0.875f, 0.271f, 1f);

        /// <summary>
        /// Index 0, 1 and 2 follow the paths assigned in Start, and match adSliders and
        /// config_ad.Tabs[index]. Timer keys carry the matching 1-based number.
        /// </summary>
        private RectTransform[] adBtns;
        private Button taskClick;

        /// <summary>
        /// Collected from AdsBtns in hierarchy order. Each slider shows the remaining stay time of
        /// the ad button at the same index.
        /// </summary>
        private Slider[] adSliders;

        /// <summary>
        /// Buff countdown icons. UpdatePopCountDown and SetAdPopTimer map key number 1 to
        /// speedUpCountDown and 3 to freeCarCountDown.
        /// </summary>
        private RectTransform speedUpCountDown;
        private RectTransform freeCarCountDown;

        private Text speedUpCountDownText;
        private Text freeCarCountDownText;

        private Slider taskSlider;
        private Image taskSliderFill;

        /// <summary>
        /// Read without a null check by InitMainTopCanvas, so it has to be set before Start.
        /// ShowTopCanvas checks it first.
        /// </summary>
        public static Transform mainTopCanvas;

        /// <summary>
        /// Anchored x of a shown ad button. adBtnMoveX2 is where it slides to when hiding and where
        /// it restarts before sliding back in; each slide takes adBtnMoveTime seconds.
        /// </summary>
        public const float adBtnMoveX1 = 0f;
        public const float adBtnMoveX2 = 170f;
        public const float adBtnMoveTime = 0.35f;

        /// <summary>
        /// Last total income shown. While the unit is None nothing has been shown yet, and
        /// UpdateAllOutput then skips the pulse.
        /// </summary>
        public static double allOutput_m = 0d;
        public static MoneyUnitType allOutput_mu = MoneyUnitType.None;

        private Text ameTextTemp = null;
        /// <summary>
        /// Pool of finished money effect texts, refilled after each fade. It is recreated empty
        /// whenever InitMainTopCanvas runs.
        /// </summary>
        private Queue<Text> ameTexts;

        public class AMEText
        {
            public RectTransform rt;
            public Text text;
        }

        private Text adeTextTemp = null;
        private Queue<Text> adeTexts;

        /// <summary>
        /// Centers of the money and diamond texts in mainTopCanvas local space, with z pushed back
        /// by 100.
        /// </summary>
        public Vector3 moveMoneyPosition;
        public Vector3 moveDiamondPosition;
        /// <summary>
        /// Stays null until _InitMoveBuffPositions runs one frame after InitMainTopCanvas. Entry
        /// [0] is the free-car icon center and [1] the speed-up icon center, both taken relative to
        /// RightMidPanel.
        /// </summary>
        public Vector3[] moveBuffPositions;

        /// <summary>
        /// Entry [0] is the seven-sign button itself; entries [1] to [3] are Notice markers on the
        /// create-building, map and task buttons.
        /// </summary>
        private Transform[] topAnimBtns;
        private Transform admoney;

        /// <summary>
        /// Hidden during InitMainTopCanvas; other code can toggle it through this public field.
        /// </summary>
        public GameObject shieldOperationMask;

        //主界面吉祥物动画相关
        private UnityArmatureComponent dragonBone_Mam;

        /// <summary>
        /// Up, RightMid and Down panels, in the order ShowUIPart addresses them as part 1, 2 and 3.
        /// </summary>
        private GameObject[] parts;

        /// <summary>
        /// Seconds each swing to plus or minus rotateEuler degrees takes, rather than a speed.
        /// startDelay is the idle wait before each wiggle starts.
        /// </summary>
        private const float rotateSpeed = 0.05f;
        private const float rotateEuler = 15f;
        private const float startDelay = 5f;

        /// <summary>
        /// Order matters here. InitMainTopCanvas must run before UpdateTexts and UpdateAllOutput,
        /// which read its text fields. checkSevenSignData must run before UpdateSevenSignBtn so the
        /// check sees the updated signNum. topAnimBtns must be filled before UpdateSevenSignBtn and
        /// UpdateTopAnimBtns use it.
        /// </summary>
        void Start()
        {
            // Each of the three task handlers re-reads the first shown task and refreshes the task
            // tip line and slider.
            TaskManager.Instance.UpdateTaskEvent += UpdateTaskEvent;
            TaskManager.Instance.FinishTaskEvent += FinishTaskEvent;
            TaskManager.Instance.RewardTaskEvent += RewardTaskEvent;

            buttons = GetComponentsInChildren<Button>();

            text_taskTips = transform.Find("DownPanel/TaskClick/TaskTips").GetComponent<Text>();
            text_taskCountTips = transform.Find("DownPanel/TaskClick/TaskSlider/Fill Area/TaskCountTips").GetComponent<Text>();
            text_downTime = transform.Find("DownPanel/DownTimeBg/DownTimeText").GetComponent<Text>();

            this.taskSlider = transform.Find("DownPanel/TaskClick/TaskSlider").GetComponent<Slider>();
            this.taskSliderFill = taskSlider.transform.Find("Fill Area/Fill").GetComponent<Image>();

            this.speedUpCountDown = transform.Find("RightMidPanel/BuffIcons/SpeedUpCountDown").GetComponent<RectTransform>();
            this.freeCarCountDown = transform.Find("RightMidPanel/BuffIcons/FreeCarCountDown").GetComponent<RectTransform>();

            this.speedUpCountDownText = speedUpCountDown.Find("SpeedUpCountDownText").GetComponent<Text>();
            this.freeCarCountDownText = freeCarCountDown.Find("FreeCarCountDownText").GetComponent<Text>();

            this.adSliders = transform.Find("RightMidPanel/AdsBtns").GetComponentsInChildren<Slider>();

            taskClick = transform.Find("DownPanel/TaskClick").GetComponent<Button>();

            taskClick.onClick.AddListener(() =>
            {
                TaskClick();
            });

            // The debug console is visible only when the stored "OpenGM" preference equals 1.
            SettingUI.OpenGM = PlayerPrefs.GetInt("OpenGM", 0) == 1;

            for (int i = 0; i < buttons.Length; ++i)
            {
                Button btn = buttons[i];
                // The UI name passed to OnClickBtn. For example "ShopUIBtn" becomes "ShopUI";
                // Replace removes every "Btn" in the name.
                string key = btn.name.Replace("Btn", "");
                if (key == "ConsoleUI")
                {
                    btn.gameObject.SetActive(SettingUI.OpenGM);

                    // The console's x1, x3, x5 and x10 children set Time.timeScale, which speeds
                    // up every tween and timer that uses scaled time.
                    btn.transform.Find("x1").GetComponent<Button>().onClick.AddListener(()=>{
                        Time.timeScale = 1f;
                    });
                    btn.transform.Find("x3").GetComponent<Button>().onClick.AddListener(()=>{
                        Time.timeScale = 3f;
                    });
                    btn.transform.Find("x5").GetComponent<Button>().onClick.AddListener(() => {
                        Time.timeScale = 5f;
                    });
                    btn.transform.Find("x10").GetComponent<Button>().onClick.AddListener(() => {
                        Time.timeScale = 10f;
                    });
                }

                // Speed buttons parented to ConsoleUIBtn skip OnClickBtn so they don't try to open
                // a panel. ConsoleUIBtn itself still gets a handler with key "ConsoleUI".
                if (btn.transform.parent.name != "ConsoleUIBtn")
                {
                    btn.onClick.AddListener(() =>
                    {
                        OnClickBtn(key);
                    });
                }
            }

            adBtns = new RectTransform[3] {
                this.transform.Find("RightMidPanel/AdsBtns/RectSpeedUpUIBtn/SpeedUpUIBtn")     as RectTransform,
                this.transform.Find("RightMidPanel/AdsBtns/RectTouzhirenUIBtn/TouzhirenUIBtn") as RectTransform,
                this.transform.Find("RightMidPanel/AdsBtns/RectFreeCarUIBtn/FreeCarUIBtn")     as RectTransform
            };

            for (int i = 0; i < adBtns.Length; ++i)
            {
                // Per-iteration copy for the lambda. Capturing i instead would leave every handler
                // seeing the loop's final value of 3 and indexing past adBtns.
                int idx = i;
                adBtns[i].GetComponent<Button>().onClick.AddListener(()=>{
                    this.AdsOnClick(idx);
                });
            }

            topAnimBtns = new Transform[4];
            topAnimBtns[0] = transform.Find("UpPanel/SevenSignUIBtn");
            topAnimBtns[1] = transform.Find("UpPanel/CreateBuildingUIBtn/Notice");
            topAnimBtns[2] = transform.Find("UpPanel/MapUIBtn/Notice");
            topAnimBtns[3] = transform.Find("UpPanel/TaskUIBtn/Notice");
            dragonBone_Mam = transform.Find("UpPanel/MamUIBtn/Caishen").GetComponent<UnityArmatureComponent>();
            // The mascot animation starts stopped; UpdateMamAnim(true) starts it.
            dragonBone_Mam.animation.Stop(null);
            admoney = transform.Find("DownPanel/AddBuffUIBtn/Image");

            //Main Top Canvas
            InitMainTopCanvas();

            UpdateTexts();
            UpdateAllOutput();
            UpdateAddBuffDownTimeText();
            InitAdPopTimer();

            checkSevenSignData();

            UpdateSevenSignBtn();
            UpdateTopAnimBtns();

            parts = new GameObject[3] {
                transform.Find("UpPanel").gameObject,
                transform.Find("RightMidPanel").gameObject,
                transform.Find("DownPanel").gameObject
            };

            // Button captions come from the text table by ID rather than from the prefab.
            parts[2].transform.Find("TurntableUIBtn/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(13506);
            parts[2].transform.Find("DiamondIndianaUIBtn/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(13507);
            parts[2].transform.Find("ShopUIBtn/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(13508);
            parts[2].transform.Find("CardUIBtn/Name").GetComponent<Text>().text = UserDef.GetTextStringByID(13510);
        }
        /// <summary>
        /// Plays or stops the mascot animation. A playTimes of -1 leaves the play count to the
        /// animation data. The component check returns early when Start has not yet found it.
        /// </summary>
        public void UpdateMamAnim(bool play=false)
        {
            if(!dragonBone_Mam)
            {
                return;
            }
            if (play)
            {
                dragonBone_Mam.animation.Play("newAnimation", -1);
            }
            else
            {
                dragonBone_Mam.animation.Stop(null);
            }
        }
        /// <summary>
        /// Re-entry guards. While a wiggle sequence is pending, further calls return, so tweens
        /// don't stack.
        /// </summary>
        private bool isDOSevenSignUIBtnAnim = false;
        private bool isDOAdMoneyUIBtnAnim = false;
        /// <summary>
        /// Schedules nine tweens on one transform, each with its own delay, to form three wiggles.
        /// The first goes to +15° at 5.00 s, to -15° at 5.05 s and back to 0 at 5.15 s; the second
        /// starts at 5.20 s, the third at 5.40 s, and the last tween ends at 5.60 s.
        /// </summary>
        private void DOSevenSignUIBtnAnim()
        {
            if (isDOSevenSignUIBtnAnim)
                return;

            isDOSevenSignUIBtnAnim = true;
            // DOKill drops any leftover tweens, and the rotation is zeroed so every swing starts
            // from rest.
            topAnimBtns[0].DOKill();
            topAnimBtns[0].localRotation = Quaternion.identity;


            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f,  rotateEuler), rotateSpeed ).SetDelay(startDelay).SetEase(Ease.Linear);
            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f, -rotateEuler), 0.1f        ).SetDelay(startDelay + rotateSpeed).SetEase(Ease.Linear);
            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f,   0f), rotateSpeed ).SetDelay(startDelay + rotateSpeed + 0.1f).SetEase(Ease.Linear);

            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f,  rotateEuler), rotateSpeed ).SetDelay(startDelay + rotateSpeed * 2 + 0.1f).SetEase(Ease.Linear);
            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f, -rotateEuler), 0.1f        ).SetDelay(startDelay + rotateSpeed * 3 + 0.1f).SetEase(Ease.Linear);
            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f,   0f), rotateSpeed ).SetDelay(startDelay + rotateSpeed * 3 + 0.1f * 2).SetEase(Ease.Linear);

            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f,  rotateEuler), rotateSpeed ).SetDelay(startDelay + rotateSpeed * 4 + 0.1f * 2).SetEase(Ease.Linear);
            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f, -rotateEuler), 0.1f        ).SetDelay(startDelay + rotateSpeed * 5 + 0.1f * 2).SetEase(Ease.Linear);
            // Only the final tween's completion clears the guard. UpdateSevenSignBtn then starts a
            // new wiggle only if the light condition still holds, so the wiggle repeats about
            // every 5.6 s while it does.
            topAnimBtns[0].DOLocalRotate(new Vector3(0f, 0f,   0f), rotateSpeed ).SetDelay(startDelay + rotateSpeed * 5 + 0.1f * 3).SetEase(Ease.Linear).OnComplete(() =>
                {
                    this.isDOSevenSignUIBtnAnim = false;
                    //执行完一次为了节省内存 调用UpdateSevenSignBtn重新判断开启
                    this.UpdateSevenSignBtn();
                });
        }
        /// <summary>
        /// 加钱效果闪烁动画
        /// </summary>
        private void DOAdMoneyUIBtnAnim()
        {
            if (isDOAdMoneyUIBtnAnim)
            {
                return;
            }

            // Same timeline as the seven-sign wiggle, but the completion calls this method again
            // unconditionally. The loop therefore runs until UpdateAddBuffDownTimeText kills the
            // tweens, which doesn't fire OnComplete, and clears the guard.
            isDOAdMoneyUIBtnAnim = true;
            admoney.DOKill();
            admoney.localRotation = Quaternion.identity;
            admoney.DOLocalRotate(new Vector3(0f, 0f, rotateEuler), rotateSpeed).SetDelay(startDelay).SetEase(Ease.Linear);
            admoney.DOLocalRotate(new Vector3(0f, 0f, -rotateEuler), 0.1f).SetDelay(startDelay + rotateSpeed).SetEase(Ease.Linear);
            admoney.DOLocalRotate(new Vector3(0f, 0f, 0f), rotateSpeed).SetDelay(startDelay + rotateSpeed + 0.1f).SetEase(Ease.Linear);

            admoney.DOLocalRotate(new Vector3(0f, 0f, rotateEuler), rotateSpeed).SetDelay(startDelay + rotateSpeed * 2 + 0.1f).SetEase(Ease.Linear);
            admoney.DOLocalRotate(new Vector3(0f, 0f, -rotateEuler), 0.1f).SetDelay(startDelay + rotateSpeed * 3 + 0.1f).SetEase(Ease.Linear);
            admoney.DOLocalRotate(new Vector3(0f, 0f, 0f), rotateSpeed).SetDelay(startDelay + rotateSpeed * 3 + 0.1f * 2).SetEase(Ease.Linear);

            admoney.DOLocalRotate(new Vector3(0f, 0f, rotateEuler), rotateSpeed).SetDelay(startDelay + rotateSpeed * 4 + 0.1f * 2).SetEase(Ease.Linear);
            admoney.DOLocalRotate(new Vector3(0f, 0f, -rotateEuler), 0.1f).SetDelay(startDelay + rotateSpeed * 5 + 0.1f * 2).SetEase(Ease.Linear);
            admoney.DOLocalRotate(new Vector3(0f, 0f, 0f), rotateSpeed).SetDelay(startDelay + rotateSpeed * 5 + 0.1f * 3).SetEase(Ease.Linear).OnComplete(() =>
            {
                this.isDOAdMoneyUIBtnAnim = false;
                //执行完一次为了节省内存 调用DOAdMoneyUIBtnAnim循环执行
                DOAdMoneyUIBtnAnim();
            });
        }

        /// <summary>
        /// Updates the create-building marker (topAnimBtns[1]) and the map marker (topAnimBtns[2]);
        /// the task marker is handled in UpdateTaskTipsText.
        /// </summary>
        public void UpdateTopAnimBtns()
        {
            //出生地可升级建筑判断
            UInt32 count = (UInt32)(UserDataHelper.User.buildingInfos.Count);
            // The building count doubles as an index into config_building.Tabs. With 3 buildings,
            // Tabs[3] is checked: the marker can show only if that row's map requirement is at
            // most MapLv, and then only when CheckCreateCommonBuilding(4) returns 0. Past the
            // table end the marker is hidden.
            if (count < config_building.Tabs.Length && config_building.Tabs[count].map <= UserDataHelper.User.MapLv)
            {
                topAnimBtns[1].gameObject.SetActive(UserDataHelper.User.CheckCreateCommonBuilding(count + 1) == 0);
            }
            else
            {
                topAnimBtns[1].gameObject.SetActive(false);
            }


            //地图升级判断
            if (UserDataHelper.User.MapLv < config_map.Tabs.Length)
            {
                // Uses the config_map row at index MapLv, and shows the marker when CheckMoney
                // reports enough money for that row's buildNeed.
                config_map configMap = config_map.Tabs[UserDataHelper.User.MapLv];
                topAnimBtns[2].gameObject.SetActive(UserDataHelper.User.CheckMoney(configMap.buildNeed, configMap.moneyUnit));
            }
            else
            {
                topAnimBtns[2].gameObject.SetActive(false);
            }

        }
        /// <summary>
        /// Caches the top canvas texts, hides the effect templates, records the fly-to positions
        /// and starts the delayed buff-position capture. Calling it again replaces both pools with
        /// empty queues.
        /// </summary>
        private void InitMainTopCanvas()
        {
            ameTexts = new Queue<Text>();
            adeTexts = new Queue<Text>();

            text_money = mainTopCanvas.Find("money/Text").GetComponent<Text>();
            text_diamond = mainTopCanvas.Find("diamond/Text").GetComponent<Text>();
            text_allOutput = mainTopCanvas.Find("income/Text").GetComponent<Text>();
            img_up = mainTopCanvas.Find("income/Up").gameObject;

            img_up.SetActive(false);

            // Renamed and hidden templates. Instantiate clones therefore start hidden, and
            // AddMoneyEfftect and AddDiamondEfftect activate each one on use.
            ameTextTemp = mainTopCanvas.Find("money/AME").GetComponent<Text>();
            ameTextTemp.name = "AME0";
            ameTextTemp.gameObject.SetActive(false);
            adeTextTemp = mainTopCanvas.Find("diamond/ADE").GetComponent<Text>();
            adeTextTemp.name = "ADE0";
            adeTextTemp.gameObject.SetActive(false);

            moveMoneyPosition = RectTransformUtility.CalculateRelativeRectTransformBounds(mainTopCanvas, text_money.transform).center;
            moveMoneyPosition.z -= 100;

            moveDiamondPosition = RectTransformUtility.CalculateRelativeRectTransformBounds(mainTopCanvas, text_diamond.transform).center;
            moveDiamondPosition.z -= 100;

            InitMoveBuffPositions();

            shieldOperationMask = mainTopCanvas.Find("ShieldOperationMask").gameObject;
            shieldOperationMask.SetActive(false);
        }
        /// <summary>
        /// One shared tag. A second SetInvoke before the first DoInvoke fires overwrites it, so
        /// both pending calls act on the later tag. Invoke finds DoInvoke by its name string, so
        /// renaming the method breaks the call.
        /// </summary>
        int invokeTag;
        void SetInvoke(int tag ,float time = 0.1f)
        {
            invokeTag = tag;
            Invoke("DoInvoke", time);
        }
        void DoInvoke()
        {
            if (invokeTag == 1)
            {
                InitMainTopCanvas();
            }
            else if (invokeTag == 2)
            {
                for (int i = 0; i < adBtns.Length; ++i)
                {
                    adBtns[i].parent.gameObject.SetActive(false);
                }
            }
        }
        private void InitMoveBuffPositions()
        {
            StartCoroutine(_InitMoveBuffPositions());
        }
        /// <summary>
        /// Waits until the end of the frame so the layout has run, then forces a vertical layout
        /// pass and reads both icon centers while both are still active. Only after that are they
        /// hidden, which would otherwise change the layout before the read.
        /// </summary>
        private IEnumerator _InitMoveBuffPositions()
        {
            yield return new WaitForEndOfFrame();
            transform.Find("RightMidPanel/BuffIcons").GetComponent<VerticalLayoutGroup>().CalculateLayoutInputVertical();

            moveBuffPositions = new Vector3[2];

            moveBuffPositions[0] = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.Find("RightMidPanel"), freeCarCountDown).center;
            moveBuffPositions[1] = RectTransformUtility.CalculateRelativeRectTransformBounds(transform.Find("RightMidPanel"), speedUpCountDown).center;

            speedUpCountDown.gameObject.SetActive(false);
            freeCarCountDown.gameObject.SetActive(false);
        }
        /// <summary>
        /// Hides every ad button one frame later instead of at once.
        /// </summary>
        private IEnumerator DelayDisabledAdBtns()
        {
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < adBtns.Length; ++i)
            {
                adBtns[i].parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// text_money is null until InitMainTopCanvas runs; the diamond text is set alongside it
        /// and is assumed ready too.
        /// </summary>
        public void UpdateTexts()
        {
            if(text_money != null)
            {
                text_money.text = UserDataHelper.User.MoneyString();
                text_diamond.text = UserDataHelper.User.Diamond.ToString();
            }
        }

        /// <summary>
        /// Refreshes the total income text. It pulses the text (scale 1.2 and back, tinted then
        /// white) only when the unit, or the value in the same unit, is higher than the last shown.
        /// It never pulses on the first call, while the stored unit is still None.
        /// </summary>
        public void UpdateAllOutput()
        {
            if(text_allOutput!=null)
            {
                double outputM;
                MoneyUnitType outputU; 

                // Both values come back as a number plus a unit, and later comparisons need both.
                UserDataHelper.User.GetAllCommonBuildingOutputWithMinAd(out outputM, out outputU);


                if (allOutput_mu != MoneyUnitType.None)
                {
                    // Units are compared by their enum order first. A value of 2 in a higher unit
                    // beats 900 in a lower unit, and the number alone is compared only when the
                    // units match.
                    if (outputU > allOutput_mu || outputU == allOutput_mu && outputM > allOutput_m)
                    {

                        // Stops a pulse still running so the scale tweens don't fight; the nested
                        // completions restore scale 1 and white.
                        text_allOutput.rectTransform.DOKill();

                        text_allOutput.color = config_colors.Tabs[0].color;
                        text_allOutput.rectTransform.DOScale(1.2f, 0.1f).OnComplete(() =>
                        {
                            text_allOutput.rectTransform.DOScale(1f, 0.1f).SetDelay(0.1f).OnComplete(() =>
                            {
                                text_allOutput.color = Color.white;
                            });
                        });
                    }

                }

                // Appends text 13419 to the formatted amount.
                text_allOutput.text = UserDef.MoneyString(outputM, outputU) + UserDef.GetTextStringByID(13419U);

                // Stored after display so that the next call compares against what is now on
                // screen.
                allOutput_m = outputM;
                allOutput_mu = outputU;
            }

        }

        /// <summary>
        /// For the first shown task: if it is complete but its reward has not been taken, opens
        /// TaskUI; otherwise hands the task to TaskManager.Goupto.
        /// </summary>
        private void TaskClick()
        {
            config_task task = TaskManager.Instance.GetShowFisrtTask();
            if (task == null)
            {
                return;
            }
            UserData.TaskInfo info = UserDataHelper.User.GetTask(task.id);
            if (info.successStatus == true && info.getStatus==false)
            {
                Main.OpenUI("TaskUI");
            }
            else
            {
                TaskManager.Instance.Goupto(task);
            }
        }

        /// <summary>
        /// Disables the tapped button against repeat taps and cancels its stay timer, so HidePopBtn
        /// won't fire from it. For example, index 0 cancels "ShowAdPop_1". The button becomes
        /// interactable again only in OnHideAdBtnAnimCompleted.
        /// </summary>
        private void AdsOnClick(int index)
        {
            this.adBtns[index].GetComponent<Button>().interactable = false;

            TimerManager.Instance.UnTimer("ShowAdPop_" + (index + 1));
        }
        /// <summary>
        /// With immediate set, the slide is skipped and the button is hidden at once; otherwise it
        /// slides to adBtnMoveX2 first.
        /// </summary>
        public void DoHideAdBtnAnim(int index,bool immediate=false)
        {
            //ads btn hiding
            if (immediate == true)
            {
                //hidden at first time
                OnHideAdBtnAnimCompleted(index);
            }
            else
            {
                adBtns[index].DOKill();
                adBtns[index].DOAnchorPosX(adBtnMoveX2, adBtnMoveTime).OnComplete(() =>
                {
                    OnHideAdBtnAnimCompleted(index);
                });
            }
        }
        /// <summary>
        /// Restores interactable here so the button works when it is shown again, then deactivates
        /// its parent slot.
        /// </summary>
        private void OnHideAdBtnAnimCompleted(int index)
        {
            adBtns[index].GetComponent<Button>().interactable = true;
            adBtns[index].parent.gameObject.SetActive(false);
        }
        /// <summary>
        /// Moves the slot to the end of AdsBtns, activates it, and snaps the button to x 170 before
        /// sliding it to 0. DOKill cancels a pending hide slide whose completion would otherwise
        /// deactivate it.
        /// </summary>
        private void DoShowAdBtnAnim(int index)
        {
            adBtns[index].parent.SetAsLastSibling();
            adBtns[index].parent.gameObject.SetActive(true);

            adBtns[index].DOKill();
            adBtns[index].anchoredPosition = new Vector2(adBtnMoveX2, 0f);
            adBtns[index].DOAnchorPosX(adBtnMoveX1, adBtnMoveTime);
        }
        /// <summary>
        /// Plays sound 2, then opens the panel registered under key if Main has one; otherwise it
        /// only logs.
        /// </summary>
        private void OnClickBtn(string key)
        {
            AudioManager.Play(2);

            var comp = Main.GetUI<AnimateUIBase>(key);
            if(comp)
            {
                comp.ShowPanel();
            }
            else
            {
                Debug.Log("UI=" + key + " 开发中，敬请期待！");
            }
        }

        /// <summary>
        /// Increments signNum when the stored leave date's day of year differs from the server's,
        /// or when signNum is still 0 (for example, a first run goes from 0 to 1). It is called
        /// once from Start.
        /// </summary>
        public void checkSevenSignData()
        {
            DateTime loginDate = TimeTool.GetLeaveTime();
            DateTime nowDate = TimeTool.GetServerDateTimeNow();
            if (loginDate.DayOfYear != nowDate.DayOfYear || UserDataHelper.User.signNum == 0)
            {
                UserDataHelper.User.signNum += 1;
            }
        }
        /// <summary>
        /// Shows or hides the seven-sign button. When visible and the light check passes it starts
        /// the wiggle; otherwise it stops the tweens and zeroes the rotation. The wiggle's
        /// completion calls this method again.
        /// </summary>
        public void UpdateSevenSignBtn()
        {
            if (UserDataHelper.User.CheckShowSevenSignBtn())
            {
                topAnimBtns[0].gameObject.SetActive(true);
                if (UserDataHelper.User.CheckShowSevenSignLight())
                {
                    DOSevenSignUIBtnAnim();
                }
                else
                {
                    topAnimBtns[0].DOKill();
                    topAnimBtns[0].localRotation = Quaternion.identity;
                }
            }
            else
            {
                topAnimBtns[0].gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Uses GetShowFisrtTask_Update and reads its id directly; the other two handlers map a
        /// null task to id 0.
        /// </summary>
        private void UpdateTaskEvent(object sender, UInt32 id)
        {
            config_task confignext = TaskManager.Instance.GetShowFisrtTask_Update();
            UpdateTaskTipsText(confignext.id);
        }
        private void FinishTaskEvent(object sender, UInt32 id)
        {
            config_task confignext = TaskManager.Instance.GetShowFisrtTask();
            if (confignext == null)
            {
                UpdateTaskTipsText(0);
            }
            else
            {
                UpdateTaskTipsText(confignext.id);
            }
        }
        private void RewardTaskEvent(object sender, UInt32 id)
        {
            config_task confignext = TaskManager.Instance.GetShowFisrtTask();
            if (confignext == null)
            {
                UpdateTaskTipsText(0);
            }
            else
            {
                UpdateTaskTipsText(confignext.id);
            }
        }
        /// <summary>
        /// Id 0 clears both texts and shows a full bar (1 of 1). Otherwise the bar spans 0 to
        /// needNum. For example, 3/5 shows a 60% teal bar; at 5/5 it turns green, shows the task
        /// marker, and shows message 11705 when AutoDoNoticed returns true.
        /// </summary>
        public void UpdateTaskTipsText(uint id)
        {
            if(text_taskTips==null)
            {
                return;
            }
            if (id <= 0)
            {
                text_taskTips.text = "";
                text_taskCountTips.text = "";
                taskSlider.minValue = 0;
                taskSlider.maxValue = 1;
                taskSlider.value = 1;
            }
            else
            {
                config_task task = UserDataHelper.User.GetConfigTaskByID(id);

                UInt32 nowNum = 0;
                // needNum starts at 1 so that the bar range and the "x/y" text stay valid if
                // GetNowAndNeedBy leaves it unchanged.
                UInt32 needNum = 1;
                UserDataHelper.User.GetNowAndNeedBy(task, ref nowNum, ref needNum);


                text_taskTips.text = UserDef.GetTextStringByID((UInt32)task.LanguageText);
                text_taskCountTips.text = string.Format("{0}/{1}", nowNum, needNum);
                taskSlider.minValue = 0;
                taskSlider.maxValue = needNum;
                taskSlider.value = nowNum;

                if (nowNum >= needNum)
                {
                    taskSliderFill.color = new Color(0.192f, 0.745f, 0.3f, 1f);
                    topAnimBtns[3].gameObject.SetActive(true);
                    if (UserDataHelper.User.AutoDoNoticed(id))
                    {
                        MessageBoxUI.Show(UserDef.GetTextStringByID(11705));
                    }
                }
                else
                {
                    taskSliderFill.color = new Color(0.13f, 0.8f, 0.71f, 1f);
                    topAnimBtns[3].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Money and diamond changes refresh both texts. Money changes also run the guide checks
        /// and the top markers, while income and efficiency-buff changes refresh the income line.
        /// </summary>
        public override void OnReceiveMessage(UIMsgType msgType, Int32 state = 0)
        {
            if (msgType == UIMsgType.ChangeDiamond || msgType == UIMsgType.ChangeMoney)
            {
                UpdateTexts();
                if (msgType == UIMsgType.ChangeMoney)
                {
                    // The guide checks run only while the guide is idle, and the else-if starts at
                    // most one of them per message.
                    if (GuideManager.IsGuideIdle)
                    {
                        //新手引导-> 第三次升级建筑 后的P弹窗  
                        if (UserDataHelper.User.CheckFinishGuide(6) == false && !InstanceMonoBase<GuideManager>.Instance.IsTips && UserDataHelper.User.CheckCreateCommonBuilding(4) == 0)
                        {
                            InstanceMonoBase<GuideManager>.Instance.FirstUpgradeBuildingGuideCheck();
                        }

                        //新手引导-> 第一次 升级地图 后的P弹窗 
                        else if (UserDataHelper.User.CheckFinishGuide(7) == false && !InstanceMonoBase<GuideManager>.Instance.IsTips && UserDataHelper.User.CheckMoney(config_map.Tabs[1].buildNeed, config_map.Tabs[1].moneyUnit))
                        {
                            InstanceMonoBase<GuideManager>.Instance.FirstUpgradeMapGuideCheck();
                        }
                    }
                    UpdateTopAnimBtns();
                }
            }
            else if (msgType == UIMsgType.ChangeAllOutput)
            {
                UpdateAllOutput();
            }
            else if (msgType == UIMsgType.Buff_Efficiency)
            {
                UpdateAllOutput();
            }
        }

        /// <summary>
        /// For the key "AdPop_2", index 2 selects config_ad.Tabs[1] and adBtns[1]. The slider is
        /// sized to stayTime_main, and a "ShowAdPop_&lt;id&gt;" timer counts it down and calls
        /// HidePopBtn at the end. Split('_')[1] assumes exactly one underscore before the number.
        /// </summary>
        public void ShowPopBtn(string timerKey)
        {
            int index = int.Parse(timerKey.Split('_')[1]);
            config_ad config = config_ad.Tabs[index - 1];
            DoShowAdBtnAnim(index - 1);
            adSliders[index - 1].maxValue = config.stayTime_main;

            InstanceMonoBase<TimerManager>.Instance.Timer("ShowAdPop_" + config.id, config.stayTime_main, UpdateAdPopCountDown, HidePopBtn);
        }
        public void HidePopBtn(string timerKey)
        {
            // Called with "ShowAdPop_n" keys. It slides the button out and, depending on the guide
            // state, schedules the next pop.
            int index = int.Parse(timerKey.Split('_')[1]);
            config_ad config = config_ad.Tabs[index - 1];
            DoHideAdBtnAnim(index - 1);

            // The next pop is scheduled nextTime seconds later only while guideSegRunning[1] is false.
            if (GuideManager.guideSegRunning[1] == false)
            {
                InstanceMonoBase<TimerManager>.Instance.Timer("AdPop_" + config.id, config.nextTime, null, ShowPopBtn);
            }
        }
        /// <summary>
        /// Called on each tick of a "ShowAdPop_n" timer, so the slider drains from stayTime_main to
        /// 0.
        /// </summary>
        public void UpdateAdPopCountDown(string timerKey, float remainTime)
        {
            int index = int.Parse(timerKey.Split('_')[1]);
            adSliders[index - 1].value = remainTime;
        }
        /// <summary>
        /// Ticks of "AdCountDown_n" timers. Numbers 1 and 3 have icons, which are shown on the
        /// first tick; every other number is ignored.
        /// </summary>
        public void UpdatePopCountDown(string timerKey, float remainTime)
        {
            int index = int.Parse(timerKey.Split('_')[1]);
            switch (index)
            {
                case 1:
                    if (!speedUpCountDown.gameObject.activeSelf)
                    {
                        speedUpCountDown.gameObject.SetActive(true);
                    }
                    speedUpCountDownText.text = TimeTool.FormatTime(remainTime);
                    break;
                case 3:
                    if (!freeCarCountDown.gameObject.activeSelf)
                    {
                        freeCarCountDown.gameObject.SetActive(true);
                    }
                    freeCarCountDownText.text = TimeTool.FormatTime(remainTime);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Returns where a new buff icon will sit and reorders the siblings to match. If the other
        /// icon is visible, this one goes last and gets [0]; if not, it goes first and gets [1].
        /// Passenger moves the free-car icon, Efficiency the speed-up icon, and other types just
        /// get [0].
        /// </summary>
        public Vector3 AutoGetMoveBuffPosition(BuffType buffType)
        {
            //参考 RightMidPanel 得来的位置
            if (buffType == BuffType.Passenger)
            {
                if (speedUpCountDown.gameObject.activeSelf)
                {
                    freeCarCountDown.SetAsLastSibling();
                    return moveBuffPositions[0];
                }
                else
                {
                    freeCarCountDown.SetAsFirstSibling();
                    return moveBuffPositions[1];
                }
            }
            else if (buffType == BuffType.Efficiency)
            {
                if (freeCarCountDown.gameObject.activeSelf)
                {
                    speedUpCountDown.SetAsLastSibling();
                    return moveBuffPositions[0];
                }
                else
                {
                    speedUpCountDown.SetAsFirstSibling();
                    return moveBuffPositions[1];
                }
            }
            else
            {
                return moveBuffPositions[0];
            }
        }
        /// <summary>
        /// Runs only after guide 1 is finished; before that the buttons are hidden a frame later.
        /// Each config with function below 4 is cast to a BuffType. An active buff starts an
        /// "AdCountDown_&lt;id&gt;" timer for its remaining seconds, ending in SetAdPopTimer;
        /// without one, the first pop comes after firstTime seconds.
        /// </summary>
        public void InitAdPopTimer()
        {
            if (UserDataHelper.User.CheckFinishGuide(1))
            {
                //设置广告按钮不可见
                for (int i = 0; i < adBtns.Length; ++i)
                {
                    adBtns[i].parent.gameObject.SetActive(false);
                }

                for (int i = 0; i < config_ad.Tabs.Length; ++i)
                {
                    config_ad config = config_ad.Tabs[i];
                    if (config.function >= 4)
                    {
                        continue;
                    }
                    double buffTime = UserDataHelper.User.GetBuffTime((BuffType)config.function);
                    if (buffTime > 0)
                    {
                        // These callbacks go to Main.mainCanvasInst rather than to this instance.
                        InstanceMonoBase<TimerManager>.Instance.Timer("AdCountDown_" + config.id, (float)buffTime, Main.mainCanvasInst.UpdatePopCountDown, Main.mainCanvasInst.SetAdPopTimer);
                    }
                    else
                    {
                        InstanceMonoBase<TimerManager>.Instance.Timer("AdPop_" + config.id, config.firstTime, null, this.ShowPopBtn);
                    }
                }
            }
            else
            {
                StartCoroutine(DelayDisabledAdBtns());
            }
        }
        /// <summary>
        /// A buff countdown ended: hides the matching icon (1 = speed-up, 3 = free car) and,
        /// depending on the guide state, schedules the next pop after nextTime seconds.
        /// </summary>
        public void SetAdPopTimer(string timerKey)
        {
            int index = int.Parse(timerKey.Split('_')[1]);
            config_ad config = config_ad.Tabs[index - 1];
            switch (index)
            {
                case 1:
                    speedUpCountDown.gameObject.SetActive(false);
                    break;
                case 3:
                    freeCarCountDown.gameObject.SetActive(false);
                    break;
            }

            if (GuideManager.guideSegRunning[1] == false)
            {
                InstanceMonoBase<TimerManager>.Instance.Timer("AdPop_" + config.id, config.nextTime, null, ShowPopBtn);
            }
        }
        
        /// <summary>
        /// ad_Buff_Time is compared against the server's current seconds, so a value of 1300
        /// against a current 1000 runs a 300 s "MainBuffTimer". While it runs, the up arrow shows
        /// and the add-money wiggle is stopped with its guard cleared, so DowntimeOver can restart
        /// it.
        /// </summary>
        public void UpdateAddBuffDownTimeText()
        {
            if(text_downTime == null)
            {
                return;
            }
            if (UserDataHelper.User.ad_Buff_Time != 0 && UserDataHelper.User.ad_Buff_Time > TimeTool.GetServerTimeSpanSecondsNow())
            {
                text_downTime.transform.parent.gameObject.SetActive(true);
                InstanceMonoBase<TimerManager>.Instance.Timer("MainBuffTimer", (float)(UserDataHelper.User.ad_Buff_Time - TimeTool.GetServerTimeSpanSecondsNow()), UpdateDownTimeText, DowntimeOver);
                admoney.DOKill();
                isDOAdMoneyUIBtnAnim = false;
                admoney.localRotation = Quaternion.identity;
                img_up.SetActive(true);
            }
            else
            {
                // The empty key is never parsed, so a direct call is the same as the timer ending.
                DowntimeOver("");
            }
        }
        private void UpdateDownTimeText(string timerKey, float remainTime)
        {
            text_downTime.text = TimeTool.FormatTime(remainTime);
        }
        /// <summary>
        /// Hides the countdown, zeroes ad_Buff_Time so later checks see no active buff, refreshes
        /// income through Main, restarts the wiggle loop and hides the arrow.
        /// </summary>
        private void DowntimeOver(string timerKey)
        {
            text_downTime.transform.parent.gameObject.SetActive(false);
            UserDataHelper.User.ad_Buff_Time = 0;

            Main.UpdateMainCanvasOutput();
            DOAdMoneyUIBtnAnim();
            img_up.SetActive(false);
        }
        /// <summary>
        /// Shows a floating money amount and credits it once the rise ends. MoneyUnitConvertMax
        /// normalizes m and mu by reference first, and the same normalized pair is both shown and
        /// credited.
        /// </summary>
        public void AddMoneyEfftect(double m, MoneyUnitType mu)
        {
            UserDef.MoneyUnitConvertMax(ref m, ref mu);

            Text ame;

            if (ameTexts.Count > 0)
            {
                ame = ameTexts.Dequeue();
                ame.rectTransform.anchoredPosition = ameAnchoredPosition;
            }
            else
            {
                // The clone stays under the template's parent, so it inherits the same layout
                // space.
                ame = GameObject.Instantiate(ameTextTemp, ameTextTemp.transform.parent, true);
            }

            ame.gameObject.SetActive(true);
            ame.text = UserDef.MoneyStringIIII(m, mu);
            ame.color = ameColor;

            // RealAddMoney runs when the 0.5 s rise ends, not when the method is called, and the
            // 0.5 s fade starts at the same moment. Only after the fade does the text return to
            // the pool.
            ame.rectTransform.DOAnchorPosY(-35f, 0.5f).OnComplete(() => {

                ame.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    ameTexts.Enqueue(ame);
                    ame.gameObject.SetActive(false);
                });

                UserDataHelper.User.RealAddMoney(m, mu);
            });

        }
        /// <summary>
        /// Same pooling and timing as AddMoneyEfftect for diamonds. For example, d = 5 shows "+5"
        /// and calls RealChangeDiamond(5) when the rise ends.
        /// </summary>
        public void AddDiamondEfftect(int d)
        {
            Text ade;

            if (adeTexts.Count > 0)
            {
                ade = adeTexts.Dequeue();
                ade.rectTransform.anchoredPosition = adeAnchoredPosition;
            }
            else
            {
                ade = GameObject.Instantiate(adeTextTemp, adeTextTemp.transform.parent, true);
            }

            ade.gameObject.SetActive(true);
            ade.text = string.Format("+{0}", d);
            ade.color = adeColor;

            ade.rectTransform.DOAnchorPosY(-35f, 0.5f).OnComplete(() => {

                ade.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    adeTexts.Enqueue(ade);
                    ade.gameObject.SetActive(false);
                });

                UserDataHelper.User.RealChangeDiamond(d);
            });
        }

        /// <summary>
        /// Part -1, or any call before Start has filled parts, hides the whole canvas. Part 0 shows
        /// every panel, and part n shows only parts[n-1] (3 shows only DownPanel). Part 4 or more
        /// shows the canvas with every panel hidden.
        /// </summary>
        public void ShowUIPart(int part = -1)
        {
            if (parts == null || part < 0)
            {
                this.gameObject.SetActive(false);
            }
            else if (part == 0)
            {
                this.gameObject.SetActive(true);

                for (int i = 0; i < parts.Length; ++i)
                {
                    parts[i].SetActive(true);
                }
            }
            else
            {
                this.gameObject.SetActive(true);

                for (int i = 0; i < parts.Length; ++i)
                {
                    parts[i].SetActive(part - 1 == i);
                }
            }
        }
        /// <summary>
        /// Checked first because mainTopCanvas may not be assigned yet.
        /// </summary>
        public void ShowTopCanvas(bool v)
        {
            if(mainTopCanvas)
            {
                mainTopCanvas.gameObject.SetActive(v);
            }
        }
    }
}
