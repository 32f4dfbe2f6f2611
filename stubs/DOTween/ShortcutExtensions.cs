// Stand-in for DOTween's shortcut extensions (DO* on Transform, RectTransform, Image, AudioSource); each makes a
// tween with the component as its target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// DOTween's version also takes an optional snapping flag that rounds the moved value to
		/// whole numbers; this stub has no such argument, so positions are never rounded.
		/// </summary>
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localScale, s => target.localScale = s, Vector3.one * endValue, duration).SetTarget(target);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return DOTween.To(() => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return DOTween.To(() => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration).SetTarget(target);
		}
	}
}
