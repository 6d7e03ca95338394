/*
 * Runs the game's tutorial, a series of guide steps grouped into numbered segments. LoadInfo runs
 * once. It builds a dictionary of steps from the config table, each bound to its scene target, and
 * picks the first unfinished early step. A segment then starts through StartGuideSeg,
 * StartGuideSegBySegId or FirstEnterUIGuideCheck. It starts at once, or after its delay through
 * the static pending fields that Update polls each frame. A started segment sets IsGuide and
 * guideSegRunning and hands display to GuideUI. The "EndSeg" end event persists completion, clears
 * those flags and reschedules any delayed step that was set aside meanwhile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Hotfix
{
    /// <summary>
    /// One guide step, copied field by field from a config row, plus the scene Transform the step
    /// points at.
    /// </summary>
    public class GuideInfo
    {
        public int guideID;                 //引导ID
        public Transform trans;             //需要引导的物体位置
        public int guideText;               //引导文本信息
        public string startEvent;           //引导节点开始事件
        public int segId;                   //段落id
        public int segDelay;                //延时触发（单位秒）
        public string endEvent;             //引导节点结束事件
        public string clickUrl;             //点击物体
        public int showMask;                //是否显示全屏遮罩，0为不显示
        public int nextID;                  //如果此引导需要接连下一个引导
        public int clickCount;              //引导执行引导的次数
        public int buildID;
        public int arrowType;
        public bool isAuto;
        public int mainUIPart;
        public float timeScale;
        public TABLES.config_guide config;

        public GuideInfo()
        {

        }

        /// <summary>
        /// trans may be null: LoadInfo passes null for rows with an empty clickUrl, or when
        /// FindHideGo cannot resolve the path.
        /// </summary>
        public GuideInfo(TABLES.config_guide _config, Transform trans)
        {
            config = _config;

            this.guideID = config.id;

            this.trans = trans;

            this.guideText = config.text;
            this.startEvent = config.startEvent;
            this.segId = config.segId;
            this.segDelay = config.segDelay;
            this.endEvent = config.endEvent;
            this.nextID = config.nextID;
            this.showMask = config.ShowMask;
            this.clickCount = config.clickCount;
            this.buildID = config.buildID;
            this.arrowType = config.arrowType;
            this.isAuto = config.IsAuto;
            this.clickUrl = config.clickUrl;
            this.mainUIPart = config.mainUIPart;
            this.timeScale = config.timeScale;
        }
    }
    public class GuideManager : InstanceMonoBase<GuideManager>
    {
        public static GuideUI GuideUI
        {
            get
            {
                // Re-fetched from Main.GetUI whenever the cached reference tests false, so a
                // destroyed or not-yet-created UI is looked up again.
                if (!_guideUI)
                {
                    _guideUI = Main.GetUI(nameof(GuideUI)) as GuideUI;
                }
                return _guideUI;
            }
        }
        private static Dictionary<int, GuideInfo> guideInfoDict = new Dictionary<int, GuideInfo>();
        private static GuideUI _guideUI = null;
        public static bool IsGuide = false; //整个游戏是否在引导中
        public static bool IsCreateHuman = true;
        /// <summary>
        /// Indexed directly by segId, so every segment id that gets started or ended must lie in
        /// 0..9.
        /// </summary>
        public static bool [] guideSegRunning = new bool[10];
        /// <summary>
        /// Stays -1 when LoadInfo finds no unfinished segment below 6, and FirstEnterUIGuideCheck
        /// then does nothing.
        /// </summary>
        public static int notGuideId = -1;
        static bool loadedInfo;
        public bool IsTips;
        public static bool IsGuideIdle
        {
            get
            {
                // True only when no guide is showing, no delayed step is pending or set aside, and
                // no ad is playing.
                return !IsGuide && delayCallGuideInfoCache == null && delayCallGuideInfo == null && !AdSDKCalls.IsPlaying;
            }
        }

        private void Start()
        {
            IsGuide = false;
            IsCreateHuman = true;
            IsTips = false;
            delayCallTime = 0;
        }

        private void Update()
        {
            // While a guide runs and segment 0 is not yet finished, the camera tracks whatever
            // human transform BindingHuman or ReBindingHuman last set.
            if (IsGuide && !UserDataHelper.User.CheckFinishGuide(0))
            {
                if (human != null)
                {
                    CameraController.FollowHuman(human.transform.position);
                }
            }
            // A delayCallTime of 0 means nothing is scheduled. Because Time.time is scaled,
            // setting timeScale to 0 through StopGameInGuide also holds back a pending start.
            if (delayCallTime > 0 && delayCallTime < Time.time)
            {
                // An ad in progress cancels the timer but keeps delayCallGuideInfo.
                // OnCheckDelayCallPauseByAd later restarts the full delay from the moment it is
                // called.
                if (AdSDKCalls.IsPlaying)
                {
                    delayCallTime = 0f;
                    delayCallPauseByVideo = true;
                    return;
                }
                ImmediateStartGuideSeg(delayCallGuideInfo);
                delayCallTime = 0;
                delayCallGuideInfo = null;
            }
        }
        public static void LoadInfo()
        {
            if (loadedInfo) return;
            loadedInfo = true;

            for (int i = 0; i < TABLES.config_guide.Tabs.Length; i++)
            {
                // An active object is found directly by path. Otherwise FindHideGo tries the
                // root-plus-child lookup that also reaches inactive children.
                if (TABLES.config_guide.Tabs[i].clickUrl != "")
                {
                    var clickTarget = GameObject.Find(TABLES.config_guide.Tabs[i].clickUrl);
                    if (clickTarget != null)
                    {
                        AddGuideInfoDict(new GuideInfo(TABLES.config_guide.Tabs[i], clickTarget.transform));
                    }
                    else
                    {
                        AddGuideInfoDict(new GuideInfo(TABLES.config_guide.Tabs[i], FindHideGo(TABLES.config_guide.Tabs[i].clickUrl)));
                    }
                }
                else
                {
                    AddGuideInfoDict(new GuideInfo(TABLES.config_guide.Tabs[i], null));
                }

                var segId = TABLES.config_guide.Tabs[i].segId;
                // Takes the first row in table order whose segment is below 6 and unfinished.
                // Example: rows (id 1, seg 0) then (id 5, seg 1), with seg 0 finished, give
                // notGuideId = 5. The notGuideId < 0 test keeps later rows from overwriting it.
                if (segId < 6 && notGuideId < 0 && !UserDataHelper.User.CheckFinishGuide(segId)) //还没有引导的最靠前的id
                {
                    notGuideId = TABLES.config_guide.Tabs[i].id;
                }
            }
        }
        public static GuideManager Initialize()
        {
            // 管理器
            GameObject go = new GameObject();
            go.name = "GuideManager";
            // AddComponent returns the instance at once; Unity runs its Start, which resets the
            // flags, before its first Update.
            return go.AddComponent<GuideManager>();
        }

        /// <summary>
        /// 查找无坐标物体的方法
        /// </summary>
        public static Transform FindHideGo(string goUrl)
        {
            string childUrl = "";
            // Splits at the first '/': "Canvas/Panel/Btn" looks up the root "Canvas", then its
            // child path "Panel/Btn", which Transform.Find resolves even when inactive. A path
            // without '/' gives null, and so does a root that is inactive or not there.
            if (goUrl.IndexOf('/') != -1)
            {
                string rootUrl = goUrl.Substring(0, goUrl.IndexOf('/'));
                childUrl = goUrl.Substring(goUrl.IndexOf('/') + 1);
                GameObject root = GameObject.Find(rootUrl);
                return root ? root.transform.Find(childUrl) : null;
            }
            return null;
        }

        public void CanClickInGuide()
        {
            if (IsGuide)
            {
                GuideUI.ClickNext("");
            }
        }
        public GuideInfo GetGuideInfo(int id, Transform transform)
        {
            // Builds a fresh GuideInfo from the table row with that id, without storing it in the
            // dictionary that the static lookups use.
            return new GuideInfo(Array.Find(TABLES.config_guide.Tabs, t => t.id == id), transform);
        }

        public static void AddGuideInfoDict(GuideInfo guideInfo)
        {
            // A repeated guideID replaces the earlier entry, so the last table row with that id
            // wins.
            if (IsHaveGuideInfo(guideInfo.guideID))
            {
                guideInfoDict[guideInfo.guideID] = guideInfo;
            }
            else
            {
                guideInfoDict.Add(guideInfo.guideID, guideInfo);
            }
        }

        public static GuideInfo GetGuideInfo(int id)
        {
            if (IsHaveGuideInfo(id))
            {
                return guideInfoDict[id];
            }
            else
            {
                // Unknown ids log an error and yield null; callers such as StartGuideSeg and
                // CheckIsClickBuilding read fields from the result directly.
                Debug.LogError(string.Format("没有这个教程 - {0}", id));
                return null;
            }
        }
        public static bool IsHaveGuideInfo(int id)
        {
            return guideInfoDict.ContainsKey(id);
        }

        /// <summary>
        /// 第一次进入游戏的教程检查（只触发第一次）
        /// </summary>
        public void FirstEnterUIGuideCheck()
        {
            if(notGuideId < 0)
            {
                return;
            }
            Debug.Log("notGuideId= " + notGuideId);
            // Goes through StartGuideSeg, so this step's segDelay and finished-segment check both
            // apply.
            StartGuideSeg(GetGuideInfo(notGuideId));
        }

        public void FirstUpgradeBuildingGuideCheck()
        {
            //第一次升级教程检查
            UserDataHelper.User.guideSeg = 6;
            // Sets the stage and shows the step directly, without touching IsGuide or
            // guideSegRunning as ImmediateStartGuideSeg would.
            GuideUI.ShowGuideById(201);
        }

        public void FirstUpgradeMapGuideCheck()
        {
            //第一次升级教程检查
            UserDataHelper.User.guideSeg = 7;
            GuideUI.ShowGuideById(301);
        }

        /// <summary>
        /// 依次执行每个阶段教程
        /// </summary>
        /// <param name="guideInfo"></param>
        private void ImmediateStartGuideSeg(GuideInfo guideInfo)
        {
            // Segment 0 switches the main canvas to the step's UI part and blocks human creation
            // until CreateHuman runs. Segments 1 and 2 are saved as finished as soon as they
            // start, so a later StartGuideSeg for them returns early even if EndGuideSeg never
            // ran.
            switch (guideInfo.segId)
            {
                case 0:
                    Main.mainCanvasInst.ShowUIPart(guideInfo.mainUIPart);
                    IsCreateHuman = false;              //创造人转标记暂时关闭，不创建人物
                    break;
                case 1:
                case 2:
                    UserDataHelper.User.FinishGuide(guideInfo.segId);
                    break;
            }
            IsGuide = true; // 整个游戏处于引导中标记
            UserDataHelper.User.guideSeg = guideInfo.segId; //用于记录玩家处于第几阶段
            guideSegRunning[guideInfo.segId] = true; //段落开始标记
            GuideUI.ShowGuideById(guideInfo.guideID);    //显示引导内容
        }

        //触发segId段的引导
        public void StartGuideSegBySegId(int segid)
        {
            if (UserDataHelper.User.CheckFinishGuide(segid))
            {
                return;
            }
            // Starts the first table row with a matching segId right away, ignoring segDelay.
            for (int i = 0; i < TABLES.config_guide.Tabs.Length; i++)
            {
                if (segid == TABLES.config_guide.Tabs[i].segId)
                {
                    var guideInfo = GetGuideInfo(TABLES.config_guide.Tabs[i].id);
                    // A pending delayed step that is this same instance is dropped. A different
                    // one is moved to the cache so that EndGuideSeg reschedules it after this
                    // segment, replacing anything already cached.
                    if (delayCallGuideInfo != null)
                    {
                        if(delayCallGuideInfo == guideInfo)
                        {
                            delayCallGuideInfo = null;
                        }else
                        {
                            delayCallGuideInfoCache = delayCallGuideInfo;
                        }
                        delayCallTime = 0;
                    }
                    ImmediateStartGuideSeg(guideInfo);
                    return;
                }
            }
        }

        public void StartGuideSeg(GuideInfo guideInfo)
        {
            if (UserDataHelper.User.CheckFinishGuide(guideInfo.segId))
            {
                return;
            }
            // Delayed steps wait for Update; scheduling replaces any step already pending, and
            // that step is not kept.
            if (guideInfo.segDelay > 0)
            {
                delayCallTime = guideInfo.segDelay + Time.time;
                delayCallGuideInfo = guideInfo;
                return;
            }
            ImmediateStartGuideSeg(guideInfo);
        }

        public void EndGuideSeg(GuideInfo guideInfo)
        {
            switch (guideInfo.segId)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }
            // Hides the guide, restores UI part 0, saves the segment as finished and clears the
            // running flags, in that order.
            GuideUI.HidePanel();
            Main.mainCanvasInst.ShowUIPart(0);               //关闭教程UI显示控件
            UserDataHelper.User.FinishGuide(guideInfo.segId);       //完成此阶段教程，设置存档
            guideSegRunning[guideInfo.segId] = false;                   //段落结束标记
            IsGuide = false;                                        //整个游戏结束教程标记

            // A step set aside by StartGuideSegBySegId gets its full segDelay counted from now.
            // Example: segDelay 3 at Time.time 10 means Update starts it once Time.time passes 13.
            if(delayCallGuideInfoCache != null)
            {
                delayCallTime = delayCallGuideInfoCache.segDelay + Time.time;
                delayCallGuideInfo = delayCallGuideInfoCache;
                delayCallGuideInfoCache = null;
            }
        }

        /// <summary>
        /// These two are static, shared by every GuideManager, while delayCallTime belongs to the
        /// instance whose Update polls it.
        /// </summary>
        static GuideInfo delayCallGuideInfo;
        static GuideInfo delayCallGuideInfoCache;
        float delayCallTime;
        Transform human = null;
        bool delayCallPauseByVideo;

        public void OnCheckDelayCallPauseByAd()
        {
            // Restarts the whole segDelay rather than the time that was left when the ad
            // interrupted it.
            if (delayCallPauseByVideo)
            {
                delayCallPauseByVideo = false;
                if (delayCallGuideInfo != null)
                {
                    delayCallTime = delayCallGuideInfo.segDelay + Time.time;
                }
            }
        }

        // 关闭游戏全部教程
        public void AllGuideOver()
        {
            Debug.Log("AllGuideOver");
            // Clears the running flags only; it does not save finished segments or drop a pending
            // delayed step.
            Main.mainCanvasInst.ShowUIPart(0);
            IsGuide = false;
            for (int i = 0; i < guideSegRunning.Length; i++) //段落结束标记
            {
                guideSegRunning[i] = false;
            }
        }

        #region 事件调用

        public void CallStartEvent(GuideInfo guideInfo)
        {
            // "CreateHuman" is the only start event acted on; any other value does nothing.
            if (guideInfo.startEvent == "CreateHuman")
            {
                CreateHuman();
            }
        }

        public void CallEndEvent(GuideInfo guideInfo)
        {
            // Unrecognised end events are ignored, so a step whose end event is not "EndSeg"
            // leaves the segment running.
            switch (guideInfo.endEvent)
            {
                case "ClearHuman":
                    ClearHuman();
                    break;
                case "EndSeg":
                    EndGuideSeg(guideInfo);
                    break;
            }
        }
        #endregion

        #region 引导内部处理方法

        /// <summary>
        /// 开始创建人物
        /// </summary>
        public void CreateHuman()
        {
            IsCreateHuman = true;
            // Binding waits 0.1 s on a timer, then BindingHuman points the camera target at
            // CharctorManager.firstVehicle.
            TimerManager.Instance.Timer("BindingHuman", 0.1f, null, BindingHuman); //由于延迟0.1秒
        }
        public void ReBindingHuman(Human human)
        {
            this.human = human.transform;
        }

        public void BindingHuman(string timerKey = "")
        {
            human = CharctorManager.firstVehicle.transform;
        }

        public void ClearHuman()
        {
            human = null;
        }

        //暂停游戏进度，智能新手引导使用
        public void StopGameInGuide()
        {
            Time.timeScale = 0f;
        }

        //离开暂停状态
        public void StartGameInGuide()
        {
            Time.timeScale = 1f;
        }

        public int CheckIsClickBuilding()
        {
            // Returns the buildID of the step GuideUI is currently showing, looked up in the
            // loaded dictionary.
            return GuideManager.GetGuideInfo(GuideUI.currGuideId).buildID;
        }
        #endregion
    }
}
