// Stand-in of the engine's animation types (Animator, AnimatorStateInfo, AnimationCurve, Keyframe):
// not the engine. An Animator keeps the parameters the game sets and answers them back; no
// controller is loaded, so it is in no state and nothing is animated. An AnimationCurve evaluates
// its keys as the engine does (cubic Hermite between keys, clamped outside them).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        int m_Name;

        // There is no state here (its name hash is 0), so no name matches.
        public bool IsName(string name) { return m_Name != 0 && Animator.StringToHash(name) == m_Name; }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, int> integers = new Dictionary<int, int>();

        [SerializeField] float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // CRC-32 of the name, as the engine hashes names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return unchecked((int)(crc ^ 0xFFFFFFFF));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public void SetBool(int id, bool value) { bools[id] = value; }

        public bool GetBool(string name) { bool v; return bools.TryGetValue(StringToHash(name), out v) && v; }

        public void SetInteger(string name, int value) { integers[StringToHash(name)] = value; }

        public int GetInteger(string name) { int v; return integers.TryGetValue(StringToHash(name), out v) ? v : 0; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        // A trigger is a bool parameter that a transition would reset; none runs here.
        public void SetTrigger(int id) { bools[id] = true; }

        public void ResetTrigger(string name) { bools[StringToHash(name)] = false; }
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public AnimationCurve() : this(new Keyframe[0]) { }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set
            {
                m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            Keyframe last = m_Curve[m_Curve.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
