/*
 * Builds small script graphs out of the Audio.ScriptingNodes nodes and checks what they do to
 * audio sources, a music player and mixers. A ScriptDefinition starts at a screen-activated event;
 * Step appends audio nodes to its flow, Give supplies assets through GiveAction nodes outside the
 * flow, and Record appends RecordAction nodes that store a chosen output. Each test hosts the
 * graph in CalmScene and activates screen_A to run it, then reads RecordAction.Values in the order
 * the Record calls were made. The constructor clears the shared static stores, and the Engine
 * collection together with the assembly's disabled parallelization keeps tests from running at the
 * same time.
 */
using System.Collections.Generic;
using Audio;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class AudioNodesTests
    {
        /// <summary>
        /// Namespace prefix that Step puts before a node's short type name.
        /// </summary>
        const string A = "Audio.ScriptingNodes.";
        /// <summary>
        /// Rule set with one rule whose filter text is "cow"; the same resources are matched here
        /// as by the "cow" tag.
        /// </summary>
        const string Cow = @"{ ""rules"": [ { ""ruleType"": 0, ""reversed"": false, ""filterText"": ""cow"", ""isGlobalParameter"": false } ] }";

        /// <summary>
        /// Every graph begins at this event node, which fires when a screen is activated.
        /// </summary>
        readonly ScriptDefinition script = new ScriptDefinition().Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent");
        /// <summary>
        /// Counter that keeps each record node's ID unique within one test.
        /// </summary>
        int records;

        public AudioNodesTests()
        {
            // xUnit creates a new instance for each test, but the scene, RecordAction.Values and
            // GiveAction.Objects are static, so they are cleared here to keep earlier tests'
            // results out.
            ResourceScene.Reset();
            CalmScene.AddScreen("screen_A");
            RecordAction.Values.Clear();
            GiveAction.Objects.Clear();
        }

        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        /// <summary>A node outside the flow that gives the asset, as a script asset's reference would.</summary>
        void Give(string id, object asset)
        {
            // The asset waits in the static dictionary under the node's ID, and the node's key
            // port names that ID to read it back.
            GiveAction.Objects[id] = asset;
            script.Node(id, typeof(GiveAction).FullName, Ports("key", id));
        }

        /// <summary>The next node of the flow, going on from its given output.</summary>
        void Step(string id, string type, Dictionary<string, object> ports = null, string output = null)
        {
            // Without an output the flow continues from the node's default output.
            if (output != null) script.Then(id, A + type, ports, output);
            else script.Then(id, A + type, ports);
        }

        /// <summary>Records an output of a node, next in the flow.</summary>
        void Record(string from, string output)
        {
            // Records land in RecordAction.Values in flow order, so the n-th Record call is read
            // at index n.
            string id = "record" + records++;
            // Wires the chosen output of the from node into the record node's value port.
            script.Then(id, "LearningPlatform.Tests.RecordAction").Data(from, id, "value", output);
        }

        [Fact]
        public void AudioMasterNodesPlayClipsAndResourceSoundsStopAndClearThemAndSetAChannelParameter()
        {
            AudioMixer mixer = AudioScene.Mixer();
            AudioScene.Master(mixer);
            AudioClip song = AudioScene.Clip("song", 1f);
            Give("clip", song);
            AudioSource voice = new GameObject("Voice").AddComponent<AudioSource>();
            AudioSource horn = new GameObject("Horn").AddComponent<AudioSource>();
            // Plays the given clip, looping with a 0.5 fade, on the Music channel; its audioSource
            // output is recorded below.
            Step("play", "AudioMasterCallPlayAudioClip", Ports("channel", "Music", "looping", true, "fade", 0.5));
            script.Data("clip", "play", "clip", "value");
            // The flow leaves this node by its true output.
            Step("onVoice", "AudioMasterCallPlayAudioClipOnSource", Ports("source", "Voice", "channel", "Effect", "playMode", "Replace"), "true");
            script.Data("clip", "onVoice", "clip", "value");
            // Voice already holds the clip from the previous node, and the flow goes on only from
            // this node's false output, so in Skip mode nothing new may start on Voice; voice.clip
            // is still the song afterwards.
            Step("skip", "AudioMasterCallPlayResourceSoundOnSource0", Ports("tags", new[] { "cow" }, "source", "Voice", "channel", "Effect", "playMode", "Skip"), "false");
            Step("onHorn", "AudioMasterCallPlayResourceSoundOnSource1", Ports("rules", Cow, "source", "Horn", "channel", "Music"), "true");
            Step("byTags", "AudioMasterCallPlayResourceSound0", Ports("tags", new[] { "cow" }, "channel", "Effect"));
            // playExclusively stops other sounds on the Effect channel, which is why byTags and
            // Voice are no longer playing when checked.
            Step("byRules", "AudioMasterCallPlayResourceSound1", Ports("rules", Cow, "channel", "Effect", "playExclusively", true));
            // Sets the exposed Volume parameter of the master mixer to -10.
            Step("parameter", "AudioMasterCallSetChannelParameterValue", Ports("channel", "Master", "parameter", "Volume", "value", -10));
            Record("play", "audioSource");
            Record("byTags", "audioSource");
            Record("byRules", "audioSource");
            // Ten frames pass before the stop node runs, then five more before the clear node.
            script.Then("wait", "LearningPlatform.Tests.WaitFramesAction", Ports("frames", 10));
            Step("stop", "AudioMasterCallStopAudioSource");
            script.Data("byRules", "stop", "audioSource", "audioSource");
            script.Then("wait2", "LearningPlatform.Tests.WaitFramesAction", Ports("frames", 5));
            Step("clear", "AudioMasterCallClearAudioPlayers");
            CalmScene.Host(script.ToString());

            CalmScene.Activate("screen_A");

            // Indices follow the three Record calls: play, byTags, byRules.
            var played = (AudioSource)RecordAction.Values[0];
            var byTags = (AudioSource)RecordAction.Values[1];
            var byRules = (AudioSource)RecordAction.Values[2];
            Assert.Same(song, played.clip);
            Assert.True(played.isPlaying && played.loop);
            Assert.Equal("Music", played.outputAudioMixerGroup.name);
            Assert.Same(song, voice.clip);
            Assert.Equal("Effect", voice.outputAudioMixerGroup.name);
            // The horn plays the resource sound picked by the cow rules.
            Assert.True(AudioScene.Playing(horn, "moo"));
            Assert.True(byRules.isPlaying);
            // Unity's overloaded == reports a destroyed object as null; Assert.Null would not use
            // it.
            Assert.True(byTags == null); // stopped by the exclusive one, as was the voice on the same channel
            Assert.False(voice.isPlaying);
            Assert.True(mixer.GetFloat("Volume", out float volume));
            Assert.Equal(-10f, volume);

            // The stop node destroys the exclusive source within the 15 frames; the looping clip
            // is untouched.
            Assert.True(Engine.RunUntil(() => byRules == null, 15));
            Assert.True(played.isPlaying);
            // The clear node then removes the remaining player.
            Assert.True(Engine.RunUntil(() => played == null, 10));
        }

        [Fact]
        public void MusicPlayerAndMixerNodesSetThePlaylistVolumePauseAndTheMixersParametersGroupsAndSnapshots()
        {
            AudioMixer mixer = AudioScene.Mixer();
            // Quiet holds Volume at -30, while the mixer's default snapshot holds 0, as the
            // cleared value read later shows.
            AudioMixerSnapshot quiet = mixer.AddSnapshot("Quiet", ("Volume", -30f));
            // A second mixer whose output group gets set to the first mixer's Music group.
            AudioMixer voiceMixer = new AudioMixer("Voice", new[] { "Master" });
            Give("mixer", mixer);
            Give("voiceMixer", voiceMixer);
            Give("group", mixer.FindMatchingGroups("Music")[0]);
            Give("snapshots", new[] { mixer.FindSnapshot("Snapshot"), mixer.FindSnapshot("Quiet") });
            Give("playlist", AudioScene.Playlist(AudioScene.Clip("C", 2f)));
            AudioScene.Master(mixer);
            // The player starts with clip A; setPlaylist switches it to the given playlist with
            // clip C without a cross-fade.
            var music = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer), ("playlist", AudioScene.Playlist(AudioScene.Clip("A", 2f))));
            Step("setPlaylist", "MusicPlayerSetPlaylist", Ports("crossFade", 0));
            script.Data("playlist", "setPlaylist", "playlist", "value");
            Step("volume", "MusicPlayerSetVolume", Ports("Volume", 0.5));
            // Pauses with a 0.1 s fade, so after 0.2 s the source is stopped and silent.
            Step("pause", "MusicPlayerSetPause", Ports("pauseState", true, "pauseFadeLength", 0.1));

            const string M = "audioMixer";
            // Matches the groups under master, which are Music and Effect.
            Step("groups", "AudioMixerCallFindMatchingGroups", Ports("subPath", "master/"));
            Step("snapshot", "AudioMixerCallFindSnapshot", Ports("name", "Quiet"));
            Step("set", "AudioMixerCallSetFloat", Ports("name", "Volume", "value", -5), "true");
            Step("get", "AudioMixerCallGetFloat", Ports("name", "Volume"), "true");
            Step("clear", "AudioMixerCallClearFloat", Ports("name", "Volume"), "true");
            Step("getCleared", "AudioMixerCallGetFloat", Ports("name", "Volume"), "true");
            // Volume has been cleared, so clearing Pitch has to fail for the flow to go on from
            // its false output.
            Step("clearNone", "AudioMixerCallClearFloat", Ports("name", "Pitch"), "false");
            // Weights 1 and 3 blend the default snapshot (0) and Quiet (-30): (1·0 + 3·-30) / 4 =
            // -22.5, the value read by getMixed.
            Step("mix", "AudioMixerCallTransitionToSnapshots", Ports("weights", new[] { 1, 3 }, "timeToReach", 0));
            Step("getMixed", "AudioMixerCallGetFloat", Ports("name", "Volume"), "true");
            Step("setOutput", "AudioMixerSetOutputAudioMixerGroup");
            Step("getOutput", "AudioMixerGetOutputAudioMixerGroup");
            Step("groupMixer", "AudioMixerGroupGetAudioMixer");
            Step("snapshotMixer", "AudioMixerSnapshotGetAudioMixer");
            Step("setMode", "AudioMixerSetUpdateMode", Ports("updateMode", "UnscaledTime"));
            Step("getMode", "AudioMixerGetUpdateMode");
            Step("toQuiet", "AudioMixerSnapshotCallTransitionTo", Ports("timeToReach", 1));
            // Each of these nodes reads the main mixer through its audioMixer port.
            foreach (string node in new[] { "groups", "snapshot", "set", "get", "clear", "getCleared", "clearNone", "mix", "getMixed" })
                script.Data("mixer", node, M, "value");
            script.Data("snapshots", "mix", "snapshots", "value");
            script.Data("voiceMixer", "setOutput", M, "value").Data("group", "setOutput", "outputAudioMixerGroup", "value");
            script.Data("voiceMixer", "getOutput", M, "value").Data("voiceMixer", "setMode", M, "value").Data("voiceMixer", "getMode", M, "value");
            // The group read back from the voice mixer goes to groupMixer, which must report the
            // main mixer as its owner.
            script.Data("getOutput", "groupMixer", "audioMixerGroup", "outputAudioMixerGroup");
            // The snapshot found by name feeds both the owner lookup and the final one-second
            // transition to Quiet.
            script.Data("snapshot", "snapshotMixer", "audioMixerSnapshot", "result").Data("snapshot", "toQuiet", "audioMixerSnapshot", "result");
            Record("groups", "result");
            Record("snapshot", "result");
            Record("get", "value");
            Record("getCleared", "value");
            Record("getMixed", "value");
            Record("groupMixer", "audioMixer");
            Record("snapshotMixer", "audioMixer");
            Record("getMode", "updateMode");
            CalmScene.Host(script.ToString());

            CalmScene.Activate("screen_A");

            // The music player keeps its sources as children; the one holding clip C shows the new
            // playlist took effect.
            AudioSource playing = System.Array.Find(music.GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == "C");
            Assert.NotNull(playing);
            Assert.Equal(0.5f, music.MusicVolume);
            // Advances the audio clock past the 0.1 s pause fade.
            AudioScene.Seconds(0.2f);
            Assert.False(playing.isPlaying); // paused
            Assert.Equal(0f, playing.volume);

            Assert.Equal(new[] { "Music", "Effect" }, System.Array.ConvertAll((AudioMixerGroup[])RecordAction.Values[0], g => g.name));
            Assert.Same(quiet, RecordAction.Values[1]);
            // Values after set, after clear and after the weighted mix: -5, 0 and -22.5.
            Assert.Equal(new object[] { -5f, 0f, -22.5f }, RecordAction.Values.GetRange(2, 3));
            Assert.Same(mixer, RecordAction.Values[5]);
            Assert.Same(mixer, RecordAction.Values[6]);
            Assert.Equal(AudioMixerUpdateMode.UnscaledTime, RecordAction.Values[7]);
            Assert.Same(mixer.FindMatchingGroups("Music")[0], voiceMixer.outputAudioMixerGroup);

            // One second has not yet passed, so Volume lies between the mixed -22.5 and Quiet's
            // -30.
            Assert.True(mixer.GetFloat("Volume", out float volume)); // on its way from the mix to the quiet snapshot
            Assert.InRange(volume, -30f, -22.6f);
            AudioScene.Seconds(1f);
            Assert.True(mixer.GetFloat("Volume", out volume));
            Assert.Equal(-30f, volume);
        }
    }
}
