/*
 * Keeps a single audio player that persists across scene loads. The first instance registers
 * itself in inst, and any later copy destroys itself. Sound effects are looked up by name and
 * played as one-shots when Settings allow it. Looping background music is started on demand and
 * faded out before it stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviourEx
{
    public AudioClip gameOverClip, tileSetClip, wooshClip, bgmClip;

    public static AudioManager inst;
    Dictionary<string, AudioClip> dic;

    void Awake()
    {
        // A second AudioManager, such as one from reloading a scene that contains it, is removed
        // so that inst stays the only player.
        if (inst != null) {
            Destroy(gameObject);
        } else {
            inst = this;
            DontDestroyOnLoad(gameObject);
            dic = new Dictionary<string, AudioClip>();

            dic.Add("tileSetClip", tileSetClip);
            dic.Add("wooshClip", wooshClip);
            dic.Add("gameOverClip", gameOverClip);
        }
    }

    public void EnsureMusicIsPlaying()
    {
        if (!audio.isPlaying)
        {
            audio.clip = bgmClip;
            audio.loop = true;
            audio.Play();
            audio.volume = Settings.GetVal<float>("MusicVolume");
        }
    }

    void DEPR_OnApplicationFocus(bool focused)
    {
        if (!focused) {
            StopMusic();
        } else {
            if (Settings.MusicEnabled) {
                EnsureMusicIsPlaying();
            }
        }
    }

    public void StopMusic()
    {
        if (audio.isPlaying)
        {
            // Fades the volume to 0, then iTween calls OffDaSound by name. OffDaSound stops
            // playback and restores the volume from Settings, so the next start is not silent.
            iTween.AudioTo(gameObject, iTween.Hash("volume", 0, "oncomplete", "OffDaSound"));
        }
    }

    void OffDaSound()
    {
        audio.Stop();
        audio.volume = Settings.GetVal<float>("MusicVolume");
    }

    public void PlayAudio(string clipName)
    {
        if (!Settings.SoundsEnabled) return;

        // The indexer throws KeyNotFoundException for an unknown name, so only the three names
        // added in Awake work.
        var clip = dic[clipName];
        
        if (clip == null) {
            Debug.LogError("Clip is null: " + clipName);
        }
        
        audio.PlayOneShot(clip);
    }

    public void PlayAudio(string clipName, float delay)
    {
        if (!Settings.SoundsEnabled) return;

        var clip = dic[clipName];

        if (clip == null)
        {
            Debug.LogError("Clip is null: " + clipName);
        }

        // A one-shot after the delay, so the music's clip and loop are left alone.
        ExecuteAfter(delay, () => audio.PlayOneShot(clip));
    }
}
