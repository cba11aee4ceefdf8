// Stand-in for the CocosSharp engine: actions. An action is a template; each run gets its own CCActionState.
using System;

namespace CocosSharp
{
	public abstract class CCAction
	{
		internal abstract CCActionState StartWithTarget(CCNode target);
	}

	public abstract class CCFiniteTimeAction : CCAction
	{
		internal readonly float Duration;

		readonly CCFiniteTimeAction inner;
		readonly Func<float, float> ease;

		internal CCFiniteTimeAction(float duration) { Duration = duration; }

		// An ease: runs the inner action with warped progress (exact at t = 1).
		internal CCFiniteTimeAction(CCFiniteTimeAction inner, Func<float, float> ease) : this(inner.Duration)
		{
			this.inner = inner;
			this.ease = ease;
		}

		internal override CCActionState StartWithTarget(CCNode target)
		{
			if (inner == null) return new CCActionState(target, Duration);
			var state = inner.StartWithTarget(target);
			return new FuncState(target, Duration, (n, t) => state.Update(t == 1f ? 1f : ease(t)));
		}
	}

	public class CCActionState
	{
		const float Eps = 1e-4f;
		internal readonly CCNode Target;
		internal readonly float Duration;
		readonly int generation;
		internal bool Finished;
		float elapsed;
		bool started;

		internal CCActionState(CCNode target, float duration)
		{
			Target = target;
			Duration = duration;
			generation = target.cleanups;
		}

		// A cleanup of the target stops every state made before it, nested ones included.
		internal bool Stopped { get { return Finished || Target.cleanups != generation; } }

		// One frame; the first step uses elapsed 0. Returns true when finished.
		internal bool Step(float dt)
		{
			if (started) elapsed += dt;
			started = true;
			return Tick(elapsed);
		}

		internal bool Tick(float time)
		{
			bool done = time >= Duration - Eps;
			Update(done ? 1f : Math.Max(0f, time / Duration));
			return done;
		}

		// t is the progress, 0..1 (eases may overshoot).
		internal virtual void Update(float t) { }

		internal static float Lerp(float a, float b, float t) { return t == 1f ? b : a + (b - a) * t; }
	}

	class FuncState : CCActionState
	{
		readonly Action<CCNode, float> update;

		internal FuncState(CCNode target, float duration, Action<CCNode, float> update) : base(target, duration) { this.update = update; }

		internal override void Update(float t) { update(Target, t); }
	}

	public class CCDelayTime : CCFiniteTimeAction
	{
		public CCDelayTime(float duration) : base(duration) { }
	}

	public class CCOrbitCamera : CCFiniteTimeAction
	{
		/// <summary>
		/// All arguments but the duration are ignored, so it only waits. CocosSharp orbits the
		/// camera around the target.
		/// </summary>
		public CCOrbitCamera(float t, float radius, float deltaRadius, float angleZ, float deltaAngleZ, float angleX, float deltaAngleX) : base(t) { }
	}

	public class CCRepeatForever : CCFiniteTimeAction
	{
		/// <summary>
		/// The inner action is dropped and this only waits forever, where CocosSharp repeats the
		/// inner action without end.
		/// </summary>
		public CCRepeatForever(CCFiniteTimeAction action) : base(float.PositiveInfinity) { }
	}

	public class CCAnimate : CCFiniteTimeAction
	{
		/// <summary>
		/// Only the duration is taken (frames x delay, e.g. 8 x 0.1 = 0.8 s). No frame is ever
		/// shown, where CocosSharp swaps the sprite's displayed frame.
		/// </summary>
		public CCAnimate(CCAnimation animation) : base(animation.Frames.Count * animation.Delay) { }
	}

	public class CCCallFunc : CCFiniteTimeAction
	{
		readonly Action selector;

		public CCCallFunc(Action selector) : base(0) { this.selector = selector; }

		internal override CCActionState StartWithTarget(CCNode target)
		{
			bool called = false;
			return new FuncState(target, 0, (n, t) => { if (!called) { called = true; selector?.Invoke(); } });
		}
	}

	public class CCMoveTo : CCFiniteTimeAction
	{
		readonly CCPoint end;

		public CCMoveTo(float duration, CCPoint position) : base(duration) { end = position; }

		internal override CCActionState StartWithTarget(CCNode target)
		{
			var start = target.Position;
			return new FuncState(target, Duration, (n, t) => n.Position = new CCPoint(CCActionState.Lerp(start.X, end.X, t), CCActionState.Lerp(start.Y, end.Y, t)));
		}
	}

	public class CCScaleTo : CCFiniteTimeAction
	{
		readonly float end;

		public CCScaleTo(float duration, float scale) : base(duration) { end = scale; }

		internal override CCActionState StartWithTarget(CCNode target)
		{
			float sx = target.ScaleX, sy = target.ScaleY;
			return new FuncState(target, Duration, (n, t) => { n.ScaleX = CCActionState.Lerp(sx, end, t); n.ScaleY = CCActionState.Lerp(sy, end, t); });
		}
	}

	public class CCFadeIn : CCFiniteTimeAction
	{
		public CCFadeIn(float duration) : base(duration) { }

		internal override CCActionState StartWithTarget(CCNode target)
		{
			return new FuncState(target, Duration, (n, t) => n.Opacity = (byte)Math.Round(255 * Math.Clamp(t, 0f, 1f)));
		}
	}

	public class CCFadeOut : CCFiniteTimeAction
	{
		public CCFadeOut(float duration) : base(duration) { }

		internal override CCActionState StartWithTarget(CCNode target)
		{
			return new FuncState(target, Duration, (n, t) => n.Opacity = (byte)Math.Round(255 * (1 - Math.Clamp(t, 0f, 1f))));
		}
	}

	public class CCSequence : CCFiniteTimeAction
	{
		readonly CCFiniteTimeAction[] actions;

		public CCSequence(CCFiniteTimeAction action1, CCFiniteTimeAction action2) : this(new[] { action1, action2 }) { }

		public CCSequence(params CCFiniteTimeAction[] actions) : base(Sum(actions)) { this.actions = actions; }

		static float Sum(CCFiniteTimeAction[] actions)
		{
			float d = 0;
			foreach (var a in actions) d += a.Duration;
			return d;
		}

		internal override CCActionState StartWithTarget(CCNode target) { return new State(target, this); }

		// Each child starts when reached; a finished child gets a final t = 1 update.
		class State : CCActionState
		{
			readonly CCFiniteTimeAction[] actions;
			CCActionState current;
			int index;
			float start;

			internal State(CCNode target, CCSequence seq) : base(target, seq.Duration) { actions = seq.actions; }

			internal override void Update(float t)
			{
				float time = t * Duration;
				while (index < actions.Length && !Stopped)
				{
					if (current == null) current = actions[index].StartWithTarget(Target);
					if (!current.Tick(time - start)) return;
					start += actions[index].Duration;
					current = null;
					index++;
				}
			}
		}
	}

	public class CCEaseSineIn : CCFiniteTimeAction
	{
		public CCEaseSineIn(CCFiniteTimeAction action) : base(action, t => 1 - MathF.Cos(t * MathF.PI / 2)) { }
	}

	public class CCEaseSineOut : CCFiniteTimeAction
	{
		public CCEaseSineOut(CCFiniteTimeAction action) : base(action, t => MathF.Sin(t * MathF.PI / 2)) { }
	}

	public class CCEaseBounceOut : CCFiniteTimeAction
	{
		public CCEaseBounceOut(CCFiniteTimeAction action) : base(action, Bounce) { }

		static float Bounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}

	public class CCEaseElasticOut : CCFiniteTimeAction
	{
		public CCEaseElasticOut(CCFiniteTimeAction action) : this(action, 0.3f) { }

		public CCEaseElasticOut(CCFiniteTimeAction action, float period)
			: base(action, t => t <= 0 ? 0 : MathF.Pow(2, -10 * t) * MathF.Sin((t - period / 4) * 2 * MathF.PI / period) + 1) { }
	}
}
