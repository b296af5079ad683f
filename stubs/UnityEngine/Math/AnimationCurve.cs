// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity is not on this machine): keys joined by cubic Hermite segments, as Unity evaluates unweighted tangents.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        // Flat tangents.
        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] sortedKeys;

        public AnimationCurve()
        {
            sortedKeys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A copy of the keys in time order; setting it replaces them all.
        public Keyframe[] keys
        {
            get { return (Keyframe[])sortedKeys.Clone(); }
            set
            {
                // OrderBy is stable, so keys at the same time keep their order.
                sortedKeys = (value ?? new Keyframe[0]).OrderBy(key => key.time).ToArray();
            }
        }

        public int length { get { return sortedKeys.Length; } }

        // A straight line from (timeStart, valueStart) to (timeEnd, valueEnd); a single key when the times are equal.
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        // 0 with no keys. Before the first key and after the last the end value is held. Between two
        // keys the cubic Hermite spline uses the left key's outTangent and the right key's inTangent
        // (slopes in value per unit of time); an infinite tangent makes the segment a step that holds
        // the left value.
        public float Evaluate(float time)
        {
            Keyframe[] k = sortedKeys;
            if (k.Length == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            if (time >= k[k.Length - 1].time)
            {
                return k[k.Length - 1].value;
            }
            int i = 0;
            while (!(time >= k[i].time && time < k[i + 1].time))
            {
                i++;
            }
            Keyframe a = k[i];
            Keyframe b = k[i + 1];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }
}
