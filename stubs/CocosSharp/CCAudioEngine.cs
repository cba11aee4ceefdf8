// Stand-in for the CocosSharp engine: audio. No sound device; each call prints one line.
using System;
using System.Globalization;

namespace CocosSharp
{
	public class CCAudioEngine
	{
		public static CCAudioEngine SharedEngine { get; } = new CCAudioEngine();

		CCAudioEngine() { }

		static void Print(string what) { Console.WriteLine("audio: " + what); }

		public float BackgroundMusicVolume { set { Print("music volume " + value.ToString(CultureInfo.InvariantCulture)); } }

		public void PlayBackgroundMusic(string filename, bool loop = false) { Print("play music " + filename + (loop ? " loop" : "")); }

		public void StopBackgroundMusic(bool releaseData = false) { Print("stop music"); }

		public void PauseBackgroundMusic() { Print("pause music"); }

		public void ResumeBackgroundMusic() { Print("resume music"); }

		public int PlayEffect(string filename, bool loop = false)
		{
			Print("effect " + filename + (loop ? " loop" : ""));
			// Always 0, where CocosSharp returns an id for the started effect.
			return 0;
		}
	}
}
