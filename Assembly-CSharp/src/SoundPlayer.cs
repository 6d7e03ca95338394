/*
 * Plays a clip loaded from Resources at "sounds/<soundName>" on this object's AudioSource. Looping
 * sounds are set as the source clip and started with Play; other sounds use PlayOneShot. Play and
 * Pause do nothing if the clip is missing or not yet loaded.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
    public string soundName = "";
    public bool isLoop = false;

    AudioClip sound;
    AudioSource audio_source;

    void Start()
    {
        sound = (AudioClip)Resources.Load("sounds/" + soundName);
        audio_source = GetComponent<AudioSource>();
        audio_source.loop = isLoop;
        if (isLoop)
        {
            audio_source.clip = sound;
        }
    }

    public void Play()
    {
        // A missing resource leaves sound null, so Play and Pause then do nothing.
        if (sound && (sound.loadState == AudioDataLoadState.Loaded))
        {
            // While the source reports playing, a new Play call is ignored instead of restarting
            // or layering the sound.
            if (audio_source.isPlaying)//当 前播放
            {

            }
            else//当前未播放
            {
                if (isLoop)
                {
                    audio_source.Play();
                }
                else
                {
                    audio_source.PlayOneShot(sound);
                }
            }
        }
    }

    public void Pause()
    {
        if (sound && (sound.loadState == AudioDataLoadState.Loaded))
        {
            if (audio_source.isPlaying)
            {
                audio_source.Pause();
            }
        }
    }
}
