// Stand-in for Unity's AudioMixer asset: its groups by path, its snapshots and exposed float parameters; nothing is
// mixed. An exposed parameter reads the value set on it, else the snapshots' value, which moves linearly to the target
// of the latest transition over its time (game time, or unscaled time in the UnscaledTime update mode).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        readonly Dictionary<string, float> setValues = new Dictionary<string, float>();
        Dictionary<string, float> transitionFrom, transitionTo;
        float transitionStart, transitionLength;

        public AudioMixer() { }

        /// <summary>Stand-in only: a mixer asset with its groups, by path from the master group ("Master",
        /// "Master/Music"), and its exposed parameters with their values in its first snapshot, "Snapshot".</summary>
        public AudioMixer(string name, string[] groupPaths, params (string name, float value)[] exposedParameters)
        {
            this.name = name;
            foreach (string path in groupPaths) groups.Add(new AudioMixerGroup(this, path));
            AddSnapshot("Snapshot", exposedParameters);
        }

        /// <summary>Stand-in only: adds a snapshot holding these values of the exposed parameters (the others keep
        /// the first snapshot's values).</summary>
        public AudioMixerSnapshot AddSnapshot(string name, params (string name, float value)[] values)
        {
            var snapshotValues = snapshots.Count > 0 ? new Dictionary<string, float>(snapshots[0].values) : new Dictionary<string, float>();
            foreach (var value in values) snapshotValues[value.name] = value.value;
            var snapshot = new AudioMixerSnapshot(this, name, snapshotValues);
            snapshots.Add(snapshot);
            if (transitionTo == null) transitionTo = snapshotValues;
            return snapshot;
        }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        /// <summary>The groups whose paths hold the text, ignoring case.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => g.path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.FirstOrDefault(s => s.name == name); }

        public bool SetFloat(string name, float value)
        {
            if (!IsExposed(name)) return false;
            setValues[name] = value;
            return true;
        }

        public bool ClearFloat(string name)
        {
            if (!IsExposed(name)) return false;
            setValues.Remove(name);
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (!IsExposed(name)) return false;
            value = setValues.TryGetValue(name, out float set) ? set : SnapshotValue(name);
            return true;
        }

        /// <summary>Moves the snapshot values to the weighted mean of the snapshots' values over the time.</summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || weights == null || snapshots.Length != weights.Length) throw new ArgumentException("The snapshots and weights must be arrays of the same length.");
            float total = weights.Sum();
            if (snapshots.Length == 0 || total <= 0f || transitionTo == null) return;
            transitionFrom = transitionTo.Keys.ToDictionary(k => k, SnapshotValue);
            transitionTo = transitionTo.Keys.ToDictionary(k => k, k => snapshots.Select((s, i) => s.values[k] * weights[i]).Sum() / total);
            transitionStart = Now;
            transitionLength = timeToReach;
        }

        float Now { get { return updateMode == AudioMixerUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

        bool IsExposed(string name) { return name != null && transitionTo != null && transitionTo.ContainsKey(name); }

        float SnapshotValue(string name)
        {
            if (transitionFrom == null || transitionLength <= 0f) return transitionTo[name];
            return Mathf.Lerp(transitionFrom[name], transitionTo[name], Mathf.Clamp01((Now - transitionStart) / transitionLength));
        }
    }
}
