// Small replacement of HOTween written from the game's callers: only the members the scripts use.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }

    public abstract class TweenBase
    {
        // Uses up dt; true when finished, leaving the unused time in dt.
        internal abstract bool Step(ref float dt);
        internal abstract bool Has(object target);
    }

    // Sits on the "HOTween" GameObject; the engine calls Update once per frame.
    internal sealed class HOTweenRunner : MonoBehaviour
    {
        void Update() { HOTween.Tick(); }
    }
}

namespace Holoville.HOTween
{
    public enum UpdateType { Update, TimeScaleIndependentUpdate }
    public enum EaseType { Linear, EaseOutQuad, EaseOutQuart, EaseOutQuint, EaseOutBounce, EaseOutElastic }
    public enum LoopType { Restart, Yoyo }

    public static class HOTween
    {
        public static UpdateType defUpdateType = UpdateType.Update;
        static readonly List<TweenBase> running = new List<TweenBase>();
        static HOTweenRunner runner;

        /// <summary>
        /// permanentInstance is ignored: the HOTween object is always kept across scene loads
        /// through DontDestroyOnLoad. In HOTween, this argument is what chooses that.
        /// </summary>
        public static void Init(bool permanentInstance) { Add(null); }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener t = new Tweener(target, duration, parms);
            Add(t);
            return t;
        }

        // Jumps the target's running tweens and sequences to their end.
        public static void Complete(object target) { StepAll(t => t.Has(target), float.PositiveInfinity); }

        internal static void Tick()
        {
            StepAll(t => true, defUpdateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        static void StepAll(Func<TweenBase, bool> pick, float dt)
        {
            foreach (TweenBase t in running.ToArray())
            {
                float left = dt;
                if (running.Contains(t) && pick(t) && t.Step(ref left)) running.Remove(t);
            }
        }

        internal static void Add(TweenBase t)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<HOTweenRunner>();
            }
            if (t != null && !running.Contains(t)) running.Add(t);
        }

        internal static void Remove(TweenBase t) { running.Remove(t); }
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float amplitude, period;
        internal int loops = 1;
        internal LoopType loopType;

        public TweenParms Prop(string name, object value) { props.Add(new KeyValuePair<string, object>(name, value)); return this; }
        public TweenParms Ease(EaseType easeType) { return Ease(easeType, 0f, 0f); }
        public TweenParms Ease(EaseType easeType, float amplitude, float period)
        {
            ease = easeType; this.amplitude = amplitude; this.period = period;
            return this;
        }
        public TweenParms Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
    }

    /// <summary>
    /// In this stub SequenceParms is empty, while HOTween's own SequenceParms carries options such
    /// as loops and callbacks.
    /// </summary>
    public class SequenceParms { }

    public class Tweener : TweenBase
    {
        readonly object target;
        readonly float duration;
        readonly TweenParms p;
        readonly List<PropTween> props = new List<PropTween>();
        bool started;
        float time;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target; this.duration = duration; p = parms;
            foreach (KeyValuePair<string, object> kv in parms.props) props.Add(new PropTween(target, kv.Key, kv.Value));
        }

        internal override bool Has(object t) { return Equals(target, t); }

        internal override bool Step(ref float dt)
        {
            if (target is UnityEngine.Object o && o == null) return true;
            if (p.loops < 0 && float.IsInfinity(dt)) return false;
            if (!started) { started = true; foreach (PropTween pt in props) pt.Begin(); }
            time += dt;
            float total = duration * p.loops;
            bool done = p.loops >= 0 && time >= total;
            int cycle; float frac;
            if (duration <= 0f) { cycle = Math.Max(p.loops - 1, 0); frac = 1f; }
            else if (done) { cycle = p.loops - 1; frac = 1f; }
            else { cycle = (int)(time / duration); frac = (time - cycle * duration) / duration; }
            if (p.loopType == LoopType.Yoyo && cycle % 2 == 1) frac = 1f - frac;
            float eased = Easing.Apply(p.ease, frac, duration, p.amplitude, p.period);
            foreach (PropTween pt in props) pt.Apply(frac, eased, duration);
            dt = done ? Math.Max(time - total, 0f) : 0f;
            return done;
        }
    }

    // One tweened member of a target, found by reflection (property or field; boxed structs too).
    internal sealed class PropTween
    {
        readonly object target, end;
        readonly PropertyInfo pi;
        readonly FieldInfo fi;
        object start;

        internal PropTween(object target, string name, object end)
        {
            this.target = target; this.end = end;
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && pi == null && fi == null; t = t.BaseType)
                if ((pi = t.GetProperty(name, flags)) == null) fi = t.GetField(name, flags);
            if (pi == null && fi == null) throw new MissingMemberException(target.GetType().Name, name);
        }

        internal void Begin() { start = pi != null ? pi.GetValue(target) : fi.GetValue(target); }

        internal void Apply(float raw, float t, float duration)
        {
            object v;
            if (end is PlugVector3Path path) v = path.GetPoint(Easing.Apply(path.ease, raw, duration, 0f, 0f));
            else if (end is Vector3 ve) v = (Vector3)start + (ve - (Vector3)start) * t;
            else if (end is Quaternion qe) v = Quaternion.Slerp((Quaternion)start, qe, t);
            else if (end is Color e)
            {
                Color s = (Color)start;
                v = new Color(s.r + (e.r - s.r) * t, s.g + (e.g - s.g) * t, s.b + (e.b - s.b) * t, s.a + (e.a - s.a) * t);
            }
            else
            {
                float fs = Convert.ToSingle(start), fe = Convert.ToSingle(end);
                v = Convert.ChangeType(fs + (fe - fs) * t, pi != null ? pi.PropertyType : fi.FieldType);
            }
            if (pi != null) pi.SetValue(target, v); else fi.SetValue(target, v);
        }
    }

    public class Sequence : TweenBase
    {
        // Each item is a Tweener, a float interval in seconds, or a callback.
        readonly List<object> items = new List<object>();
        int index;
        float waited;

        /// <summary>
        /// The parms are ignored in this stub, so a sequence plays its items once, in order.
        /// </summary>
        public Sequence(SequenceParms parms) { }

        public void Append(Tweener tweener) { HOTween.Remove(tweener); items.Add(tweener); }
        public void AppendInterval(float seconds) { items.Add(seconds); }
        public void AppendCallback(TweenDelegate.TweenCallback callback) { items.Add(callback); }
        public void AppendCallback(GameObject go, string method, object value, SendMessageOptions options)
        {
            items.Add(new TweenDelegate.TweenCallback(delegate { if (go != null) go.SendMessage(method, value, options); }));
        }
        public void Play() { HOTween.Add(this); }

        internal override bool Has(object target)
        {
            for (int i = index; i < items.Count; i++)
                if (items[i] is Tweener t && t.Has(target)) return true;
            return false;
        }

        internal override bool Step(ref float dt)
        {
            for (; index < items.Count; index++)
            {
                object item = items[index];
                if (item is Tweener t) { if (!t.Step(ref dt)) return false; }
                else if (item is float seconds)
                {
                    waited += dt;
                    if (waited < seconds) { dt = 0f; return false; }
                    dt = waited - seconds; waited = 0f;
                }
                else ((TweenDelegate.TweenCallback)item)();
            }
            return true;
        }
    }

    internal static class Easing
    {
        internal static float Apply(EaseType ease, float t, float duration, float amplitude, float period)
        {
            float u = 1f - t;
            switch (ease)
            {
                case EaseType.Linear: return t;
                case EaseType.EaseOutQuart: return 1f - u * u * u * u;
                case EaseType.EaseOutQuint: return 1f - u * u * u * u * u;
                case EaseType.EaseOutBounce:
                    const float k = 7.5625f, w = 2.75f;
                    if (t < 1f / w) return k * t * t;
                    if (t < 2f / w) { t -= 1.5f / w; return k * t * t + 0.75f; }
                    if (t < 2.5f / w) { t -= 2.25f / w; return k * t * t + 0.9375f; }
                    t -= 2.625f / w;
                    return k * t * t + 0.984375f;
                case EaseType.EaseOutElastic:
                    // Decaying sine around the end; period in seconds (default 0.3 of the duration).
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    float d = duration > 0f ? duration : 1f, p = period > 0f ? period : d * 0.3f;
                    float a = Math.Max(amplitude, 1f);
                    float s = amplitude < 1f ? p / 4f : p / (2f * (float)Math.PI) * (float)Math.Asin(1f / a);
                    return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * 2f * Math.PI / p) + 1f;
                default: return 1f - u * u;
            }
        }
    }
}
