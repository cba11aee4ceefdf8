/*
 * Plays games on boards saved with RunningApp.SaveBoard and ticked in the board list, covering
 * dealing from the deck, stamping cells, winning-pattern borders under each setting, won and lost
 * counts, leaving a game, the stamper choice and the banner ad. Everything is read back from the
 * text dump of the screen. Cell takes a card's lowest frame to reach the board rather than the
 * dealt strip, Strip collects the card frames on the blank card's row, and ShownAt looks for a
 * fully opaque line at a point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using CocosSharp;
using Loteria.Database;
using Loteria.Helpers;
using Loteria.Scenes;
using Plugin.InAppBilling;
using TELSALIA;
using Xamarin.Forms;
using Xunit;

namespace Loteria.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Each deck tap shows the dealt card big with a close button until that button is tapped,
        /// then adds the card to the strip; dealing goes on for at least five cards and until the
        /// last one is on the board, so a strip of 40 3 51 22 9 stops after five deals while 40 3
        /// 51 22 48 deals again.
        /// </summary>
        [Fact]
        public void DealingShowsTheBigCardUntilTappedAwayAndTheBoardMarksWithTheStamper()
        {
            using (RunningApp app = StartGame())
            {
                List<int> strip;
                // At least five deals, then on until a card of the board (cards 1-16) comes.
                do
                {
                    int deals = Strip(app).Count + 1;
                    app.Tap("sprite UI/Deck.png");
                    app.Host.Run(1);
                    // The big card and its close button must be consecutive lines of the dump; the
                    // dealt card's id is taken from the first of them.
                    Match big = Regex.Match(app.Screen, @"sprite (\d+)\.png at \S+ size \d+x\d+\nsprite UI/close_circle_button.png at \S+ size \d+x\d+\n");
                    Assert.True(big.Success, app.Screen);
                    // Checked on the first deal only; the ignored deck tap is proven below by the
                    // strip growing by exactly one.
                    if (deals == 1)
                    {
                        // While the big card is up, neither the deck nor the board takes a tap.
                        app.Tap("sprite UI/Deck.png");
                        Tap(app, Cell(app, 13));
                        Assert.False(ShownAt(app, "sprite UI/penny.png", null));
                    }
                    app.Tap("sprite UI/close_circle_button.png");
                    Assert.DoesNotContain("close_circle_button", app.Screen);
                    // After closing, the strip has grown by one, ends with the card shown big and
                    // repeats no card.
                    strip = Strip(app);
                    Assert.Equal(deals, strip.Count);
                    Assert.Equal(big.Groups[1].Value, strip.Last().ToString());
                    Assert.Equal(deals, strip.Distinct().Count());
                }
                while (strip.Count < 5 || strip.Last() > 16);
                CCPoint cell = Cell(app, strip.Last());
                // The stamp must land on the board cell of the last dealt card.
                Tap(app, cell);
                Assert.True(ShownAt(app, "sprite UI/penny.png", cell), app.Screen);
            }
        }

        /// <summary>
        /// After all 54 deals the dealt list stays at 55, one more than the cards dealt; a further
        /// deck tap adds nothing and shows no big card.
        /// </summary>
        [Fact]
        public void TheDeckDoesNothingOnceEveryCardIsDealt()
        {
            using (RunningApp app = StartGame())
            {
                List<GSButton> dealt = app.Field<List<GSButton>>(app.Scene, "dealtCardList");
                CCPoint deck = app.Find("sprite UI/Deck.png");
                for (int i = 0; i < 54; i++)
                {
                    Tap(app, deck);
                    app.Tap("sprite UI/close_circle_button.png");
                }
                Assert.Equal(55, dealt.Count);
                Tap(app, deck);
                Assert.Equal(55, dealt.Count);
                Assert.DoesNotContain("close_circle_button", app.Screen);
                Assert.IsType<PlayScene>(app.Scene);
            }
        }

        /// <summary>
        /// Cell n is found as card n+1 and tapped without dealing; bordered lists the indices whose
        /// cell shows the selection icon fully opaque. Numbering the 4-by-4 board row by row, 0 1 2
        /// 3 is a row, 0 3 12 15 are the corners and 5 6 9 10 is the centre, and each is bordered
        /// only when ShowWin and its own setting are on: with lines off, the same taps border just
        /// the corners, and 0 1 2 12 15 completes nothing.
        /// </summary>
        [Theory]
        [InlineData(true, true, true, true, "0 1 2 3", "0 1 2 3")]
        [InlineData(true, false, true, true, "0 1 2 3 12 15", "0 3 12 15")]
        [InlineData(true, true, false, true, "0 3 12 15", "")]
        [InlineData(true, true, true, true, "0 1 2 12 15", "")]
        [InlineData(true, true, true, true, "5 6 9 10", "5 6 9 10")]
        [InlineData(true, true, true, false, "5 6 9 10", "")]
        [InlineData(false, true, true, true, "0 1 2 3 12 15", "")]
        public void WinningPatternsGetBordersAsSettingsAllow(bool showWin, bool line, bool corners, bool posito, string tapped, string bordered)
        {
            using (RunningApp app = RunningApp.Start())
            {
                // The win settings are changed after Start and before the board is saved and
                // played.
                Settings.ShowWin = showWin;
                Settings.LineWin = line;
                Settings.FourCornersWin = corners;
                Settings.PositoWin = posito;
                RunningApp.SaveBoard();
                Play(app);
                foreach (string cell in tapped.Split(' '))
                {
                    Tap(app, Cell(app, int.Parse(cell) + 1));
                }
                IEnumerable<int> withBorder = Enumerable.Range(0, 16).Where(i => ShownAt(app, "sprite UI/selected_cell_icon.png", Cell(app, i + 1)));
                Assert.Equal(bordered, string.Join(" ", withBorder));
            }
        }

        /// <summary>
        /// Gane or Perdi asks Borrar tablas?; No leaves game 1 as it was, while Si counts the
        /// result and starts game 2 with an empty strip, a new shuffle, no stamps and an
        /// interstitial.
        /// </summary>
        [Theory]
        [InlineData("Gane", "wonCount")]
        [InlineData("Perdi", "lostCount")]
        public void WonOrLostCountsStartsTheNextGameAndShowsAnInterstitial(string button, string count)
        {
            using (RunningApp app = StartGame())
            {
                app.Tap("sprite UI/Deck.png");
                app.Host.Run(1);
                app.Tap("sprite UI/close_circle_button.png");
                CCPoint cell = Cell(app, 1);
                Tap(app, cell);
                IList shuffled = app.Field<IList>(app.Scene, "shuffledCardIds");

                app.Tap("label \"" + button + "\"");
                Assert.Contains("label \"Borrar tablas?\"", app.Screen);
                app.Tap("label \"No\"");
                Assert.DoesNotContain("label \"Borrar tablas?\"", app.Screen);
                Assert.Contains("label \"Juego 1\"", app.Screen);
                Assert.Equal(0, app.Field<int>(app.Scene, count));
                Assert.Single(Strip(app));
                Assert.True(ShownAt(app, "sprite UI/penny.png", cell));

                app.Tap("label \"" + button + "\"");
                app.Tap("label \"Si\"");
                Assert.Contains("label \"Juego 2\"", app.Screen);
                Assert.Equal(1, app.Field<int>(app.Scene, count));
                Assert.Contains("label \"1\"", app.Screen);
                Assert.Empty(Strip(app));
                Assert.NotEqual(shuffled.Cast<int>(), app.Field<IList>(app.Scene, "shuffledCardIds").Cast<int>());
                Assert.False(ShownAt(app, "sprite UI/penny.png", null));
                Assert.Contains("ad: interstitial shown", app.Printed);
            }
        }

        /// <summary>
        /// Both the on-screen back button and the device back ask first, and the game stays in
        /// PlayScene until Si.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LeavingAGameAsksFirstThenReturnsToTheList(bool deviceBack)
        {
            using (RunningApp app = StartGame())
            {
                if (deviceBack)
                {
                    app.Host.Back();
                }
                else
                {
                    app.Tap("sprite UI/back-button.png");
                }
                Assert.Contains("label \"Esta seguro/a?\"", app.Screen);
                Assert.IsType<PlayScene>(app.Scene);
                app.Tap("label \"Si\"");
                Assert.IsType<myTabletsScene>(app.Scene);
            }
        }

        /// <summary>
        /// Each row's before is the previous row's choice. The choice is stored in
        /// Settings.Stamper, survives app.Restart() and sets the icon stamped on the cell of card
        /// 6.
        /// </summary>
        [Theory]
        [InlineData("Frijol", "Moneda", Stamper.COIN, "UI/penny.png")]
        [InlineData("Moneda", "Marcador", Stamper.COLORDOT, "UI/dot.png")]
        [InlineData("Marcador", "Frijol", Stamper.BEAN, "UI/bean.png")]
        public void TheChosenStamperIsKeptAndMarksTheNextGame(string before, string choice, Stamper stamper, string icon)
        {
            using (RunningApp app = RunningApp.Start())
            {
                RunningApp.SaveBoard();
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("label \"" + before + "\"");
                app.Tap("label \"" + choice + "\"");
                Assert.Equal(stamper, Settings.Stamper);
                app.Restart();
                Assert.Equal(stamper, Settings.Stamper);
                Play(app);
                CCPoint cell = Cell(app, 6);
                Tap(app, cell);
                Assert.True(ShownAt(app, "sprite " + icon, cell), app.Screen);
            }
        }

        /// <summary>
        /// dp is the banner's Forms height and px is that height times density (50 × 3 = 150, 90 ×
        /// 2 = 180); design is the same height in design-resolution units, compared to three
        /// decimals.
        /// </summary>
        [Theory]
        [InlineData(1080, 1920, 3, 50, 150, 53.28125)]
        [InlineData(1536, 2048, 2, 90, 180, 50.625)]
        public void PlayShowsTheBannerForTheScreenAndRemovesItOnLeaving(int width, int height, float density, double dp, int px, double design)
        {
            using (RunningApp app = RunningApp.Start(width, height, density))
            {
                RunningApp.SaveBoard();
                // There is no banner before a game; Play loads one and leaving the game removes
                // it.
                Assert.Null(Banner());
                Play(app);
                Assert.Contains("ad: banner loaded", app.Printed);
                Assert.Equal(dp, Banner().Height);
                Assert.Equal(px, App.BannerAdHeightInPx);
                Assert.Equal(design, GameController.GetBannerAdHeightInDesignResolution(), 3);
                app.Tap("sprite UI/back-button.png");
                app.Tap("label \"Si\"");
                Assert.Null(Banner());
            }
        }

        [Fact]
        public void PremiumPlayersGetNoBanner()
        {
            using (RunningApp app = RunningApp.Start())
            {
                RunningApp.SaveBoard();
                app.Tap("sprite UI/settingsButtonImage.png");
                app.Tap("label \"Incluir Anuncios?\"");
                // AnswerPaid makes the billing stub answer with a purchased item; the flag is
                // static, so finally resets it for other tests.
                InAppBillingImplementation.AnswerPaid = true;
                try
                {
                    app.Tap("label \"Comprar\"");
                    // Premium may be set only after the tap returns, so frames run every 50 ms for
                    // up to 60 rounds, about three seconds.
                    for (int i = 0; i < 60 && !Settings.Premium; i++)
                    {
                        Thread.Sleep(50);
                        app.Host.Frame();
                    }
                }
                finally
                {
                    InAppBillingImplementation.AnswerPaid = false;
                }
                Assert.True(Settings.Premium);
                app.Host.Back();
                // A premium game loads no banner and reports a banner height of 0 design units.
                Play(app);
                Assert.Null(Banner());
                Assert.DoesNotContain("ad: banner loaded", app.Printed);
                Assert.Equal(0, GameController.GetBannerAdHeightInDesignResolution());
            }
        }

        /// <summary>
        /// Starts the app, saves one board and enters its game; the caller disposes the returned
        /// app.
        /// </summary>
        static RunningApp StartGame()
        {
            RunningApp app = RunningApp.Start();
            RunningApp.SaveBoard();
            Play(app);
            return app;
        }

        // From the title: Mis Tablas, tick every board, Jugar.
        static void Play(RunningApp app)
        {
            app.Tap("sprite UI/misTablasButtonImage1.png");
            foreach (CCPoint box in app.FindAll("sprite UI/checkbox.png"))
            {
                Tap(app, box);
            }
            app.Tap("label \"Jugar\"");
            // Asserting PlayScene here stops the calling test if the game did not start.
            Assert.IsType<PlayScene>(app.Scene);
        }

        static void Tap(RunningApp app, CCPoint p)
        {
            app.Tap(p.X, p.Y);
        }

        // The board cell showing the card: the lowest of its frames, below the dealt strip.
        static CCPoint Cell(RunningApp app, int cardId)
        {
            // Cocos Y grows upward, so the smallest Y is the lowest frame; First throws if the
            // card is drawn nowhere.
            return app.FindAll("sprite " + cardId + ".png").OrderBy(p => p.Y).First();
        }

        // Whether the item is drawn fully opaque (at the point, when given).
        static bool ShownAt(RunningApp app, string item, CCPoint? at)
        {
            // Lines are matched by prefix, for example sprite UI/penny.png at (120,300); with no
            // point given any position matches, and a line that carries an opacity value counts as
            // not shown.
            string start = item + " at " + (at.HasValue ? "(" + at.Value.X + "," + at.Value.Y + ")" : "");
            return app.Screen.Split('\n').Any(l => l.StartsWith(start) && !l.Contains(" opacity "));
        }

        // The card ids in the dealt strip, in order: the card frames on the blank card's row.
        static List<int> Strip(RunningApp app)
        {
            float y = app.Find("sprite UI/white_background.png").Y;
            // Each match captures a card id and its Y; only frames at exactly the blank card's Y
            // are kept, in dump order.
            return Regex.Matches(app.Screen, @"sprite (\d+)\.png at \(-?\d+,(-?\d+)\)").Cast<Match>()
                .Where(m => float.Parse(m.Groups[2].Value) == y).Select(m => int.Parse(m.Groups[1].Value)).ToList();
        }

        // The banner in MainPage's layout, if there is one.
        static AdMobView Banner()
        {
            // mainLayout is a private static field, so it is read by reflection; the result is
            // null when the layout holds no AdMobView.
            RelativeLayout layout = (RelativeLayout)typeof(MainPage).GetField("mainLayout", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return layout.Children.OfType<AdMobView>().FirstOrDefault();
        }
    }
}
