/*
 * Plays clips picked by name from an inspector list on the object's AudioSource, which Awake or
 * Init fetches before any playback. A call either restarts the source on the clip or plays it as a
 * one-shot over the current sound.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceContainer : MonoBehaviour
{
    public List<AudioClip> audioClips = new List<AudioClip>();

    private AudioSource audioSource;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public AudioClip GetAudioClip(string nameAudioClip)
    {
        // Returns the first clip whose name matches exactly, or null if none does.
        return audioClips.Find(clip => clip.name == nameAudioClip);
    }

    /// isStop : coupe le son en cours, sinon le son se joue par dessus
    public void PlayAudioSource(string nameAudioClip, bool isStop = true, float pitch = 1f, bool isLoop = false)
    {
        AudioClip audioClip = GetAudioClip(nameAudioClip);
        audioSource.pitch = pitch;
        // Looping forces this path even when isStop is false, because only the source's own clip
        // can loop.
        if (isStop || isLoop)
        {
            audioSource.Stop();
            audioSource.clip = audioClip;
            audioSource.loop = isLoop;
            audioSource.Play();
        }
        else
        {
            audioSource.PlayOneShot(audioClip);
        }
    }

    public void PlayAudioSourceSingle(string nameAudioClip)
    {
        audioSource.PlayOneShot(GetAudioClip(nameAudioClip));
    }

    public void SetPause(bool pause)
    {
        if (pause)
        {
            audioSource.Pause();
        }
        else
        {
            audioSource.UnPause();
        }
    }
}
