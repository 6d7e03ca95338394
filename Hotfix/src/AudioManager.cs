/*
 * Plays game audio from the config_audio table through one scene object. Table entries flagged
 * isShot play as one-off clips at the main camera's position, and the rest replace the clip on a
 * single looping music source. Static entry points forward to the singleton Instance and do
 * nothing while it is absent. A mute flag cached from PlayerPrefs gates both paths, and Start
 * loads clips for the ids in commonlyUsedAudioTabIds once. The name of the current track is kept
 * so that requesting it again does not restart it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class AudioManager : InstanceMonoBase<AudioManager>
    {
        private const string AudioPlayerPrefsKey = "IsAudioOpened";

        /// <summary>
        /// -1 means the flag has not been read from PlayerPrefs yet. After the first get it holds 0
        /// or 1, and a missing key reads as 1, so audio starts enabled.
        /// </summary>
        private static int audioOpenedStatus = -1;
        public static bool IsAudioOpened
        {
            get
            {
                if (audioOpenedStatus < 0)
                {
                    audioOpenedStatus = PlayerPrefs.GetInt(AudioPlayerPrefsKey, 1);
                }

                if (audioOpenedStatus != 1)
                    return false;

                return true;
            }
            set
            {
                // Updates the cache and storage together, so later gets skip PlayerPrefs. Music
                // that is already playing keeps playing, because only later play requests check
                // the flag.
                audioOpenedStatus = value ? 1 : 0;
                PlayerPrefs.SetInt(AudioPlayerPrefsKey, audioOpenedStatus);
            }
        }

        /// <summary>
        /// Start runs later, before the component's first Update, not inside this call. Until then
        /// the music source and preloaded clips do not exist.
        /// </summary>
        public static AudioManager Initialize()
        {
            var go = new GameObject() { name = "AudioManager" };
            return go.AddComponent<AudioManager>();
        }
        private const uint defaultMusic = 1;

        private AudioSource musicAudioSource;
        private static uint[] commonlyUsedAudioTabIds = { 2 };
        private static Dictionary<uint, CommonlyUsed> commonlyUseds = new Dictionary<uint, CommonlyUsed>();

        private void Start()
        {
            musicAudioSource = this.gameObject.AddComponent<AudioSource>();
            musicAudioSource.loop = true;

            // Each preloaded clip is stored under the same id that PlayOneShot later matches
            // against tab.id.
            for (int i = 0; i < commonlyUsedAudioTabIds.Length; i++)
            {
                var commonlyUsed = new CommonlyUsed() { audioId = commonlyUsedAudioTabIds[i] };
                commonlyUsed.Initialize();
                commonlyUseds.Add(commonlyUsedAudioTabIds[i], commonlyUsed);
            }

            //默认播放音乐
            AutoPlay(defaultMusic);
        }
        public class CommonlyUsed
        {
            public uint audioId;
            public AudioClip clip;

            public void Initialize()
            {
                if (clip == null)
                {
                    // Table ids are 1-based: id 2 reads Tabs[1].
                    var tab = Hotfix.TABLES.config_audio.Tabs[audioId - 1];
                    clip = ResourcesMgr.LoadPrefabWithInstance_Audio<AudioClip>(tab.audio, true, false);
                }
            }
        }

        private void PlayOneShot(Hotfix.TABLES.config_audio tab)
        {
            if (!IsAudioOpened)
            {
                return;
            }
            UnityEngine.AudioClip clip = null;
            // Preloaded clips are reused, and any other shot is loaded on every call.
            if (commonlyUseds.TryGetValue(tab.id, out CommonlyUsed commonlyUsed))
            {
                clip = commonlyUsed.clip;
            }
            else
            {
                clip = ResourcesMgr.LoadPrefabWithInstance_Audio<AudioClip>(tab.audio, true, false);
            }
            if (clip)
                AudioSource.PlayClipAtPoint(clip, CameraController.mainCam.transform.position, tab.volume);
        }

        private string currPlayMusicName;
        private void PlayMusic(Hotfix.TABLES.config_audio tab)
        {
            if (!IsAudioOpened)
            {
                return;
            }
            // Comparing by asset name makes a repeat request for the current track a no-op, so the
            // track does not restart from the beginning.
            if (tab.audio == currPlayMusicName)
            {
                return;
            }
            var clip = ResourcesMgr.LoadPrefabWithInstance_Audio<AudioClip>(tab.audio, false, false);
            if (clip)
            {
                if (musicAudioSource.isPlaying)
                {
                    musicAudioSource.Stop();
                }

                musicAudioSource.clip = clip;
                musicAudioSource.volume = tab.volume;
                musicAudioSource.Play();

                // The name is recorded only after a clip loaded, so a failed load leaves the
                // previous name and track in place.
                currPlayMusicName = tab.audio;
            }
        }
        private void AutoPlay(uint id)
        {
            var tab = Hotfix.TABLES.config_audio.Tabs[id - 1];
            if (tab.isShot)
                PlayOneShot(tab);
            else
                PlayMusic(tab);
        }

        public static void PlayDefaultMusic()
        {
            Play(defaultMusic);
        }
        public static void Play(uint tabid)
        {
            if (Instance)
            {
                Instance.AutoPlay(tabid);
            }
        }

        public static float MusicLength
        {
            get
            {
                // Reports the assigned clip's length in seconds even when it is stopped, and 0
                // when there is no instance or no clip.
                if (Instance && Instance.musicAudioSource.clip)
                    return Instance.musicAudioSource.clip.length;
                return 0;
            }
        }
        public static void StopMusic()
        {
            if (Instance && Instance.musicAudioSource && Instance.musicAudioSource.isPlaying)
            {
                Instance.musicAudioSource.Stop();
                // Clearing the name lets PlayMusic start the same track again.
                Instance.currPlayMusicName = null;
            }
        }
    }
}
