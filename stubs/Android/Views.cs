// Stand-in for Xamarin.Android's Android.Views and Android.Runtime: a native view, the activity window.
using System;
using Android.Content;

namespace Android.Views
{
	public class View
	{
		/// <summary>
		/// Android's View has no public constructor without a Context; this one leaves Context
		/// null.
		/// </summary>
		public View()
		{
		}

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
	}

	public class Window
	{
		public WindowManagerFlags Flags { get; private set; }

		public void AddFlags(WindowManagerFlags flags)
		{
			Flags |= flags;
		}
	}

	[Flags]
	public enum WindowManagerFlags { None = 0, Fullscreen = 0x400 }
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}
