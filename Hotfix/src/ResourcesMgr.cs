/*
 * Loads a fixed set of asset bundles asynchronously at startup, keeps them in a static dictionary
 * keyed by bundle name, and serves prefabs, audio, video clips and data tables from them.
 * Initialize must run first: it stores the MonoBehaviour that runs the loading coroutines and the
 * callback fired once all loads have finished. Prefab requests for some types first consult
 * per-type LRU caches and can optionally add to them. Several loaders can unload a bundle right
 * after instantiating, after which that type resolves only from its cache. LoadTables reads every
 * table from the Tables bundle and then unloads that bundle together with its assets.
 */
using Hotfix.TABLES;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

namespace Hotfix
{
    public class ResourcesMgr
    {
        /// <summary>
        /// One LRU cache of up to 50 prefabs per type key. Types without an entry here, such as
        /// "uis", are never cached, and AddPrefab and GetPrefab simply skip them.
        /// </summary>
        static Dictionary<string, ResourcesPrefabCache> prefabCaches = new Dictionary<string, ResourcesPrefabCache>
    {
        {"effects",  new ResourcesPrefabCache("effects", 50) },
        {"buildings",  new ResourcesPrefabCache("buildings", 50) },
        {"humans",  new ResourcesPrefabCache("humans", 50) }
    };

        /// <summary>
        /// Bundles that finished loading, keyed by the file name they were loaded from (the
        /// toLoadAbs entries and "Tables"). Lookups by type use these same keys.
        /// </summary>
        static Dictionary<string, AssetBundle> loadedAssetBundles = new Dictionary<string, AssetBundle>();

        public const string ui_type = "uis";
        const string human_type = "humans";
        const string effect_type = "effects";
        const string video_type = "videos";
        public static MonoBehaviour mainMono;
        private static Action LoadAllAssetBundlescompletedCall;


        #region 语音
        /// <summary>
        /// Loads the named asset from the "Audios" bundle and returns a fresh instance cast to T,
        /// or null if the cast fails. No cache is read before loading. With unloadab, the bundle is
        /// unloaded after the first successful load, so later calls log the not-found error.
        /// </summary>
        public static T LoadPrefabWithInstance_Audio<T>(string name, bool autoCache = false, bool unloadab = false) where T : UnityEngine.Object
        {
            string type = "Audios";
            UnityEngine.Object prefab = null;
            if (loadedAssetBundles.TryGetValue(type, out var assetBundle))
            {
                prefab = assetBundle.LoadAsset(name);
            }
            if (prefab)
            {
                if (autoCache)
                {
                    AddPrefab(type, name, prefab);
                }
                T ret = UnityEngine.Object.Instantiate(prefab) as T;
                if (unloadab)
                {
                    // Unload(false) keeps the instance and any cached prefab alive.
                    assetBundle.Unload(false);
                    loadedAssetBundles.Remove(type);
                    Debug.Log("卸载AssetBundle：" + type);
                }
                return ret;
            }
            else
            {
                Debug.LogError("未找到音效 => " + type + '/' + name);
                return null;
            }
        }
        #endregion

        #region BuildSceneObject
        /// <summary>
        /// Picks the source by runtime platform: Android reads from a loaded bundle and the Windows
        /// editor reads from Resources/Prefabs. Every other platform returns null.
        /// </summary>
        public static UnityEngine.Object LoadGameWorldPrefab(string name)
        {
            UnityEngine.Object go = null;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    go = LoadGameWorldPrefabFromAB(name);
                    break;
                case RuntimePlatform.WindowsEditor:
                    go = Resources.Load("Prefabs/" + name);
                    break;
                case RuntimePlatform.WindowsPlayer:
                    break;
                case RuntimePlatform.IPhonePlayer:
                    break;
            }
            return go;
        }
        /// <summary>
        /// Looks the bundle up under the prefab's own name, so it only finds something when a
        /// loaded bundle key equals that name. Otherwise it returns null without logging.
        /// </summary>
        static UnityEngine.Object LoadGameWorldPrefabFromAB(string name)
        {
            UnityEngine.Object go = null;
            if (loadedAssetBundles.TryGetValue(name, out var assetBundle))
            {
                go = assetBundle.LoadAsset(name);
            }
            return go;
        }
        #endregion

        #region Prefabs


        static void AddPrefab(string type, string name, UnityEngine.Object ob)
        {
            if (prefabCaches.TryGetValue(type, out var cache))
            {
                cache.AddPrefab(name, ob);
            }
        }
        static UnityEngine.Object GetPrefab(string type, string name)
        {
            if (prefabCaches.TryGetValue(type, out var cache))
            {
                return cache.GetPrefab(name);
            }
            return null;
        }
        /// <summary>
        /// Tries the cache first, then the type's bundle; a bundle hit is cached only when
        /// requested. Returns the asset itself, not an instance, and logs and returns null when
        /// neither source has it.
        /// </summary>
        static UnityEngine.Object LoadPrefab(string type, string name, bool autoCache = false)
        {
            var res = GetPrefab(type, name);
            if (res)
            {
                return res;
            }
            if (loadedAssetBundles.TryGetValue(type, out var assetBundle))
            {
                res = assetBundle.LoadAsset(name);
            }
            if (res)
            {
                if (autoCache)
                {
                    AddPrefab(type, name, res);
                }
            }
            else
            {
                Debug.LogError("未找到预制体 => Prefabs/" + type + '/' + name);
            }
            return res;
        }
        /// <summary>
        /// Same lookup order as LoadPrefab, but returns an instance. A cache hit returns
        /// immediately, so unloadab has no effect in that case. On a bundle hit with unloadab, the
        /// bundle is unloaded with false, which keeps already loaded assets alive. Any later
        /// request for this type that misses the cache then finds no bundle and logs the error.
        /// </summary>
        public static T LoadPrefabWithInstance<T>(string type, string name, bool autoCache = false, bool unloadab = false) where T : UnityEngine.Object
        {
            var res = GetPrefab(type, name);
            if (res)
            {
                return UnityEngine.Object.Instantiate(res) as T;
            }
            if (loadedAssetBundles.TryGetValue(type, out var assetBundle))
            {
                res = assetBundle.LoadAsset(name);
            }
            if (res)
            {
                if (autoCache)
                {
                    AddPrefab(type, name, res);
                }
                T ret = UnityEngine.Object.Instantiate(res) as T;
                if (unloadab)
                {
                    assetBundle.Unload(false);
                    loadedAssetBundles.Remove(type);
                    Debug.Log("卸载AssetBundle：" + type);
                }
                return ret;
            }
            else
            {
                Debug.LogError("未找到预制体 => Prefabs/" + type + '/' + name);
                return null;
            }
        }

        /// <summary>
        /// Skips the cache and loads straight from the bundle, placing the instance at pos with
        /// identity rotation. If the bundle is loaded but lacks the asset, Instantiate receives
        /// null and throws.
        /// </summary>
        public static T LoadPrefabWithInstance<T>(string type, string name, Vector3 pos) where T : UnityEngine.Object
        {
            if (loadedAssetBundles.TryGetValue(type, out var assetBundle))
            {
                UnityEngine.Object res = assetBundle.LoadAsset(name);
                return UnityEngine.Object.Instantiate(res, pos, Quaternion.Euler(0, 0, 0)) as T;
            }
            Debug.LogError("未找到预制体 => Prefabs/" + type + '/' + name);
            return null;
        }

        /// <summary>
        /// GameObject version of the same flow. It returns null both when the asset is missing and
        /// when the asset is not a GameObject.
        /// </summary>
        static GameObject LoadPrefabWithInstance(string type, string name, bool autoCache = false, bool unloadab = false)
        {
            var res = GetPrefab(type, name);
            if (res)
            {
                return UnityEngine.Object.Instantiate(res) as GameObject;
            }
            if (loadedAssetBundles.TryGetValue(type, out var assetBundle))
            {
                res = assetBundle.LoadAsset(name);
            }
            GameObject ret = null;
            if (res)
            {
                if (autoCache)
                {
                    AddPrefab(type, name, res);
                }
                ret = UnityEngine.Object.Instantiate(res) as GameObject;
                if (unloadab)
                {
                    assetBundle.Unload(false);
                    loadedAssetBundles.Remove(type);
                    Debug.Log("卸载AssetBundle：" + type);
                }
            }
            else
            {
                Debug.LogError("未找到预制体 => Prefabs/" + type + '/' + name);
            }
            return ret;

        }
        /// <summary>
        /// Always loads from the "uis" bundle without caching. The bundle stays loaded until
        /// UnLoadPrefabUI runs.
        /// </summary>
        public static GameObject LoadPrefabWithInstance_UI(string name)
        {
            UnityEngine.Object prefab = null;
            if (loadedAssetBundles.TryGetValue(ui_type, out var assetBundle))
            {
                prefab = assetBundle.LoadAsset(name);
            }
            if (prefab)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;

                return go;
            }
            else
            {
                Debug.LogError("未找到预制体 => Prefabs/" + ui_type + '/' + name);
                return null;
            }
        }
        /// <summary>
        /// Unload(false) leaves UI instances that already exist intact. Afterwards,
        /// LoadPrefabWithInstance_UI logs not-found until the bundle is loaded again.
        /// </summary>
        public static void UnLoadPrefabUI()
        {
            if (loadedAssetBundles.TryGetValue(ui_type, out var assetBundle))
            {
                assetBundle.Unload(false);
                loadedAssetBundles.Remove(ui_type);
                Debug.Log("卸载AssetBundle：" + ui_type);
            }
        }
        /// <summary>
        /// Loads from the "humans" bundle directly, bypassing that type's prefab cache. The error
        /// message names the asset rather than the bundle.
        /// </summary>
        public static GameObject LoadPrefabWithInstance_Humans(string name)
        {
            if (loadedAssetBundles.TryGetValue(human_type, out var assetBundle))
            {
                UnityEngine.Object prefab = assetBundle.LoadAsset(name);
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                return go;
            }
            else
            {
                Debug.LogError("未找到AB => " + name + ".ab");
                return null;
            }
        }
        public static GameObject LoadPrefabWithInstance_Humans(string name, Vector3 pos)
        {
            if (loadedAssetBundles.TryGetValue(human_type, out var assetBundle))
            {
                UnityEngine.Object prefab = assetBundle.LoadAsset(name);
                GameObject go = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(0, 0, 0)) as GameObject;
                return go;
            }
            else
            {
                Debug.LogError("未找到AB => " + name + ".ab");
                return null;
            }
        }
        /// <summary>
        /// The four effect overloads share the "effects" bundle lookup and differ only in
        /// Instantiate's parent and position arguments. None of them touch the effects cache.
        /// </summary>
        public static GameObject LoadPrefabWithInstance_Effect(string name, Transform _perent)
        {
            if (loadedAssetBundles.TryGetValue(effect_type, out var assetBundle))
            {
                UnityEngine.Object prefab = assetBundle.LoadAsset(name);
                GameObject go = UnityEngine.Object.Instantiate(prefab, _perent) as GameObject;
                return go;
            }
            Debug.LogError("未找到AB => effects/" + name + ".ab");
            return null;
        }
        public static GameObject LoadPrefabWithInstance_Effect(string name, Transform _perent, Vector3 postion)
        {
            if (loadedAssetBundles.TryGetValue(effect_type, out var assetBundle))
            {
                UnityEngine.Object prefab = assetBundle.LoadAsset(name);
                GameObject go = UnityEngine.Object.Instantiate(prefab, postion, Quaternion.Euler(0, 0, 0), _perent) as GameObject;
                return go;
            }
            Debug.LogError("未找到AB => effects/" + name + ".ab");
            return null;
        }
        public static GameObject LoadPrefabWithInstance_Effect(string name, Vector3 postion)
        {
            if (loadedAssetBundles.TryGetValue(effect_type, out var assetBundle))
            {
                UnityEngine.Object prefab = assetBundle.LoadAsset(name);
                GameObject go = UnityEngine.Object.Instantiate(prefab, postion, Quaternion.Euler(0, 0, 0)) as GameObject;
                return go;
            }
            Debug.LogError("未找到AB => effects/" + name + ".ab");
            return null;
        }
        public static GameObject LoadPrefabWithInstance_Effect(string name)
        {
            if (loadedAssetBundles.TryGetValue(effect_type, out var assetBundle))
            {
                UnityEngine.Object prefab = assetBundle.LoadAsset(name);
                GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                return go;
            }
            Debug.LogError("未找到AB => effects/" + name + ".ab");
            return null;
        }

        /// <summary>
        /// Uses the typed LoadAsset, so a same-named asset of another type yields null.
        /// </summary>
        public static VideoClip LoadVideoClip(string name)
        {
            if (loadedAssetBundles.TryGetValue(video_type, out var assetBundle))
            {
                VideoClip clip = assetBundle.LoadAsset<VideoClip>(name);
                return clip;
            }
            Debug.LogError("未找到视频AB => videos/" + name + ".ab");
            return null;
        }
        #endregion

        #region Tables

        /// <summary>
        /// Key of the bundle holding the data tables. It is loaded alongside toLoadAbs and unloaded
        /// by LoadTables.
        /// </summary>
        const string FormABKey = "Tables";
        #endregion

        #region AssetBundles

        private const bool isOffsetEncypt = true;
        #endregion

        #region LoadAssetbundle

        /// <summary>
        /// Bundles loaded by LoadAllAssetBundles. Each name is both the file stem under persistent
        /// data and the dictionary key.
        /// </summary>
        static string[] toLoadAbs = new string[]
        {
        "Audios",
        "uis",
        "effects",
        "humans"
        };

        /// <summary>
        /// Number of bundle loads still in flight; LoadAllAssetBundlescompletedChecker waits for it
        /// to reach zero.
        /// </summary>
        static int loadABCounter = 0;
        /// <summary>
        /// Must be called before any loader. The given MonoBehaviour runs every loading coroutine,
        /// and the stored callback is the only signal that the bundles are ready.
        /// </summary>
        public static void Initialize(MonoBehaviour mono, System.Action _LoadAllAssetBundlescompletedCall)
        {
            mainMono = mono;
            LoadAllAssetBundlescompletedCall = _LoadAllAssetBundlescompletedCall;
            Debug.Log("Save time = LoadAllAssetBundles");
            LoadAllAssetBundles();
        }

        /// <summary>
        /// With unloadAllLoadedObjects true, assets already loaded from the bundle are destroyed
        /// too; with false they are kept. Unknown keys are ignored.
        /// </summary>
        public static void UnLoadAssetBundle(string _ab, bool unloadAllLoadedObjects=false)
        {
            if (loadedAssetBundles.TryGetValue(_ab, out var assetBundle))
            {
                assetBundle.Unload(unloadAllLoadedObjects);
                loadedAssetBundles.Remove(_ab);
                Debug.Log("卸载 AssetBundle:" + _ab);
            }
        }


        /// <summary>
        /// Instantiates from Resources/Prefabs, attaches a new T component and sets the active
        /// state. The single yield only lets it run as a coroutine.
        /// </summary>
        static IEnumerator LoadPrefabMono<T>(string filename, bool active = true) where T : MonoBehaviour
        {
            GameObject perfab = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/" + filename)) as GameObject;
            perfab.AddComponent<T>();
            perfab.SetActive(active);
            yield return null;
        }
        /// <summary>
        /// Reads the whole file into memory synchronously, then has Unity build the bundle from
        /// those bytes asynchronously.
        /// </summary>
        public static AssetBundleCreateRequest GenAssetBundleCreateRequestFromMemory(string filename)
        {
            return AssetBundle.LoadFromMemoryAsync(File.ReadAllBytes(Application.persistentDataPath + "/" + filename + ".ab"));
        }

        /// <summary>
        /// Computes the byte offset where the bundle data starts inside its file, from the
        /// lower-cased name: the character at index ceil(length/2) times 13, plus length times 18.
        /// For "abc", index ceil(1.5)=2 is 'c' (99), so 99*13=1287, plus 3*18=54, gives 1341. That
        /// index must exist, so the name needs at least two characters.
        /// </summary>
        public static ulong OffsetEncyptLength(string name)
        {
            name = name.ToLower();
            return (ulong)Mathf.CeilToInt(name[Mathf.CeilToInt(name.Length / 2f)] * 13) + (ulong)(name.Length * 18);
        }

        public static AssetBundleCreateRequest GenAssetBundleCreateRequestFromFile_OffsetEncypt(string filename)
        {
            // Passes CRC 0, so no CRC check is made, and the computed offset, so the file's
            // leading bytes are skipped.
            return AssetBundle.LoadFromFileAsync(HelperFuncs.GetFilePersistentDataPath(filename + ".ab"), 0, OffsetEncyptLength(filename));
        }
        /// <summary>
        /// Loads a bundle whose main asset has the same name as the file, instantiates it with a
        /// new T component, and optionally unloads the bundle while keeping the instance. This
        /// bundle is not registered in the dictionary.
        /// </summary>
        static IEnumerator PreLoadABMono<T>(string filename, bool Unload = false, bool active = true) where T : MonoBehaviour
        {
            AssetBundleCreateRequest request = GenAssetBundleCreateRequestFromFile_OffsetEncypt(filename);
            yield return request;
            var perfab = UnityEngine.Object.Instantiate(request.assetBundle.LoadAsset(filename)) as GameObject;
            perfab.AddComponent<T>();
            perfab.SetActive(active);
            if (Unload)
                request.assetBundle.Unload(false);
        }
        /// <summary>
        /// Decrements the counter whether or not the bundle loaded, so the completion callback
        /// still fires after a failure; a failed bundle is simply absent from the dictionary.
        /// Dictionary.Add throws if the key is still present from an earlier load.
        /// </summary>
        static IEnumerator LoadAB(string filename)
        {
            AssetBundleCreateRequest request = GenAssetBundleCreateRequestFromFile_OffsetEncypt(filename);
            yield return request;
            if (request.assetBundle)
            {
                loadedAssetBundles.Add(filename, request.assetBundle);
            }
            loadABCounter--;
        }

        /// <summary>
        /// Same steps as LoadAB, used for the tables bundle.
        /// </summary>
        static IEnumerator LoadABTables(string filename)
        {
            AssetBundleCreateRequest request = GenAssetBundleCreateRequestFromFile_OffsetEncypt(filename);
            yield return request;
            if (request.assetBundle)
            {
                loadedAssetBundles.Add(filename, request.assetBundle);
            }
            loadABCounter--;
        }

        static void LoadAllAssetBundles()
        {
            // Set before any coroutine starts, to the bundle count plus one for the tables bundle
            // (4 + 1 = 5), so the checker cannot see zero too early.
            loadABCounter = toLoadAbs.Length + 1;
            mainMono.StartCoroutine(LoadAllAssetBundlescompletedChecker());
            mainMono.StartCoroutine(LoadABTables(FormABKey));
            for (int i = 0; i < toLoadAbs.Length; i++)
            {
                mainMono.StartCoroutine(LoadAB(toLoadAbs[i]));
            }
        }

        /// <summary>
        /// Polls every 0.3 seconds rather than every frame, and invokes the callback once, after
        /// the last load has finished.
        /// </summary>
        static IEnumerator LoadAllAssetBundlescompletedChecker()
        {
            while (loadABCounter > 0)
            {
                yield return new WaitForSeconds(0.3f);
            }
            LoadAllAssetBundlescompletedCall?.Invoke();
        }
        /// <summary>
        /// Must run after the tables bundle has loaded. Each config class is filled from its table.
        /// The bundle is then unloaded with true, which destroys its TextAssets, so later LoadTable
        /// calls log not-found.
        /// </summary>
        public static void LoadTables()
        {

            config_text.Load(LoadTable("config_text"));
            config_colors.Load(LoadTable("config_colors"));
            config_picture.Load(LoadTable("config_picture"));
            config_ad.Load(LoadTable("config_ad"));
           config_building.Load(LoadTable("config_building"));
            config_loot.Load(LoadTable("config_loot"));
            config_map.Load(LoadTable("config_map"));
            config_audio.Load(LoadTable("config_audio"));
            config_cards.Load(LoadTable("config_cards"));
           config_task.Load(LoadTable("config_task"));
            config_box.Load(LoadTable("config_box"));
           config_turntable.Load(LoadTable("config_turntable"));
            config_speed.Load(LoadTable("config_speed"));
            config_guide.Load(LoadTable("config_guide"));
            config_prefab.Load(LoadTable("config_prefab"));
            config_equipe.Load(LoadTable("config_equipe"));
            config_sign.Load(LoadTable("config_sign"));
            config_mam.Load(LoadTable("config_mam"));
            config_buildingex.Load(LoadTable("config_buildingex"));
            config_parktags.Load(LoadTable("config_parktags"));
            config_commnet.Load(LoadTable("config_commnet"));

            UnLoadAssetBundle(FormABKey, true);
        }
        /// <summary>
        /// Parses a TextAsset from the tables bundle with UnityCfgReader. It logs and returns null
        /// when the bundle or asset is missing or the asset is not a TextAsset.
        /// </summary>
        static UnityCfgReader LoadCfg(string filename)
        {
            TextAsset textAsset = null;
            if (loadedAssetBundles.TryGetValue(FormABKey, out var assetBundle))
            {
                textAsset = assetBundle.LoadAsset(filename) as TextAsset;
            }
            if (textAsset)
            {
                UnityCfgReader ucr = new UnityCfgReader();
                ucr.ReadFromTextAsset(textAsset);
                return ucr;
            }
            else
            {
                Debug.LogError("未找到配置表 => Tables/" + filename);
                return null;
            }
        }
        /// <summary>
        /// Same lookup as LoadCfg, but parsed with UnityTabReader; LoadTables uses this for every
        /// config.
        /// </summary>
        public static UnityTabReader LoadTable(string filename)
        {
            TextAsset textAsset = null;
            if (loadedAssetBundles.TryGetValue(FormABKey, out var assetBundle))
            {
                textAsset = assetBundle.LoadAsset(filename) as TextAsset;
            }
            if (textAsset)
            {
                UnityTabReader uts = new UnityTabReader();
                uts.ReadFromTextAsset(textAsset);
                return uts;
            }
            else
            {
                Debug.LogError("未找到表格 => Tables/" + filename);
                return null;
            }
        }
        #endregion
    }

}
