/*
 * Builds the audio hierarchy that a scene's SoundManager expects and returns that manager. Build
 * creates a Master mixer and fills a Music branch with one group per TypeMusic and a Sound Effect
 * branch with one object per TypeSound. It adds the SoundManager only after both branches exist,
 * then assigns the manager's two mixers. Every audio source is made by Source, which routes it to
 * a mixer group and, when a name is given, attaches a clip made by Clip.
 */
using static GameTest;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

// The "RootSound" object of a scene: SoundManager, "Music" (one child per TypeMusic, Intro/Loop for the level and boss), "Sound Effect" (UI sources with their clips), the mixers.
public static class SoundTree
{
    /// <summary>
    /// Each effect's AudioSourceContainer gets one half-second clip per name here, in this order.
    /// </summary>
    public static readonly string[] Clips = { "Validated", "Selected", "save_launch", "rebirth", "game_over", "life_loose", "pause_opening", "pop_up_appear", "obtained", "pop_up_checkpoint_reach", "pop_up_reward", "win_boss_jingle" };

    public static SoundManager Build(Transform parent = null)
    {
        GameObject root = new GameObject("RootSound");
        if (parent != null) root.transform.SetParent(parent);
        AudioMixer master = new AudioMixer { name = "Master" };
        master.SetFloat("musicVol", -80f);
        GameObject music = Child(root, "Music");
        foreach (SoundManager.TypeMusic tm in Enum.GetValues(typeof(SoundManager.TypeMusic)))
        {
            GameObject group = Child(music, tm.ToString());
            // Only Level and Boss get separate Intro and Loop children, and only the loop child
            // loops; any other music type gets one looping source on its own group object.
            if (tm == SoundManager.TypeMusic.Level || tm == SoundManager.TypeMusic.Boss)
            {
                Source(Child(group, SoundManager.INTRO), master, "Music", tm + "_intro");
                Source(Child(group, SoundManager.LOOP), master, "Music", tm + "_loop").loop = true;
            }
            else Source(group, master, "Music", tm.ToString()).loop = true;
        }
        GameObject effects = Child(root, "Sound Effect");
        foreach (SoundManager.TypeSound ts in Enum.GetValues(typeof(SoundManager.TypeSound)))
        {
            GameObject go = Child(effects, ts.ToString());
            Source(go, master, "SFX", null);
            go.AddComponent<AudioSourceContainer>().audioClips = Clips.Select(c => Clip(c, 0.5f)).ToList();
        }
        // The manager is added last, so the Music and Sound Effect children already exist when it
        // is attached.
        SoundManager manager = root.AddComponent<SoundManager>();
        manager.master = master;
        manager.master2 = new AudioMixer { name = "MasterPlayer2" };
        return manager;
    }

    /// <summary>
    /// The sample count is seconds times 44100, mono at 44.1 kHz, so 0.5 s gives 22050 samples and
    /// 2 s gives 88200.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

    static AudioSource Source(GameObject go, AudioMixer mixer, string group, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        // Takes the first matching group, so the mixer must return at least one match for "Music"
        // and for "SFX".
        source.outputAudioMixerGroup = mixer.FindMatchingGroups(group)[0];
        // Effect sources pass null and stay without a clip; their clips live in the container
        // instead.
        if (clip != null) source.clip = Clip(clip, 2f);
        return source;
    }
}
