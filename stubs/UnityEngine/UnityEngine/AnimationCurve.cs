// Stand-in for Unity's AnimationCurve: keys of time and value joined by cubic Hermite segments with the keys'
// tangents; before the first key and after the last the curve holds their values.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        readonly float[] times, values, inTangents, outTangents;

        AnimationCurve(float[] times, float[] values, float[] inTangents, float[] outTangents)
        {
            this.times = times;
            this.values = values;
            this.inTangents = inTangents;
            this.outTangents = outTangents;
        }

        /// <summary>A curve from (timeStart, valueStart) to (timeEnd, valueEnd) that eases in and out (flat tangents).</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd }, new float[2], new float[2]);
        }

        public float Evaluate(float time)
        {
            int last = times.Length - 1;
            if (last < 0) return 0f;
            if (time <= times[0]) return values[0];
            if (time >= times[last]) return values[last];
            int i = 0;
            while (time > times[i + 1]) i++;
            float dt = times[i + 1] - times[i];
            float t = (time - times[i]) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * values[i] + (t3 - 2f * t2 + t) * dt * outTangents[i]
                + (-2f * t3 + 3f * t2) * values[i + 1] + (t3 - t2) * dt * inTangents[i + 1];
        }
    }
}
