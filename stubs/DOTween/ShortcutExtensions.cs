// Stand-in for DOTween (DG.Tweening): the shortcut extensions that start tweens on transforms and canvas
// groups, the tween settings (ease, delay, completion callback) and DOKill.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, () => new Vector3(target.localPosition.x, 0f, 0f), v =>
			{
				Vector3 p = target.localPosition;
				p.x = v.x;
				target.localPosition = p;
			}, new Vector3(endValue, 0f, 0f), duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, () => new Vector3(target.localPosition.y, 0f, 0f), v =>
			{
				Vector3 p = target.localPosition;
				p.y = v.x;
				target.localPosition = p;
			}, new Vector3(endValue, 0f, 0f), duration, snapping);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new Tweener(target, () => new Vector3(target.alpha, 0f, 0f), v => target.alpha = v.x,
				new Vector3(endValue, 0f, 0f), duration, false);
		}

		/// <summary>Kills the tweens whose target is this component.</summary>
		public static int DOKill(this Component target)
		{
			// This stub has no complete argument and always kills without completing, while
			// DOTween's DOKill also takes an optional complete flag.
			return DOTween.Kill(target);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.ChangeDelay(delay);
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
