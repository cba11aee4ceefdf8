// The start: does Android's part for the app. It launches Droid/MainApplication and Droid/MainActivity on the
// stand-in device, runs the main loop frame by frame and turns typed commands into touches and Back presses.
using System;
using System.Globalization;
using Android.App;
using Android.Runtime;
using CocosSharp;
using Xamarin.Forms.Platform.Android;
using Loteria.Droid;

namespace LoteriaHost
{
    /// <summary>
    /// Holds one launched MainApplication and MainActivity pair and drives them. Each input method
    /// ends by running frames, so the app has reacted before the next command is read.
    /// </summary>
    public class AppHost
    {
        public MainApplication Application { get; private set; }
        public MainActivity Activity { get; private set; }

        /// <summary>
        /// Creates the application and runs the activity's create, start and resume, then lets the first
        /// second of frames run so the title scene is up and the splash is gone.
        /// </summary>
        public static AppHost Start(int widthPixels, int heightPixels, float density)
        {
            AppHost host = new AppHost();
            host.Application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            host.Application.OnCreate();
            // The display size is set after the application's OnCreate but before the activity
            // exists, so the activity's launch sees the requested size. The application's OnCreate
            // still sees the previous metrics, which default to 1080x1920 at density 3.
            HostRuntime.SetDisplay(widthPixels, heightPixels, density);
            host.Activity = new MainActivity();
            HostRuntime.Launch(host.Application, host.Activity);
            host.Run(1);
            return host;
        }

        /// <summary>
        /// CCGameView.Current is read on every access, so this is null until the activity has made
        /// a game view. Frame and Screen check for null and Screen then returns an empty string.
        /// Tap and Drag need the view to exist.
        /// </summary>
        public CCGameView GameView
        {
            get { return CCGameView.Current; }
        }

        /// <summary>
        /// One 1/60 s frame: the main-thread queue, the engine, then the Forms animation ticker.
        /// </summary>
        public void Frame()
        {
            FormsHost.RunMainThreadQueue();
            if (GameView != null)
            {
                GameView.Step();
            }
            FormsHost.SendTick();
        }

        public void Run(double seconds)
        {
            // Time is rounded up to whole frames: 1 s gives 60 frames, 0.5 s gives 30 and 0.01 s
            // gives 1. Zero or a negative time runs no frames.
            int frames = (int)Math.Ceiling(seconds * 60);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// One frame between press and release lets the engine see them as separate events. The
        /// second of frames afterwards lets whatever the tap started, such as a scene change, run.
        /// </summary>
        public void Tap(float x, float y)
        {
            GameView.TouchDown(x, y);
            Frame();
            GameView.TouchUp(x, y);
            Run(1);
        }

        public void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 12;
            GameView.TouchDown(x1, y1);
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                // Twelve moves of one frame each: a drag from (0,0) to (120,60) passes (10,5),
                // (20,10) and so on, and the last move lands exactly on the end point before the
                // release.
                GameView.TouchMove(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Frame();
            }
            GameView.TouchUp(x2, y2);
            Run(1);
        }

        public void Back()
        {
            // Back goes to the activity's OnBackPressed, not to the game view, so it does not
            // depend on a game view existing.
            HostRuntime.PressBack(Activity);
            Run(1);
        }

        public string Screen()
        {
            return GameView != null ? GameView.DescribeScene() : "";
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int width = 1080, height = 1920;
            float density = 3;
            // Exactly three arguments set width, height and density, read with the invariant
            // culture so "2.5" always uses a decimal point. Any other count keeps 1080x1920 at
            // density 3. A malformed number throws here, before the app starts.
            if (args.Length == 3)
            {
                width = int.Parse(args[0], CultureInfo.InvariantCulture);
                height = int.Parse(args[1], CultureInfo.InvariantCulture);
                density = float.Parse(args[2], CultureInfo.InvariantCulture);
            }
            AppHost host = AppHost.Start(width, height, density);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // A null separator array splits on any white space, and dropping empty entries
                // lets runs of spaces act as one. A blank line is skipped.
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                float[] n = new float[words.Length - 1];
                bool numbers = true;
                for (int i = 1; i < words.Length; i++)
                {
                    // &= keeps parsing every word, but the flag ends false if any single word
                    // fails.
                    numbers &= float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1]);
                }
                // The key joins the verb and the argument count, so "tap 10 20" becomes "tap/2". A
                // non-numeric argument makes the count -1, so "tap a 20" reaches default, and so
                // does "tap 10" as "tap/1". Matching is case-sensitive.
                string command = words[0] + "/" + (numbers ? n.Length : -1);
                switch (command)
                {
                    case "tap/2":
                        host.Tap(n[0], n[1]);
                        break;
                    case "drag/4":
                        host.Drag(n[0], n[1], n[2], n[3]);
                        break;
                    case "back/0":
                        host.Back();
                        break;
                    case "wait/1":
                        host.Run(n[0]);
                        break;
                    case "screen/0":
                        // Write is used, not WriteLine, so the description is printed as it is
                        // with no newline added.
                        Console.Write(host.Screen());
                        break;
                    case "quit/0":
                        // Both quit and the end of input exit with code 0.
                        return 0;
                    default:
                        Console.WriteLine("unknown command: " + line.Trim());
                        break;
                }
            }
            return 0;
        }
    }
}
