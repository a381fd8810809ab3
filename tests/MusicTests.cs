/*
 * Drives the level's music player straight through its public members while Engine.Step advances
 * frames. The constructor opens the level, takes the singleton, and uses Level.Set to install
 * fresh onTrackStarted and onStopped events. From then on, started collects the names of the
 * tracks that begin and stopped counts the stops. Private fields are reached by name through
 * Level.Get and Level.Set, such as the two sources, the track list and loopPlaylist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using Xunit;
using static Play;
using Music = MusicPlayerManager.MusicPlayerManager;

/// <summary>The music player of the example level: Theme, Chase, Finale, 4 s each, 0.75 s crossfade.</summary>
public class MusicTests
{
    readonly Music music;
    readonly List<string> started = new List<string>();
    int stopped;

    public MusicTests()
    {
        Level.Open();
        music = Music.Instance;
        var onTrackStarted = new Music.AudioClipEvent();
        onTrackStarted.AddListener(clip => started.Add(clip.name));
        var onStopped = new UnityEvent();
        onStopped.AddListener(() => stopped++);
        Level.Set(music, "onTrackStarted", onTrackStarted);
        Level.Set(music, "onStopped", onStopped);
    }

    /// <summary>
    /// Level.Get returns an object, so the cast throws if the named member does not hold an
    /// AudioSource. The active and idle names follow the crossfade, while audioSourceOne and
    /// audioSourceTwo are the two fixed sources.
    /// </summary>
    AudioSource Source(string name) => (AudioSource)Level.Get(music, name);

    [Fact]
    public void NextAndPreviousWrapAtTheEndsWhenLooping()
    {
        // From Theme, Previous wraps to Finale and Next wraps back to Theme.
        music.Previous();
        Assert.Equal("Finale", music.CurrentTrackName);
        music.Next();
        Assert.Equal("Theme", music.CurrentTrackName);
    }

    [Fact]
    public void NextAndPreviousStopAtTheEndsWithoutLooping()
    {
        Level.Set(music, "loopPlaylist", false);
        music.Previous();
        // Without looping, stepping past either end stops playback and raises onStopped once per
        // stop, which gives counts of 1 and then 2.
        Assert.Equal((false, 1), (music.IsPlaying, stopped));
        music.PlayIndex(2);
        music.Next();
        Assert.Equal((false, 2), (music.IsPlaying, stopped));
    }

    [Fact]
    public void ASingleTrackStartsAgainOnlyWhenLooping()
    {
        ((List<AudioClip>)Level.Get(music, "tracks")).RemoveRange(1, 2);
        Level.Set(music, "loopPlaylist", false);
        music.Next();
        Engine.Step(50);
        // Without looping, Next on the only track neither stops it nor starts it again.
        Assert.Equal((true, 0), (music.IsPlaying, started.Count));
        Level.Set(music, "loopPlaylist", true);
        music.Next();
        Engine.Step(50);
        Assert.Equal(new[] { "Theme" }, started);
    }

    [Fact]
    public void RandomNeverRepeatsTheCurrentTrack()
    {
        // Thirty draws make a repeat of the current track very likely to show up if random mode
        // allowed one.
        music.RandomMode = true;
        for (int i = 0; i < 30; i++)
        {
            var before = music.CurrentTrackName;
            music.Next();
            Assert.NotEqual(before, music.CurrentTrackName);
        }
    }

    [Fact]
    public void PauseKeepsThePlaceAndAPausedTrackHasNotEnded()
    {
        Engine.Step(50);
        music.Pause();
        var time = Source("active").time;
        // Three hundred steps of pause must neither move the playback time nor count as the track
        // ending.
        Engine.Step(300);
        Assert.Equal((true, false, "Theme", time), (music.IsPaused, music.IsPlaying, music.CurrentTrackName, Source("active").time));
        music.Resume();
        Engine.Step();
        // A single step after Resume is enough to advance the time.
        Assert.True(music.IsPlaying && Source("active").time > time);
    }

    [Fact]
    public void StopEndsPlaybackForGood()
    {
        music.Stop();
        Engine.Step(300);
        // After a stop, 300 steps must not bring playback back, and the active source's time is
        // expected at 0.
        Assert.Equal((false, 1, 0f), (music.IsPlaying, stopped, Source("active").time));
    }

    [Fact]
    public void VolumeIsClampedAndBothSourcesFollowIt()
    {
        var group = new AudioMixerGroup();
        music.SetMixerGroup(group);
        // A volume of 1.5 is expected to clamp to 1 on both sources.
        music.MasterVolume = 1.5f;
        foreach (var source in new[] { Source("audioSourceOne"), Source("audioSourceTwo") })
            Assert.Equal((1f, group), (source.volume, source.outputAudioMixerGroup));
    }

    [Fact]
    public void CrossfadeEndsWithTheNewTrackAloneAtTheMasterVolume()
    {
        music.Next();
        Engine.Step(20);
        // Twenty steps into the crossfade, the outgoing source is partway down and the new one is
        // already playing.
        Assert.InRange(Source("idle").volume, 0.1f, 0.7f);
        Assert.True(Source("active").isPlaying);
        Engine.Step(20);
        // Once the fade is over, Chase plays alone at 0.8 and the old source has stopped. Only
        // Chase is reported as started.
        Assert.Equal(("Chase", true, 0.8f, false), (Source("active").clip.name, Source("active").isPlaying, Source("active").volume, Source("idle").isPlaying));
        Assert.Equal(new[] { "Chase" }, started);
    }

    [Fact]
    public void ANonLoopingPlaylistStopsAfterItsLastTrack()
    {
        Level.Set(music, "loopPlaylist", false);
        music.PlayIndex(2);
        // The 250 steps run past Finale's 4 s. Without looping, the player then stops once and
        // still names Finale.
        Engine.Step(250);
        Assert.Equal((false, "Finale", 1), (music.IsPlaying, music.CurrentTrackName, stopped));
        Assert.Equal(new[] { "Finale" }, started);
    }

    [Fact]
    public void OnePlayerIsKeptAcrossASceneLoadAndResumesThere()
    {
        Engine.Step(50);
        music.Pause();
        // The stub's scene load destroys every object that is not kept. A single surviving Music
        // object that is the same instance shows the player was kept, and it plays Theme again
        // after the load.
        Do("send SceneController LoadScenebyName End");
        Assert.Same(music, Music.Instance);
        Assert.Single(Engine.Objects, o => o.name == "Music");
        Assert.Equal((true, "Theme"), (music.IsPlaying, music.CurrentTrackName));
    }
}
