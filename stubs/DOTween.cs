// Stand-in for DOTween (DG.Tweening): tweens and sequences advanced by the host frame loop (FrameLoop.Step -> DOTween.Step).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        /// <summary>
        /// Only some of DOTween's eases are here; the sine, circ, elastic, in-bounce and other
        /// eases that DOTween offers are not.
        /// </summary>
        Unset, Linear, OutQuad, InOutQuad, OutCubic, InOutCubic, InExpo, OutExpo, InOutExpo, InBack, OutBack, OutBounce
    }

    /// <summary>
    /// DOTween also has LoopType.Incremental, which is missing here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        // Tweens and sequences updated by Step, in creation order; nested tweens belong to their sequence.
        private static readonly List<Tween> running = new List<Tween>();

        /// <summary>
        /// The body is empty here. DOTween's Init creates its manager object and applies these
        /// settings, while this one ignores both arguments and needs no setup.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null)
        {
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            running.Add(s);
            return s;
        }

        /// <summary>
        /// Only the int overload of DOTween.To exists here; DOTween also has overloads for floats,
        /// vectors, colours and other types.
        /// </summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(null, getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b));
        }

        internal static Tweener Add(Tweener t)
        {
            running.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            running.Remove(t);
        }

        /// <summary>One frame: every playing tween moves on by dt (after its delay).</summary>
        internal static void Step(float dt)
        {
            var snapshot = running.ToArray();
            foreach (var t in snapshot)
            {
                if (!t.active || t.sequenceParent != null) continue;
                if (t.TargetDestroyed())
                {
                    t.DoKill();
                    continue;
                }
                if (!t.isPlaying) continue;
                // The tween moves by the frame time alone; DOTween also scales it by
                // DOTween.timeScale and by each tween's own timeScale, which are missing here.
                float d = dt;
                if (!t.delayComplete)
                {
                    t.elapsedDelay = Snap(t.elapsedDelay + d);
                    if (t.elapsedDelay < t.delay) continue;
                    d = t.elapsedDelay - t.delay;
                    t.elapsedDelay = t.delay;
                    t.delayComplete = true;
                }
                bool mustKill = t.Goto(Snap(t.elapsed + d), true);
                if (!t.active) continue;
                if (mustKill)
                {
                    t.DoKill();
                    continue;
                }
                if (t.isComplete)
                {
                    t.isPlaying = false;
                    if (t.autoKill) t.DoKill();
                }
            }
        }

        // Frame times summed in float drift below the nominal value (50 x 0.02f < 1): a time within
        // 1e-5 s of a whole millisecond is taken as that millisecond, so a tween of 1 s ends on frame 50.
        private static float Snap(float time)
        {
            double ms = Math.Round(time * 1000.0) / 1000.0;
            return Math.Abs(time - ms) < 1e-5 ? (float)ms : time;
        }

        /// <summary>Kills every tween without callbacks.</summary>
        internal static void Clear()
        {
            var snapshot = running.ToArray();
            foreach (var t in snapshot) t.DoKill();
            running.Clear();
        }
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float delay;
        internal float elapsedDelay;
        internal bool delayComplete = true;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isRelative;
        internal bool startupDone;
        internal bool playedOnce;
        internal float elapsed;          // time played, loops included, delay excluded
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal Sequence sequenceParent;

        internal abstract bool Startup();
        internal abstract bool Apply(int loop, float position, bool update);

        internal float FullDuration
        {
            get
            {
                if (duration <= 0) return 0;
                return loops < 0 ? float.PositiveInfinity : duration * loops;
            }
        }

        internal bool TargetDestroyed()
        {
            return target is not null && target == null;
        }

        /// <summary>
        /// Moves to the given time (loops included). update = a playing step: OnStart may fire.
        /// Returns true when the tween cannot go on and must be killed.
        /// </summary>
        internal bool Goto(float to, bool update)
        {
            if (!startupDone)
            {
                if (!Startup()) return true;
                startupDone = true;
            }
            if (update && !playedOnce)
            {
                playedOnce = true;
                Call(onStart);
                if (!active) return false;
            }
            bool wasComplete = isComplete;
            float full = FullDuration;
            if (to < 0) to = 0;
            int loop;
            float position;
            if (to >= full)
            {
                to = full;
                isComplete = true;
                loop = loops > 0 ? loops - 1 : 0;
                position = duration;
            }
            else
            {
                isComplete = false;
                loop = (int)(to / duration);
                position = to - loop * duration;
                if (position >= duration)
                {
                    loop++;
                    position = 0;
                }
            }
            elapsed = to;
            if (!Apply(loop, position, update)) return true;
            if (!active) return false;
            if (isComplete && !wasComplete) Call(onComplete);
            return false;
        }

        /// <summary>The ease applied to a position inside one loop (yoyo loops run backwards).</summary>
        internal float CyclePosition(int loop, float position)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = duration - position;
            return position;
        }

        internal void DoKill()
        {
            active = false;
            isPlaying = false;
            if (sequenceParent == null) DOTween.Remove(this);
            KillChildren();
        }

        internal virtual void KillChildren() { }

        internal void DoRewind(bool includeDelay)
        {
            isPlaying = false;
            if (delay > 0)
            {
                elapsedDelay = includeDelay ? 0 : delay;
                delayComplete = !includeDelay;
            }
            if (startupDone && (elapsed > 0 || isComplete))
            {
                Goto(0, false);
            }
            isComplete = false;
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // DOTween's safe mode: an error inside a tween callback is logged, not thrown.
                Debug.LogWarning("An error inside a tween callback was silently taken care of > " + e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool isFrom;

        internal abstract void SetFrom();
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;
        private float position;     // where the children were last moved to, inside one loop
        private int loop;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void DoInsert(Tween t, float at)
        {
            DOTween.Remove(t);
            at += t.delay;
            lastInsertTime = at;
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0;
            t.delayComplete = true;
            t.isPlaying = true;
            items.Add(new Item { at = at, tween = t });
            float end = at + t.FullDuration;
            if (end > duration) duration = end;
        }

        internal void InsertCallback(TweenCallback callback, float at)
        {
            lastInsertTime = at;
            items.Add(new Item { at = at, callback = callback });
        }

        internal void DoAppendInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
        }

        internal void DoPrependInterval(float interval)
        {
            lastInsertTime = 0;
            duration += interval;
            foreach (var item in items) item.at += interval;
        }

        internal float LastInsertTime { get { return lastInsertTime; } }

        internal override bool Startup()
        {
            if (items.Count == 0 && onStart == null && onComplete == null) return false;
            // Stable sort by position, as DOTween orders a sequence's contents at startup.
            var sorted = new List<Item>(items);
            items.Clear();
            for (int i = 0; i < sorted.Count; i++)
            {
                int j = items.Count;
                while (j > 0 && items[j - 1].at > sorted[i].at) j--;
                items.Insert(j, sorted[i]);
            }
            return true;
        }

        internal override bool Apply(int newLoop, float newPosition, bool update)
        {
            if (newLoop < loop)
            {
                RewindChildren();
                loop = 0;
            }
            while (loop < newLoop)
            {
                // Finish the current loop, then start the next one.
                MoveChildren(Eased(CyclePosition(loop, duration)), update);
                if (!active) return true;
                loop++;
                if (loopType == LoopType.Yoyo)
                {
                    if (loop % 2 == 0) ResetCallbacks();
                }
                else
                {
                    RewindChildren();
                }
            }
            MoveChildren(Eased(CyclePosition(loop, newPosition)), update);
            return true;
        }

        private float Eased(float p)
        {
            if (duration <= 0 || easeType == Ease.Linear) return p;
            return duration * TweenMath.Evaluate(easeType, p / duration);
        }

        private void ResetCallbacks()
        {
            foreach (var item in items) item.fired = false;
        }

        private void RewindChildren()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].tween;
                if (t != null && t.startupDone && !t.TargetDestroyed())
                {
                    t.Goto(0, false);
                }
            }
            ResetCallbacks();
            position = 0;
        }

        private void MoveChildren(float to, bool update)
        {
            if (to >= position)
            {
                foreach (var item in items)
                {
                    if (item.at > to) continue;
                    if (item.callback != null)
                    {
                        if (item.fired) continue;
                        item.fired = true;
                        if (update)
                        {
                            Call(item.callback);
                            if (!active) return;
                        }
                        continue;
                    }
                    var t = item.tween;
                    if (!t.active || t.TargetDestroyed()) continue;
                    float full = t.FullDuration;
                    float local = Math.Min(to - item.at, full);
                    if (t.startupDone && t.isComplete && local >= full) continue;
                    if (t.Goto(local, update))
                    {
                        t.active = false;
                        continue;
                    }
                    if (!active) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];
                    if (item.callback != null)
                    {
                        if (item.at > to) item.fired = false;
                        continue;
                    }
                    var t = item.tween;
                    if (!t.active || !t.startupDone || t.TargetDestroyed()) continue;
                    float local = Math.Max(0, Math.Min(to - item.at, t.FullDuration));
                    if (local != t.elapsed) t.Goto(local, false);
                }
            }
            position = to;
        }

        internal override void KillChildren()
        {
            foreach (var item in items)
            {
                if (item.tween != null && item.tween.active) item.tween.DoKill();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || !s.active || t == null || !t.active || t.sequenceParent != null) return s;
            s.DoInsert(t, s.duration);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s == null || !s.active || t == null || !t.active || t.sequenceParent != null) return s;
            s.DoInsert(t, s.LastInsertTime);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null || !s.active || callback == null) return s;
            s.InsertCallback(callback, s.duration);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null || !s.active) return s;
            s.DoAppendInterval(interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s == null || !s.active) return s;
            s.DoPrependInterval(interval);
            return s;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            if (t == null || !t.active || t.isFrom || t.startupDone) return t;
            t.SetFrom();
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onComplete = action;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onStart = action;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            return SetAutoKill(t, true);
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.delay = delay;
            t.elapsedDelay = 0;
            t.delayComplete = delay <= 0;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            if (loops < -1) loops = -1;
            else if (loops == 0) loops = 1;
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.startupDone) return t;
            t.isRelative = true;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            if (includeLoops || t.duration <= 0) return t.elapsed;
            if (t.isComplete) return t.duration;
            return t.elapsed - (int)(t.elapsed / t.duration) * t.duration;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.isComplete;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        /// <summary>Kills the tween; with complete it first jumps to its end (OnComplete fires) unless it loops forever.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete && !t.isComplete && t.loops >= 0)
            {
                t.delayComplete = true;
                t.elapsedDelay = t.delay;
                if (!t.TargetDestroyed()) t.Goto(t.FullDuration, false);
                if (!t.active) return;
            }
            t.DoKill();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            if (!t.isComplete) t.isPlaying = true;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (changeDelayTo >= 0 && t is Tweener) t.delay = changeDelayTo;
            t.DoRewind(includeDelay);
            t.isPlaying = true;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.DoRewind(includeDelay);
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener FloatTween(UnityEngine.Object target, DOGetter<float> getter, DOSetter<float> setter,
            float endValue, float duration, bool snapping = false)
        {
            Func<float, float, float, float> lerp = TweenMath.LerpF;
            if (snapping) lerp = (a, b, t) => Snapping.Round(TweenMath.LerpF(a, b, t));
            return DOTween.Add(new TweenerCore<float>(target, getter, setter, endValue, duration, lerp, (a, b) => a + b));
        }

        private static Tweener Vector2Tween(UnityEngine.Object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter,
            Vector2 endValue, float duration, bool snapping)
        {
            Func<Vector2, Vector2, float, Vector2> lerp = TweenMath.Lerp2;
            if (snapping) lerp = (a, b, t) => Snapping.Round(TweenMath.Lerp2(a, b, t));
            return DOTween.Add(new TweenerCore<Vector2>(target, getter, setter, endValue, duration, lerp, TweenMath.Add2));
        }

        private static Tweener Vector3Tween(UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, bool snapping)
        {
            Func<Vector3, Vector3, float, Vector3> lerp = TweenMath.Lerp3;
            if (snapping) lerp = (a, b, t) => Snapping.Round(TweenMath.Lerp3(a, b, t));
            return DOTween.Add(new TweenerCore<Vector3>(target, getter, setter, endValue, duration, lerp, TweenMath.Add3));
        }

        private static Tweener AlphaTween(Graphic target, float endValue, float duration)
        {
            return FloatTween(target, () => target.color.a, x =>
            {
                Color c = target.color;
                c.a = x;
                target.color = c;
            }, endValue, duration);
        }

        // Shakes around the start value and ends at it: points of decreasing strength (with fadeOut)
        // in random directions, vibrato per second; the last point is the start itself.
        private static Tweener Shake(UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            float duration, Vector3 strength, int vibrato, float randomness, bool ignoreZAxis, bool snapping, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count + 1];
            offsets[0] = new Vector3(0, 0, 0);
            float angle = (float)(TweenMath.random.NextDouble() * 360);
            for (int i = 1; i < count; i++)
            {
                if (i > 1) angle = angle - 180 + (float)((TweenMath.random.NextDouble() * 2 - 1) * randomness);
                float s = fadeOut ? 1f - (i - 1) / (float)count : 1f;
                double rad = angle * Math.PI / 180;
                double z = ignoreZAxis ? 0 : TweenMath.random.NextDouble() * 2 - 1;
                double r = Math.Sqrt(1 - z * z);
                offsets[i] = new Vector3((float)(Math.Cos(rad) * r) * strength.x * s,
                    (float)(Math.Sin(rad) * r) * strength.y * s, (float)z * strength.z * s);
            }
            offsets[count] = new Vector3(0, 0, 0);
            Func<Vector3, Vector3, float, Vector3> lerp = (a, b, t) =>
            {
                float f = Math.Max(0f, Math.Min(1f, t)) * count;
                int i = Math.Min((int)f, count - 1);
                Vector3 o = TweenMath.Lerp3(offsets[i], offsets[i + 1], f - i);
                Vector3 v = TweenMath.Add3(a, o);
                return snapping ? Snapping.Round(v) : v;
            };
            var t = new TweenerCore<Vector3>(target, getter, setter, new Vector3(0, 0, 0), duration, lerp, null);
            t.endsAtStart = true;
            return DOTween.Add(t);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector2Tween(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration, snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector2Tween(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, snapping);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Color>(target, () => target.color, x => target.color = x, endValue, duration,
                TweenMath.LerpColor, TweenMath.AddColor));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0) endValue = 0;
            else if (endValue > 1) endValue = 1;
            return FloatTween(target, () => target.volume, x => target.volume = x, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return FloatTween(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return AlphaTween(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return AlphaTween(target, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1) endValue = 1;
            else if (endValue < 0) endValue = 0;
            return FloatTween(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return FloatTween(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(x, p.y, p.z);
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, snapping);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.position, x => target.position = x, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, y, p.z);
            }, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(x, s.y, s.z);
            }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, y, s.z);
            }, endValue, duration);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, () => target.localPosition, x => target.localPosition = x, duration,
                new Vector3(strength, strength, strength), vibrato, randomness, true, snapping, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, () => target.localEulerAngles, x => target.localEulerAngles = x, duration,
                new Vector3(strength, strength, strength), vibrato, randomness, false, false, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, () => target.localScale, x => target.localScale = x, duration,
                new Vector3(strength, strength, strength), vibrato, randomness, false, false, fadeOut);
        }

        /// <summary>Writes the end text progressively over the old one, ending at the full end text.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // richTextEnabled is ignored here, so rich-text tags are written out character by
            // character, whereas DOTween keeps each tag whole when it is on.
            if (endValue == null) endValue = "";
            return DOTween.Add(new TweenerCore<string>(target, () => target.text, x => target.text = x, endValue, duration,
                TweenMath.LerpText, null));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.value, x => target.value = x, endValue, duration, snapping);
        }
    }

    internal static class TweenMath
    {
        /// <summary>
        /// Seeded with 0, so shake paths repeat from run to run; DOTween draws them from
        /// UnityEngine.Random.
        /// </summary>
        internal static readonly System.Random random = new System.Random(0);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.OutCubic:
                    t -= 1;
                    return t * t * t + 1;
                case Ease.InOutCubic:
                    if (t < 0.5f) return 4 * t * t * t;
                    t = 2 * t - 2;
                    return 0.5f * t * t * t + 1;
                case Ease.InExpo:
                    return (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo:
                    return 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t < 0.5f) return 0.5f * (float)Math.Pow(2, 20 * t - 10);
                    return 0.5f * (2 - (float)Math.Pow(2, -20 * t + 10));
                case Ease.InBack:
                    return t * t * ((s + 1) * t - s);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: // OutQuad, DOTween's default ease (Unset too)
                    return -t * (t - 2);
            }
        }

        internal static float LerpF(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Lerp2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t));
        }

        internal static Vector3 Lerp3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t), LerpF(a.z, b.z, t));
        }

        internal static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(LerpF(a.r, b.r, t), LerpF(a.g, b.g, t), LerpF(a.b, b.b, t), LerpF(a.a, b.a, t));
        }

        internal static Vector2 Add2(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        internal static Vector3 Add3(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal static Color AddColor(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }

        /// <summary>The first part of the end text replaces the start text, which shrinks as it goes.</summary>
        internal static string LerpText(string start, string end, float t)
        {
            if (start == null) start = "";
            int len = (int)Math.Round(end.Length * t);
            if (len > end.Length) len = end.Length;
            else if (len < 0) len = 0;
            string result = end.Substring(0, len);
            if (len < end.Length && len < start.Length)
            {
                int keep = start.Length > end.Length
                    ? start.Length - (int)(start.Length * (len / (float)end.Length))
                    : start.Length - len;
                keep = Math.Min(keep, start.Length - len);
                if (keep > 0) result += start.Substring(len, keep);
            }
            return result;
        }
    }
}

namespace DG.Tweening.Core
{
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private T startValue;
        private T endValue;
        private bool hasStartValue;
        internal bool endsAtStart;       // shakes: the end value is the start value

        internal TweenerCore(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
        }

        internal override void SetFrom()
        {
            // From: the given value becomes the start, the current one the end; the target jumps there now.
            isFrom = true;
            T from = endValue;
            endValue = getter();
            startValue = isRelative && add != null ? add(endValue, from) : from;
            hasStartValue = true;
            setter(startValue);
        }

        internal override bool Startup()
        {
            if (TargetDestroyed()) return false;
            try
            {
                if (!hasStartValue)
                {
                    startValue = getter();
                    hasStartValue = true;
                }
                if (endsAtStart) endValue = startValue;
                else if (isRelative && !isFrom && add != null) endValue = add(startValue, endValue);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Tween startup failed, tween killed > " + e);
                return false;
            }
            return true;
        }

        internal override bool Apply(int loop, float position, bool update)
        {
            if (TargetDestroyed()) return false;
            float p = CyclePosition(loop, position);
            float f = duration > 0 ? TweenMath.Evaluate(easeType, p / duration) : 1f;
            T value = f == 1f ? endValue : f == 0f ? startValue : lerp(startValue, endValue, f);
            try
            {
                setter(value);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Tween target could not be set, tween killed > " + e);
                return false;
            }
            return true;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>The snapping option of move/size/value tweens: values rounded to whole numbers.</summary>
    internal static class Snapping
    {
        internal static float Round(float v)
        {
            return (float)Math.Round(v);
        }

        internal static Vector2 Round(Vector2 v)
        {
            return new Vector2(Round(v.x), Round(v.y));
        }

        internal static Vector3 Round(Vector3 v)
        {
            return new Vector3(Round(v.x), Round(v.y), Round(v.z));
        }
    }
}
