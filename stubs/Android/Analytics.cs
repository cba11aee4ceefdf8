// Stand-in for Google Analytics (Android.Gms.Analytics): hits are printed instead of sent.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics
	{
		public static GoogleAnalytics GetInstance(Context context)
		{
			// This returns a new object on each call, while the real GetInstance returns one
			// shared instance. NewTracker also ignores the tracking id.
			return new GoogleAnalytics();
		}

		public Tracker NewTracker(string trackingId)
		{
			return new Tracker();
		}
	}

	public class Tracker
	{
		string screenName;

		public void SetScreenName(string screenName)
		{
			this.screenName = screenName;
		}

		public void Send(IDictionary<string, string> hit)
		{
			string line;
			switch (hit["type"])
			{
				case "screen": line = "screen " + screenName; break;
				case "event": line = "event " + hit["category"] + "/" + hit["action"]; break;
				default: line = "exception " + hit["description"] + " fatal=" + hit["fatal"]; break;
			}
			Console.WriteLine("analytics: " + line);
		}
	}

	public static class HitBuilders
	{
		public class ScreenViewBuilder
		{
			public IDictionary<string, string> Build()
			{
				return new Dictionary<string, string> { ["type"] = "screen" };
			}
		}

		public class EventBuilder
		{
			readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["type"] = "event" };

			public EventBuilder SetCategory(string category)
			{
				hit["category"] = category;
				return this;
			}

			public EventBuilder SetAction(string action)
			{
				hit["action"] = action;
				return this;
			}

			public IDictionary<string, string> Build()
			{
				return hit;
			}
		}

		public class ExceptionBuilder
		{
			readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["type"] = "exception" };

			public ExceptionBuilder SetDescription(string description)
			{
				hit["description"] = description;
				return this;
			}

			public ExceptionBuilder SetFatal(bool fatal)
			{
				hit["fatal"] = fatal ? "True" : "False";
				return this;
			}

			public IDictionary<string, string> Build()
			{
				return hit;
			}
		}
	}
}
