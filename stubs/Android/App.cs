// Stand-in for Xamarin.Android's Android.App: activity, application, attributes, and the host's entry points.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	public class Activity : Context
	{
		internal Application HostApplication;

		public Window Window { get; } = new Window();

		// As on Android, the base methods tell the application's lifecycle callbacks.
		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			foreach (var c in Callbacks()) c.OnActivityCreated(this, savedInstanceState);
		}

		protected virtual void OnStart()
		{
			foreach (var c in Callbacks()) c.OnActivityStarted(this);
		}

		protected virtual void OnResume()
		{
			foreach (var c in Callbacks()) c.OnActivityResumed(this);
		}

		/// <summary>
		/// This base does nothing, while Android's default finishes the activity. Only an override
		/// reacts to Back here.
		/// </summary>
		public virtual void OnBackPressed()
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		Application.IActivityLifecycleCallbacks[] Callbacks()
		{
			return HostApplication == null ? new Application.IActivityLifecycleCallbacks[0] : HostApplication.Callbacks.ToArray();
		}

		/// <summary>
		/// Only create, start and resume are run. This stub has no pause, stop or destroy step, so
		/// those lifecycle callbacks are never raised, unlike on Android when the activity leaves
		/// the screen.
		/// </summary>
		internal void Launch()
		{
			OnCreate(null);
			OnStart();
			OnResume();
		}
	}

	public class Application : Context
	{
		internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

		protected Application(IntPtr javaReference, JniHandleOwnership transfer)
		{
		}

		public virtual void OnCreate()
		{
		}

		public virtual void OnTerminate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			Callbacks.Add(callback);
		}

		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			Callbacks.Remove(callback);
		}

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public bool MultiProcess { get; set; }
		public bool AllowTaskReparenting { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}

	// What Android itself does for the host: display size, activity start-up, the Back key.
	public static class HostRuntime
	{
		public static void SetDisplay(int widthPixels, int heightPixels, float density)
		{
			DisplayMetrics.Current = new DisplayMetrics { WidthPixels = widthPixels, HeightPixels = heightPixels, Density = density };
		}

		public static void Launch(Application application, Activity activity)
		{
			activity.HostApplication = application;
			activity.Launch();
		}

		public static void PressBack(Activity activity)
		{
			activity.OnBackPressed();
		}
	}
}
