// Tests of the rules the jobs rest on: database, cards, design resolution, settings, dialogs and panel swipes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CocosSharp;
using Loteria.Database;
using Loteria.Dialogs;
using Loteria.Helpers;
using Loteria.Interfaces;
using Loteria.Scenes;
using SQLite;
using TELSALIA;
using Xamarin.Forms;
using Xunit;

namespace Loteria.Tests
{
    /// <summary>
    /// Each test starts its own RunningApp in a fresh personal folder, so the database and settings
    /// file begin empty. Tests run one at a time because the app's database handle is process-wide.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Counts every card row through the database's private connection, not through
        /// GameDatabase's own queries. Rows left behind by a save or delete therefore still show.
        /// `.Result` blocks until the count is back.
        /// </summary>
        static int CardRows(RunningApp app)
        {
            return app.Field<SQLiteAsyncConnection>(GameController.Database, "databaseAsync").Table<PlayTablet_PlayCard>().CountAsync().Result;
        }

        /// <summary>
        /// Two boards are saved so the update and delete checks can prove they touch only the board
        /// they name and leave the other board's rows alone.
        /// </summary>
        [Fact]
        public void DatabaseUpdateKeepsIdsAndSaveOrDeleteRefreshesTheList()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GameDatabase db = GameController.Database;
                Assert.Empty(db.GetPlayTabletList());
                PlayTablet board = RunningApp.NewBoard();
                db.SavePlayTablet(board);
                PlayTablet other = RunningApp.NewBoard();
                db.SavePlayTablet(other);
                int[] cardIds = board.CardList.Select(c => c.Id).ToArray();
                Assert.True(board.Id > 0 && other.Id != board.Id);
                Assert.All(board.CardList, c => Assert.Equal(board.Id, c.TabletId));
                // Sixteen distinct positive ids show that each card row got its own key when the
                // board was first inserted.
                Assert.Equal(16, cardIds.Where(id => id > 0).Distinct().Count());

                // A board with an id is updated in place: same board and card rows, new cards.
                board.CardList[0].CardId = 54;
                // The board already has an id, so this save must take the update path. The checks
                // below compare against the card ids captured before it.
                db.SavePlayTablet(board);
                List<PlayTablet> list = db.GetPlayTabletList();
                Assert.Equal(2, list.Count);
                PlayTablet saved = list.Single(t => t.Id == board.Id);
                Assert.Equal(cardIds, saved.CardList.Select(c => c.Id).ToArray());
                Assert.Equal(54, saved.CardList[0].CardId);
                // Thirty-two is two boards of 16 cards each. If the update added new card rows
                // instead of rewriting the old ones, the count would be 48.
                Assert.Equal(32, CardRows(app));

                // Deleting by id takes the board and only its own cards.
                db.DeletePlayTablet(board.Id);
                Assert.Equal(new[] { other.Id }, db.GetPlayTabletList().Select(t => t.Id).ToArray());
                Assert.Null(db.GetPlayTablet(board.Id));
                // The 16 rows left are exactly the other board's cards, as the next line confirms
                // through that board.
                Assert.Equal(16, CardRows(app));
                Assert.Equal(16, db.GetPlayTablet(other.Id).CardList.Count);
            }
        }

        /// <summary>
        /// Loads the list before reading the board back, then saves the object that was read. The
        /// stored Created value must come back unchanged rather than be reset by the resave.
        /// </summary>
        [Fact]
        public void ACachedBoardSavedBackKeepsItsDateAndOneDeletedAsAnObjectLeavesTheList()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GameDatabase db = GameController.Database;
                PlayTablet board = RunningApp.NewBoard();
                // A fixed time in the past makes any reset to the current time show up in the
                // comparison below.
                board.Created = new DateTime(2020, 5, 17, 10, 30, 0);
                db.SavePlayTablet(board);
                db.GetPlayTabletList();
                db.SavePlayTablet(db.GetPlayTablet(board.Id));
                Assert.Equal(board.Created, db.GetPlayTabletList().Single().Created);

                // Deletes by passing the object rather than the id. The card-row count of zero
                // shows the board's cards go with it.
                db.DeletePlayTablet(db.GetPlayTablet(board.Id));
                Assert.Empty(db.GetPlayTabletList());
                Assert.Null(db.GetPlayTablet(board.Id));
                Assert.Equal(0, CardRows(app));
            }
        }

        /// <summary>
        /// Runs once with and once without loading the list first, so an unknown id gives null on
        /// both paths. The one saved board still resolves by its own id.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DatabaseGivesNullForAnUnknownBoard(bool cached)
        {
            using (RunningApp app = RunningApp.Start())
            {
                GameDatabase db = GameController.Database;
                PlayTablet board = RunningApp.NewBoard();
                db.SavePlayTablet(board);
                if (cached)
                {
                    db.GetPlayTabletList();
                }
                // The only saved board has id `board.Id`, so `board.Id + 1` names no board.
                Assert.Null(db.GetPlayTablet(board.Id + 1));
                Assert.Equal(board.Id, db.GetPlayTablet(board.Id).Id);
            }
        }

        [Fact]
        public void CardIdsShuffleToAPermutationAndTheCardListNamesEveryCard()
        {
            // Sorting the result must give 1 to 54 with each id once, so the shuffle neither drops
            // nor repeats a card.
            List<int> ids = GameController.ShuffleCardIds();
            Assert.Equal(Enumerable.Range(1, 54), ids.OrderBy(i => i));
            // A result left in order fails here. For a uniform shuffle that happens with
            // negligible chance.
            Assert.NotEqual(Enumerable.Range(1, 54), ids);
            // A fair shuffle leaves one card in place on average; 54 random swaps left about seven.
            Assert.InRange(Enumerable.Range(0, 200).Average(n => GameController.ShuffleCardIds().Where((id, i) => id == i + 1).Count()), 0, 2);
            List<string> cards = GameController.CreateCardsList();
            // Runs the same fixed-point check on Shuffle over the card names. It shuffles a copy
            // so that `cards` keeps the reference order being compared against.
            Assert.InRange(Enumerable.Range(0, 200).Average(n => new GameController().Shuffle(cards.ToList()).Where((c, i) => c == cards[i]).Count()), 0, 2);

            List<string> names = GameController.CreateCardsList();
            Assert.Equal(54, names.Count);
            Assert.Equal(54, names.Where(n => n.StartsWith("Cards/")).Distinct().Count());
            // Card i sits at index i − 1 in the list, and both GetCardFilename methods agree with
            // the list for every id.
            for (int i = 1; i <= 54; i++)
            {
                Assert.Equal(GameController.GetCardFilename(i), names[i - 1]);
                Assert.Equal(Cards.GetCardFilename(i), names[i - 1]);
            }
        }

        /// <summary>
        /// Reads a private static sprite sheet of Cards by field name and returns its frames.
        /// Callers build the name from a set number, for example `cardSet2` or `bigCardSet7`.
        /// </summary>
        static CCSpriteFrame[] Sheet(string field)
        {
            CCSpriteSheet sheet = (CCSpriteSheet)typeof(Cards).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return sheet.Frames.ToArray();
        }

        /// <summary>
        /// Small sheets hold 24 cards each and big sheets 8 each. For example, id 25 falls in small
        /// set (25 − 1) / 24 + 1 = 2 and big set (25 − 1) / 8 + 1 = 4. Id 54 is in small set 3 and
        /// big set 7, the last sheets.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 1)]
        [InlineData(8, 1, 1)]
        [InlineData(9, 1, 2)]
        [InlineData(16, 1, 2)]
        [InlineData(17, 1, 3)]
        [InlineData(24, 1, 3)]
        [InlineData(25, 2, 4)]
        [InlineData(32, 2, 4)]
        [InlineData(33, 2, 5)]
        [InlineData(40, 2, 5)]
        [InlineData(41, 2, 6)]
        [InlineData(48, 2, 6)]
        [InlineData(49, 3, 7)]
        [InlineData(54, 3, 7)]
        public void CardFramesComeFromTheirSheet(int id, int smallSet, int bigSet)
        {
            using (RunningApp app = RunningApp.Start())
            {
                CCSpriteFrame small = Cards.GetCardFrame(id);
                CCSpriteFrame big = Cards.GetBigCardFrame(id);
                // The frame's texture filename is the bare id plus `.png`, whichever sheet holds
                // it.
                Assert.Equal(id + ".png", small.TextureFilename);
                Assert.Equal(id + ".png", big.TextureFilename);
                Assert.Contains(small, Sheet("cardSet" + smallSet));
                Assert.Contains(big, Sheet("bigCardSet" + bigSet));
            }
        }

        /// <summary>
        /// Design height is the screen height × design width / screen width, truncated: 709×1000
        /// gives 541.6, so 541. The switch to design width 432 falls between 709×1000 and 710×1000,
        /// yet 720×1280 stays at 384, so it follows the aspect ratio rather than width alone. The
        /// image ratio is 1 up to 320 px wide, 2 from 321 to 720, and 3 above that.
        /// </summary>
        [Theory]
        [InlineData(320, 480, 384, 576, 1, "Images/Ld/")]
        [InlineData(321, 480, 384, 574, 2, "Images/Hd/")]
        [InlineData(709, 1000, 384, 541, 2, "Images/Hd/")]
        [InlineData(710, 1000, 432, 608, 2, "Images/Hd/")]
        [InlineData(720, 1280, 384, 682, 2, "Images/Hd/")]
        [InlineData(721, 1280, 384, 681, 3, "Images/Hdx/")]
        public void DesignResolutionAndImageDensityFollowTheScreen(int width, int height, int designWidth, int designHeight, float ratio, string folder)
        {
            // Density 1 is passed for every row, so only the pixel size differs between rows.
            using (RunningApp app = RunningApp.Start(width, height, 1))
            {
                Assert.Equal(new CCSizeI(width, height), app.GameView.ViewSize);
                Assert.Equal(new CCSizeI(designWidth, designHeight), app.GameView.DesignResolution);
                Assert.Equal(designWidth == 432, GameController.IsTablet);
                // gear.png is 120 px wide.
                Assert.Equal(120 / ratio, new CCSprite("UI/gear.png").ContentSize.Width);
                List<string> paths = app.Field<List<string>>(app.GameView.ContentManager, "searchPaths");
                // The chosen density folder must come before `Images/` among the search paths,
                // because the content manager looks through them in order.
                Assert.Equal(new[] { folder, "Images/" }, paths.Where(p => p.StartsWith("Images/")).ToArray());
                Assert.IsType<TitleScene>(app.Scene);
            }
        }

        [Fact]
        public void SettingsStartWithDefaultsAndSurviveARestart()
        {
            using (RunningApp app = RunningApp.Start())
            {
                Assert.True(Settings.ShowWin && Settings.LineWin && Settings.FourCornersWin && Settings.PositoWin);
                Assert.False(Settings.Muted || Settings.Premium);
                Assert.Equal(Stamper.COIN, Settings.Stamper);

                Settings.LineWin = false;
                Settings.Stamper = Stamper.BEAN;
                // Restart reopens the app in the same personal folder, so the values read back can
                // only come from what was stored there.
                app.Restart();
                Assert.False(Settings.LineWin);
                Assert.Equal(Stamper.BEAN, Settings.Stamper);
                Assert.True(Settings.ShowWin && Settings.FourCornersWin && Settings.PositoWin);

                // A file left by an earlier run is what Init reads.
                File.WriteAllLines(DependencyService.Get<IFileHelper>().GetLocalFilePath("settings.txt"), new[] { "PositoWin=False", "Stamper=COLORDOT" });
                app.Restart();
                Assert.False(Settings.PositoWin);
                // LineWin was stored as false before, but the rewritten file has no LineWin line.
                // It comes back true, so a key missing from the file falls back to its default.
                Assert.True(Settings.LineWin);
                Assert.Equal(Stamper.COLORDOT, Settings.Stamper);
            }
        }

        [Fact]
        public void AShownDialogBlocksTheSceneAndIsDismissedOnce()
        {
            using (RunningApp app = RunningApp.Start())
            {
                // Back at the title opens the are-you-sure dialog, read here from the scene's
                // private field.
                app.Host.Back();
                AreYouSureDialog dialog = app.Field<AreYouSureDialog>(app.Scene, "currentDialog");
                Assert.True(dialog.Visible);
                // While the dialog is up, a tap on the boards button must not change the scene.
                app.Tap("sprite UI/misTablasButtonImage1.png");
                Assert.IsType<TitleScene>(app.Scene);

                // Only the first Dismiss reports true, so a second call cannot start a second
                // close.
                Assert.True(dialog.Dismiss());
                Assert.False(dialog.Dismiss());
                // Right after Dismiss the dialog is still visible. It disappears and leaves the
                // main layer only after the host has run further frames.
                Assert.True(dialog.Visible);
                app.Host.Run(1);
                Assert.False(dialog.Visible);
                Assert.DoesNotContain(dialog, app.Scene.GetMainLayer().Children);
                Assert.DoesNotContain("Esta seguro/a?", app.Screen);
                Assert.False(dialog.Dismiss());

                // With the dialog gone, the same tap now reaches the button and opens the boards
                // list.
                app.Tap("sprite UI/misTablasButtonImage1.png");
                Assert.IsType<myTabletsScene>(app.Scene);
            }
        }

        // The boards list with 8 boards has three panels: boards 1-3, 4-7 and 8.
        static GSPanelsLayer OpenBoardsList(RunningApp app)
        {
            // The boards are saved before the tap, so the list scene built by the tap shows all
            // eight of them.
            for (int i = 0; i < 8; i++)
            {
                RunningApp.SaveBoard();
            }
            app.Tap("sprite UI/misTablasButtonImage1.png");
            return app.Field<GSPanelsLayer>(app.Scene, "layer");
        }

        /// <summary>
        /// Starts near the right edge (380) for a left swipe or near the left edge (4) for a right
        /// one. It moves in four equal steps with a frame after each and never lifts the finger. It
        /// returns the end x for the caller's TouchUp; for example, dx −64 goes 380, 364, 348, 332,
        /// 316.
        /// </summary>
        static float Swipe(RunningApp app, float y, float dx)
        {
            float x = dx < 0 ? 380 : 4;
            app.GameView.TouchDown(x, y);
            app.Host.Frame();
            for (int i = 1; i <= 4; i++)
            {
                app.GameView.TouchMove(x + dx * i / 4, y);
                app.Host.Frame();
            }
            return x + dx;
        }

        /// <summary>
        /// A release turns the panel only after a move of 65 or more; 64 snaps back. A 10-unit move
        /// leaves the panels in place while the finger is down, but 64 and 65 carry them along by
        /// the full distance.
        /// </summary>
        [Theory]
        [InlineData(0, -10, 0, 0)]
        [InlineData(0, -64, -64, 0)]
        [InlineData(0, -65, -65, 1)]
        [InlineData(1, 64, 64, 1)]
        [InlineData(1, 65, 65, 0)]
        public void ASwipeTurnsThePanelOnlyPastItsThreshold(int start, float dx, float moved, int end)
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSPanelsLayer layer = OpenBoardsList(app);
                List<GSPanel> panels = app.Field<List<GSPanel>>(layer, "panels");
                Assert.Equal(3, panels.Count);
                // Panel i rests at `rest + (i − current) × width`, which the checks after the
                // release use for panels 0 and 1.
                float width = layer.ContentSize.Width, rest = panels[0].PositionX, y = panels[0].PositionY;
                if (start == 1)
                {
                    // The rows that start on panel 1 first drag there from panel 0.
                    app.Host.Drag(380, y, 200, y);
                }
                Assert.Equal(start, app.Field<int>(layer, "currentPanelIndex"));

                float x = Swipe(app, y, dx);
                // While the finger is still down, panel 0 sits at its resting place for `start`
                // plus the distance moved. In the first row that distance is 0.
                Assert.Equal(rest - start * width + moved, panels[0].PositionX);
                app.GameView.TouchUp(x, y);
                app.Host.Run(1);
                Assert.Equal(end, app.Field<int>(layer, "currentPanelIndex"));
                Assert.Equal(rest - end * width, panels[0].PositionX);
                Assert.Equal(rest + (1 - end) * width, panels[1].PositionX);
                Assert.IsType<myTabletsScene>(app.Scene);
                // No dialog may open: the swipe must not count as a tap on a board in the list.
                Assert.Null(app.Field<GSDialog>(app.Scene, "currentDialog"));
            }
        }

        [Fact]
        public void ASwipeWhilePanelsMoveIsIgnored()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSPanelsLayer layer = OpenBoardsList(app);
                List<GSPanel> panels = app.Field<List<GSPanel>>(layer, "panels");
                float width = layer.ContentSize.Width, rest = panels[0].PositionX, y = panels[0].PositionY;

                Swipe(app, y, -100);
                app.GameView.TouchUp(280, y);
                // Only one frame passes after the first release, so the second swipe begins while
                // the panels are still turning.
                app.Host.Frame();
                // The panels are still on their way to the second panel.
                Swipe(app, y, -100);
                app.GameView.TouchUp(280, y);
                app.Host.Run(1);
                // The index stops at 1, not 2, so the second swipe had no effect.
                Assert.Equal(1, app.Field<int>(layer, "currentPanelIndex"));
                Assert.Equal(rest - width, panels[0].PositionX);
            }
        }
    }
}
