// Stand-in for Xamarin.Android's Android.OS: bundle, process control, vibrator.
using System;

namespace Android.OS
{
	public class Bundle
	{
	}

	public static class Process
	{
		public static int MyPid()
		{
			return Environment.ProcessId;
		}

		public static void KillProcess(int pid)
		{
			// Ignores pid and exits this process, while Android kills the given process.
			Environment.Exit(0);
		}
	}

	public class Vibrator
	{
		public void Vibrate(long milliseconds)
		{
			Console.WriteLine("vibrate: " + milliseconds + " ms");
		}
	}
}
