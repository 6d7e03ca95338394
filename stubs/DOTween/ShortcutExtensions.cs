// Stand-in replacement for DOTween: the DO* shortcut methods the project calls on Unity components.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- value helpers (written on fields so only the basic struct members are needed) ----

        static float Lerp(float a, float b, float t) => a + (b - a) * t;
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        static Vector3 Snap(Vector3 v, bool snap) => snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        static Vector2 Snap(Vector2 v, bool snap) => snap ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
        static float Wrap180(float d) { d %= 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }

        static TweenerCore<Vector3, Vector3, VectorOptions> TweenVector3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set,
            Vector3 end, float duration, bool snapping)
        {
            var t = DOTween.Make<Vector3, VectorOptions>(target, get, set, end, duration, (a, b, p) => Snap(Lerp(a, b, p), snapping));
            t.plugOptions.snapping = snapping;
            return t;
        }

        static TweenerCore<Vector2, Vector2, VectorOptions> TweenVector2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set,
            Vector2 end, float duration, bool snapping)
        {
            var t = DOTween.Make<Vector2, VectorOptions>(target, get, set, end, duration, (a, b, p) => Snap(Lerp(a, b, p), snapping));
            t.plugOptions.snapping = snapping;
            return t;
        }

        static TweenerCore<float, float, FloatOptions> TweenFloat(object target, DOGetter<float> get, DOSetter<float> set,
            float end, float duration, bool snapping = false)
        {
            var t = DOTween.Make<float, FloatOptions>(target, get, set, end, duration,
                (a, b, p) => snapping ? MathF.Round(Lerp(a, b, p)) : Lerp(a, b, p));
            t.plugOptions.snapping = snapping;
            return t;
        }

        static TweenerCore<Color, Color, ColorOptions> TweenColor(object target, DOGetter<Color> get, DOSetter<Color> set,
            Color end, float duration, bool alphaOnly)
        {
            // Alpha only: the setter keeps the target's current rgb.
            DOSetter<Color> s = alphaOnly ? c => { var k = get(); k.a = c.a; set(k); } : set;
            var t = DOTween.Make<Color, ColorOptions>(target, get, s, end, duration, Lerp);
            t.plugOptions.alphaOnly = alphaOnly;
            return t;
        }

        static TweenerCore<Quaternion, Vector3, QuaternionOptions> TweenRotation(object target, DOGetter<Quaternion> get, DOSetter<Quaternion> set,
            Vector3 end, float duration, RotateMode mode)
        {
            Func<Vector3, Vector3, float, Quaternion> lerp = mode switch
            {
                RotateMode.FastBeyond360 => (a, b, p) => Quaternion.Euler(Lerp(a, b, p)),
                RotateMode.LocalAxisAdd => (a, b, p) => Quaternion.Euler(a) * Quaternion.Euler(Lerp(Vector3.zero, b, p)),
                _ => (a, b, p) => Quaternion.Euler(Lerp(a, new Vector3(a.x + Wrap180(b.x - a.x), a.y + Wrap180(b.y - a.y), a.z + Wrap180(b.z - a.z)), p)),
            };
            var t = DOTween.Make<Quaternion, Vector3, QuaternionOptions>(target, get, set, end, duration, q => q.eulerAngles, lerp);
            t.plugOptions.rotateMode = mode;
            return t;
        }

        /// <summary>Random offsets around the start value, fading out (if asked) and ending on the start value.</summary>
        static Tweener Shake(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration, Vector3 strength,
            int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            int n = Math.Max(2, (int)MathF.Round(Math.Max(1, vibrato) * duration));
            float r = Math.Clamp(randomness / 180f, 0f, 1f);
            var offsets = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float decay = fadeOut ? 1f - (float)i / n : 1f;
                float sign = i % 2 == 0 ? 1f : -1f;
                // DOTween turns each shake step's direction by a random angle of up to randomness
                // degrees. This stub instead flips each axis's sign with chance r/2 and scales it
                // by a random factor from 1 - r/2 to 1, where r is randomness/180 clamped to 0..1.
                // For example, 90 gives r = 0.5: a quarter chance of a flip and a factor between
                // 0.75 and 1.
                float Axis(float s) => s * decay * sign * (UnityEngine.Random.Range(0f, 1f) < r * 0.5f ? -1f : 1f) * UnityEngine.Random.Range(1f - r * 0.5f, 1f);
                offsets[i] = new Vector3(Axis(strength.x), Axis(strength.y), Axis(strength.z));
            }
            var t = DOTween.Make<Vector3, VectorOptions>(target, get, set, Vector3.zero, duration, (a, b, p) =>
            {
                float f = Math.Clamp(p, 0f, 1f) * n;
                int i = Math.Min((int)f, n - 1);
                Vector3 o = Lerp(offsets[i], offsets[i + 1], f - i);
                return Snap(new Vector3(a.x + o.x, a.y + o.y, a.z + o.z), snapping);
            });
            t.ease = Ease.Linear;
            return t;
        }

        static Vector3 Uniform(float s) => new Vector3(s, s, s);

        // ---- Transform ----

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.position, v => { var p = target.position; p.x = v.x; target.position = p; }, new Vector3(endValue, 0f, 0f), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.position, v => { var p = target.position; p.y = v.y; target.position = p; }, new Vector3(0f, endValue, 0f), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.position, v => { var p = target.position; p.z = v.z; target.position = p; }, new Vector3(0f, 0f, endValue), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.localPosition, v => { var p = target.localPosition; p.x = v.x; target.localPosition = p; }, new Vector3(endValue, 0f, 0f), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.localPosition, v => { var p = target.localPosition; p.y = v.y; target.localPosition = p; }, new Vector3(0f, endValue, 0f), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenVector3(target, () => target.localPosition, v => { var p = target.localPosition; p.z = v.z; target.localPosition = p; }, new Vector3(0f, 0f, endValue), duration, snapping);

        /// <summary>Moves by an amount, adding only its own change each frame so other moves on the same target still apply.</summary>
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = Vector3.zero;
            return TweenVector3(target, () => applied, v =>
            {
                var p = target.position;
                target.position = new Vector3(p.x + v.x - applied.x, p.y + v.y - applied.y, p.z + v.z - applied.z);
                applied = v;
            }, byValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenVector3(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => TweenVector3(target, () => target.localScale, v => target.localScale = v, Uniform(endValue), duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => TweenVector3(target, () => target.localScale, v => { var s = target.localScale; s.x = v.x; target.localScale = s; }, new Vector3(endValue, 0f, 0f), duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
            => TweenVector3(target, () => target.localScale, v => { var s = target.localScale; s.y = v.y; target.localScale = s; }, new Vector3(0f, endValue, 0f), duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleZ(this Transform target, float endValue, float duration)
            => TweenVector3(target, () => target.localScale, v => { var s = target.localScale; s.z = v.z; target.localScale = s; }, new Vector3(0f, 0f, endValue), duration, false);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenRotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenRotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => DOTween.Make<Quaternion, NoOptions>(target, () => target.rotation, q => target.rotation = q, endValue, duration, Quaternion.Slerp);

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => DOTween.Make<Quaternion, NoOptions>(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, Quaternion.Slerp);

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => DOShakePosition(target, duration, Uniform(strength), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Shake(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeRotation(target, duration, Uniform(strength), vibrato, randomness, fadeOut);

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration, strength, vibrato, randomness, false, fadeOut);

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeScale(target, duration, Uniform(strength), vibrato, randomness, fadeOut);

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato, randomness, false, fadeOut);

        // ---- Camera (shakes its transform) ----

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakePosition(target, duration, Uniform(strength), vibrato, randomness, fadeOut);

        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(target, () => target.transform.localPosition, v => target.transform.localPosition = v, duration, strength, vibrato, randomness, false, fadeOut);

        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOShakeRotation(target, duration, Uniform(strength), vibrato, randomness, fadeOut);

        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(target, () => target.transform.localEulerAngles, v => target.transform.localEulerAngles = v, duration, strength, vibrato, randomness, false, fadeOut);

        // ---- RectTransform ----

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenVector2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenVector2(target, () => target.anchoredPosition, v => { var p = target.anchoredPosition; p.x = v.x; target.anchoredPosition = p; }, new Vector2(endValue, 0f), duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenVector2(target, () => target.anchoredPosition, v => { var p = target.anchoredPosition; p.y = v.y; target.anchoredPosition = p; }, new Vector2(0f, endValue), duration, snapping);

        // ---- UI ----

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenFloat(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
            => TweenColor(target, () => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), duration, true);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
            => TweenColor(target, () => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), duration, true);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
            => TweenColor(target, () => target.color, c => target.color = c, endValue, duration, false);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => TweenFloat(target, () => target.fillAmount, v => target.fillAmount = v, Math.Clamp(endValue, 0f, 1f), duration);

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => TweenFloat(target, () => target.value, v => target.value = v, endValue, duration, snapping);

        /// <summary>Types the text in: the end text is revealed character by character.</summary>
        public static TweenerCore<string, string, StringOptions> DOText(this Text target, string endValue, float duration)
            => DOTween.Make<string, StringOptions>(target, () => target.text, s => target.text = s, endValue ?? "", duration, (a, b, p) =>
            {
                // DOTween's DOText also takes rich-text and scramble arguments, which this stub
                // lacks. Here each frame shows only the first n characters of the end text, where
                // n is the rounded progress times its length, and the text the target had before
                // is never shown. For example, "Hello" at progress 0.5 shows "Hel".
                int n = (int)MathF.Round(Math.Clamp(p, 0f, 1f) * b.Length);
                return b.Substring(0, n);
            });

        // ---- control by target ----

        /// <summary>Kills the tweens of this target (completing them first, with callbacks, if asked); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var list = DOTween.ByTarget(target);
            foreach (var t in list) t.Kill(complete);
            return list.Length;
        }

        /// <summary>Sends the tweens of this target to their end; returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            var list = DOTween.ByTarget(target);
            foreach (var t in list) t.CompleteNow(withCallbacks);
            return list.Length;
        }

        public static int DOPlayForward(this Component target)
        {
            var list = DOTween.ByTarget(target);
            foreach (var t in list) TweenExtensions.PlayForward(t);
            return list.Length;
        }

        public static int DOPlayBackwards(this Component target)
        {
            var list = DOTween.ByTarget(target);
            foreach (var t in list) TweenExtensions.PlayBackwards(t);
            return list.Length;
        }
    }
}
