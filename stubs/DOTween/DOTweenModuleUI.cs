// Stand-in of DOTween's UI module (Graphic colour, RectTransform anchored position) for running the game without the engine.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Shortcut(DOTween.To(() => target.color, c => target.color = c, endValue, duration), target, false);
        }

        /// <summary>With snapping the values are rounded to whole numbers.</summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Shortcut(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration), target, snapping);
        }
    }
}
