/*
 * Tests the SoundManager's music fades, mixer volumes, UI sound routing and distance-based volume.
 * Started builds the sound tree and resets the static music setting. Src finds a music AudioSource
 * by its path under Music, and Vol reads an exposed mixer parameter. Fades advance only as frames
 * run, so each test checks volumes and playing sources after set frame counts.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SoundTests : GameTest
{
    static AudioSource Src(SoundManager sound, string path) { return sound.transform.Find("Music/" + path).GetComponent<AudioSource>(); }

    static float Vol(AudioMixer mixer, string name) { float v; mixer.GetFloat(name, out v); return v; }

    static SoundManager Started()
    {
        SoundManager sound = SoundTree.Build();
        sound.ChangeMaxMusic(5, false); // the main menu's default setting; the value is static and outlives a test
        Frames(1);
        return sound;
    }

    [Fact]
    public void LevelMusicPlaysIntroThenLoopAndFadesUp()
    {
        SoundManager sound = Started();
        AudioClip intro = SoundTree.Clip("intro", 3f), loop = SoundTree.Clip("loop", 10f);
        // The intro plays first, and the loop is scheduled to start after it, with a playDelay
        // equal to the 3-second intro clip.
        sound.SetLevelMusic(SoundManager.TypeMusic.Level, intro, loop);
        sound.PlayMusicAndStop(SoundManager.TypeMusic.Level, 30);

        AudioSource introSource = Src(sound, "Level/Intro"), loopSource = Src(sound, "Level/Loop");
        Assert.True(introSource.isPlaying);
        Assert.Same(intro, introSource.clip);
        Assert.True(loopSource.isPlaying && loopSource.loop);
        Assert.Equal(3f, loopSource.playDelay, 3);
        // Music starts at MIN_MASTER, is partway up after 10 frames and reaches MAX_MASTER after
        // 90.
        Assert.Equal(sound.MIN_MASTER, Vol(sound.master, "musicVol"));
        Frames(10);
        Assert.InRange(Vol(sound.master, "musicVol"), sound.MIN_MASTER + 1f, SoundManager.MAX_MASTER - 1f);
        Frames(80);
        Assert.Equal(SoundManager.MAX_MASTER, Vol(sound.master, "musicVol"));
        AssertNoException();
    }

    [Fact]
    public void DoorFadeSilencesAndStopsMusicThenNextRoomFadesUp()
    {
        SoundManager sound = Started();
        sound.PlayMusicAndStop(SoundManager.TypeMusic.Level, 20);
        Frames(120);
        // StartFadeIn lowers the music. After 100 frames the intro still plays below full volume;
        // 110 frames later both level sources have stopped, at MIN_MASTER or lower.
        sound.StartFadeIn();
        Frames(100);
        Assert.True(Src(sound, "Level/Intro").isPlaying);
        Assert.InRange(Vol(sound.master, "musicVol"), sound.MIN_MASTER, SoundManager.MAX_MASTER - 1f);
        Frames(110);
        Assert.False(Src(sound, "Level/Intro").isPlaying || Src(sound, "Level/Loop").isPlaying);
        Assert.True(Vol(sound.master, "musicVol") <= sound.MIN_MASTER);

        // Music started after the stop fades back up to MAX_MASTER.
        sound.PlayMusicAndStop(SoundManager.TypeMusic.Merchant, 30);
        Assert.True(Src(sound, "Merchant").isPlaying);
        Frames(80);
        Assert.Equal(SoundManager.MAX_MASTER, Vol(sound.master, "musicVol"));
        AssertNoException();
    }

    [Fact]
    public void PlayMusicOverCurrentFadesItOutThenPlaysTheNext()
    {
        SoundManager sound = Started();
        sound.PlayMusic(SoundManager.TypeMusic.Logo, 50);
        Frames(70);
        Assert.Equal(SoundManager.MAX_MASTER, Vol(sound.master, "musicVol"));

        // A new PlayMusic first fades out what is playing: after 20 frames the logo music still
        // plays and the main theme has not started, and by 50 frames they have switched.
        sound.PlayMusic(SoundManager.TypeMusic.MainTheme, 50);
        Frames(20);
        Assert.True(Src(sound, "Logo").isPlaying);
        Assert.False(Src(sound, "MainTheme").isPlaying);
        Frames(30);
        Assert.False(Src(sound, "Logo").isPlaying);
        Assert.True(Src(sound, "MainTheme").isPlaying);
        Frames(50);
        Assert.Equal(SoundManager.MAX_MASTER, Vol(sound.master, "musicVol"));
        AssertNoException();
    }

    [Fact]
    public void VolumeSettingsRaiseMixerValuesAndPauseNeverGetsLouder()
    {
        SoundManager sound = Started();
        float[] sfx = new float[11], music = new float[11];
        for (int v = 0; v <= 10; v++)
        {
            // For settings 0 to 10, each step is louder. The sfx value is the same in both mixers,
            // and with true the music parameter is set to MAX_MASTER, which follows the setting:
            // setting 5 gives -5 sfx and -20 music, setting 10 gives 10 and -5.
            sound.ChangeMaxSound(v);
            sound.ChangeMaxMusic(v, true);
            sfx[v] = Vol(sound.master, "sfxVol");
            music[v] = Vol(sound.master, "musicVol");
            Assert.Equal(sfx[v], Vol(sound.master2, "sfxVol"));
            Assert.Equal(SoundManager.MAX_MASTER, music[v]);
            if (v > 0) Assert.True(sfx[v] > sfx[v - 1] && music[v] > music[v - 1], "setting " + v + " is not louder than " + (v - 1));
        }
        Assert.Equal(new[] { -5f, -20f, 10f, -5f }, new[] { sfx[5], music[5], sfx[10], music[10] });

        // With false the setting is stored, but the mixer keeps its current value.
        sound.ChangeMaxMusic(4, false);
        Assert.Equal(music[10], Vol(sound.master, "musicVol"));
        // A music level of -30 applies at setting 10, and RestoreMusicSound brings back the
        // setting's value; at setting 0 the same call leaves the music at setting 0's value.
        sound.SetMusicSound(-30);
        Assert.Equal(-30f, Vol(sound.master, "musicVol"));
        sound.RestoreMusicSound();
        Assert.Equal(music[10], Vol(sound.master, "musicVol"));
        sound.ChangeMaxMusic(0, true);
        sound.SetMusicSound(-30);
        Assert.Equal(music[0], Vol(sound.master, "musicVol"));
        // Puts the default setting back for later tests.
        sound.ChangeMaxMusic(5, false);
    }

    [Fact]
    public void UISoundsPlayThroughTheirAudioSourceContainer()
    {
        SoundManager sound = Started();
        GameObject buttonGo = new GameObject("Retry", typeof(Button), typeof(EventTrigger));
        // Select and Submit on the button each play their own clip as a one-shot on the UIButton
        // source.
        HelperUI.ConnectSound(buttonGo.GetComponent<Button>(), sound, SoundManager.TypeSound.UIButton, "Selected", EventTriggerType.Select);
        HelperUI.ConnectSound(buttonGo.GetComponent<Button>(), sound, SoundManager.TypeSound.UIButton, "Validated", EventTriggerType.Submit);
        AudioSource button = sound.GetUIButtonSouce(SoundManager.TypeSound.UIButton);
        buttonGo.GetComponent<EventTrigger>().OnSelect(null);
        Assert.Equal("Selected", button.lastOneShot.name);
        buttonGo.GetComponent<EventTrigger>().OnSubmit(null);
        Assert.Equal("Validated", button.lastOneShot.name);

        AudioSource popUp = sound.GetUIButtonSouce(SoundManager.TypeSound.UIPopUp);
        AudioSourceContainer container = popUp.GetComponent<AudioSourceContainer>();
        // Playing with looping at pitch 1.2 sets the source's clip itself; SetPause then pauses
        // and resumes it.
        container.PlayAudioSource("pause_opening", true, 1.2f, true);
        Assert.True(popUp.isPlaying && popUp.loop);
        Assert.Equal("pause_opening", popUp.clip.name);
        Assert.Equal(1.2f, popUp.pitch);
        container.SetPause(true);
        Assert.True(popUp.isPaused);
        container.SetPause(false);
        // With false, the jingle plays as a one-shot over the looping clip, which stays set; the
        // one-argument call replaces the clip and turns looping off.
        container.PlayAudioSource("win_boss_jingle", false);
        Assert.True(popUp.isPlaying);
        Assert.Equal("pause_opening", popUp.clip.name);
        Assert.Equal("win_boss_jingle", popUp.lastOneShot.name);
        container.PlayAudioSource("pop_up_appear");
        Assert.False(popUp.loop);
        Assert.Equal("pop_up_appear", popUp.clip.name);
        AssertNoException();
    }

    [Theory]
    [InlineData(1f, -1f, 1f)]
    [InlineData(4f, -1f, 0.5f)]
    [InlineData(7f, -1f, 0f)]
    [InlineData(7f, 3f, 0.75f)]
    public void DistanceSoundFollowsTheNearestPlayer(float distance1, float distance2, float volume)
    {
        GameObject player1 = new GameObject("Character_Main");
        GameObject player2 = distance2 < 0 ? null : new GameObject("Character_MainJ2");
        player1.transform.position = new Vector3(distance1, 0f, 0f);
        if (player2 != null) player2.transform.position = new Vector3(0f, distance2, 0f);
        GameObject shot = new GameObject("Projectile", typeof(AudioSource));
        // The volume given at init holds until the first frame, and from then on it follows the
        // nearer player. At 1 unit it is 1, at 4 it is 0.5 and at 7 it is 0; a second player 3
        // units away lifts it to 0.75.
        shot.AddComponent<SoundViewDetect>().InitDetectView(0.3f, player1, player2);
        Assert.Equal(0.3f, shot.GetComponent<AudioSource>().volume);
        Frames(1);
        Assert.Equal(volume, shot.GetComponent<AudioSource>().volume, 4);
        AssertNoException();
    }
}
