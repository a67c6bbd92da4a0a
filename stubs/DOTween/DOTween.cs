// Stand-in for DOTween (DG.Tweening): tweens that interpolate over the engine's frame loop (EngineHost.TweenStep).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InCubic, OutBack, InOutBack, InBounce }

    public enum RotateMode { Fast, LocalAxisAdd }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration;
        // Kept in double, as the engine keeps its clock, so a tween ends on the frame that a wait of its length does.
        internal double elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal int loopsDone;
        internal bool started, complete, killed;
        internal TweenCallback onComplete;

        // The game kills without completing.
        public void Kill(bool complete = false)
        {
            // The complete argument is ignored here, so the tween just stops; in DOTween,
            // Kill(true) first sends the tween to its end and fires its OnComplete callback.
            killed = true;
        }

        public bool IsPlaying()
        {
            return !killed && !complete;
        }

        public Tween Play()
        {
            return this;
        }

        // Captures the start values when the tween (or its run inside a sequence) begins.
        internal abstract void Begin();

        // Sets the target at eased progress t; false when the target was destroyed.
        internal abstract bool Apply(float t);

        internal void Start()
        {
            if (!started)
            {
                started = true;
                Begin();
            }
        }

        internal bool Finish()
        {
            Start();
            if (!Apply(1f))
                return false;
            complete = true;
            onComplete?.Invoke();
            return true;
        }

        // One frame; false once the tween is over.
        internal bool Update(float deltaTime)
        {
            Start();
            elapsed += deltaTime;
            if (elapsed < duration)
                return Apply(DOTween.Evaluate(ease, (float)(elapsed / duration)));
            if (duration > 0f && (loops < 0 || ++loopsDone < loops))
            {
                elapsed %= duration;
                return Apply(DOTween.Evaluate(ease, (float)(elapsed / duration)));
            }
            Finish();
            return false;
        }
    }

    public class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly bool relative;
        private Vector3 start, end;
        private bool isFrom;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, bool relative)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.relative = relative;
        }

        // The target jumps to the given value now and tweens back to where it was.
        public Tweener From()
        {
            isFrom = true;
            started = true;
            start = end;
            end = getter();
            setter(start);
            return this;
        }

        internal override void Begin()
        {
            if (isFrom)
                return;
            start = getter();
            if (relative)
                end = start + end;
        }

        internal override bool Apply(float t)
        {
            if (target == null)
                return false;
            setter(start + (end - start) * t);
            return true;
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private readonly List<float> starts = new List<float>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween tween)
        {
            DOTween.Remove(tween);
            starts.Add(duration);
            items.Add(tween);
            duration += tween.duration;
            return this;
        }

        internal override void Begin()
        {
        }

        // The sequence's ease maps its time; each item then runs with its own ease.
        internal override bool Apply(float t)
        {
            float position = t * duration;
            for (int i = 0; i < items.Count; i++)
            {
                Tween item = items[i];
                if (item.complete || position < starts[i])
                    continue;
                float local = item.duration > 0f ? Mathf.Clamp01((position - starts[i]) / item.duration) : 1f;
                if (local >= 1f)
                {
                    if (!item.Finish())
                        return false;
                    continue;
                }
                item.Start();
                if (!item.Apply(DOTween.Evaluate(item.ease, local)))
                    return false;
            }
            return true;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            EngineHost.TweenStep += Step;
            EngineHost.ResetHooks += active.Clear;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            active.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            active.Remove(tween);
        }

        private static void Step(float deltaTime)
        {
            foreach (Tween tween in active.ToArray())
            {
                if (!tween.killed && !tween.Update(deltaTime))
                    tween.killed = true;
            }
            active.RemoveAll(t => t.killed);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    const float s2 = s * 1.525f;
                    t *= 2f;
                    if (t < 1f)
                        return 0.5f * (t * t * ((s2 + 1f) * t - s2));
                    t -= 2f;
                    return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                default:
                    return t;
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f)
                return 7.5625f * t * t;
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        // -1 loops forever, each loop restarting from the start value.
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, false));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, () => new Vector3(0f, target.localPosition.y, 0f), v =>
            {
                Vector3 p = target.localPosition;
                p.y = v.y;
                target.localPosition = p;
            }, new Vector3(0f, endValue, 0f), duration, false));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Add(new Tweener(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode == RotateMode.LocalAxisAdd));
        }

        // Image and Text: tweens the colour's alpha.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, () => new Vector3(target.color.a, 0f, 0f), v =>
            {
                Color c = target.color;
                c.a = v.x;
                target.color = c;
            }, new Vector3(endValue, 0f, 0f), duration, false));
        }
    }
}
