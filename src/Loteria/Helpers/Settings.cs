/*
 * Keeps player settings in a static in-memory dictionary that is mirrored to a text file. Init
 * sets the file path and loads the file. The typed properties parse the stored strings and fall
 * back to defaults, and each Set rewrites the whole file. Before Init the path is null, so changes
 * stay in memory only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Loteria.Interfaces;
using Xamarin.Forms;

namespace Loteria.Helpers
{
    public enum Stamper { COIN, COLORDOT, BEAN }

    /// <summary>
    /// Player settings, kept as key=value lines in settings.txt in the app's folder. Init reads the
    /// file; every change rewrites it. Missing keys read as the first-start defaults.
    /// </summary>
    public static class Settings
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static string path;

        public static void Init()
        {
            // Clearing first makes a second Init reload from the file instead of merging with the
            // old values.
            values.Clear();
            path = DependencyService.Get<IFileHelper>().GetLocalFilePath("settings.txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    // The line splits at the first '=', so "A=b=c" stores key A with value "b=c".
                    // A line with no '=' gives i = -1 and one that starts with '=' gives 0; both
                    // are skipped. A repeated key keeps its last value.
                    int i = line.IndexOf('=');
                    if (i > 0)
                    {
                        values[line.Substring(0, i)] = line.Substring(i + 1);
                    }
                }
            }
        }

        public static bool Muted { get { return Get("Muted", false); } set { Set("Muted", value); } }
        public static bool ShowWin { get { return Get("ShowWin", true); } set { Set("ShowWin", value); } }
        public static bool LineWin { get { return Get("LineWin", true); } set { Set("LineWin", value); } }
        public static bool FourCornersWin { get { return Get("FourCornersWin", true); } set { Set("FourCornersWin", value); } }
        public static bool PositoWin { get { return Get("PositoWin", true); } set { Set("PositoWin", value); } }
        public static bool Premium { get { return Get("Premium", false); } set { Set("Premium", value); } }

        public static Stamper Stamper
        {
            get
            {
                Stamper stamper;
                // This matches the member name that Set writes, for example "BEAN". A missing or
                // unknown value gives COIN.
                return Enum.TryParse(Read("Stamper"), out stamper) ? stamper : Stamper.COIN;
            }
            set { Set("Stamper", value); }
        }

        private static string Read(string key)
        {
            string value;
            values.TryGetValue(key, out value);
            return value;
        }

        private static bool Get(string key, bool defaultValue)
        {
            bool value;
            // bool.TryParse accepts "True" or "False" in any letter case. A missing key or any
            // other text gives the default.
            return bool.TryParse(Read(key), out value) ? value : defaultValue;
        }

        private static void Set(string key, object value)
        {
            // ToString writes "True" or "False" for bools and the member name for Stamper, which
            // are exactly the forms Get and the Stamper getter read back.
            values[key] = value.ToString();
            if (path != null)
            {
                File.WriteAllLines(path, values.Select(kv => kv.Key + "=" + kv.Value));
            }
        }
    }
}
