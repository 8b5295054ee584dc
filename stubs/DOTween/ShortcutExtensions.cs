// Stand-in for DOTween (DG.Tweening): the shortcut extensions on engine types.
// This is a stand-in written for the plain .NET build. Each shortcut makes a tween whose
// target is the object it is called on, so DOKill and DOTween.Kill find it by that object.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Builds the tweens behind the shortcuts on engine types: the float, vector and colour helpers
    /// wrap a getter and a setter in a value tweener that blends linearly, and punch and shake use
    /// a custom tweener that reads the start on its first run and adds an offset worked out from
    /// the eased progress. Each tween is registered with DOTween and has the object it was called
    /// on as its target. The stub offers only a few of the shortcuts that DOTween has; DOMoveY,
    /// DOScale and DORotate, for example, are not here.
    /// </summary>
    public static class ShortcutExtensions
    {
        static readonly System.Random random = new System.Random();

        static float LerpF(float a, float b, float t) { return a + (b - a) * t; }
        static Vector2 LerpV2(Vector2 a, Vector2 b, float t) { return new Vector2(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t)); }
        static Vector3 LerpV3(Vector3 a, Vector3 b, float t) { return new Vector3(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t), LerpF(a.z, b.z, t)); }
        static Color LerpC(Color a, Color b, float t) { return new Color(LerpF(a.r, b.r, t), LerpF(a.g, b.g, t), LerpF(a.b, b.b, t), LerpF(a.a, b.a, t)); }

        internal static Tweener FloatTween(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            ValueTweener<float> t = new ValueTweener<float>(getter, setter, endValue, duration, LerpF);
            t.add = (a, b) => a + b;
            t.target = target;
            return DOTween.Add(t);
        }

        internal static Tweener Vector2Tween(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            ValueTweener<Vector2> t = new ValueTweener<Vector2>(getter, setter, endValue, duration, LerpV2);
            t.add = (a, b) => a + b;
            t.target = target;
            return DOTween.Add(t);
        }

        internal static Tweener Vector3Tween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            ValueTweener<Vector3> t = new ValueTweener<Vector3>(getter, setter, endValue, duration, LerpV3);
            t.add = (a, b) => a + b;
            t.target = target;
            return DOTween.Add(t);
        }

        internal static Tweener ColorTween(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            ValueTweener<Color> t = new ValueTweener<Color>(getter, setter, endValue, duration, LerpC);
            t.target = target;
            return DOTween.Add(t);
        }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.position,
                v => target.position = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping)),
                endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTween(target, () => target.position.x, x => {
                Vector3 p = target.position;
                p.x = Snap(x, snapping);
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return FloatTween(target, () => target.localScale.y, y => {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue, duration);
        }

        /// <summary>
        /// Pushes the scale by punch and springs back to where it started, swinging vibrato times;
        /// elasticity (0 to 1) is how far each swing goes back past the start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            CustomTweener t = new CustomTweener(duration, () => start = target.localScale,
                p => target.localScale = start + punch * PunchFactor(p, vibrato, elasticity));
            t.target = target;
            return DOTween.Add(t);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            Vector3[] points = null;
            CustomTweener t = new CustomTweener(duration, () => {
                start = target.position;
                points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            }, p => {
                Vector3 v = start + AlongPoints(points, p);
                target.position = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
            });
            t.target = target;
            return DOTween.Add(t);
        }

        // ---- RectTransform ----

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector2 start = Vector2.zero;
            Vector3[] points = null;
            CustomTweener t = new CustomTweener(duration, () => {
                start = target.anchoredPosition;
                points = ShakePoints(duration, new Vector3(strength, strength, 0f), vibrato, randomness, fadeOut);
            }, p => {
                Vector3 o = AlongPoints(points, p);
                target.anchoredPosition = new Vector2(Snap(start.x + o.x, snapping), Snap(start.y + o.y, snapping));
            });
            t.target = target;
            return DOTween.Add(t);
        }

        // ---- Other components ----

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return FloatTween(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        /// <summary>Tweens the volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0f) endValue = 0f;
            else if (endValue > 1f) endValue = 1f;
            return FloatTween(target, () => target.volume, v => target.volume = v, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue < 0f) endValue = 0f;
            else if (endValue > 1f) endValue = 1f;
            return FloatTween(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        /// <summary>Tweens the main texture's offset.</summary>
        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        {
            return Vector2Tween(target, () => target.mainTextureOffset, v => target.mainTextureOffset = v, endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Kills the tweens that have this component as target; complete first sends them to their end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // ---- Punch and shake curves ----

        static float PunchFactor(float t, int vibrato, float elasticity)
        {
            if (t <= 0f || t >= 1f) return 0f;
            int swings = vibrato < 1 ? 1 : vibrato;
            float s = (float)Math.Sin(2.0 * Math.PI * swings * t);
            if (s < 0f) s *= elasticity;
            return s * (1f - t);
        }

        /// <summary>
        /// The points a shake passes: from no offset through vibrato points a second, each one
        /// turned about half round from the last (give or take randomness degrees), and back to none.
        /// </summary>
        static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = (int)(vibrato * duration);
            if (count < 2) count = 2;
            Vector3[] points = new Vector3[count + 1];
            double angle = random.NextDouble() * 360.0;
            for (int i = 1; i < count; i++) {
                float fade = fadeOut ? 1f - (float)i / count : 1f;
                double a = angle * Math.PI / 180.0;
                float c = (float)Math.Cos(a);
                float s = (float)Math.Sin(a);
                // The shake turns in the plane of the two axes with strength (x and y when all three have).
                Vector3 d;
                if (strength.z == 0f || (strength.x != 0f && strength.y != 0f)) d = new Vector3(c, s, -c);
                else if (strength.y == 0f) d = new Vector3(c, 0f, s);
                else d = new Vector3(0f, c, s);
                points[i] = new Vector3(d.x * strength.x * fade, d.y * strength.y * fade, d.z * strength.z * fade);
                angle += 180.0 + (random.NextDouble() * 2.0 - 1.0) * randomness;
            }
            return points;
        }

        static Vector3 AlongPoints(Vector3[] points, float t)
        {
            if (points == null) return Vector3.zero;
            int segments = points.Length - 1;
            float f = t * segments;
            int i = (int)f;
            if (i >= segments) return points[segments];
            if (i < 0) return points[0];
            return LerpV3(points[i], points[i + 1], f - i);
        }
    }
}
