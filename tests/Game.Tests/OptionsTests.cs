using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 17: the options popup (music and effects on or off, through the game's mixer, saved), the
/// master volume, and the music playlist a scene hands to the mixer.
/// </summary>
public class OptionsTests : IDisposable
{
    readonly GameHost host = new GameHost();
    readonly MenuScenes scenes = new MenuScenes();
    AudioClip[] menuLoops;

    public void Dispose() { host.Dispose(); }

    string Scene { get { return SceneManager.GetActiveScene().name; } }

    static MusicPlayer Mixer { get { return GameController.Instance.Mixer; } }

    static float Param(string name)
    {
        float value;
        Assert.True(Mixer.MasterMixer.GetFloat(name, out value), name);
        return value;
    }

    /// <summary>The menu scenes; the main menu also holds its playlist: two loops in order.</summary>
    void Build(string scene)
    {
        scenes.Build(scene);
        if (scene != "MainMenu") return;
        GameObject go = new GameObject("MusicTracks");
        MusicTracksConfiguration tracks = go.AddComponent<MusicTracksConfiguration>();
        tracks.Loops = menuLoops;
        tracks.random = false;
        tracks.SilenceMin = 1;
        tracks.SilenceMax = 1;
        tracks.ForceToPlayAwake = true;
    }

    [Fact]
    public void OptionsPopup_TurnsMusicAndEffectsOff_ThroughTheMixer_AndTheNextLaunchKeepsIt()
    {
        host.Launch(SystemLanguage.English, Build);
        FrameLoop.Run(1f);
        Assert.Equal(0f, Param("MusicVol"));
        Assert.Equal(0f, Param("SoundFXVol"));

        scenes.StartMenu.callPopUpOptions();
        popupOptions popup = InterfaceControllerManager.Instance.currentCanvas.GetComponentInChildren<popupOptions>();
        Assert.NotNull(popup);
        Assert.False(popup.MusicOff.activeSelf);
        Assert.False(popup.SoundFxOff.activeSelf);

        popup.ToggleMusic();
        popup.ToggleSoundFx();
        Assert.True(popup.MusicOff.activeSelf);
        Assert.True(popup.SoundFxOff.activeSelf);
        Assert.Equal(-80f, Param("MusicVol"));
        Assert.Equal(-80f, Param("SoundFXVol"));

        popup.confirmForm();
        FrameLoop.Run(1f);
        Assert.False(popup);
        host.Quit();

        host.Launch(SystemLanguage.English, Build);
        FrameLoop.Run(0.1f);
        Assert.False(PlayerDataManager.Instance.Music);
        Assert.False(PlayerDataManager.Instance.SoundFx);
        Assert.Equal(-80f, Param("MusicVol"));
        Assert.Equal(-80f, Param("SoundFXVol"));

        // Music back on; effects stay off.
        scenes.StartMenu.callPopUpOptions();
        popup = InterfaceControllerManager.Instance.currentCanvas.GetComponentInChildren<popupOptions>();
        Assert.True(popup.MusicOff.activeSelf);
        popup.ToggleMusic();
        Assert.False(popup.MusicOff.activeSelf);
        Assert.Equal(0f, Param("MusicVol"));
        Assert.Equal(-80f, Param("SoundFXVol"));
        GameHost.AssertNoErrors();
    }

    /// <summary>The saved master volume is applied at launch, kept within 0..1.</summary>
    [Theory]
    [InlineData(0.3f, 0.3f)]
    [InlineData(1.5f, 1f)]
    [InlineData(-1f, 0f)]
    [InlineData(null, 1f)]
    public void MasterVolume_SavedValue_IsAppliedWithinRange(float? saved, float expected)
    {
        AudioListener.volume = 0.77f;
        if (saved.HasValue)
        {
            PlayerPrefs.SetFloat(GlobalConfiguration.MasterAudioVolumeKey, saved.Value);
            PlayerPrefs.Save();
        }

        host.Launch(SystemLanguage.English, Build);

        Assert.Equal(expected, AudioListener.volume);
        Assert.Equal(expected, GlobalConfiguration.Instance.MasterAudioVolume);
        Assert.Equal(expected, PlayerPrefs.GetFloat(GlobalConfiguration.MasterAudioVolumeKey));
    }

    /// <summary>
    /// The cutscene plays in the cutscene mix and its end stops the music; the main menu's
    /// playlist then returns to the normal mix and plays its loops in order, a silence between.
    /// </summary>
    [Fact]
    public void Playlist_CutsceneMixThenTheMenuLoopsInOrder()
    {
        menuLoops = new[] { new AudioClip { name = "menuA", length = 1f }, new AudioClip { name = "menuB", length = 1f } };
        host.Launch(SystemLanguage.English, Build);
        AudioSource music = Mixer.audiosource;
        AudioMixerSnapshot cutscene = Mixer.Cutscene;

        scenes.StartMenu.startGame();
        Assert.True(FrameLoop.RunUntil(() => Scene == "newcutscene1" && scenes.Balloons[0].startedTalking, 20f), GameHost.Errors());
        Assert.Same(cutscene, Mixer.MasterMixer.currentSnapshot);

        Assert.True(FrameLoop.RunUntil(() => Scene == "MainMenu", 20f), GameHost.Errors());
        FrameLoop.Step();
        Assert.Same(Mixer.UnpausedMixer, Mixer.MasterMixer.currentSnapshot);
        Assert.True(music.isPlaying);
        Assert.Same(menuLoops[0], music.clip);

        // One second of loop, then a silence of SilenceMin..SilenceMax times the factor.
        FrameLoop.Run(1.5f);
        Assert.False(music.isPlaying);
        Assert.True(FrameLoop.RunUntil(() => music.isPlaying, 1f + 2 * Mixer.SilenceFactor), "no next loop");
        Assert.Same(menuLoops[1], music.clip);
        Assert.True(FrameLoop.RunUntil(() => music.clip == menuLoops[0], 2f + 2 * Mixer.SilenceFactor), "not back to the first loop");
        GameHost.AssertNoErrors();
    }
}
