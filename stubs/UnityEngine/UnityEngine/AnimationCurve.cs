// Stand-in for Unity's AnimationCurve: keys joined by cubic Hermite segments of their tangents; before the first key
// and after the last the curve holds their values; a curve without keys is 0.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        Keyframe[] m_Keys;

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }

        /// <summary>A curve from (timeStart, valueStart) to (timeEnd, valueEnd) that eases in and out (flat tangents).</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
