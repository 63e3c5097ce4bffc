/*
 * Tests for the audio layer. AudioScene builds a mixer with Master, Music and Effect groups, an
 * AudioMaster bound to that mixer, and silent generated clips and playlists, and it moves game
 * time forward frame by frame. AudioMasterTests reset the resource scene and build a new mixer and
 * master for each test. They check playing clips and resource sounds on channels, fades, exclusive
 * play, stopping and clearing, control through the "AudioMaster" message channel, and playing on a
 * source the caller owns. MusicPlayerTests start from a fresh boot and check playlist crossfades,
 * looping, pausing with a fade and the music volume.
 */
using System.Linq;
using Audio;
using GaldeVio;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>The audio side of a test scene: the scene's AudioMaster over a mixer of the app's channels, and clips.</summary>
    static class AudioScene
    {
        /// <summary>
        /// The groups are given as paths under Master; their last parts, "Music" and "Effect", are
        /// the channel names the tests play on and look up with FindChannel. The two exposed
        /// parameters start at 0.
        /// </summary>
        public static AudioMixer Mixer()
        {
            return new AudioMixer("Main", new[] { "Master", "Master/Music", "Master/Effect" }, ("Volume", 0f), ("MusicVolume", 0f));
        }

        public static AudioMaster Master(AudioMixer mixer)
        {
            // Sets the master's "mixers" field to this one mixer, so every channel lookup resolves
            // to a group of it.
            return (AudioMaster)Boot.Add(new GameObject("Audio Master"), typeof(AudioMaster), ("mixers", new[] { mixer }));
        }

        /// <summary>
        /// Mono at 44100 Hz, so the sample count is 44100 × seconds: 0.5 s gives 22050 samples, and
        /// the cast truncates any fraction. The name is what the tests later compare with
        /// source.clip.name.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }

        public static MusicPlayerPlaylist Playlist(params AudioClip[] clips)
        {
            // Each clip is wrapped in a MusicPlayerClip, in the order given, and written into the
            // playlist's "playlistClips" field.
            var playlist = ScriptableObject.CreateInstance<MusicPlayerPlaylist>();
            Boot.Set(playlist, "playlistClips", clips.Select(c => new MusicPlayerClip { Clip = c }).ToArray());
            return playlist;
        }

        /// <summary>Runs the frames of so many seconds of game time.</summary>
        public static void Seconds(float seconds) { Engine.RunFrames(Mathf.RoundToInt(seconds / Engine.FrameTime)); }

        public static bool Playing(AudioSource source, string clip)
        {
            // Runs frames, up to 90, until the source plays the named clip, and returns false on
            // timeout so an assert fails instead of hanging. The tests use it where the clip is
            // picked by tags or rules and is known only once it plays.
            return Engine.RunUntil(() => source.isPlaying && source.clip.name == clip, 90);
        }
    }

    [Collection("Engine")]
    public class AudioMasterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own mixer and master
        /// from the constructor.
        /// </summary>
        readonly AudioMixer mixer;
        readonly AudioMaster master;

        public AudioMasterTests()
        {
            // The resource scene is reset before the master exists, so the resource lookups in
            // these tests ("cow", "moo") start from a known state.
            ResourceScene.Reset();
            mixer = AudioScene.Mixer();
            master = AudioScene.Master(mixer);
        }

        [Fact]
        public void AudioMasterPlaysClipsAndResourceSoundsOnChannelsStopsClearsAndSetsParameters()
        {
            Assert.Same(master, AudioMaster.GetAudioMaster());
            // The arguments are the clip, the channel, loop, a fade-in of 0.5 s and not exclusive.
            // The source is routed to the mixer's Music group.
            AudioSource song = master.PlayAudioClip(AudioScene.Clip("song", 1f), "Music", true, 0.5f, false);
            Assert.Same(master.FindChannel("Music"), song.outputAudioMixerGroup);
            Assert.Same(mixer, song.outputAudioMixerGroup.audioMixer);
            Assert.True(song.isPlaying);
            // A fade-in starts from silence.
            Assert.Equal(0f, song.volume);
            AudioScene.Seconds(0.25f);
            // 0.25 s into the 0.5 s fade gives 0.25 / 0.5 = 0.5 volume, compared to one decimal
            // place.
            Assert.Equal(0.5f, song.volume, 1);

            // Tags and a file-name rule both find the "moo" sound. "pig" finds nothing, and then
            // null is returned instead of a source.
            AudioSource byTags = master.PlayResourceSound(new[] { "sound", "cow" }, "Effect", false, 0f, false);
            AudioSource byRules = master.PlayResourceSound(ResourceScene.Rule(ResourceRuleTypes.FileNameContains, "moo"), "Effect", false, 0f, false);
            Assert.Null(master.PlayResourceSound(new[] { "pig" }, "Effect", false, 0f, false));
            Assert.True(AudioScene.Playing(byTags, "moo"));
            Assert.True(byRules.isPlaying);
            Assert.Equal("Effect", byRules.outputAudioMixerGroup.name);

            AudioScene.Seconds(1.5f); // past the song's end: it loops, faded in; the one-second sounds played and went
            Assert.True(song.isPlaying);
            Assert.Equal(1f, song.volume);
            // A finished non-looping player is destroyed. Unity's overloaded == reports a
            // destroyed object as null, which Assert.Null, comparing plain references, would not
            // see.
            Assert.True(byTags == null && byRules == null);

            AudioSource other = master.PlayAudioClip(AudioScene.Clip("other", 1f), "Effect", true, 0f, false);
            // Stopping with no fade removes the player within one frame.
            master.StopAudioSource(other, 0f);
            Engine.Frame();
            Assert.True(other == null);

            // Clearing fades the looping song from 1 toward 0 over 0.5 s: half volume at 0.25 s,
            // and gone after 0.55 s. Players are children of the master's transform, so none
            // remain.
            master.ClearAudioPlayers(0.5f);
            AudioScene.Seconds(0.25f);
            Assert.Equal(0.5f, song.volume, 1);
            AudioScene.Seconds(0.3f);
            Assert.True(song == null);
            Assert.Equal(0, master.transform.childCount);

            // Setting a parameter through the "Master" channel writes the exposed mixer parameter,
            // which GetFloat then reads back.
            master.SetChannelParameterValue("Master", "Volume", -20f);
            Assert.True(mixer.GetFloat("Volume", out float volume));
            Assert.Equal(-20f, volume);
        }

        [Fact]
        public void MessagesOnTheAudioMasterChannelReachTheAudioMasterAndTheReplyCarriesTheSource()
        {
            // The recorder listens on the same channel name, so it records the replies the master
            // sends.
            ComChannel channel = Communicator.FindOrCreateChannel("AudioMaster");
            using (var bus = new BusRecorder("Audio Test", "AudioMaster"))
            {
                // Message 0 plays a clip and carries the same arguments as PlayAudioClip, after
                // the requesting user.
                channel.Broadcast(bus.User, 0, AudioScene.Clip("song", 1f), "Music", true, 0f, false);
                AudioSource song = Reply(bus);
                Assert.Equal("song", song.clip.name);
                Assert.True(song.loop);

                // Message 4 takes only tags and a channel. Message 5 takes rules with loop, fade
                // and exclusive, so its exclusive play ends the earlier Effect sound.
                channel.Broadcast(bus.User, 4, new[] { "cow" }, "Effect");
                AudioSource byTags = Reply(bus);
                channel.Broadcast(bus.User, 5, ResourceScene.Tags("sound"), "Effect", true, 0f, true);
                AudioSource byRules = Reply(bus);
                Assert.True(AudioScene.Playing(byRules, "moo"));
                Assert.True(byTags == null); // played exclusively on the channel
                Assert.Equal(3, bus.Received.Count); // a reply to each play

                // Message 2 stops the given source with the given fade. Message 3, with no
                // arguments, removes the song that is still playing.
                channel.Broadcast(bus.User, 2, byRules, 0f);
                Engine.Frame();
                Assert.True(byRules == null);
                channel.Broadcast(bus.User, 3);
                Engine.Frame();
                Assert.True(song == null);
            }
        }

        static AudioSource Reply(BusRecorder bus)
        {
            // Each play answers with message 1 from the "Audio" sender. Its first argument is the
            // user who asked and its second is the source that plays, which the caller casts.
            var reply = bus.Received.Last();
            Assert.Equal(1, reply.message);
            Assert.Equal("Audio", reply.sender.Name);
            Assert.Same(bus.User, reply.args[0]);
            return (AudioSource)reply.args[1];
        }

        [Fact]
        public void ExclusivePlayFadesOutTheChannelsOtherSoundsAndStoppedOrFinishedPlayersGoButPausedOnesStay()
        {
            AudioSource effect = master.PlayAudioClip(AudioScene.Clip("effect", 1f), "Effect", true, 0f, false);
            AudioSource song = master.PlayAudioClip(AudioScene.Clip("song", 1f), "Music", true, 0f, false);
            // The voice fades in over 1 s and plays exclusively, so the other Effect sound fades
            // out over the same time. At 0.5 s both are near 0.5, and after 1.1 s the effect is
            // gone. The Music song is left at full volume.
            AudioSource voice = master.PlayAudioClip(AudioScene.Clip("voice", 1f), "Effect", true, 1f, true);
            AudioScene.Seconds(0.5f);
            Assert.Equal(0.5f, effect.volume, 1);
            Assert.Equal(0.5f, voice.volume, 1);
            Assert.True(effect.isPlaying);
            AudioScene.Seconds(0.6f);
            Assert.True(effect == null);
            Assert.Equal(1f, voice.volume);
            Assert.Equal(1f, song.volume);

            // Stopping with a 0.5 s fade keeps the source playing at 0.4 s and removes it by 0.6
            // s.
            master.StopAudioSource(voice, 0.5f);
            AudioScene.Seconds(0.4f);
            Assert.True(voice.isPlaying);
            AudioScene.Seconds(0.2f);
            Assert.True(voice == null);

            // A 0.5 s clip paused at 0.2 s survives a second of pause with its time held. After it
            // resumes, the remaining 0.3 s ends within 0.4 s and the finished player is removed.
            AudioSource tune = master.PlayAudioClip(AudioScene.Clip("tune", 0.5f), "Music", false, 0f, false);
            AudioScene.Seconds(0.2f);
            tune.Pause();
            AudioScene.Seconds(1f);
            Assert.False(tune == null);
            Assert.Equal(0.2f, tune.time, 1);
            tune.UnPause();
            AudioScene.Seconds(0.4f);
            Assert.True(tune == null);
        }

        [Fact]
        public void PlayingOnAGivenSourceSkipsOrReplacesWhatPlaysAndStoppingLeavesTheSource()
        {
            // This source belongs to the test, not to the master.
            AudioSource voice = new GameObject("Voice").AddComponent<AudioSource>();
            AudioClip hello = AudioScene.Clip("hello", 1f);
            // Skip plays only on a source that isn't playing. The later Skip calls return false
            // and leave "hello" in place.
            Assert.True(master.PlayAudioClipOnSource(hello, voice, "Effect", AudioMaster.AudioSourcePlayMode.Skip));
            Assert.Same(master.FindChannel("Effect"), voice.outputAudioMixerGroup);
            Assert.False(master.PlayAudioClipOnSource(AudioScene.Clip("bye", 1f), voice, "Effect", AudioMaster.AudioSourcePlayMode.Skip));
            Assert.False(master.PlayResourceSoundOnSource(new[] { "cow" }, voice, "Effect", AudioMaster.AudioSourcePlayMode.Skip));
            Assert.Same(hello, voice.clip);
            // Replace still returns false when the lookup finds nothing. With "cow" it plays "moo"
            // and moves the source to the Music group.
            Assert.False(master.PlayResourceSoundOnSource(new[] { "pig" }, voice, "Effect", AudioMaster.AudioSourcePlayMode.Replace));
            Assert.True(master.PlayResourceSoundOnSource(ResourceScene.Tags("cow"), voice, "Music", AudioMaster.AudioSourcePlayMode.Replace));
            Assert.True(AudioScene.Playing(voice, "moo"));
            Assert.Same(master.FindChannel("Music"), voice.outputAudioMixerGroup);

            // Stopping a source the caller owns ends playback after the 0.2 s fade but keeps the
            // object, with its volume back at 1.
            master.StopAudioSource(voice, 0.2f);
            AudioScene.Seconds(0.3f);
            Assert.False(voice.isPlaying);
            Assert.False(voice == null);
            Assert.Equal(1f, voice.volume);
        }
    }

    [Collection("Engine")]
    public class MusicPlayerTests
    {
        public MusicPlayerTests()
        {
            // Each test starts from a fresh boot, because Player creates a new master and player
            // every time.
            Boot.Fresh();
        }

        static MusicPlayer Player(float crossFade, params AudioClip[] clips)
        {
            // The player's "channel", "playlist" and "crossFade" fields are set directly, and one
            // frame runs so it starts the first track.
            AudioScene.Master(AudioScene.Mixer());
            var player = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer),
                ("channel", "Music"), ("playlist", AudioScene.Playlist(clips)), ("crossFade", crossFade));
            Engine.Frame();
            return player;
        }

        [Fact]
        public void APlaylistCrossfadesToItsNextTrackLoopsPausesWithAFadeAndTakesTheVolume()
        {
            // Two 2 s tracks with a 0.5 s crossfade. The player holds two sources on the Music
            // group, and only the one with "A" plays at first.
            MusicPlayer music = Player(0.5f, AudioScene.Clip("A", 2f), AudioScene.Clip("B", 2f));
            Assert.Same(music, MusicPlayer.Instance);
            AudioSource[] sources = music.GetComponentsInChildren<AudioSource>();
            Assert.All(sources, s => Assert.Equal("Music", s.outputAudioMixerGroup.name));
            AudioSource first = sources.Single(s => s.isPlaying), second = sources.Single(s => s != first);
            Assert.Equal("A", first.clip.name);

            // B starts once A has 2 − 0.5 = 1.5 s played. After 0.7 s more, A has ended and B is
            // at full volume.
            Assert.True(AudioScene.Playing(second, "B") && first.time >= 1.5f);
            AudioScene.Seconds(0.7f);
            Assert.False(first.isPlaying);
            Assert.Equal(1f, second.volume);

            // With the music volume at 0.5, a 0.3 s pause fade is halfway at 0.15 s, about 0.25,
            // and the source is paused by 0.35 s with its time held.
            music.MusicVolume = 0.5f;
            music.SetPause(true, 0.3f);
            AudioScene.Seconds(0.15f);
            Assert.InRange(second.volume, 0.2f, 0.3f);
            AudioScene.Seconds(0.2f);
            Assert.False(second.isPlaying);
            float pausedAt = second.time;
            AudioScene.Seconds(1f);
            Assert.Equal(pausedAt, second.time);
            // Resuming fades back up to the music volume of 0.5, not to 1.
            music.SetPause(false, 0.3f);
            AudioScene.Seconds(0.35f);
            Assert.True(second.isPlaying);
            Assert.Equal(0.5f, second.volume);

            Assert.True(AudioScene.Playing(first, "A")); // the playlist starts again
            music.SetPause(true, 0f); // without a fade it pauses at once
            Engine.Frame();
            Assert.DoesNotContain(sources, s => s.isPlaying);
        }

        [Fact]
        public void TheOutgoingTrackFadesOutAsTheNextFadesInAndWithoutCrossfadeTheNextStartsAtTheEnd()
        {
            // With 3 s tracks and a 1 s crossfade, B starts at 2 s. Halfway through, each is near
            // 0.5 and their sum stays near 1, and A stops after the crossfade.
            MusicPlayer music = Player(1f, AudioScene.Clip("A", 3f), AudioScene.Clip("B", 3f));
            AudioSource first = music.GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying);
            AudioSource second = music.GetComponentsInChildren<AudioSource>().Single(s => s != first);
            Assert.True(AudioScene.Playing(second, "B"));
            AudioScene.Seconds(0.5f);
            Assert.Equal(0.5f, first.volume, 1);
            Assert.Equal(0.5f, second.volume, 1);
            Assert.True(first.volume + second.volume > 0.95f);
            AudioScene.Seconds(0.6f);
            Assert.False(first.isPlaying);

            // A crossfade of 0 makes B start when the 1 s track A ends, within 0.05 s, and at full
            // volume with no fade-in.
            Engine.Reset();
            music = Player(0f, AudioScene.Clip("A", 1f), AudioScene.Clip("B", 1f));
            first = music.GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying);
            second = music.GetComponentsInChildren<AudioSource>().Single(s => s != first);
            float start = Time.time;
            Engine.RunUntil(() => second.isPlaying, 60);
            Assert.InRange(Time.time - start, 0.95f, 1.05f);
            Assert.Equal(1f, second.volume);
        }
    }
}
