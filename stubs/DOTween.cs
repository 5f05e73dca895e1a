// Stand-in for DOTween (DG.Tweening): a small working replacement of the tweens and sequences this
// project calls. Tweens start on the next update, take their start values then, and run every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        internal float duration, elapsed;
        internal bool relative, started;
        internal UnityEngine.Object target;
        readonly int born = Engine.frame;
        int loops = 1;
        LoopType loopType;
        TweenCallback onComplete;

        protected Tween(float duration)
        {
            this.duration = duration;
            active.Add(this);
        }

        public float Duration() => duration;
        public bool IsActive() => active.Contains(this);
        public Tween SetRelative() { relative = true; return this; }
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart) { this.loops = loops; this.loopType = loopType; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        /// <summary>Shows the tween at time t of one loop.</summary>
        internal abstract void Goto(float t);

        // Advances by dt over all loops; true once the last loop has ended.
        bool Advance(float dt)
        {
            elapsed += dt;
            bool done = loops >= 0 && elapsed >= loops * duration;
            int loop = done ? Math.Max(loops - 1, 0) : (int)(elapsed / duration);
            float t = done ? duration : elapsed - loop * duration;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - t : t);
            return done;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
            {
                // A tween whose target is destroyed is killed.
                if (t.target is not null && t.target == null) active.Remove(t);
                else if (t.born < Engine.frame && t.Advance(dt))
                {
                    active.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }
    }

    public class Tweener : Tween
    {
        readonly DOGetter<Vector3> get;
        readonly DOSetter<Vector3> set;
        readonly Func<Vector3, Vector3, float, Vector3> at;
        Vector3 from, to;

        internal Tweener(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 to, float duration, Func<Vector3, Vector3, float, Vector3> at = null) : base(duration)
        {
            this.get = get;
            this.set = set;
            this.to = to;
            // The default ease, out-quad.
            this.at = at ?? ((a, b, p) => a + (b - a) * (p * (2 - p)));
        }

        internal override void Goto(float t)
        {
            if (!started)
            {
                started = true;
                from = get();
                if (relative) to = from + to;
            }
            set(at(from, to, duration > 0 ? t / duration : 1));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastAt, shown;

        internal Sequence() : base(0) { }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastAt, t);

        public Sequence Insert(float at, Tween t)
        {
            active.Remove(t);
            items.Add((at, t));
            lastAt = at;
            duration = Math.Max(duration, at + t.duration);
            return this;
        }

        // Each tween is shown at its own time, in time order; going back, in reverse order. A tween
        // starts when the sequence first reaches it.
        internal override void Goto(float t)
        {
            bool back = t < shown;
            shown = t;
            for (int i = 0; i < items.Count; i++)
            {
                (float at, Tween tween) = items[back ? items.Count - 1 - i : i];
                if (t >= at || tween.started) tween.Goto(Math.Clamp(t - at, 0, tween.duration));
            }
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Does nothing here, whereas DOTween's Init sets up its engine and applies these
        /// recycling, safe-mode and logging options.
        /// </summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }
        public static Sequence Sequence() => new Sequence();
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new Tweener(getter, setter, endValue, duration);
        internal static void Update(float dt) => Tween.Update(dt);
    }

    public static class ShortcutExtensions
    {
        static Tweener On(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 to, float duration) =>
            new Tweener(get, set, to, duration) { target = t };

        public static Tweener DOMove(this Transform t, Vector3 to, float duration) =>
            On(t, () => t.position, v => t.position = v, to, duration);
        public static Tweener DOMoveX(this Transform t, float to, float duration) =>
            On(t, () => new Vector3(t.position.x, 0, 0), v => t.position = new Vector3(v.x, t.position.y, t.position.z), new Vector3(to, 0, 0), duration);
        public static Tweener DOMoveY(this Transform t, float to, float duration) =>
            On(t, () => new Vector3(0, t.position.y, 0), v => t.position = new Vector3(t.position.x, v.y, t.position.z), new Vector3(0, to, 0), duration);
        public static Tweener DOMoveZ(this Transform t, float to, float duration) =>
            On(t, () => new Vector3(0, 0, t.position.z), v => t.position = new Vector3(t.position.x, t.position.y, v.z), new Vector3(0, 0, to), duration);
        public static Tweener DORotate(this Transform t, Vector3 to, float duration) =>
            On(t, () => t.localEulerAngles, v => t.localEulerAngles = v, to, duration);
        public static Tweener DOScale(this Transform t, Vector3 to, float duration) =>
            On(t, () => t.localScale, v => t.localScale = v, to, duration);
        public static Tweener DOScaleY(this Transform t, float to, float duration) =>
            On(t, () => new Vector3(0, t.localScale.y, 0), v => t.localScale = new Vector3(t.localScale.x, v.y, t.localScale.z), new Vector3(0, to, 0), duration);

        /// <summary>Shakes the camera about its position, less as the shake ends, and puts it back.</summary>
        public static Tweener DOShakePosition(this Camera camera, float duration, float strength, int vibrato, float randomness)
        {
            Transform t = camera.transform;
            // Vibrato and randomness are ignored here: a new x-y offset is rolled each frame and
            // shrinks linearly to zero. In DOTween, vibrato sets how many shakes happen and
            // randomness how far their directions vary.
            return new Tweener(() => t.position, v => t.position = v, t.position, duration,
                (a, b, p) => p >= 1 ? a : a + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * (strength * (1 - p))) { target = t };
        }
    }
}
