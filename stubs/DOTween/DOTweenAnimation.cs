// Stand-in for DOTween (DG.Tweening): the DOTweenAnimation component.
// This is a stand-in written for the plain .NET build. The fields are what the editor would
// set on the component; the tween is made in Awake and played at once when autoPlay is on.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum DOTweenAnimationType
    {
        Move,
        LocalMove,
        Scale,
        Color,
        Fade
    }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        /// <summary>What is tweened; when left empty, this object's transform or its first graphic (text, image) or sprite.</summary>
        public Component target;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isFrom;
        public bool isRelative;
        public bool isIndependentUpdate;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;

        public Tween tween;

        void Awake()
        {
            CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
            tween = null;
        }

        /// <summary>Plays the tween again from its start (fromHere is not used).</summary>
        public void DORestart(bool fromHere = false)
        {
            if (tween == null || !tween.IsActive()) CreateTween();
            if (tween == null) return;
            tween.Restart();
        }

        void CreateTween()
        {
            Tweener t = null;
            Transform tr = target != null ? target.transform : transform;
            switch (animationType) {
                case DOTweenAnimationType.Move:
                    t = ShortcutExtensions.Vector3Tween(tr, () => tr.position, v => tr.position = v, endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalMove:
                    t = ShortcutExtensions.Vector3Tween(tr, () => tr.localPosition, v => tr.localPosition = v, endValueV3, duration);
                    break;
                case DOTweenAnimationType.Scale:
                    t = ShortcutExtensions.Vector3Tween(tr, () => tr.localScale, v => tr.localScale = v, endValueV3, duration);
                    break;
                case DOTweenAnimationType.Color:
                case DOTweenAnimationType.Fade:
                    t = ColorTween(animationType == DOTweenAnimationType.Fade);
                    break;
            }
            if (t == null) return;
            ValueTweenerFlags(t);
            t.SetEase(easeType).SetDelay(delay).SetLoops(loops, loopType).SetUpdate(isIndependentUpdate);
            t.autoKill = autoKill;
            if (isFrom) t.From();
            if (!autoPlay) t.Pause();
            tween = t;
        }

        void ValueTweenerFlags(Tweener t)
        {
            ValueTweener<Vector3> v = t as ValueTweener<Vector3>;
            if (v != null) v.isRelative = isRelative;
        }

        Tweener ColorTween(bool fadeOnly)
        {
            Component c = target != null ? target : (Component)GetComponent<Graphic>() ?? GetComponent<SpriteRenderer>();
            Graphic graphic = c as Graphic;
            SpriteRenderer sprite = c as SpriteRenderer;
            if (graphic != null) return ShortcutExtensions.ColorTween(graphic, () => graphic.color, x => graphic.color = x, EndColor(graphic.color, fadeOnly), duration);
            if (sprite != null) return ShortcutExtensions.ColorTween(sprite, () => sprite.color, x => sprite.color = x, EndColor(sprite.color, fadeOnly), duration);
            return null;
        }

        /// <summary>A fade keeps the colour and moves only the alpha to endValueFloat.</summary>
        Color EndColor(Color current, bool fadeOnly)
        {
            return fadeOnly ? new Color(current.r, current.g, current.b, endValueFloat) : endValueColor;
        }
    }
}
