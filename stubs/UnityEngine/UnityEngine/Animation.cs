// Stand-in for Unity's legacy Animation component: its clips as named states, each playing once (WrapMode.Once) in game
// time at its speed, forward or backward, and stopping (time back to 0) at its end. Nothing is animated: the states
// keep their time, so isPlaying and the states' times show what plays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        KeyValuePair<string, AnimationClip>[] clips = new KeyValuePair<string, AnimationClip>[0];
        Dictionary<string, AnimationState> states;

        /// <summary>The default clip, which Play() plays.</summary>
        public AnimationClip clip { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            clips = clips.Where(c => c.Key != newName).Append(new KeyValuePair<string, AnimationClip>(newName, clip)).ToArray();
            states?.Remove(newName);
        }

        Dictionary<string, AnimationState> States()
        {
            if (states == null) states = new Dictionary<string, AnimationState>();
            foreach (var c in clips) if (!states.ContainsKey(c.Key)) states[c.Key] = new AnimationState(c.Key, c.Value);
            return states;
        }

        public AnimationState this[string name] { get { return States().TryGetValue(name, out AnimationState s) ? s : null; } }

        public bool isPlaying { get { return States().Values.Any(s => s.enabled); } }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play() { return clip != null && Play(States().FirstOrDefault(s => s.Value.clip == clip).Key ?? clip.name); }

        /// <summary>Plays the state from its time, stopping the others.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) { Debug.LogWarningFormat("The animation state {0} could not be played because it couldn't be found!", animation); return false; }
            foreach (AnimationState other in States().Values) if (other != state) other.Stop();
            state.enabled = true;
            return true;
        }

        public void Stop(string name) { this[name]?.Stop(); }
        public void Rewind() { foreach (AnimationState s in States().Values) s.time = 0f; }
    }

    public class AnimationState
    {
        float baseTime, since;
        bool playing;
        float stateSpeed = 1f;

        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

        public string name { get; }
        public AnimationClip clip { get; }
        public float length { get { return clip.length; } }

        /// <summary>Whether the state plays; it stops by itself at its end.</summary>
        public bool enabled
        {
            get { Advance(); return playing; }
            set { Advance(); baseTime = time; since = Time.time; playing = value; }
        }

        public float time
        {
            get { Advance(); return playing ? baseTime + (Time.time - since) * stateSpeed : baseTime; }
            set { baseTime = value; since = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return stateSpeed; }
            set { baseTime = time; since = Time.time; stateSpeed = value; }
        }

        internal void Stop() { playing = false; baseTime = 0f; }

        void Advance()
        {
            if (!playing) return;
            float t = baseTime + (Time.time - since) * stateSpeed;
            if ((stateSpeed >= 0f && t >= length) || (stateSpeed < 0f && t <= 0f)) Stop();
        }
    }
}
