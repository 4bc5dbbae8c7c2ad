// Stand-in for the Unity engine's Gradient value types: colour and alpha keys over time 0..1,
// blended linearly between keys.
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    public class Gradient
    {
        // Until SetKeys is called the gradient is opaque white throughout.
        private GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white, time = 0f } };
        private GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1f, time = 0f } };

        /// <summary>
        /// Copies the keys and sorts each set by time, so the caller's arrays stay its own.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(this.colorKeys, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(this.alphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>
        /// Colour at time: the colour and the alpha keys are each blended between the two keys
        /// around it, and held at the first or last key outside their span.
        /// </summary>
        public Color Evaluate(float time)
        {
            int c = Span(colorKeys.Length, i => colorKeys[i].time, time, out float ct);
            int a = Span(alphaKeys.Length, i => alphaKeys[i].time, time, out float at);
            Color color = Color.Lerp(colorKeys[c].color, colorKeys[Math.Min(c + 1, colorKeys.Length - 1)].color, ct);
            color.a = Mathf.Lerp(alphaKeys[a].alpha, alphaKeys[Math.Min(a + 1, alphaKeys.Length - 1)].alpha, at);
            return color;
        }

        // Index of the key at or before time and how far time lies toward the next key.
        private static int Span(int count, Func<int, float> timeOf, float time, out float blend)
        {
            blend = 0f;
            int i = 0;
            while (i + 1 < count && timeOf(i + 1) <= time)
            {
                i++;
            }
            if (i + 1 < count && time > timeOf(i))
            {
                blend = (time - timeOf(i)) / (timeOf(i + 1) - timeOf(i));
            }
            return i;
        }
    }
}
