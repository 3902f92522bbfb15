// Stand-in for DOTween (DG.Tweening): tweens that move their values over game time, advanced each frame
// by a hidden DontDestroyOnLoad component, with easing, delay, completion callback, kill and restart.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>The easing curves the code uses; OutQuad is the default of every new tween.</summary>
	public enum Ease
	{
		OutQuad,
		OutBounce
	}

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delay;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;

		private bool active = true;
		private bool started;
		private float delayLeft;
		private float elapsed;

		internal Tween(object target, float duration)
		{
			this.target = target;
			this.duration = duration;
			DOTween.Add(this);
		}

		/// <summary>False once the tween has completed or was killed.</summary>
		public bool IsActive()
		{
			return active;
		}

		/// <summary>Puts the values back to where the tween started and plays it again, delay included.</summary>
		public void Restart()
		{
			if (!active)
				return;
			if (started)
				Apply(0f);
			started = false;
			elapsed = 0f;
			delayLeft = delay;
		}

		internal void ChangeDelay(float value)
		{
			delay = value;
			if (!started)
				delayLeft = value;
		}

		/// <summary>Advances by dt seconds.</summary>
		internal void Advance(float dt)
		{
			if (!active)
				return;
			// A tween whose target was destroyed dies quietly.
			if (target is UnityEngine.Object o && o == null)
			{
				active = false;
				return;
			}
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f)
					return;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			if (!started)
			{
				started = true;
				Begin();
			}
			elapsed += dt;
			float f = duration <= 0f ? 1f : Mathf.Min(elapsed / duration, 1f);
			Apply(Evaluate(ease, f));
			if (f >= 1f)
				Finish();
		}

		/// <summary>Stops the tween; with complete it first jumps to the end and calls OnComplete.</summary>
		internal void Kill(bool complete)
		{
			if (!active)
				return;
			if (complete && !(target is UnityEngine.Object o && o == null))
			{
				if (!started)
				{
					started = true;
					Begin();
				}
				Apply(1f);
				Finish();
			}
			active = false;
		}

		private void Finish()
		{
			active = false;
			if (onComplete != null)
				onComplete();
		}

		/// <summary>Reads the start value (when the delay is over).</summary>
		internal abstract void Begin();

		/// <summary>Sets the value for the eased fraction t (0 = start, 1 = end).</summary>
		internal abstract void Apply(float t);

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
			case Ease.OutBounce:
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
			default:
				return 1f - (1f - t) * (1f - t);
			}
		}
	}

	/// <summary>A tween of one value (a float is carried in x) between its start and an end value.</summary>
	public sealed class Tweener : Tween
	{
		private readonly Func<Vector3> getter;
		private readonly Action<Vector3> setter;
		private readonly Vector3 endValue;
		private readonly bool snapping;
		private Vector3 startValue;

		internal Tweener(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping)
			: base(target, duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.snapping = snapping;
		}

		internal override void Begin()
		{
			startValue = getter();
		}

		internal override void Apply(float t)
		{
			Vector3 v = startValue + (endValue - startValue) * t;
			if (snapping)
				v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
			setter(v);
		}
	}

	public static class DOTween
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static DOTweenComponent driver;

		internal static void Add(Tween t)
		{
			if (driver == null)
			{
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenComponent>();
			}
			tweens.Add(t);
		}

		/// <summary>Kills every tween of the target; with complete they first jump to their end. Returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.IsActive() && Equals(t.target, targetOrId))
				{
					t.Kill(complete);
					count++;
				}
			}
			tweens.RemoveAll(t => !t.IsActive());
			return count;
		}

		internal static void Update(float dt)
		{
			// Tweens made or killed by callbacks during this pass take effect from the next one.
			foreach (Tween t in tweens.ToArray())
				t.Advance(dt);
			tweens.RemoveAll(t => !t.IsActive());
		}
	}

	/// <summary>The hidden object that advances all tweens by the frame's game time.</summary>
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
