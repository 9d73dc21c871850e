/*
 * Plays named clips loaded from Resources and caches each one by path, so every path is loaded
 * once. Awake preloads the button sound. Playback is skipped when the user's Sound setting is off,
 * though the clip is still loaded and cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundMng : MonoBehaviour {
    
    Dictionary<string, AudioClip> mAudioDic = new Dictionary<string, AudioClip>();

    public static void Play(string name) {
        InstanceMng.instance.soundMng.PlaySound(name);
    }

    void Awake() {
        GetRes("audio/sound/button");
    }

    void PlaySound(string name) {
        AudioClip clip = GetRes(name);
        if (InstanceMng.instance.userCfg.Sound) {
            audio.PlayOneShot(clip);
        }
    }

    AudioClip GetRes(string name) {
        AudioClip clip = null;
        if (!mAudioDic.TryGetValue(name, out clip)) {
            clip = Resources.Load(name) as AudioClip;
            mAudioDic[name] = clip;
        }
        return clip;
    }
}
