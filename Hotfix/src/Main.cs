/*
 * Boots the game and then runs it as its per-frame driver. Start shows a progress bar and begins
 * asset-bundle loading. Two callbacks continue the chain in order: LoadAllAssetBundlescompleted
 * loads tables and initialises managers, and SpriteAtlasMgrInitialized builds the canvases and
 * starts the map load. Each UI component created along the way is registered in the static UIs
 * dictionary under its type name. The static helpers at the bottom open, hide and message UIs
 * through that dictionary, so they only find UIs once the second callback has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Hotfix;
using UnityEngine.UI;
using System.Diagnostics;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Hotfix
{
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// The progress bar shows the last 30% of loading, starting from 70%; UpdateProgressBox
        /// maps its 0–1 input into this range.
        /// </summary>
        private const float LoadPer = 0.3f;
        private const float LoadedPer = 0.7f;

        public static Main Inst;

        /// <summary>
        /// Shared by GoInvoke and DoInvoke; a later GoInvoke overwrites it before an earlier
        /// pending invoke fires.
        /// </summary>
        static int invokeState = 0;

        public static System.Random random = new System.Random();

        /// <summary>
        /// Keyed by typeof(T).Name. The first registration for a key wins, so lookups by string
        /// must use the exact class name.
        /// </summary>
        static Dictionary<string, UIBase> UIs = new Dictionary<string, UIBase>();
        /// <summary>
        /// Both timers are polled in Update through IsNextTime.
        /// </summary>
        static IntervalTime leaveTime = new IntervalTime(10);
        static IntervalTime amTime = new IntervalTime(0.9f);
        #region UI空间预设值
        public static int UIItemSpace = 15;
        public static int UIPanelRange = 200;
        public static Canvas mostTopCanvasInst;
        public static MainCanvas mainCanvasInst;
        private static MamUI mamUI;
        #endregion

        public static float UIHeightRatio = 0;

        GameObject versionUpdaterObj;
        Slider progressBoxSlider;
        Text progressBoxText;
        public static Stopwatch sw = new Stopwatch();
        void Start()
        {
            sw.Start();
            versionUpdaterObj = GameObject.Find("VersionUpdater");
            if (versionUpdaterObj)
            {
                var tr = versionUpdaterObj.transform.Find("UpdateProgressBox");
                versionUpdaterObj.transform.Find("Desc").gameObject.SetActive(false);
                tr.gameObject.SetActive(true);
                progressBoxSlider = tr.Find("Progress").GetComponent<Slider>();
                progressBoxText = progressBoxSlider.transform.Find("showTxt").GetComponent<Text>();
                UpdateProgressBox(0);
            }

            // The ratio is taken against a 1920-pixel reference height. For a 960-pixel screen it
            // is 0.5, and UIItemSpace becomes (int)(15 * 0.5) = 7. UIItemSpace is overwritten in
            // place, so running Start again would scale it a second time.
            UIHeightRatio = (float)Screen.height / 1920;
            UIItemSpace = (int)(UIItemSpace * UIHeightRatio);
            // Inst must be set before loading starts, because both loading callbacks are static
            // and reach the progress bar through Inst.
            Inst = this;
            MapManager.mainMono = this;
            TimeTool.Init(transform);

            Logger.Log($"Start = {sw.ElapsedMilliseconds}");
            // Startup continues in LoadAllAssetBundlescompleted once the bundles are ready; Start
            // returns before that.
            ResourcesMgr.Initialize(this, LoadAllAssetBundlescompleted);
        }

        void Update()
        {
            UserDataHelper.Tick(Time.time);
            CharctorManager.Update();

            if (mamUI)
            {
                mamUI.Tick();
            }
            
            if (leaveTime.IsNextTime)
            {
                TimeTool.SaveLeaveTime();
            }
            if (amTime.IsNextTime)
            {
                // The test compares whole seconds for equality, so InitAm runs only if an amTime
                // tick lands in the very second that equals TomorrowSpanSeconds.
                if ((long)TimeTool.GetServerTimeSpanSecondsNow() == TimeTool.TomorrowSpanSeconds)
                {
                    UserDataHelper.User.InitAm();
                }
            }
            EffectManager.Tick();
        }

        void FixedUpdate()
        {
            
        }

        public void OnDestroy()
        {
        }

        public void OnApplicationPause(bool isPaused)
        {
            // Pause and resume are passed to the offline-reward UI with the pause flag.
            OffLineRewardUI.ReOffLineUI(isPaused);
        }

        public void OnApplicationQuit()
        {
            // Leave time is saved here as well as every leaveTime tick, so the final moment before
            // quitting is recorded.
            TimeTool.SaveLeaveTime();
            UserDataHelper.AutoSave();
            UnityEngine.Debug.Log("OnApplicationQuit");
        }

        public void GoInvoke(float delay, int state = 0)
        {
            invokeState = state;
            // Invoke looks the method up by its string name, so renaming DoInvoke would silently
            // stop the call.
            Invoke("DoInvoke", delay);
        }

        private void DoInvoke()
        {
            // Only state 0 triggers an action; any other state does nothing when the delay ends.
            if (invokeState == 0)
            {
                MapManager.LoadCompleted();
            }
        }
        public void HideProgressBox()
        {
            if (versionUpdaterObj)
            {
                // After this the field is null, so later UpdateProgressBox calls return early.
                GameObject.Destroy(versionUpdaterObj);
                versionUpdaterObj = null;
            }
        }
        public void UpdateProgressBox(float per)
        {
            if (!versionUpdaterObj)
            {
                return;
            }
            // Example: per = 0.5 gives 0.7 + 0.3 * 0.5 = 0.85, which shows as "85%" with the
            // slider at 0.85.
            per = LoadedPer + LoadPer * per;
            progressBoxText.text = ((int)(per * 100)).ToString() + "%";
            progressBoxSlider.value = per;
        }
        private static void LoadAllAssetBundlescompleted()
        {
            // 0.2 maps to 0.76, shown as "76%".
            Inst.UpdateProgressBox(0.2f);

            Logger.Log($"LoadAllAssetBundles = {sw.ElapsedMilliseconds}");

            ResourcesMgr.LoadTables();
            UserDataHelper.Init();
            AudioManager.Initialize();

            GuideManager.Initialize();
            TaskManager.Initialize();
            TimerManager.Initialize();
            iOSCommnetManager.Init();

            // The next startup step runs in SpriteAtlasMgrInitialized after the atlases are ready.
            SpriteAtlasManager.Initialize(SpriteAtlasMgrInitialized);

            Logger.Log($"LoadAllAssetBundlescompleted = {sw.ElapsedMilliseconds}");

        }

        private static void SpriteAtlasMgrInitialized()
        {
            //load and add in UiManager
            var mainCamera = GameObject.Find("Main Camera");
            // mainCam is assigned before any LoadPrefabUI call because every canvas copies it into
            // worldCamera.
            if (mainCamera)
            {
                CameraController.mainCam = mainCamera.GetComponent<Camera>();
                mainCamera.AddComponent<CameraController>();
            }
            #region First UI
            // AddSecondUI expects a child of the canvas named exactly like the UI class; a missing
            // child makes Find return null and the call throw.
            AddSecondUI<MapLoaderUI>(LoadPrefabUI("MapLoadCanvas", RenderMode.ScreenSpaceOverlay));
            var mostTopCanvasGO = LoadPrefabUI("MostTopCanvas", RenderMode.ScreenSpaceOverlay);
            mostTopCanvasInst = mostTopCanvasGO.GetComponent<Canvas>();
            AddSecondUI<GuideUI>(mostTopCanvasGO);
            AddSecondUI<OffLineRewardUI>(mostTopCanvasGO);
            AddSecondUI<FreeCarUI>(mostTopCanvasGO);
            AddSecondUI<TouzhirenUI>(mostTopCanvasGO);
            AddSecondUI<GetMoneyUI>(mostTopCanvasGO);
            AddSecondUI<SpeedUpUI>(mostTopCanvasGO);
            AddSecondUI<SevenSignUI>(mostTopCanvasGO);
            // The Ex variant returns the component, so these UIs can also be kept in static fields
            // for direct access.
            mamUI = AddSecondUIEx<MamUI>(mostTopCanvasGO);
            CardboxUI.inst = AddSecondUIEx<CardboxUI>(mostTopCanvasGO);
            MessageBoxUI.Inst = AddSecondUIEx<MessageBoxUI>(mostTopCanvasGO);

            // MainTopCanvas and MainCanvas are not put in UIs; MainCanvas is reached only through
            // mainCanvasInst.
            MainCanvas.mainTopCanvas = LoadPrefabUI("MainTopCanvas", RenderMode.ScreenSpaceOverlay).transform;
            mainCanvasInst = LoadPrefabUI("MainCanvas", RenderMode.ScreenSpaceOverlay).AddComponent<MainCanvas>();
            #endregion

            #region Second UI
            var second_top_Main = LoadPrefabUI("SecondTopCanvas", RenderMode.ScreenSpaceOverlay);
            var second_bottom_Main = LoadPrefabUI("SecondBottomCanvas", RenderMode.ScreenSpaceOverlay);
            AddSecondUI<MapUI>(second_top_Main);
            AddSecondUI<BuildingUI>(second_top_Main);
            AddSecondUI<SettingUI>(second_top_Main);
            AddSecondUI<ParkingUI>(second_top_Main);
            AddSecondUI<CheckinUI>(second_top_Main);
            AddSecondUI<StatisticsUI>(second_top_Main);
            AddSecondUI<CreateBuildingUI>(second_top_Main);
            AddSecondUI<ConsoleUI>(second_top_Main);
            #endregion

            #region Third UI
            AddSecondUI<DiamondIndianaUI>(second_bottom_Main);
            AddSecondUI<CardUI>(second_bottom_Main);
            AddSecondUI<ShopUI>(second_bottom_Main);
            AddSecondUI<TaskUI>(second_bottom_Main);
            AddSecondUI<TurntableUI>(second_bottom_Main);
            AddSecondUI<AddBuffUI>(second_bottom_Main);
            #endregion

            #region Dynamic UI
            // This is the only canvas in camera space, so for it the worldCamera and planeDistance
            // set in LoadPrefabUI take effect.
            var dynamitUi = LoadPrefabUI("DynamicUICanvas", RenderMode.ScreenSpaceCamera);
            dynamitUi.AddComponent<DynamicUICanvas>();
            #endregion

            var hudText = ResourcesMgr.LoadPrefabWithInstance_UI("HUDTextManager");
            hudText.AddComponent<HUDTextManager>();
            // The "uis" bundle is unloaded with false only after every UI prefab has been
            // instantiated above.
            ResourcesMgr.UnLoadAssetBundle("uis", false);
            Logger.Log($"SpriteAtlasMgrInitialized = {sw.ElapsedMilliseconds}");

            // 0.5 maps to 0.85, shown as "85%".
            Inst.UpdateProgressBox(0.5f);

            MapManager.LoadII(UserDataHelper.User.MapLv);
        }

        private static GameObject LoadPrefabUI(string prefab, RenderMode renderMode = RenderMode.ScreenSpaceOverlay)
        {
            var go = ResourcesMgr.LoadPrefabWithInstance_UI(prefab);
            // Unity appends "(Clone)" to instantiated copies; removing it gives the object the
            // prefab's name.
            go.name = go.name.Replace("(Clone)", "");
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = renderMode;
            canvas.worldCamera = CameraController.mainCam;
            // planeDistance is used only by ScreenSpaceCamera canvases; overlay canvases ignore
            // it.
            canvas.planeDistance = -25;
            return go;
        }

        private static void AddSecondUI<T>(GameObject second_gob) where T : UIBase
        {
            var key = typeof(T).Name;
            AddUI(key, second_gob.transform.Find(key).gameObject.AddComponent<T>());
        }

        private static T AddSecondUIEx<T>(GameObject second_gob) where T : UIBase
        {
            var key = typeof(T).Name;
            UIBase ui;
            // If the key is already registered, the existing instance is returned and no second
            // component is added.
            if (UIs.TryGetValue(key, out ui))
            {
                return ui as T;
            }
            ui = second_gob.transform.Find(key).gameObject.AddComponent<T>();
            UIs.Add(key, ui);
            return ui as T;
        }

        private static void AddUI(string key, UIBase ui)
        {
            // A duplicate key is skipped, so the entry registered first stays.
            if (UIs.ContainsKey(key)) return;
            UIs.Add(key, ui);
        }

        public static UIBase GetUI(string key)
        {
            UIBase ui;
            if (UIs.TryGetValue(key, out ui))
            {
                return ui;
            }
            return null;
        }

        public static T GetUI<T>(string key) where T : UIBase
        {
            UIBase ui;
            if (UIs.TryGetValue(key, out ui))
            {
                // The as cast returns null when the stored UI is not a T, the same result as a
                // missing key.
                return ui as T;
            }
            return null;
        }

        public static void OpenUI(string key)
        {
            UIBase ui;
            if (UIs.TryGetValue(key, out ui))
            {
                // Only initialised AnimateUIBase UIs open here; plain UIBase entries, or ones not
                // yet initialised, are ignored.
                AnimateUIBase aui = ui as AnimateUIBase;
                if (aui && aui.inited)
                    aui.ShowPanel();
            }
        }


        public static void OpenUINoAnim(string key)
        {
            UIBase ui;
            if (UIs.TryGetValue(key, out ui))
            {
                // Activates the object directly, with no animation and no check of inited.
                ui.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 隐藏也有动画(以前是无动画直接隐藏)
        /// </summary>
        public static void HideUINoAnim(string key)
        {
            UIBase ui;
            if (UIs.TryGetValue(key, out ui))
            {
                var aui = ui as AnimateUIBase;
                if (aui)
                {
                    // Non-animated UIs fall back to plain deactivation in the else branch.
                    aui.HidePanel();
                }
                else
                {
                    ui.gameObject.SetActive(false);
                }
            }
        }

        public static void OpenBuildingUI(int selected = 0)
        {
            UIBase ui;
            if (UIs.TryGetValue("BuildingUI", out ui))
            {
                AnimateUIBase aui = ui as AnimateUIBase;
                if (aui)
                {
                    // The static index is set before ShowPanel so the panel can read it while it
                    // opens.
                    BuildingUI.currSelectedIdx = selected;
                    aui.ShowPanel();
                }
            }
        }

        public static void SendAllUIMessage(UIMsgType msgType, int state = 0, bool force = false)
        {
            foreach (var item in UIs.Values)
            {
                // Without force, inactive UIs are skipped; MainCanvas gets the message afterwards
                // in any case, because it is not in UIs.
                if (force || item.gameObject.activeSelf)
                {
                    item.OnReceiveMessage(msgType, state);
                }
            }
            SendMainCanvasMessage(msgType, state);
        }

        public static void SendUIMessage(string key, UIMsgType msgType, int state = 0, bool force = false)
        {
            UIBase ui;
            if (UIs.TryGetValue(key, out ui))
            {
                // force delivers the message even when the UI's object is inactive.
                if (force || ui.gameObject.activeSelf)
                {
                    ui.OnReceiveMessage(msgType, state);
                }
            }
        }


        /// <summary>
        /// 强制更新要用。这边现在不想合同多人修改。所以建我新的单机版MainCanvas吧。
        /// 有时候会修改很多按钮 然后一键更新
        /// </summary>
        public static void UpdateMainCanvasOutput()
        {
            if (mainCanvasInst)
            {
                // Sends ChangeAllOutput with state 0 to MainCanvas only, skipping the UIs
                // dictionary.
                mainCanvasInst.OnReceiveMessage(UIMsgType.ChangeAllOutput, 0);
            }
        }

        public static void UpdateMainCanvasTopAnimBtns()
        {
            if (mainCanvasInst)
            {
                // Does nothing before MainCanvas exists, as in the other MainCanvas helpers.
                mainCanvasInst.UpdateTopAnimBtns();
            }
        }

        public static void SendMainCanvasMessage(UIMsgType msgType, int state = 0)
        {
            if (mainCanvasInst)
            {
                mainCanvasInst.OnReceiveMessage(msgType, state);
            }
        }

        public static void HideAllUis()
        {
            foreach (UIBase item in UIs.Values)
            {
                // UIs that are not initialised, or are already inactive, are left untouched, and
                // so is any UI whose object name contains "Canvas".
                if (item.inited && item.gameObject.activeSelf)
                {
                    if (!item.name.Contains("Canvas"))
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }
        }

        public static void ShieldOperationMask(bool v)
        {
            // There is no null check, so this may only be called after SpriteAtlasMgrInitialized
            // has created mainCanvasInst.
            mainCanvasInst.shieldOperationMask.SetActive(v);
        }
	}
}
