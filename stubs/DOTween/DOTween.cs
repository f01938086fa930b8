// Working replacement for DOTween (DG.Tweening), written from the game's calls: DOTween.To for float
// and Vector3, KillAll, From, OnComplete, SetDelay, SetLoops (Yoyo), SetEase (InOutQuad) and the
// shortcuts DOFade, DOColor, DOScale and DOMoveY, with DOKill for the tweens of one target. Tweens
// advance with scaled time each frame, land on the end value, then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T _value);
	public delegate void TweenCallback();

	public enum LoopType { Restart, Yoyo }
	public enum Ease { Linear, InOutQuad }

	public class Tweener
	{
		internal float duration, delay, elapsed;
		internal Action begin, from;
		internal Action<float> apply;
		internal object target;
		int loops = 1;
		LoopType loopType;
		/// <summary>
		/// With no SetEase the progress here stays linear, whereas DOTween's default ease is
		/// OutQuad.
		/// </summary>
		Ease ease;
		TweenCallback onComplete;
		bool begun;

		// The given end value becomes the start, applied at once, and the current value the end.
		public Tweener From()
		{
			from();
			begun = true;
			return this;
		}

		public Tweener OnComplete(TweenCallback _callback) { onComplete = _callback; return this; }
		public Tweener SetDelay(float _delay) { delay = _delay; return this; }
		public Tweener SetLoops(int _loops, LoopType _loopType) { loops = _loops; loopType = _loopType; return this; }
		public Tweener SetEase(Ease _ease) { ease = _ease; return this; }

		// Returns true once the tween has finished.
		internal bool Step(float _deltaTime)
		{
			elapsed += _deltaTime;
			if (elapsed < delay) return false;
			if (!begun)
			{
				begun = true;
				begin();
			}
			float t = duration > 0 ? (elapsed - delay) / duration : float.MaxValue;
			if (loops < 0 || t < loops)
			{
				int cycle = (int)t;
				float p = t - cycle;
				apply(Eased(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - p : p));
				return false;
			}
			apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
			onComplete?.Invoke();
			return true;
		}

		float Eased(float _p) => ease == Ease.InOutQuad ? (_p < 0.5f ? 2 * _p * _p : 1 - (2 - 2 * _p) * (2 - 2 * _p) / 2) : _p;
	}

	public static class DOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener>();
		static bool hooked;

		public static Tweener To(DOGetter<float> _getter, DOSetter<float> _setter, float _endValue, float _duration) =>
			Make(_getter, _setter, _endValue, _duration, (a, b, p) => a + (b - a) * p);

		public static Tweener To(DOGetter<Vector3> _getter, DOSetter<Vector3> _setter, Vector3 _endValue, float _duration) =>
			Make(_getter, _setter, _endValue, _duration, (a, b, p) => a + (b - a) * p);

		/// <summary>
		/// The _complete flag is ignored: tweens are dropped where they are, with no end value and
		/// no OnComplete, whereas DOTween's KillAll(true) completes them first.
		/// </summary>
		public static int KillAll(bool _complete = false)
		{
			int killed = tweens.Count;
			tweens.Clear();
			return killed;
		}

		// Removes the target's tweens without completing them.
		internal static int Kill(object _target) => tweens.RemoveAll(t => t.target == _target);

		internal static Tweener Make<T>(DOGetter<T> _get, DOSetter<T> _set, T _end, float _duration, Func<T, T, float, T> _lerp)
		{
			T start = default;
			var tween = new Tweener { duration = _duration };
			tween.begin = () => start = _get();
			tween.apply = p => _set(_lerp(start, _end, p));
			tween.from = () =>
			{
				start = _end;
				_end = _get();
				_set(start);
			};
			if (!hooked)
			{
				hooked = true;
				EngineHost.afterUpdate += Update;
			}
			tweens.Add(tween);
			return tween;
		}

		static void Update()
		{
			foreach (Tweener tween in tweens.ToArray())
			{
				bool done = true;
				try { done = tween.Step(Time.deltaTime); }
				catch (Exception e) { EngineHost.Report(e); }
				if (done) tweens.Remove(tween);
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static int DOKill(this Component _target) => DOTween.Kill(_target);

		public static Tweener DOFade(this SpriteRenderer _target, float _endValue, float _duration) =>
			On(_target, DOTween.To(() => _target.color.a, a => _target.color = new Color(_target.color.r, _target.color.g, _target.color.b, a), _endValue, _duration));

		public static Tweener DOColor(this SpriteRenderer _target, Color _endValue, float _duration) =>
			On(_target, DOTween.Make(() => _target.color, c => _target.color = c, _endValue, _duration, Color.Lerp));

		public static Tweener DOScale(this Transform _target, Vector3 _endValue, float _duration) =>
			On(_target, DOTween.To(() => _target.localScale, v => _target.localScale = v, _endValue, _duration));

		public static Tweener DOMoveY(this Transform _target, float _endValue, float _duration) =>
			On(_target, DOTween.To(() => _target.position.y, y => _target.position = new Vector3(_target.position.x, y, _target.position.z), _endValue, _duration));

		static Tweener On(Component _target, Tweener _tween)
		{
			_tween.target = _target;
			return _tween;
		}
	}
}
