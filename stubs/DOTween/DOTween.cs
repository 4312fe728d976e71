// Small working replacement for DOTween (DG.Tweening), written for this project: the shortcuts, settings,
// sequences and DOTweenPath the game calls, interpolated each frame by DOTweenComponent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { OutQuad, Linear, OutBack, InBack, InOutBack, OutQuart, InQuart, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, time;
        internal int loops = 1, lastLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete;
        internal bool started, done, killed;

        internal float Full => delay + duration * Math.Max(loops, 1);
        internal virtual bool Dead => killed || target is UnityEngine.Object o && o == null;
        internal virtual bool Has(object t) => target == t;
        internal virtual void Startup() { }
        internal abstract void Apply(float pos);

        // Moves to t seconds after creation (delay included); the start values are taken on the first
        // call past the delay; OnComplete after the final value.
        internal void Goto(float t)
        {
            time = t;
            if (t < delay) return;
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            float lt = t - delay, pos;
            int loop;
            bool end = loops > 0 && lt >= duration * loops;
            if (end) { loop = loops - 1; pos = duration; }
            else if (duration <= 0) { loop = 0; pos = 0; }
            else { loop = (int)(lt / duration); pos = lt - loop * duration; }
            if (loop > lastLoop) { Apply(loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : duration); lastLoop = loop; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) pos = duration - pos;
            Apply(pos);
            if (end && !done) { done = true; onComplete?.Invoke(); }
        }

        internal void Rewind() { done = false; lastLoop = 0; time = 0; }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> make;
        Action<float> m_set;
        internal override void Startup() => m_set = make();
        internal override void Apply(float pos) => m_set(Eval(ease, duration > 0 ? pos / duration : 1));

        static float Eval(Ease e, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.InOutBack:
                    t *= 2;
                    if (t < 1) return 0.5f * t * t * ((s2 + 1) * t - s2);
                    t -= 2; return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2);
                case Ease.OutQuart: t = 1 - t; return 1 - t * t * t * t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutBounce:
                    const float k = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return k * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
                    t -= 2.625f / d; return k * t * t + 0.984375f;
                default: return t * (2 - t);
            }
        }
    }

    public class Sequence : Tween
    {
        internal readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();
        internal Sequence() { ease = Ease.Linear; }
        internal override bool Dead => killed || items.Any(i => i.tween.Dead);
        internal override bool Has(object t) => target != null && target == t || items.Any(i => i.tween.Has(t));

        // Each child runs on its own slice of the sequence; children not reached yet are left alone.
        internal override void Apply(float p)
        {
            foreach (var (c, at) in items)
            {
                float ct = p - at;
                if (ct < 0) { if (c.time > 0) c.Rewind(); continue; }
                ct = Math.Min(ct, c.Full);
                if (ct < c.time) c.Rewind();
                if (ct != c.time || !c.started) c.Goto(ct);
            }
        }
    }

    // Drives every tween; lives on a DontDestroyOnLoad "[DOTween]" object made on the first tween.
    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent s_instance;
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (s_instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.Dead) t.Goto(t.time + Time.deltaTime);
                if (t.Dead || t.done) tweens.Remove(t);
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { var s = new Sequence(); DOTweenComponent.Add(s); return s; }

        // Kills the tweens (and sequences holding one) whose target is the given object.
        public static int Kill(object target)
        {
            int n = 0;
            foreach (var t in DOTweenComponent.tweens)
                if (!t.killed && t.Has(target)) { t.killed = true; n++; }
            return n;
        }

        internal static Tweener To(object target, float d, Func<Action<float>> make)
        {
            var t = new Tweener { target = target, duration = d, make = make };
            DOTweenComponent.Add(t);
            return t;
        }
    }

    sealed class WaitForTween : CustomYieldInstruction
    {
        readonly Tween m_t;
        public WaitForTween(Tween t) { m_t = t; }
        public override bool keepWaiting => !m_t.done && !m_t.Dead;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.ease = e; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween
        { t.loops = loops == 0 ? 1 : loops; t.loopType = type; return t; }
        public static T SetDelay<T>(this T t, float d) where T : Tween { t.delay = d; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
        /// <summary>
        /// Play does nothing in this stub, since every tween runs from the moment it is made,
        /// whereas DOTween can create tweens paused for Play to start.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTween(t);

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTweenComponent.tweens.Remove(t);
            s.items.Add((t, s.duration));
            s.duration += t.Full;
            return s;
        }
    }

    /// <summary>
    /// DOKill here also kills the tweens on a component's transform, unlike DOTween, where it kills
    /// only the tweens whose target is that component.
    /// </summary>
    public static class ShortcutExtensions
    {
        static Tweener V3(Component c, Func<Vector3> get, Action<Vector3> set, Vector3 to, float d) =>
            DOTween.To(c, d, () => { var a = get(); return f => set(a + (to - a) * f); });
        static Tweener F(Component c, Func<float> get, Action<float> set, float to, float d) =>
            DOTween.To(c, d, () => { var a = get(); return f => set(a + (to - a) * f); });
        static Tweener V2(Component c, Func<Vector2> get, Action<Vector2> set, Vector2 to, float d) =>
            DOTween.To(c, d, () => { var a = get(); return f => set(a + (to - a) * f); });

        public static Tweener DOMove(this Transform t, Vector3 to, float d) => V3(t, () => t.position, v => t.position = v, to, d);
        public static Tweener DOMoveX(this Transform t, float to, float d) =>
            F(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, to, d);
        public static Tweener DOMoveY(this Transform t, float to, float d) =>
            F(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, to, d);
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float d) => V3(t, () => t.localPosition, v => t.localPosition = v, to, d);
        public static Tweener DOLocalMoveX(this Transform t, float to, float d) =>
            F(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, to, d);
        public static Tweener DOLocalMoveY(this Transform t, float to, float d) =>
            F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, to, d);
        public static Tweener DOScale(this Transform t, Vector3 to, float d) => V3(t, () => t.localScale, v => t.localScale = v, to, d);
        public static Tweener DOScale(this Transform t, float to, float d) => t.DOScale(Vector3.one * to, d);
        public static Tweener DORotate(this Transform t, Vector3 to, float d, RotateMode m = RotateMode.Fast) => Rotate(t, to, d, m, false);
        public static Tweener DOLocalRotate(this Transform t, Vector3 to, float d, RotateMode m = RotateMode.Fast) => Rotate(t, to, d, m, true);

        // Fast turns the shortest way on each axis; FastBeyond360 goes the whole way to the angles given.
        static Tweener Rotate(Transform t, Vector3 to, float d, RotateMode m, bool local) => DOTween.To(t, d, () =>
        {
            var a = local ? t.localEulerAngles : t.eulerAngles;
            var delta = to - a;
            if (m == RotateMode.Fast) delta = new Vector3(Wrap(delta.x), Wrap(delta.y), Wrap(delta.z));
            return f => { if (local) t.localEulerAngles = a + delta * f; else t.eulerAngles = a + delta * f; };
        });
        static float Wrap(float x) { x %= 360; return x > 180 ? x - 360 : x < -180 ? x + 360 : x; }

        public static Tweener DOFade(this Graphic g, float to, float d) =>
            F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, to, d);
        public static Tweener DOFade(this SpriteRenderer r, float to, float d) =>
            F(r, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, to, d);
        public static Tweener DOFade(this CanvasGroup g, float to, float d) => F(g, () => g.alpha, a => g.alpha = a, to, d);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 to, float d) =>
            V2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, to, d);
        public static Tweener DOAnchorPosX(this RectTransform t, float to, float d) =>
            F(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, to, d);
        public static Tweener DOAnchorPosY(this RectTransform t, float to, float d) =>
            F(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, to, d);
        public static Tweener DOAnchorMax(this RectTransform t, Vector2 to, float d) => V2(t, () => t.anchorMax, v => t.anchorMax = v, to, d);
        public static Tweener DOAnchorMin(this RectTransform t, Vector2 to, float d) => V2(t, () => t.anchorMin, v => t.anchorMin = v, to, d);
        public static Tweener DOPivot(this RectTransform t, Vector2 to, float d) => V2(t, () => t.pivot, v => t.pivot = v, to, d);

        // Kills the tweens on this component and on its transform.
        public static int DOKill(this Component c) => DOTween.Kill(c) + (c != null && c.transform != c ? DOTween.Kill(c.transform) : 0);
    }

    // Moves its transform from where it stands through wayPoints (world positions, straight segments at
    // even speed) over duration seconds once DOPlay is called.
    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wayPoints = new List<Vector3>();
        public float duration = 1;
        public UnityEvent onStart = new UnityEvent(), onComplete = new UnityEvent();

        /// <summary>
        /// Each call builds a new tween from where the transform stands at that moment. DOTween's
        /// DOTweenPath builds one tween, plays it on Start by default, and DOPlay only plays that
        /// tween.
        /// </summary>
        public void DOPlay()
        {
            var tr = transform;
            var t = DOTween.To(tr, duration, () =>
            {
                var pts = new List<Vector3> { tr.position };
                pts.AddRange(wayPoints);
                float total = 0;
                for (int i = 1; i < pts.Count; i++) total += (pts[i] - pts[i - 1]).magnitude;
                return f =>
                {
                    float left = f * total;
                    for (int i = 1; i < pts.Count; i++)
                    {
                        float seg = (pts[i] - pts[i - 1]).magnitude;
                        if (left <= seg || i == pts.Count - 1) { tr.position = pts[i - 1] + (pts[i] - pts[i - 1]) * (seg > 0 ? Math.Min(left / seg, 1) : 1); return; }
                        left -= seg;
                    }
                };
            }).SetEase(Ease.Linear);
            t.onStart = () => onStart.Invoke();
            t.onComplete = () => onComplete.Invoke();
        }
    }
}
