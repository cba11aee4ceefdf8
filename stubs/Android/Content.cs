// Stand-in for Xamarin.Android's Android.Content / Android.Content.PM: context, display metrics, intents.
using System;

namespace Android.Content
{
	public class Context
	{
		public const string VibratorService = "vibrator";

		public Resources Resources { get; } = new Resources();

		public object GetSystemService(string name)
		{
			// Any name other than the vibrator gives null here, while Android returns the matching
			// system service.
			return name == VibratorService ? new Android.OS.Vibrator() : null;
		}
	}

	public class Resources
	{
		public DisplayMetrics DisplayMetrics { get { return DisplayMetrics.Current; } }
	}

	public class DisplayMetrics
	{
		internal static DisplayMetrics Current = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };

		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; }
	}

	public class Intent
	{
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified, Landscape, Portrait }

	[Flags]
	public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}
