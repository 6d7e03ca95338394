/*
 * Shows a loading screen while a scene is loaded additively from an asset bundle, then plays a
 * two-piece transition and runs the caller's callback. The static Load is the entry point. If the
 * instance exists it starts at once; otherwise the request is kept and Start replays it. _Load can
 * unload the previous scene alongside the new load. LoadScene holds activation back, walks the bar
 * up one percent per frame, activates the scene, and then calls LoadCompleted. LoadCompleted
 * slides Cs0 and Cs1 in, invokes the callback while they cover the screen, and slides them back
 * out. The callback is one static field, so each Load replaces the previous one's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Hotfix
{
    /// <summary>
    /// title is shown on the loading screen, and scene is the scene name given to SceneManager for
    /// both load and unload.
    /// </summary>
    public class SceneLoadData
    {
        public string title;
        public string scene;
    }
    public class MapLoaderUI : UIBase
    {
        public static MapLoaderUI Instance; // 加载界面实例

        private GameObject main_SceneLoader; // 加载界面
        private Text titleText; // 标题文字
        private Slider progressBar; // 进度条
        private Text progressBarText;

        private GameObject zhuanchang; // 转场动画
        private GameObject zhuanchang_anim;
        private GameObject zhuanchang_bg;
        private Transform zhuanchang_cs0, zhuanchang_cs1;
        private float zhuanchang_cs0_srcx, zhuanchang_cs1_srcx;

        /// <summary>
        /// Holds a request that arrived before Start ran. Start replays it.
        /// </summary>
        static SceneLoadData startedLoad; // 开始的加载

        static Action _loadCompleted;

        void Start()
        {
            Instance = this;
            main_SceneLoader = transform.Find("Main").gameObject;
            titleText = main_SceneLoader.transform.Find("Title/Text").GetComponent<Text>();
            progressBar = main_SceneLoader.transform.Find("progressBar").GetComponent<Slider>();
            progressBarText = progressBar.transform.Find("desc").GetComponent<Text>();

            zhuanchang = transform.Find("zhuanchang").gameObject;
            zhuanchang_bg = zhuanchang.transform.Find("bg").gameObject;
            zhuanchang_anim = zhuanchang.transform.Find("Anim").gameObject;
            zhuanchang_cs0 = zhuanchang.transform.Find("Cs0");
            zhuanchang_cs1 = zhuanchang.transform.Find("Cs1");
            // The starting x positions are stored so that every transition restarts from them.
            zhuanchang_cs0_srcx = zhuanchang_cs0.transform.localPosition.x;
            zhuanchang_cs1_srcx = zhuanchang_cs1.transform.localPosition.x;

            main_SceneLoader.SetActive(false);
            zhuanchang.SetActive(false);

            if (startedLoad != null)
            {
                _Load(startedLoad);
            }
        }

        void _Load(SceneLoadData sld, bool unloadlast = true)
        {
            main_SceneLoader.SetActive(true);
            titleText.text = sld.title;
            zhuanchang.SetActive(true);
            zhuanchang_bg.SetActive(true);
            zhuanchang_anim.SetActive(true);
            zhuanchang_cs0.gameObject.SetActive(false);
            zhuanchang_cs1.gameObject.SetActive(false);
            // The unload runs as its own coroutine in parallel with the new load, and nothing
            // waits for it.
            if (unloadlast && MapManager.lastSceneData != null)
            {
                StartCoroutine(UnloadScene(MapManager.lastSceneData));
            }
            StartCoroutine(LoadScene(sld));
        }

        /// <summary>
        /// per runs from 0 to 1. For example, 0.37 sets the bar to 0.37 and the text to "37%".
        /// </summary>
        void SetLoadingProgress(float per)
        {
            progressBar.value = per;
            progressBarText.text = (per * 100.0f).ToString() + "%";
        }

        IEnumerator LoadScene(SceneLoadData sld)
        {
            if (sld != null)
            {
                AssetBundleCreateRequest request = MapManager.LoadSceneAssetBundle("map2");
                yield return request;
                if (!request.assetBundle)
                {
                    Debug.LogError("找不到场景AB文件！ file=maps");
                    // The map id is reset to 0 before the failure path runs.
                    MapManager.currMapId = 0;
                    _loadCompleted = null;
                    LoadCompleted(false);
                    yield break;
                }

                SetLoadingProgress(0.0f);
                // Waits one frame so the 0% bar is drawn before the load starts.
                yield return null;

                int displayProgress = 0;
                int toProgress = 0;
                AsyncOperation op = SceneManager.LoadSceneAsync(sld.scene, LoadSceneMode.Additive);
                // With activation held back, Unity reports progress no higher than 0.9, which is
                // why the loop stops at 0.9.
                op.allowSceneActivation = false;
                while (op.progress < 0.9f)
                {
                    toProgress = (int)(op.progress * 100);
                    // The shown value climbs one percent per frame toward the real one, so the bar
                    // never jumps. Going from 30 to a real 0.45 takes 15 frames.
                    while (displayProgress < toProgress)
                    {
                        displayProgress++;
                        SetLoadingProgress(displayProgress / 100.0f);
                        yield return null;
                    }
                    yield return null;
                }
                // After 0.9 is reached, the bar is walked to 100 before activation. That takes at
                // least one frame per remaining percent.
                toProgress = 100;
                while (displayProgress < toProgress)
                {
                    displayProgress++;
                    SetLoadingProgress(displayProgress / 100.0f);
                    yield return null;
                }

                op.allowSceneActivation = true;
                yield return op;
                // Unload(false) frees the bundle once the scene is active, keeping its loaded
                // assets.
                request.assetBundle.Unload(false);

                // Recorded so that the next Load with unloadlast set unloads this scene.
                MapManager.lastSceneData = sld;
                LoadCompleted();
            }
            else
            {
                LoadCompleted(false);
            }
        }

        /// <summary>
        /// Also runs on failure, so the transition plays even when nothing loaded; a missing
        /// bundle drops the callback first.
        /// </summary>
        void LoadCompleted(bool succ = true)
        {
            zhuanchang.SetActive(true);
            zhuanchang_cs0.gameObject.SetActive(true);
            zhuanchang_cs1.gameObject.SetActive(true);
            zhuanchang_cs0.localPosition = new Vector3(zhuanchang_cs0_srcx, zhuanchang_cs0.localPosition.y, zhuanchang_cs0.localPosition.z);
            zhuanchang_cs1.localPosition = new Vector3(zhuanchang_cs1_srcx, zhuanchang_cs1.localPosition.y, zhuanchang_cs1.localPosition.z);
            // Read after the reset, so these equal the stored start positions; the return tweens
            // head back here.
            float zhuanchang_cs0_x = zhuanchang_cs0.transform.localPosition.x;
            float zhuanchang_cs1_x = zhuanchang_cs1.transform.localPosition.x;
            // Both pieces move in over one second, to x -160 and 200. The callback runs when Cs1
            // arrives, and the overlay switches off when the return slide ends.
            zhuanchang_cs0.DOLocalMoveX(-160, 1).SetEase(Ease.OutQuint);
            zhuanchang_cs1.DOLocalMoveX(200, 1).SetEase(Ease.OutQuint).OnComplete(() =>
            {
                _loadCompleted?.Invoke();
                zhuanchang_bg.SetActive(false);
                zhuanchang_anim.SetActive(false);
                zhuanchang_cs0.DOLocalMoveX(zhuanchang_cs0_x, 1).SetEase(Ease.InQuint);
                zhuanchang_cs1.DOLocalMoveX(zhuanchang_cs1_x, 1).SetEase(Ease.InQuint).OnComplete(() =>
                {
                    main_SceneLoader.SetActive(false);
                    zhuanchang.SetActive(false);
                });
            });
        }

        void DoInvoke()
        {
            main_SceneLoader.SetActive(false);
            _loadCompleted?.Invoke();
        }

        /// <summary>
        /// Polls at the end of each frame until the unload reports done.
        /// </summary>
        IEnumerator UnloadScene(SceneLoadData sld)
        {
            AsyncOperation op = SceneManager.UnloadSceneAsync(sld.scene);
            while (!op.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// If no instance exists yet, only the latest request is kept, and unloadlast is not
        /// stored, so the replay always unloads the last scene.
        /// </summary>
        public static void Load(SceneLoadData sld, Action callback = null, bool unloadlast = true)
        {
            _loadCompleted = callback;
            if (Instance)
            {
                Instance._Load(sld, unloadlast);
            }
            else
            {
                startedLoad = sld;
            }
        }
    }
}
