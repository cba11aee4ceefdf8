// Stand-in for the CocosSharp engine: the node tree (transforms, lifecycle, listeners, actions, schedules).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

namespace CocosSharp
{
	public class CCNode
	{
		internal CCNode parent;
		internal readonly List<CCNode> children = new List<CCNode>();
		internal int zOrder, cleanups;
		internal bool running, scheduled;
		internal CCDirector director;
		internal readonly List<CCActionState> actions = new List<CCActionState>();
		internal readonly List<CCEventListenerTouchAllAtOnce> listeners = new List<CCEventListenerTouchAllAtOnce>();
		internal readonly List<CCDirector.Once> pendingOnces = new List<CCDirector.Once>();

		CCPoint position, anchorPoint;
		float scaleX = 1, scaleY = 1;
		CCSize contentSize;
		byte opacity = 255;
		CCColor3B color = CCColor3B.White;
		bool visible = true;

		// Fields set directly: subclass overrides of the virtual setters read fields set later.
		public CCNode() { }

		internal CCNode(CCPoint anchor) { anchorPoint = anchor; }

		public virtual byte Opacity { get { return opacity; } set { opacity = value; } }
		public virtual CCPoint AnchorPoint { get { return anchorPoint; } set { anchorPoint = value; } }
		public virtual bool Visible { get { return visible; } set { visible = value; } }
		public virtual CCColor3B Color { get { return color; } set { color = value; } }
		/// <summary>
		/// Stored but never read by ToWorld. In CocosSharp, true makes a node's position place its
		/// lower-left corner instead of its anchor.
		/// </summary>
		public virtual bool IgnoreAnchorPointForPosition { get; set; }
		public virtual CCPoint Position { get { return position; } set { position = value; } }
		public virtual float PositionX { get { return position.X; } set { position.X = value; } }
		public virtual float PositionY { get { return position.Y; } set { position.Y = value; } }
		public virtual float ScaleX { get { return scaleX; } set { scaleX = value; } }
		public virtual float ScaleY { get { return scaleY; } set { scaleY = value; } }
		public virtual float Scale { get { return ScaleX; } set { ScaleX = value; ScaleY = value; } }
		public virtual CCSize ContentSize { get { return contentSize; } set { contentSize = value; } }
		public virtual CCSize ScaledContentSize { get { var s = ContentSize; return new CCSize(s.Width * ScaleX, s.Height * ScaleY); } }
		/// <summary>
		/// In the enclosing layer's space, because ToWorld stops at the first layer or scene.
		/// CocosSharp applies every ancestor's transform.
		/// </summary>
		public CCRect BoundingBoxTransformedToWorld { get { return ToWorld(LocalBox); } }
		public IEnumerable<CCNode> Children { get { return children.ToArray(); } }

		public virtual CCLayer Layer
		{
			get
			{
				for (var n = this; n != null; n = n.parent)
					if (n is CCLayer) return (CCLayer)n;
				return null;
			}
		}

		public virtual CCGameView GameView { get { var scene = Root as CCScene; return scene == null ? null : scene.GameView; } }

		internal CCRect LocalBox { get { var s = ContentSize; return new CCRect(0, 0, s.Width, s.Height); } }
		internal CCNode Root { get { var n = this; while (n.parent != null) n = n.parent; return n; } }
		internal bool InScene { get { return Root is CCScene; } }
		CCDirector FindDirector() { var v = GameView; return v == null ? null : v.Director; }

		public virtual void Update(float dt) { }

		public virtual void OnEnter()
		{
			foreach (var c in children.ToArray()) c.OnEnter();
			running = true;
			foreach (var l in listeners) l.Paused = false;
			FindDirector()?.Attach(this);
		}

		public virtual void OnExit()
		{
			running = false;
			foreach (var l in listeners) l.Paused = true;
			foreach (var c in children.ToArray()) c.OnExit();
		}

		public void Schedule()
		{
			scheduled = true;
			FindDirector()?.Attach(this);
		}

		public void ScheduleOnce(Action<float> selector, float delay)
		{
			pendingOnces.Add(new CCDirector.Once { Node = this, Selector = selector, Delay = delay });
			FindDirector()?.Attach(this);
		}

		public void AddChild(CCNode child, int zOrder = 0)
		{
			// As the engine: a node already among the children can't be added again.
			if (child.parent == this) throw new InvalidOperationException("child already added. It can't be added again");
			if (child.parent != null) child.parent.Detach(child, false);
			child.zOrder = zOrder;
			int i = children.FindIndex(c => c.zOrder > zOrder);
			children.Insert(i < 0 ? children.Count : i, child);
			child.parent = this;
			if (running) child.OnEnter();
		}

		public virtual void RemoveChild(CCNode child, bool cleanup = true)
		{
			if (child != null && child.parent == this) Detach(child, cleanup);
		}

		public virtual void RemoveAllChildren(bool cleanup = true)
		{
			foreach (var c in children.ToArray()) Detach(c, cleanup);
		}

		void Detach(CCNode child, bool cleanup)
		{
			if (child.running) child.OnExit();
			if (cleanup) child.Cleanup();
			children.Remove(child);
			child.parent = null;
		}

		// Stops actions and schedules for good and unregisters from the director; listeners stay.
		internal void Cleanup()
		{
			cleanups++;
			actions.Clear();
			scheduled = false;
			pendingOnces.Clear();
			director?.Forget(this);
			director = null;
			foreach (var c in children) c.Cleanup();
		}

		/// <summary>
		/// The node argument is ignored and the listener always belongs to this node, where
		/// CocosSharp attaches it to node when one is given. A listener of any other kind fails the
		/// cast.
		/// </summary>
		public void AddEventListener(CCEventListener listener, CCNode node = null)
		{
			var l = (CCEventListenerTouchAllAtOnce)listener;
			l.Node = this;
			l.Paused = !running;
			listeners.Add(l);
		}

		public void PauseListeners(bool recursive = false) { if (InScene) SetPaused(true, recursive); }

		public void ResumeListeners(bool recursive = false) { if (InScene) SetPaused(false, recursive); }

		void SetPaused(bool paused, bool recursive)
		{
			foreach (var l in listeners) l.Paused = paused;
			if (recursive) foreach (var c in children) c.SetPaused(paused, true);
		}

		public CCActionState RunAction(CCAction action)
		{
			var state = action.StartWithTarget(this);
			actions.Add(state);
			FindDirector()?.Attach(this);
			return state;
		}

		public CCActionState RunActions(params CCFiniteTimeAction[] actions)
		{
			return RunAction(new CCSequence(actions));
		}

		public Task<CCActionState> RunActionAsync(CCFiniteTimeAction action)
		{
			var done = new TaskCompletionSource<CCActionState>();
			CCActionState state = null;
			state = RunAction(new CCSequence(action, new CCCallFunc(() => done.TrySetResult(state))));
			return done.Task;
		}

		// §0 mapping from this node's space up to layer space; layers and scenes pass through.
		internal CCPoint ToWorld(CCPoint p)
		{
			for (var n = this; n != null && !(n is CCLayer) && !(n is CCScene); n = n.parent)
			{
				var s = n.ContentSize;
				var a = n.AnchorPoint;
				var pos = n.Position;
				p = new CCPoint(pos.X + n.ScaleX * (p.X - a.X * s.Width), pos.Y + n.ScaleY * (p.Y - a.Y * s.Height));
			}
			return p;
		}

		internal CCRect ToWorld(CCRect r)
		{
			var a = ToWorld(r.Origin);
			var b = ToWorld(new CCPoint(r.MaxX, r.MaxY));
			return new CCRect(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
		}

		// Draw order: children with z < 0, the node, then the rest (ties by insertion order).
		internal void Describe(StringBuilder sb)
		{
			if (!Visible) return;
			bool self = false;
			foreach (var c in children.ToArray())
			{
				if (!self && c.zOrder >= 0) { DescribeSelf(sb); self = true; }
				c.Describe(sb);
			}
			if (!self) DescribeSelf(sb);
		}

		internal virtual void DescribeSelf(StringBuilder sb) { }

		internal void DescribeItem(StringBuilder sb, string what, CCRect local)
		{
			var r = ToWorld(local);
			sb.Append(what).Append(" at (").Append(N(r.Origin.X + r.Size.Width / 2)).Append(',').Append(N(r.Origin.Y + r.Size.Height / 2))
				.Append(") size ").Append(N(r.Size.Width)).Append('x').Append(N(r.Size.Height));
			if (Opacity < 255) sb.Append(" opacity ").Append(Opacity);
			sb.Append('\n');
		}

		static string N(float v)
		{
			return float.IsFinite(v) ? (Math.Round(v) + 0.0).ToString("0", CultureInfo.InvariantCulture) : v.ToString(CultureInfo.InvariantCulture);
		}

		// Front to back (reverse draw order); listeners on one node keep registration order.
		internal void CollectListeners(List<CCEventListenerTouchAllAtOnce> into)
		{
			bool self = false;
			for (int i = children.Count - 1; i >= 0; i--)
			{
				if (!self && children[i].zOrder < 0) { into.AddRange(listeners); self = true; }
				children[i].CollectListeners(into);
			}
			if (!self) into.AddRange(listeners);
		}
	}

	public class CCScene : CCNode
	{
		readonly CCGameView gameView;

		public CCScene(CCGameView gameView) { this.gameView = gameView; }

		public override CCGameView GameView { get { return gameView; } }
	}

	public class CCLayer : CCNode
	{
		CCSize size;

		public CCLayer() { }

		// DesignResolution once in a scene with a game view; the setter is ignored.
		public override CCSize ContentSize
		{
			get
			{
				var v = GameView;
				if (v != null) size = new CCSize(v.DesignResolution.Width, v.DesignResolution.Height);
				return size;
			}
			set { }
		}
	}
}
