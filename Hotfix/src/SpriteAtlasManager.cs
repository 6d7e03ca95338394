/*
 * Loads sprite atlases from an asset bundle at startup and serves sprites from them by name. Start
 * hooks Unity's late-binding atlasRequested and atlasRegistered events and begins loading. Each
 * registration decrements a counter seeded with the number of AtlasNames. When the counter reaches
 * zero, the callback passed to Initialize runs and the loading progress is advanced. Sprite
 * lookups refuse to run until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Hotfix
{
    public class SpriteAtlasManager: InstanceMonoBase<SpriteAtlasManager>
    {
        private static Dictionary<string, SpriteAtlas> spriteAtlases = new Dictionary<string, SpriteAtlas>();
        private static int SpriteAtlasCounter = 0;
        /// <summary>
        /// True once as many atlases have registered as AtlasNames lists. It stays true after
        /// further registrations, since the counter only goes down.
        /// </summary>
        public  static bool Inited => SpriteAtlasCounter <= 0;
        private static string[] AtlasNames = { "SpriteAtlasIcons" };
        static SpriteAtlasManager()
        {
            SpriteAtlasCounter = AtlasNames.Length;
        }
        private static System.Action _initedCall = null;
        public static SpriteAtlasManager Initialize(System.Action initedCall = null)
        {
            // The callback is stored before the object exists so AtlasRegistered can call it
            // later, and a second Initialize replaces it.
            _initedCall = initedCall;
            var go = new GameObject() { name = "SpriteAtlasManager" };
            return go.AddComponent<SpriteAtlasManager>();
        }

        private void Start()
        {
            UnityEngine.U2D.SpriteAtlasManager.atlasRequested += RequestAtlas;
            UnityEngine.U2D.SpriteAtlasManager.atlasRegistered += AtlasRegistered;
            StartCoroutine(LoadAB("SpriteAtlasIcons"));
        }

        IEnumerator LoadAB(string filename)
        {
            SpriteAtlas sas = null;
            var request = ResourcesMgr.GenAssetBundleCreateRequestFromFile_OffsetEncypt(filename);
            yield return request;

            // When the bundle or the asset fails to load, nothing is stored, and RequestAtlas
            // cannot answer for this tag.
            if (request.assetBundle)
            {
                sas = request.assetBundle.LoadAsset<SpriteAtlas>(filename);
            }
            else
            {
                Logger.Log("request.assetBundle = null");
            }

            if (sas)
            {
                spriteAtlases.Add(filename, sas);
            }
            yield return null;
        }

        private void RequestAtlas(string tag, System.Action<SpriteAtlas> callback)
        {
            // Tags containing UnPacked get no atlas from here. A tag that is not loaded yet is
            // also left unanswered, since the callback is only invoked on a hit.
            if (tag.Contains("UnPacked"))
            {
                return;
            }
            if (spriteAtlases.TryGetValue(tag, out SpriteAtlas spriteAtlas))
            {
                callback.Invoke(spriteAtlas);
            }
        }
        private void AtlasRegistered(SpriteAtlas spriteAtlas)
        {
            SpriteAtlasCounter--;
            UnityEngine.Debug.Log("图集:【" + spriteAtlas.name + "】初始化完成");
            if (Inited)
            {
                _initedCall?.Invoke();
                UnityEngine.Debug.Log("所有图集已初始化完成");
                Main.Inst.UpdateProgressBox(0.3f);
            }
        }

        private Sprite _GetSprite(string tag, string atlas = "SpriteAtlasIcons")
        {
            if (!Inited)
            {
                UnityEngine.Debug.LogError($"SpriteAtlasManager 未初始化完成！SpriteAtlasCounter={SpriteAtlasCounter}");
                return null;
            }
            if (spriteAtlases.TryGetValue(atlas, out SpriteAtlas spriteAtlas))
            {
                var sprite = spriteAtlas.GetSprite(tag);
                if (sprite)
                    return sprite;
                // A missing sprite falls back to the atlas's sprite named default, which may
                // itself be null.
                return spriteAtlas.GetSprite("default");
            }
            return null;
        }
        public static Sprite GetSprite(string tag, string atlas = "SpriteAtlasIcons")
        {
            if (Instance)
            {
                return Instance._GetSprite(tag, atlas);
            }
            return null;
        }
    }
}
