/*
 * Plays grouped music and UI sound sources found among this object's children, and moves the music
 * mixer's "musicVol" between a floor (MIN_MASTER) and a ceiling (MAX_MASTER). InitSoundManager
 * fills two dictionaries keyed by TypeMusic and TypeSound, and the other methods look tracks up
 * there. A track change runs as two per-frame steps polled by Update: FadeIn lowers the volume to
 * the floor and then swaps tracks, and FadeOut raises it back to the ceiling.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// These are the names the intro and loop sources of a two-part track must carry.
    /// </summary>
    public const string INTRO = "Intro";
    public const string LOOP = "Loop";

    /// <summary>
    /// Ceilings for music and effects at setting 5; the Change methods shift them by 3 per step.
    /// </summary>
    public const float MAX_BASE_MASTER = -20f;
    public const float MAX_BASE_MASTER_SOUND = -5f;
    public const float TRESHOLD = 3f;

    public enum TypeMusic
    {
        Level,
        Merchant,
        SecretRoom,
        MainTheme,
        Logo,
        Boss,
        FreeMode,
        Campaign
    }
    public enum TypeSound
    {
        UIButton,
        UIPopUp,
        UIPlayer
    }

    public float MIN_MASTER = -60f;
    /// <summary>
    /// The static ceiling is shared by all instances and rewritten by ChangeMaxMusic.
    /// </summary>
    public static float MAX_MASTER = -20f;

    public AudioMixer master;
    public AudioMixer master2;

    /// <summary>
    /// Units per unscaled second: at 10, going from -20 to -60 takes four seconds, even when the
    /// time scale is 0.
    /// </summary>
    [Range(2, 10)]
    private float speedFade = 10f;

    GameObject rootMusic;
    GameObject rootSoundEffect;

    /// <summary>
    /// A type whose child object was not found has no key, and every lookup checks for the key
    /// first.
    /// </summary>
    private Dictionary<TypeMusic, List<AudioSource>> dicoMusics = new Dictionary<TypeMusic, List<AudioSource>>();
    private Dictionary<TypeSound, List<AudioSource>> dicoSoundEffect = new Dictionary<TypeSound, List<AudioSource>>();

    /// <summary>
    /// TypeMusic values stored as ints; -1 means none.
    /// </summary>
    int currentPlayedmusic = -1;
    int currentTargetMusic = -1;

    /// <summary>
    /// Setting either to null cancels that fade; each start method clears the other, so only one
    /// fade runs at a time.
    /// </summary>
    SoundEvent FadeInEvent = null;
    SoundEvent FadeOutEvent = null;

    float saveSoundlevel = 0;

    void Start()
    {
        InitSoundManager();
    }

    /// <summary>
    /// Runs only while rootMusic is null; for each enum value it collects the AudioSources on the
    /// object of that name and its children.
    /// </summary>
    public void InitSoundManager()
    {
        if (rootMusic == null)
        {
            rootMusic = HelperGO.GetGOByNameRecursivlyFromParent("Music", gameObject);
            if (rootMusic != null)
            {
                TypeMusic[] typeMusics = (TypeMusic[])TypeMusic.GetValues(typeof(TypeMusic));
                foreach (TypeMusic tm in typeMusics)
                {
                    GameObject goMusic = HelperGO.GetGOByNameRecursivlyFromParent(tm.ToString(), rootMusic);
                    if (goMusic != null)
                    {
                        dicoMusics.Add(tm, goMusic.GetComponentsInChildren<AudioSource>().ToList());
                    }
                }
            }

            rootSoundEffect = HelperGO.GetGOByNameRecursivlyFromParent("Sound Effect", gameObject);
            if (rootSoundEffect != null)
            {
                TypeSound[] typeSounds = (TypeSound[])TypeSound.GetValues(typeof(TypeSound));
                foreach (TypeSound tm in typeSounds)
                {
                    GameObject goSound = HelperGO.GetGOByNameRecursivlyFromParent(tm.ToString(), rootSoundEffect);
                    if (goSound != null)
                    {
                        dicoSoundEffect.Add(tm, goSound.GetComponentsInChildren<AudioSource>().ToList());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the type has no object or its object has no source.
    /// </summary>
    public AudioSource GetUIButtonSouce(TypeSound typeSound)
    {
        if (dicoSoundEffect.ContainsKey(typeSound) && dicoSoundEffect[typeSound].Count > 0)
        {
            return dicoSoundEffect[typeSound][0];
        }
        return null;
    }

    /// <summary>
    /// With nothing playing, it starts the track and raises the volume. Otherwise it records the
    /// track as the target and starts the fade-down, and EndFadeIn calls back here once the old
    /// track stops. Example: Level is playing and Boss is asked for, so the volume falls to -60,
    /// Level stops, and Boss starts and climbs to MAX_MASTER.
    /// </summary>
    public void PlayMusic(TypeMusic typeMusic, float speedFade = 10)
    {
        this.speedFade = speedFade;
        if (currentPlayedmusic == -1)
        {
            if (dicoMusics.ContainsKey(typeMusic))
            {
                // More than one source means intro plus loop, found by name; the loop is delayed
                // by the intro's length so that it follows on.
                if (dicoMusics[typeMusic].Count > 1)
                {
                    AudioSource intro = dicoMusics[typeMusic].Find(a => a.name==INTRO);
                    intro.Play();

                    AudioSource loop = dicoMusics[typeMusic].Find(a => a.name == LOOP);
                    loop.PlayDelayed(intro.clip.length);
                }
                else
                {
                    dicoMusics[typeMusic][0].Play();
                }

                float out_value = 0f;
                master.GetFloat("musicVol", out out_value);
                if (out_value < MAX_MASTER)
                {
                    StartFadeOut();
                }
                currentPlayedmusic = (int)typeMusic;
            }
        }
        else
        {
            StartFadeIn(typeMusic);
        }
    }

    /// <summary>
    /// Cuts instead of crossfading: it drops to the floor, cancels a pending fade-down and its
    /// target, stops the current track, then starts the new one with a full rise.
    /// </summary>
    public void PlayMusicAndStop(TypeMusic typeMusic, float speedFade = 10)
    {
        this.speedFade = speedFade;
        master.SetFloat("musicVol", MIN_MASTER);
        if (currentPlayedmusic != -1)
        {
            FadeInEvent = null;
            StopMusic((TypeMusic)currentPlayedmusic);
            currentPlayedmusic = -1;
        }

        if (dicoMusics.ContainsKey(typeMusic))
        {
            if (dicoMusics[typeMusic].Count > 1)
            {
                AudioSource intro = dicoMusics[typeMusic].Find(a => a.name == INTRO);
                intro.Play();

                AudioSource loop = dicoMusics[typeMusic].Find(a => a.name == LOOP);
                loop.PlayDelayed(intro.clip.length);
            }
            else
            {
                dicoMusics[typeMusic][0].Play();
            }

            StartFadeOut();
            currentPlayedmusic = (int)typeMusic;
        }
        else
        {
            Debug.LogError("Music Not FOUNDED : " + typeMusic);
        }
    }

    /// <summary>
    /// Clearing FadeInEvent keeps a pending fade-down from starting its target afterwards.
    /// </summary>
    public void StopCurrentMusic(float speedFade = 10)
    {
        master.SetFloat("musicVol", MIN_MASTER);
        this.speedFade = speedFade;
        if (currentPlayedmusic != -1)
        {
            FadeInEvent = null;
            StopMusic((TypeMusic)currentPlayedmusic);
            currentPlayedmusic = -1;
        }
    }

    /// <summary>
    /// Saves the level on every call, then applies the argument capped at the ceiling; with the
    /// default ceiling, -10 becomes -20. After two calls, a restore returns to the level the first
    /// call set.
    /// </summary>
    public void SetMusicSound(int volumeMaster)
    {
        if (master != null)
        {
            master.GetFloat("musicVol", out saveSoundlevel);
            if (volumeMaster > MAX_MASTER)
            {
                volumeMaster = (int)MAX_MASTER;
            }
            master.SetFloat("musicVol", volumeMaster);
        }
    }

    /// <summary>
    /// Without an earlier SetMusicSound, this writes 0.
    /// </summary>
    public void RestoreMusicSound()
    {
        if (master != null)
        {
            master.SetFloat("musicVol", saveSoundlevel);
            saveSoundlevel = 0;
        }
    }

    public void StopMusic(TypeMusic typeMusic)
    {
        if (dicoMusics.ContainsKey(typeMusic))
        {
            foreach (AudioSource au in dicoMusics[typeMusic])
            {
                au.Stop();
            }
        }
    }

    /// <summary>
    /// A fade-down with no target: when the floor is reached, EndFadeIn stops the track and starts
    /// nothing. A running fade-down is replaced and a running rise is cancelled.
    /// </summary>
    public void StartFadeIn(float speedFade = 10f)
    {
        this.speedFade = speedFade;
        FadeInEvent = null;
        if (FadeInEvent == null)
        {
            currentTargetMusic = -1;

            FadeInEvent = new SoundEvent(FadeIn);
            if (FadeOutEvent != null)
            {
                FadeOutEvent = null;
                Debug.LogError("Ask Fade In and FadeOutEvent Already process !");
            }
        }
        else
        {
            Debug.LogWarning("Already fade in process : " + currentTargetMusic + " ");
        }
    }

    /// <summary>
    /// A null clip logs a warning and keeps the old one; an unknown type is skipped silently.
    /// </summary>
    public void SetLevelMusic(TypeMusic type, AudioClip audioClip1, AudioClip audioClip2)
    {
        if (audioClip1 != null)
        {
            if (dicoMusics.ContainsKey(type))
            {
                AudioSource intro = dicoMusics[type].Find(a => a.name == INTRO);
                intro.clip = audioClip1;
            }
        }
        else
        {
            Debug.LogWarning("[SetLevelMusic] Intro level music is null !! type : " + type);
        }
        if (audioClip2 != null)
        {
            if (dicoMusics.ContainsKey(type))
            {
                AudioSource loop = dicoMusics[type].Find(a => a.name == LOOP);
                loop.clip = audioClip2;
                loop.loop = true;
            }
        }
        else
        {
            Debug.LogWarning("[SetLevelMusic] Loop level music is null !! type : " + type);
        }
    }

    /// <summary>
    /// While a fade-down is running, the request is refused with an error, so the earlier target
    /// wins.
    /// </summary>
    private void StartFadeIn(TypeMusic typeMusic)
    {
        if(FadeInEvent == null)
        {
            currentTargetMusic = (int)typeMusic;

            FadeInEvent = new SoundEvent(FadeIn);
            if(FadeOutEvent!=null)
            {
                FadeOutEvent = null;
                Debug.LogError("Ask Fade In and FadeOutEvent Already process !");
            }
        }
        else
        {
            Debug.LogError("Already fade in process : " + currentTargetMusic + " ");
        }
    }

    /// <summary>
    /// The step is not clamped, so the last one can pass the floor (-59.9 minus 0.16 gives -60.06);
    /// the next frame then ends the fade.
    /// </summary>
    private void FadeIn()
    {
        float out_value = 0f;
        master.GetFloat("musicVol", out out_value);

        if (out_value > MIN_MASTER)
        {
            master.SetFloat("musicVol", out_value - Time.unscaledDeltaTime * speedFade);
        }
        else
        {
            EndFadeIn();
        }
    }

    /// <summary>
    /// currentPlayedmusic must be -1 before PlayMusic runs, or PlayMusic would start another
    /// fade-down instead of the target. With nothing playing, the -1 cast has no key and StopMusic
    /// does nothing.
    /// </summary>
    private void EndFadeIn()
    {
        // Remove fadein event 
        FadeInEvent = null;
        StopMusic((TypeMusic)currentPlayedmusic);
        currentPlayedmusic = -1;
        if (currentTargetMusic!=-1)
        {
            PlayMusic((TypeMusic)currentTargetMusic, speedFade);
        }
    }

    /// <summary>
    /// A running rise restarts from the present level; a running fade-down is cancelled.
    /// </summary>
    private void StartFadeOut()
    {
        if(FadeOutEvent!=null)
        {
            FadeOutEvent = null;
        }
        if(FadeOutEvent==null)
        {

            FadeOutEvent = new SoundEvent(FadeOut);
            if(FadeInEvent!=null)
            {
                FadeInEvent = null;
                Debug.LogError("Ask Fade Out or FadeInEvent Already process !");
            }
        }
        else
        {
            Debug.LogError("Already fade out process : " + currentTargetMusic + " ");
        }
    }

    /// <summary>
    /// At speed 10, starting from -20.5 with a 0.1 s frame, -19.5 is capped to -20 and the next
    /// frame ends the fade. The else branch also pulls the level down to a ceiling lowered by
    /// ChangeMaxMusic.
    /// </summary>
    private void FadeOut()
    {
        float out_value = 0f;
        master.GetFloat("musicVol", out out_value);

        if (out_value < MAX_MASTER)
        {
            float newValue = out_value + Time.unscaledDeltaTime * speedFade;
            if (newValue > MAX_MASTER)
            {
                newValue = MAX_MASTER;
            }
            master.SetFloat("musicVol", newValue);
        }
        else
        {
            master.GetFloat("musicVol", out out_value);
            if (out_value > MAX_MASTER)
            {
                master.SetFloat("musicVol", MAX_MASTER);
            }
            EndFadeOut();
        }
    }

    private void EndFadeOut()
    {
        FadeOutEvent = null;
    }

    /// <summary>
    /// When the fade-down ends, the PlayMusic it triggers sets FadeOutEvent, so the first rise step
    /// runs in the same frame.
    /// </summary>
    private void Update()
    {
        if (FadeInEvent != null)
        {
            FadeInEvent();
        }
        if (FadeOutEvent != null)
        {
            FadeOutEvent();
        }
    }

    /// <summary>
    /// All branches reduce to -5 + 3 * (currentValue - 5): 5 gives -5, 8 gives 4 and 3 gives -11,
    /// while 0 is forced to -55 instead of -20. No range is enforced.
    /// </summary>
    public void ChangeMaxSound(int currentValue)
    { 
        float difValue = 0;
        if (currentValue > 5)
        {
            difValue = 3 * (currentValue-5);
        }
        else if (currentValue == 5)
        {
            difValue = 0;
        }
        else
        {
            difValue = -3 * (5 - currentValue);
        }

        float value = MAX_BASE_MASTER_SOUND + difValue;
        if (currentValue == 0)
        {
            value = -55f;
        }

        master.SetFloat("sfxVol", value);
        if (master2!=null)
        {
            master2.SetFloat("sfxVol", value);
        }
    }

    /// <summary>
    /// The same mapping around -20: 7 gives -14, 10 gives -5, and 0 is forced to -58. Without
    /// updateMasterValue, musicVol keeps its level until something else sets it.
    /// </summary>
    public void ChangeMaxMusic(int currentValue, bool updateMasterValue)
    {
        float difValue = 0;
        if (currentValue > 5)
        {
            difValue = 3 * (currentValue - 5);
        }
        else if (currentValue == 5)
        {
            difValue = 0;
        }
        else
        {
            difValue = -3 * (5 - currentValue);
        }

        MAX_MASTER = MAX_BASE_MASTER + difValue;
        if (currentValue == 0)
        {
            MAX_MASTER = -58f;
        }

        if (updateMasterValue)
        {
            master.SetFloat("musicVol", MAX_MASTER);
        }
    }
}

/// <summary>
/// The callback type of the per-frame fade steps.
/// </summary>
internal delegate void SoundEvent();
