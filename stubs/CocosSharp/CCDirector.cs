// Stand-in for the CocosSharp engine: game view, director (scene stack), scheduler, action stepping, touch dispatch.
using System;
using System.Collections.Generic;
using System.Text;

namespace CocosSharp
{
	public class CCGameView : Android.Views.View
	{
		/// <summary>
		/// Every frame counts exactly this long, where CocosSharp passes the real time elapsed
		/// between frames.
		/// </summary>
		const float FrameTime = 1f / 60;
		readonly List<KeyValuePair<int, CCPoint>> touches = new List<KeyValuePair<int, CCPoint>>();
		CCPoint lastTouch;

		public static CCGameView Current { get; private set; }

		internal CCGameView(Android.Content.Context context, CCSizeI viewSize) : base(context)
		{
			ViewSize = viewSize;
			Director = new CCDirector();
			ContentManager = new CCContentManager();
			Current = this;
		}

		public CCDirector Director { get; private set; }
		public CCSizeI DesignResolution { get; set; }
		public CCSizeI ViewSize { get; private set; }
		public CCContentManager ContentManager { get; private set; }

		public void RunWithScene(CCScene scene) { Director.PushScene(scene); }

		// One 1/60 s frame: scene switch, scheduler, actions, queued touches.
		public void Step()
		{
			Director.SwitchScene();
			Director.Tick(FrameTime);
			var queued = touches.ToArray();
			touches.Clear();
			foreach (var t in queued) Dispatch(t.Key, t.Value);
		}

		public void TouchDown(float x, float y) { touches.Add(new KeyValuePair<int, CCPoint>(0, new CCPoint(x, y))); }
		public void TouchMove(float x, float y) { touches.Add(new KeyValuePair<int, CCPoint>(1, new CCPoint(x, y))); }
		public void TouchUp(float x, float y) { touches.Add(new KeyValuePair<int, CCPoint>(2, new CCPoint(x, y))); }

		void Dispatch(int phase, CCPoint location)
		{
			var touch = new CCTouch(location, phase == 0 ? new CCPoint() : location - lastTouch);
			lastTouch = location;
			var scene = Director.RunningScene;
			if (scene == null) return;
			var list = new List<CCEventListenerTouchAllAtOnce>();
			scene.CollectListeners(list);
			var ev = new CCEvent();
			var arg = new List<CCTouch> { touch };
			foreach (var l in list)
			{
				if (ev.Stopped) break;
				if (l.Paused || !l.Node.running || l.Node.Root != scene) continue;
				var callback = phase == 0 ? l.OnTouchesBegan : phase == 1 ? l.OnTouchesMoved : l.OnTouchesEnded;
				if (callback != null) callback(arg, ev);
			}
		}

		public string DescribeScene()
		{
			var sb = new StringBuilder();
			Director.RunningScene?.Describe(sb);
			return sb.ToString();
		}
	}

	public class CCDirector
	{
		internal class Once
		{
			internal CCNode Node;
			internal Action<float> Selector;
			internal float Delay, Elapsed;
		}

		const float Eps = 1e-4f;
		readonly List<CCScene> stack = new List<CCScene>();
		readonly List<CCNode> scheduled = new List<CCNode>();
		readonly List<Once> onces = new List<Once>();
		readonly List<CCNode> targets = new List<CCNode>();

		internal CCDirector() { }

		public CCScene RunningScene { get; private set; }
		public int SceneCount { get { return stack.Count; } }

		public void PushScene(CCScene scene) { stack.Add(scene); }

		public void PopScene() { if (stack.Count > 0) stack.RemoveAt(stack.Count - 1); }

		public void ReplaceScene(CCScene scene) { PopScene(); stack.Add(scene); }

		// The popped scenes exit and are cleaned up now; the root comes back on the next frame.
		public void PopToRootScene()
		{
			while (stack.Count > 1)
			{
				var scene = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				if (scene.running) scene.OnExit();
				scene.Cleanup();
			}
		}

		internal void SwitchScene()
		{
			var top = stack.Count > 0 ? stack[stack.Count - 1] : null;
			var old = RunningScene;
			if (top == old) return;
			if (old != null)
			{
				if (old.running) old.OnExit();
				if (!stack.Contains(old)) old.Cleanup();
			}
			RunningScene = top;
			top?.OnEnter();
		}

		// Registers what the node has asked for (actions, Schedule, ScheduleOnce) with this director.
		internal void Attach(CCNode node)
		{
			node.director = this;
			if (node.actions.Count > 0 && !targets.Contains(node)) targets.Add(node);
			if (node.scheduled && !scheduled.Contains(node)) scheduled.Add(node);
			onces.AddRange(node.pendingOnces);
			node.pendingOnces.Clear();
		}

		internal void Forget(CCNode node)
		{
			scheduled.Remove(node);
			onces.RemoveAll(o => o.Node == node);
		}

		internal void Tick(float dt)
		{
			foreach (var n in scheduled.ToArray())
				if (n.scheduled && n.running) n.Update(dt);
			foreach (var o in onces.ToArray())
			{
				if (!o.Node.running || !onces.Contains(o)) continue;
				o.Elapsed += dt;
				if (o.Elapsed < o.Delay - Eps) continue;
				onces.Remove(o);
				o.Selector(o.Elapsed);
			}
			foreach (var n in targets.ToArray())
			{
				foreach (var s in n.actions.ToArray())
				{
					if (s.Stopped || !n.running) continue;
					if (s.Step(dt))
					{
						s.Finished = true;
						n.actions.Remove(s);
					}
				}
			}
			targets.RemoveAll(n => n.actions.Count == 0);
		}
	}
}
