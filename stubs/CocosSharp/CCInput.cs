// Stand-in for the CocosSharp engine: touch listeners, touches and events.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
	public abstract class CCEventListener
	{
		internal CCNode Node;
		internal bool Paused = true;
	}

	/// <summary>
	/// The only listener kind here; CocosSharp also has one-by-one touch, mouse and keyboard
	/// listeners.
	/// </summary>
	public class CCEventListenerTouchAllAtOnce : CCEventListener
	{
		public Action<List<CCTouch>, CCEvent> OnTouchesBegan { get; set; }
		public Action<List<CCTouch>, CCEvent> OnTouchesMoved { get; set; }
		public Action<List<CCTouch>, CCEvent> OnTouchesEnded { get; set; }
	}

	public class CCTouch
	{
		internal CCTouch(CCPoint location, CCPoint delta)
		{
			Location = location;
			Delta = delta;
		}

		public CCPoint Location { get; private set; }
		public CCPoint Delta { get; private set; }
	}

	public class CCEvent
	{
		internal bool Stopped;

		internal CCEvent() { }

		public void StopPropogation() { Stopped = true; }
	}
}
