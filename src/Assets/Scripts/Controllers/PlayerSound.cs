/*
 * Plays and pauses one player's sounds through AudioSourceContainer components found on named
 * children of a "Sound" object under this GameObject. InitPlayerSound looks up ten such children
 * and caches their containers in fields. PlaySound sends a clip name to one cached container
 * chosen by the CmdPlayer value, and SetPause forwards to all of them. SetMaster and SetPitchValue
 * act only through the body container's AudioSource and its mixer. InitPlayerSound has to run
 * before any other method, because the others use the cached fields directly.
 */
using UnityEngine;

public class PlayerSound : MonoBehaviour
{
    /// <summary>
    /// Child named "Sound", found by a recursive search under this GameObject. If it is null,
    /// InitPlayerSound assigns none of the container fields.
    /// </summary>
    private GameObject rootSound;

    /// <summary>
    /// One container per named child of rootSound. A field stays null when its child is not found.
    /// The same fields serve either player; only isPlayerOne differs.
    /// </summary>
    private AudioSourceContainer playerOneBodySource;
    private AudioSourceContainer playerOnePwASource;
    private AudioSourceContainer playerOnePwASourceCon;
    private AudioSourceContainer playerOnePWJSource;
    private AudioSourceContainer playerOnePWPSource;
    private AudioSourceContainer playerOnePWUpInvincibility;
    private AudioSourceContainer playerOnePWUpInvincibilityActivate;
    private AudioSourceContainer playerOnePWShield;
    private AudioSourceContainer playerOnePWUI;
    private AudioSourceContainer playerOneEffectSound;

    /// <summary>
    /// Picks the mixer parameter ("pitchP1" or "pitchP2") written by SetPitchValue. It stays true
    /// until InitPlayerSound overwrites it.
    /// </summary>
    private bool isPlayerOne = true;

    /// <summary>
    /// Stores the player flag, then searches rootSound for each named child in turn and takes its
    /// AudioSourceContainer. The local variable is reused for every lookup, and each assignment is
    /// guarded by Unity's bool conversion, so a child that is missing leaves its field as it was.
    /// </summary>
    public void InitPlayerSound(bool isPlayerOne)
    {
        this.isPlayerOne = isPlayerOne;
        rootSound = HelperGO.GetGOByNameRecursivlyFromParent("Sound", gameObject);
        if (rootSound != null)
        {
            GameObject soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("BodySound", rootSound);
            if (soundPlayerOne)
            {
                playerOneBodySource = soundPlayerOne.GetComponent<AudioSourceContainer>();

            }

            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWASound", rootSound);
            if (soundPlayerOne)
            {
                playerOnePwASource = soundPlayerOne.GetComponent<AudioSourceContainer>();

            }

            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWASoundCon", rootSound);
            if (soundPlayerOne)
            {
                playerOnePwASourceCon = soundPlayerOne.GetComponent<AudioSourceContainer>();

            }

            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWJSound", rootSound);
            if (soundPlayerOne)
            {
                playerOnePWJSource = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }

            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWPSound", rootSound);
            if (soundPlayerOne)
            {
                playerOnePWPSource = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }

            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWUpInvincibility", rootSound);
            if (soundPlayerOne)
            {
                playerOnePWUpInvincibility = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }
            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWUpInvincibilityActivate", rootSound);
            if (soundPlayerOne)
            {
                playerOnePWUpInvincibilityActivate = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }
            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWShield", rootSound);
            if (soundPlayerOne)
            {
                playerOnePWShield = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }
            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("PWUI", rootSound);
            if (soundPlayerOne)
            {
                playerOnePWUI = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }
            soundPlayerOne = HelperGO.GetGOByNameRecursivlyFromParent("EffectSound", rootSound);
            if (soundPlayerOne)
            {
                playerOneEffectSound = soundPlayerOne.GetComponent<AudioSourceContainer>();
            }
        }
    }

    /// <summary>
    /// Only the body source's AudioSource is routed to the group; the other containers keep
    /// whatever output they already have.
    /// </summary>
    public void SetMaster(UnityEngine.Audio.AudioMixerGroup mixerGroup)
    {
        AudioSource audio = playerOneBodySource.GetComponent<AudioSource>();
        audio.outputAudioMixerGroup = mixerGroup;
    }

    /// <summary>
    /// Sets an exposed parameter on the mixer that owns the body source's output group, so every
    /// source routed through that mixer is affected. The body source needs an output group (from
    /// SetMaster or from the scene), or audioMixer cannot be reached.
    /// </summary>
    public void SetPitchValue(float value)
    {
        AudioSource audio = playerOneBodySource.GetComponent<AudioSource>();
        audio.outputAudioMixerGroup.audioMixer.SetFloat(isPlayerOne ? "pitchP1" : "pitchP2", value);
    }

    /// <summary>
    /// Sends the clip to one container at volume 1. isloop is passed on only for PwA, PwASoundCon
    /// and PwUpInvincibility; the other cases pass false. A CmdPlayer value that is not listed
    /// plays nothing.
    /// </summary>
    public void PlaySound(CmdPlayer cmdPlayer, string sound, bool isStop = true, bool isloop = false)
    {
        switch (cmdPlayer)
        {
            case CmdPlayer.PlayBodySound:
                playerOneBodySource.PlayAudioSource(sound, isStop, 1f, false);
                break;
            case CmdPlayer.PlayPwASound:
                playerOnePwASource.PlayAudioSource(sound, isStop, 1f, isloop);
                break;
            case CmdPlayer.PlayPwASoundCon:
                playerOnePwASourceCon.PlayAudioSource(sound, isStop, 1f, isloop);
                break;
            case CmdPlayer.PlayPwJSound:
                playerOnePWJSource.PlayAudioSource(sound, isStop, 1f, false);
                break;
            case CmdPlayer.PlayPwPSound:
                playerOnePWPSource.PlayAudioSource(sound, isStop, 1f, false);
                break;
            case CmdPlayer.PlayPwUpInvincibility:
                playerOnePWUpInvincibility.PlayAudioSource(sound, isStop, 1f, isloop);
                break;
            case CmdPlayer.PlayPwUpInvincibilityActivate:
                playerOnePWUpInvincibilityActivate.PlayAudioSource(sound, isStop, 1f, false);
                break;
            case CmdPlayer.PlayPWShield:
                playerOnePWShield.PlayAudioSource(sound, isStop, 1f, false);
                break;
            case CmdPlayer.PlayPWUI:
                playerOnePWUI.PlayAudioSource(sound, isStop, 1f, false);
                break;
            case CmdPlayer.PlayEffectSound:
                playerOneEffectSound.PlayAudioSource(sound, isStop, 1f, false);
                break;
        }
    }

    /// <summary>
    /// Forwards the pause flag to all ten containers, so each of them must have been found by
    /// InitPlayerSound.
    /// </summary>
    public void SetPause(bool enable)
    {
        playerOneBodySource.SetPause(enable);
        playerOnePwASource.SetPause(enable);
        playerOnePwASourceCon.SetPause(enable);
        playerOnePWJSource.SetPause(enable);
        playerOnePWPSource.SetPause(enable);
        playerOnePWUpInvincibility.SetPause(enable);
        playerOnePWUpInvincibilityActivate.SetPause(enable);
        playerOnePWShield.SetPause(enable);
        playerOnePWUI.SetPause(enable);
        playerOneEffectSound.SetPause(enable);
    }
}
