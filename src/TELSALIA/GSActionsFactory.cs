/*
 * Builds CocosSharp actions for the UI nodes: easing wrappers, fades, scale pulses, relative and
 * absolute moves, and delayed callbacks. Nothing runs here. Callers pass the returned action to a
 * node's RunAction. The builders also nest: Bounce is made of Move steps, and Move and MoveTo
 * route easing through Effect.
 */
using CocosSharp;

namespace TELSALIA
{
	public static class GSActionsFactory
	{
		public static CCFiniteTimeAction Loop(CCFiniteTimeAction action1, CCFiniteTimeAction action2)
		{
			return new CCRepeatForever (new CCSequence (action1, action2));
		}

		public static CCFiniteTimeAction Effect(AnimEffect effect, CCFiniteTimeAction action, float period = 0)
		{
			switch (effect) 
			{
			case AnimEffect.BOUNCE:
				return new CCEaseBounceOut (action);
			case AnimEffect.ELASTIC:
				// A period of zero or less keeps the elastic easing's own default period. MoveTo
				// passes its caller's period through here; Move never does.
				if (period > 0) 
				{
					return new CCEaseElasticOut (action, period);
				} 
				else 
				{
					return new CCEaseElasticOut (action);
				}
			case AnimEffect.EASEIN:
				return new CCEaseSineIn (action);
			case AnimEffect.EASEOUT:
				return new CCEaseSineOut (action);
			default:
				return action;
			}
		}

		public static CCFiniteTimeAction FadeIn(float duration)
		{
			return new CCFadeIn (duration);
		}

		public static CCFiniteTimeAction FadeOut(float duration)
		{
			return new CCFadeOut (duration);
		}

		public static CCFiniteTimeAction GrowLoop(float growDuration, float growScale)
		{
			// Despite the name, the sequence plays once. With 0.1s and 1.15 it scales to 1.15,
			// then back to 1, for 0.2s in total.
			var growToRegularSize = new CCScaleTo (growDuration, growScale);
			var growBack = new CCScaleTo (growDuration, 1);
			return new CCSequence (growToRegularSize, growBack);
		}

		public static CCFiniteTimeAction ShrinkLoop(float shrinkDuration, float shrinkScale)
		{
			var growToRegularSize = new CCScaleTo (shrinkDuration, shrinkScale);
			var growBack = new CCScaleTo (shrinkDuration, 1);
			return new CCSequence (growToRegularSize, growBack);
		}

		public static CCFiniteTimeAction GrowShrinkLoop(float growDuration, float shrinkDuration, float growScale, float shrinkScale)
		{
			var growToRegularSize = new CCScaleTo (growDuration, growScale);
			// Unlike GrowLoop and ShrinkLoop, the second step ends at the given scale rather than
			// at 1.
			var growBack = new CCScaleTo (shrinkDuration, shrinkScale);
			return new CCSequence (growToRegularSize, growBack);
		}

		public static CCFiniteTimeAction ShrinkGrowLoop(float shrinkDuration, float growDuration, float shrinkScale, float growScale)
		{
			var growToRegularSize = new CCScaleTo (shrinkDuration, shrinkScale);
			var growBack = new CCScaleTo (growDuration, growScale);
			return new CCSequence (growToRegularSize, growBack);
		}

		public static CCFiniteTimeAction Bounce(GSBlock obj, int times = 1, float amount = 6)
		{
			// Every Move target is fixed from obj.Position now, so each offset is from the
			// starting point, not from the previous step. With amount 6, one bounce goes to +6,
			// then -3, then back to 0, taking 0.30s.
			var up = Move (obj, 0.12f, 0, amount, AnimEffect.EASEOUT);
			var down = Move (obj, 0.12f, 0, -amount / 2);
			// Any count above one adds the same single smaller hop (+3, -3, 0) and lasts 0.45s. A
			// count of 3 behaves like 2.
			if (times > 1) 
			{
				var up2 = Move (obj, 0.09F, 0, amount / 2, AnimEffect.EASEOUT);
				var down2 = Move (obj, 0.06F, 0, -amount / 2);
				var resetPosition = Move (obj, 0.06f, 0, 0, AnimEffect.EASEOUT);

				return new CCSequence (up, down, up2, down2, resetPosition);
			}

			var resetPos = Move (obj, 0.06f, 0, 0, AnimEffect.EASEOUT);
			return new CCSequence (up, down, resetPos);
		}

		public static CCFiniteTimeAction Move(GSBlock obj, float duration, float xAmount, float yAmount, AnimEffect effect = AnimEffect.NONE)
		{
			// The target is absolute and computed once here, so a node moved before the action
			// runs still ends at this point.
			var moveTo = new CCMoveTo (duration, obj.Position + new CCPoint(xAmount, yAmount));
			if (effect != AnimEffect.NONE) 
			{
				return Effect (effect, moveTo);
			} 
			else 
			{
				return moveTo;
			}
		}

		public static CCFiniteTimeAction MoveTo(float duration, float x, float y, AnimEffect effect = AnimEffect.NONE, float animEffectPeriod = 0)
		{
			var moveTo = new CCMoveTo (duration, new CCPoint (x, y));
			if (effect != AnimEffect.NONE) 
			{
				return Effect (effect, moveTo, animEffectPeriod);
			} 
			else 
			{
				return moveTo;
			}
		}

		public static CCFiniteTimeAction DelayAction(float delaySeconds, CCFiniteTimeAction action, CCCallFunc callback)
		{
			return new CCSequence ( 
				new CCDelayTime (delaySeconds),
				action,
				callback
			);
		}

		public static CCFiniteTimeAction DelayCallback(float delaySeconds, CCCallFunc callback)
		{
			return new CCSequence ( 
				new CCDelayTime (delaySeconds),
				callback
			);
		}
	}
}
