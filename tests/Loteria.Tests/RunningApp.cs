// Test helper: starts the app the way host/ does, each run with its own personal folder, and reads what it shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CocosSharp;
using Loteria.Database;
using Loteria.Scenes;
using LoteriaHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Loteria.Tests
{
    public sealed class RunningApp : IDisposable
    {
        static readonly TextWriter console = Console.Out;
        public AppHost Host { get; private set; }
        public string Home { get; private set; }
        readonly StringWriter output = new StringWriter();

        RunningApp(string home)
        {
            Home = home;
        }

        /// <summary>
        /// Starts the app on a 1080×1920 phone (or the given screen) in a new, empty personal folder.
        /// </summary>
        public static RunningApp Start(int width = 1080, int height = 1920, float density = 3)
        {
            string home = Path.Combine(Path.GetTempPath(), "loteria-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            RunningApp app = new RunningApp(home);
            app.Launch(width, height, density);
            return app;
        }

        /// <summary>
        /// Starts the app again in the same personal folder, as a restart of the program would.
        /// </summary>
        public void Restart()
        {
            Launch(1080, 1920, 3);
        }

        void Launch(int width, int height, float density)
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            // The database handle is a process-wide singleton; a new program start opens it again.
            typeof(GameDatabase).GetField("singletonInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Console.SetOut(output);
            Host = AppHost.Start(width, height, density);
        }

        public string Printed
        {
            get { return output.ToString(); }
        }

        public string Screen
        {
            get { return Host.Screen(); }
        }

        public CCGameView GameView
        {
            get { return Host.GameView; }
        }

        public BaseScene Scene
        {
            get { return (BaseScene)Host.GameView.Director.RunningScene; }
        }

        /// <summary>
        /// The centres of the screen items whose line holds the text, e.g. <c>label "Jugar"</c> or
        /// <c>sprite UI/gear.png</c>, in draw order.
        /// </summary>
        public CCPoint[] FindAll(string item)
        {
            return Screen.Split('\n').Where(l => l.Contains(item + " at ")).Select(l =>
            {
                Match m = Regex.Match(l, @" at \((-?[\d.]+),(-?[\d.]+)\)");
                return new CCPoint(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value));
            }).ToArray();
        }

        public CCPoint Find(string item)
        {
            CCPoint[] all = FindAll(item);
            Assert.True(all.Length > 0, "not on screen: " + item + "\n" + Screen);
            return all[0];
        }

        public void Tap(string item)
        {
            CCPoint p = Find(item);
            Host.Tap(p.X, p.Y);
        }

        public void Tap(float x, float y)
        {
            Host.Tap(x, y);
        }

        /// <summary>
        /// A board of the cards first to first + 15 in order, not yet saved.
        /// </summary>
        public static PlayTablet NewBoard(int first = 1)
        {
            List<PlayTablet_PlayCard> cards = new List<PlayTablet_PlayCard>();
            for (int i = 0; i < 16; i++)
            {
                cards.Add(new PlayTablet_PlayCard(0, 0, first + i, i));
            }
            return new PlayTablet(0, cards);
        }

        /// <summary>
        /// Saves such a board through the app's database and returns its id.
        /// </summary>
        public static int SaveBoard(int first = 1)
        {
            PlayTablet tablet = NewBoard(first);
            GameController.Database.SavePlayTablet(tablet);
            return tablet.Id;
        }

        public T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
