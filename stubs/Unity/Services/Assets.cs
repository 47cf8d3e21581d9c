// Stand-in for UnityEngine (Unity engine): blank asset types (Sprite, Texture, Texture2D, TextAsset, AnimationClip, RuntimeAnimatorController) and AnimationCurve.
using System;

namespace UnityEngine
{
    public sealed partial class Sprite : Object { }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public partial class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public sealed partial class AnimationClip : Object
    {
        /// <summary>
        /// Can be set here; in Unity, length is read-only and comes from the clip itself.
        /// </summary>
        public float length { get; set; }
    }

    public partial class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Can be set here; in Unity, animationClips is read-only.
        /// </summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    [Serializable]
    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Cubic Hermite between the keys around t, clamped at both ends, as Unity evaluates a curve.
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                var dt = b.time - a.time;
                if (dt <= 0) return b.value;
                var s = (t - a.time) / dt;
                float s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                     + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
