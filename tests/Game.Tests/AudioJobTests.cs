using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioJobTests
{
    /// <summary>A clip of the game's audio (art assets are blank placeholders) given its length.</summary>
    static AudioClip Clip(string path, float seconds)
    {
        // Resources caches one placeholder per type and path, so the length set here stays on the
        // clip that later loads of the same path return.
        AudioClip clip = Resources.Load<AudioClip>(path);
        clip.length = seconds;
        return clip;
    }

    static AudioSource MainSource()
    {
        return Audio2DManager.instance.GetComponent<AudioSource>();
    }

    [Fact]
    public void MusicFadesInFadesOutToThePlaylistAndMovesOnNearEachTrackEnd()
    {
        GameHost.StartToLogin();
        Audio2DManager audio = Audio2DManager.instance;
        AudioClip login = Clip("Audio/music/loginScene", 60f);
        audio.PlayBGM(new Audio2DData(login, true, false), true);
        // Two frames are 1/15 s into the fade, so the volume is still low; the 90 frames below add
        // 3 s, by which the volume must be back at 1.
        EngineLoop.RunFrames(2);
        Assert.Same(login, MainSource().clip);
        Assert.True(MainSource().volume < 0.5f);
        EngineLoop.RunFrames(90);
        Assert.Equal(1f, MainSource().volume);

        AudioClip first = Clip("Audio/music/mainScene1", 10f);
        AudioClip second = Clip("Audio/music/mainScene2", 10f);
        audio.PlayBGM(new List<Audio2DData> { new Audio2DData(first, false), new Audio2DData(second, false) }, true);
        // Thirty frames are one second: the login track still plays, fading out, before the
        // playlist's first track takes over.
        EngineLoop.RunFrames(30);
        Assert.Same(login, MainSource().clip);
        Assert.True(MainSource().volume < 1f);
        GameHost.RunUntil(() => MainSource().clip == first, 90);
        Assert.Equal(1f, MainSource().volume);
        Assert.False(MainSource().loop);

        // The clock is the sum of the frame steps, so a 10 s track should end after about 300
        // frames; the range allows half a second either way.
        float started = Time.realtimeSinceStartup;
        GameHost.RunUntil(() => MainSource().clip == second, 600);
        Assert.InRange(Time.realtimeSinceStartup - started, 9.5f, 10.5f);
        GameHost.RunUntil(() => MainSource().clip == first, 600);
    }

    [Fact]
    public void StoppedMusicStaysStoppedAndLeavesTheCallersPlaylist()
    {
        GameHost.StartToLogin();
        Audio2DManager audio = Audio2DManager.instance;
        audio.PlayBGM(new Audio2DData(Clip("Audio/music/loginScene", 60f), false, false), false);
        EngineLoop.RunFrames(2);
        var playlist = new List<Audio2DData> { new Audio2DData(Clip("Audio/music/mainScene1", 10f), false), new Audio2DData(Clip("Audio/music/mainScene2", 10f), false) };
        audio.PlayBGM(playlist, true);
        EngineLoop.RunFrames(2);

        audio.StopBGM();
        // Stopping must leave the caller's playlist list as it was.
        Assert.Equal(2, playlist.Count);
        EngineLoop.RunFrames(180);
        Assert.False(MainSource().isPlaying);
    }

    [Fact]
    public void ARepeatedSoundRestartsItsSourceAndMuteReachesPlayingSounds()
    {
        GameHost.StartToLogin();
        Audio2DManager audio = Audio2DManager.instance;
        AudioClip click = Clip("Audio/sound_effect/click", 1f);
        audio.PlaySound(click);
        EngineLoop.RunFrame();
        audio.PlaySound(click);
        EngineLoop.RunFrame();
        AudioSource[] sources = audio.GetComponents<AudioSource>();
        // The first source holds the music, so two plays of one clip share a single sound source.
        Assert.Equal(2, sources.Length);
        AudioSource sound = sources[1];
        Assert.True(sound.isPlaying);

        audio.muteSound = true;
        // Mute reaches a playing source only on the next frame.
        Assert.False(sound.mute);
        EngineLoop.RunFrame();
        Assert.True(sound.mute);

        GameHost.RunUntil(() => !sound.isPlaying, 60);
        EngineLoop.RunFrame();
        audio.PlaySound(Clip("Audio/sound_effect/sound_reward", 1f));
        EngineLoop.RunFrame();
        // The source freed when its sound ended plays the new clip and keeps its mute.
        Assert.Equal(2, audio.GetComponents<AudioSource>().Length);
        Assert.True(sound.isPlaying);
        Assert.True(sound.mute);
    }

    [Fact]
    public void SoundsEndingInTheSameFrameAreAllFreedForReuse()
    {
        GameHost.StartToLogin();
        Audio2DManager audio = Audio2DManager.instance;
        audio.PlaySound(Clip("Audio/sound_effect/click", 1f));
        audio.PlaySound(Clip("Audio/sound_effect/sound_reward", 1f));
        EngineLoop.RunFrame();
        AudioSource[] sources = audio.GetComponents<AudioSource>();
        // One music source and one source for each of the two sounds.
        Assert.Equal(3, sources.Length);
        GameHost.RunUntil(() => !sources[1].isPlaying && !sources[2].isPlaying, 60);

        audio.PlaySound(Clip("Audio/sound_effect/helicopter", 1f));
        audio.PlaySound(Clip("Audio/sound_effect/sound_taskcomplete", 1f));
        EngineLoop.RunFrame();
        // Both sources that ended in the same frame are reused, so no source is added.
        Assert.Equal(3, audio.GetComponents<AudioSource>().Length);
    }
}
