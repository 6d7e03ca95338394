/*
 * Loads a map scene by 1-based ID and then initialises the map's managers. Load goes through
 * MapLoaderUI; LoadII streams the maps asset bundle and loads the scene additively in a coroutine
 * on mainMono, showing progress. Both end in LoadCompleted, which is guarded by mapReady and needs
 * a MapBuildingRoot object in the loaded scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Hotfix
{
    public static class MapManager
    {
        public const int OpenedMapId = 5;// 当前已经制作的地图
        public const string mapsAbName = "maps";
        public static Main mainMono;

        public static bool mapReady;
        public static int currMapId;
        public static SceneLoadData lastSceneData;
        /// <summary>
        /// Ignores the map already loaded and any ID above OpenedMapId; the ID indexes
        /// config_map.Tabs as id - 1 and names scene Map{id}.
        /// </summary>
        public static void Load(int id)
        {
            if (currMapId == id) return;
            if (id > OpenedMapId) return;

            mapReady = false;
            // Set before loading, so a second call with the same ID is ignored while the first is
            // still in progress.
            currMapId = id;
            TABLES.config_map item = TABLES.config_map.Tabs[id - 1];
            MapLoaderUI.Load(new SceneLoadData { scene = $"Map{id}", title = item.name }, LoadCompleted);
        }

        public static void LoadII(int id)
        {
            if (currMapId == id) return;
            if (id > OpenedMapId) return;

            mapReady = false;
            currMapId = id;
            TABLES.config_map item = TABLES.config_map.Tabs[id - 1];
            mainMono.StartCoroutine(LoadSceneII(new SceneLoadData { scene = $"Map{id}", title = item.name }));
        }

        public static AssetBundleCreateRequest LoadSceneAssetBundle(string ab = "")
        {
            if(string.IsNullOrEmpty(ab)) ab = mapsAbName;
            // The file name is the bundle name plus .ab under the persistent data path, read from
            // a byte offset given by ResourcesMgr.OffsetEncyptLength.
            return AssetBundle.LoadFromFileAsync(HelperFuncs.GetFilePersistentDataPath(ab + ".ab"), 0, ResourcesMgr.OffsetEncyptLength(ab));
        }

        static IEnumerator LoadSceneII(SceneLoadData sld)
        {
            if (sld != null)
            {
                AssetBundleCreateRequest request = LoadSceneAssetBundle();
                yield return request;
                if (!request.assetBundle)
                {
                    Debug.LogError("找不到场景AB文件！ file=" + sld.scene);
                    // Resetting the ID lets a later call retry the same map.
                    currMapId = 0;
                    mainMono.HideProgressBox();
                    yield break;
                }
                AsyncOperation op = SceneManager.LoadSceneAsync(sld.scene, LoadSceneMode.Additive);
                op.allowSceneActivation = false;
                // With activation held back, Unity stops progress at 0.9, so this maps 0..0.9 onto
                // the bar's 0.5..0.95.
                while (!op.isDone && op.progress < 0.9f)
                {
                    mainMono.UpdateProgressBox(.5f +  op.progress / 2);
                    yield return null;
                }
                mainMono.UpdateProgressBox(1f);
                yield return null;
                // Activation is allowed only after the bar has shown full for one frame.
                op.allowSceneActivation = true;
                yield return op;

                // Unloading with false frees the bundle but keeps the scene objects it loaded.
                request.assetBundle.Unload(false);
                lastSceneData = sld;
                LoadCompleted();
            }
            else
            {
                LoadCompleted();
            }
        }


        public static void LoadCompleted()
        {
            // Once the map is initialised, later calls do nothing.
            if (mapReady) return;//无需重复启动
            GameObject go = GameObject.Find("MapBuildingRoot");
            if (go)
            {
                mainMono.HideProgressBox();
                BuildingManager.Init(go.transform);
                CharctorManager.Init();
                mapReady = true;
                OffLineRewardUI.InitOffLineUI();
                GuideManager.LoadInfo();
                InstanceMonoBase<GuideManager>.Instance.FirstEnterUIGuideCheck();
                Logger.Log($"MapManager.Load = {Main.sw.ElapsedMilliseconds}");
            }
            else
            {
                Debug.Log("未找到 MapBuildingRoot 延迟0.1f秒再次查询");
                // The root is not present yet, so the init steps are skipped and mapReady stays
                // false, leaving them for a later LoadCompleted call.
                mainMono.GoInvoke(0.1f, 0);
            }
        }
    }
}
