// Stand-in for DOTween (DG.Tweening): tweens and sequences that move transforms as the frame step
// (UnityEngine.Engine.Ticked) advances; only the eases, paths and settings the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutCirc,
        InCirc
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Sidescroller2D
    }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal bool nested;
        /// <summary>
        /// Tweens here use Linear easing unless SetEase is called. DOTween's default ease is
        /// OutQuad, so a tween with no ease set moves differently in this stub.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;

        internal abstract bool TargetGone { get; }

        // Moves the tween to local time `time`; returns true when it has reached its end.
        internal abstract bool GoTo(float time);

        internal void Complete()
        {
            completed = true;
            TweenRunner.Invoke(onComplete);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutCirc:
                    return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InCirc:
                    return 1 - Mathf.Sqrt(1 - t * t);
                default:
                    return t;
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly Action startup;
        private readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        internal override bool TargetGone
        {
            get { return target == null; }
        }

        internal override bool GoTo(float time)
        {
            if (!started)
            {
                // Like DOTween, the start value is read when the tween starts, not when it is made.
                started = true;
                startup();
            }
            elapsed = Mathf.Min(time, duration);
            float t = duration <= 0 ? 1 : elapsed / duration;
            apply(Evaluate(ease, t));
            return elapsed >= duration;
        }
    }

    public sealed class Sequence : Tween
    {
        private class Entry
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Done;
        }

        private readonly List<Entry> entries = new List<Entry>();

        internal Sequence()
        {
            TweenRunner.Add(this);
        }

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                // A tween placed in a sequence is driven by the sequence only.
                tween.nested = true;
                TweenRunner.Remove(tween);
                duration = Mathf.Max(duration, at + tween.duration);
            }
            else
            {
                duration = Mathf.Max(duration, at);
            }
            // Kept ordered by start time (stable), so an earlier tween ends before a later one starts.
            int i = entries.Count;
            while (i > 0 && entries[i - 1].At > at)
            {
                i--;
            }
            entries.Insert(i, new Entry { At = at, Tween = tween, Callback = callback });
        }

        internal override bool TargetGone
        {
            get
            {
                foreach (Entry e in entries)
                {
                    if (e.Tween != null && !e.Done && e.Tween.TargetGone)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal override bool GoTo(float time)
        {
            started = true;
            elapsed = Mathf.Min(time, duration);
            foreach (Entry e in entries.ToArray())
            {
                if (killed)
                {
                    return false;
                }
                if (e.Done || elapsed < e.At)
                {
                    continue;
                }
                if (e.Tween == null)
                {
                    e.Done = true;
                    TweenRunner.Invoke(e.Callback);
                }
                else if (e.Tween.GoTo(elapsed - e.At))
                {
                    e.Done = true;
                    e.Tween.Complete();
                }
            }
            return elapsed >= duration;
        }
    }

    // Drives every tween that is not inside a sequence, once per frame step.
    internal static class TweenRunner
    {
        private static readonly List<Tween> active = new List<Tween>();
        private static bool hooked;

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.Ticked += Step;
            }
            active.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            active.Remove(tween);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // A failing callback is logged and the other tweens go on, as in the engine.
                Debug.LogError(e);
            }
        }

        private static void Step(float deltaTime)
        {
            foreach (Tween tween in active.ToArray())
            {
                if (tween.killed || tween.completed)
                {
                    active.Remove(tween);
                    continue;
                }
                if (tween.TargetGone)
                {
                    // The target was destroyed: the tween (or the sequence holding it) stops.
                    tween.killed = true;
                    active.Remove(tween);
                    continue;
                }
                if (tween.GoTo(tween.elapsed + deltaTime) && !tween.killed)
                {
                    active.Remove(tween);
                    tween.Complete();
                }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween, these move and scale shortcuts take no snapping argument, so values are
        /// never rounded to whole numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition,
                p => target.localPosition = from + (endValue - from) * p);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.position.x, p =>
            {
                Vector3 v = target.position;
                v.x = from + (endValue - from) * p;
                target.position = v;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.position.y, p =>
            {
                Vector3 v = target.position;
                v.y = from + (endValue - from) * p;
                target.position = v;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.one;
            return new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = from + (endValue - from) * p);
        }

        // Moves through the points at constant speed, starting from where the target is (the start
        // is added when it differs from the first point). The mode only orients in the real
        // library; orientation is not modelled.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Sidescroller2D)
        {
            // The pathMode argument is ignored. It also defaults to Sidescroller2D here, while
            // DOTween's DOPath defaults to PathMode.Full3D.
            Vector3[] points = (Vector3[])path.Clone();
            List<Vector3> line = null;
            List<float> lengths = null;
            return new Tweener(target, duration, () =>
            {
                List<Vector3> nodes = new List<Vector3>();
                if (points.Length == 0 || Vector3.Distance(points[0], target.position) > 1e-5f)
                {
                    nodes.Add(target.position);
                }
                nodes.AddRange(points);
                // The Catmull-Rom curve is always sampled at 16 points per segment. DOTween's
                // DOPath instead takes a resolution argument, which defaults to 10.
                line = pathType == PathType.CatmullRom ? CatmullRom(nodes, 16) : nodes;
                lengths = new List<float> { 0 };
                for (int i = 1; i < line.Count; i++)
                {
                    lengths.Add(lengths[i - 1] + Vector3.Distance(line[i - 1], line[i]));
                }
            }, p => target.position = PointAt(line, lengths, p));
        }

        private static Vector3 PointAt(List<Vector3> line, List<float> lengths, float p)
        {
            float total = lengths[lengths.Count - 1];
            if (line.Count == 1 || total <= 0)
            {
                return line[line.Count - 1];
            }
            float d = total * Mathf.Clamp01(p);
            for (int i = 1; i < line.Count; i++)
            {
                if (d <= lengths[i])
                {
                    float seg = lengths[i] - lengths[i - 1];
                    float t = seg <= 0 ? 1 : (d - lengths[i - 1]) / seg;
                    return Vector3.Lerp(line[i - 1], line[i], t);
                }
            }
            return line[line.Count - 1];
        }

        // Samples a Catmull-Rom spline through the nodes (end control points repeat the ends).
        private static List<Vector3> CatmullRom(List<Vector3> nodes, int steps)
        {
            List<Vector3> result = new List<Vector3> { nodes[0] };
            for (int i = 0; i + 1 < nodes.Count; i++)
            {
                Vector3 p0 = nodes[Math.Max(i - 1, 0)];
                Vector3 p1 = nodes[i];
                Vector3 p2 = nodes[i + 1];
                Vector3 p3 = nodes[Math.Min(i + 2, nodes.Count - 1)];
                for (int s = 1; s <= steps; s++)
                {
                    float t = (float)s / steps;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    result.Add((p1 * 2 + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * t2
                        + (p1 * 3 - p0 - p2 * 3 + p3) * t3) * 0.5f);
                }
            }
            return result;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Stops the tween where it is, without calling OnComplete. A tween inside a sequence is
        // left to its sequence.
        public static void Kill(this Tween t)
        {
            if (t.nested)
            {
                return;
            }
            // This Kill has no complete argument. DOTween's Kill(bool complete = false) can also
            // jump the tween to its end and fire its completion before stopping it.
            t.killed = true;
            TweenRunner.Remove(t);
        }
    }
}
