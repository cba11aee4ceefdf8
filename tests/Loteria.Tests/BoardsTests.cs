/*
 * Drives the game from its title through the board list, the board editor and the zoom dialog by
 * tapping items named in a text dump of the screen, then checks the resulting scene, labels,
 * printed log lines and saved rows. Each test starts its own RunningApp in a using block, and
 * boards are seeded with RunningApp.SaveBoard before the list is opened. Private game state such
 * as dialogs, lists and buttons is read with app.Field by field name, and CardRows counts card
 * rows straight from the SQLite connection.
 */
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Loteria.Database;
using Loteria.Dialogs;
using Loteria.Helpers;
using Loteria.Scenes;
using Loteria.Views;
using SQLite;
using TELSALIA;
using Xamarin.Forms;
using Xunit;

namespace Loteria.Tests
{
    public class BoardsTests
    {
        /// <summary>
        /// Each row gives the screen width and height in pixels, the density, and the
        /// design-resolution width expected for that screen.
        /// </summary>
        [Theory]
        [InlineData(1080, 1920, 3, 384)]
        [InlineData(1536, 2048, 2, 432)]
        public void StartShowsTitleAndPicksDesignWidth(int width, int height, float density, int designWidth)
        {
            using (RunningApp app = RunningApp.Start(width, height, density))
            {
                Assert.IsType<TitleScene>(app.Scene);
                RelativeLayout layout = (RelativeLayout)MainPage.CurrentPage.Content;
                // Once Start returns, the splash overlay must be gone from the page's root layout
                // and the Home screen must already be logged.
                Assert.DoesNotContain(app.Field<RelativeLayout>(MainPage.CurrentPage, "splashOverlay"), layout.Children);
                Assert.Contains("analytics: screen Home", app.Printed);
                Assert.Equal(designWidth, app.GameView.DesignResolution.Width);
            }
        }

        [Fact]
        public void TitleControlsOpenTheirScreensAndAct()
        {
            using (RunningApp app = RunningApp.Start())
            {
                // Touch down, a frame and touch up are sent separately so the Loading label can be
                // seen right after release, before Run(1) lets the board list replace it.
                CCPoint p = app.Find("sprite UI/misTablasButtonImage1.png");
                app.GameView.TouchDown(p.X, p.Y);
                app.Host.Frame();
                app.GameView.TouchUp(p.X, p.Y);
                Assert.Contains("label \"Loading...\"", app.Screen);
                app.Host.Run(1);
                Assert.IsType<myTabletsScene>(app.Scene);
                Assert.DoesNotContain("Loading...", app.Screen);
                app.Host.Back();

                app.Tap("sprite UI/informacionButtonImage1.png");
                Assert.IsType<InfoScene>(app.Scene);
                app.Host.Back();
                app.Tap("sprite UI/settingsButtonImage.png");
                Assert.IsType<SettingsScene>(app.Scene);
                app.Host.Back();
                Assert.IsType<TitleScene>(app.Scene);

                // Only output printed after each tap is searched, so an earlier volume line can't
                // pass the check; muting sets music volume 0, unmuting sets 90, and Settings.Muted
                // follows.
                int printed = app.Printed.Length;
                app.Tap("sprite UI/yesSwitch.png");
                Assert.True(AudioManager.IsMuted());
                Assert.True(Settings.Muted);
                Assert.Contains("audio: music volume 0", app.Printed.Substring(printed));
                printed = app.Printed.Length;
                app.Tap("sprite UI/noSwitch.png");
                Assert.False(AudioManager.IsMuted());
                Assert.False(Settings.Muted);
                Assert.Contains("audio: music volume 90", app.Printed.Substring(printed));

                app.Tap("label \"Calificanos\"");
                Assert.Contains("open: https://play.google.com/store/apps/details?id=" + Configuration.GOOGLE_STORE_ID, app.Printed);
            }
        }

        /// <summary>
        /// Jugar refuses both with no boards and with none ticked, staying on the list with a
        /// prompt; once boards are ticked, only those, in list order, go into the game.
        /// </summary>
        [Fact]
        public void PlayNeedsBoardsAndStartsWithTheTickedOnes()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("label \"Jugar\"");
                Assert.Contains("label \"Crear Tablas\"", app.Screen);
                Assert.IsType<myTabletsScene>(app.Scene);

                // Three boards are saved straight to the database, then the list is left and
                // reopened before it is searched.
                int[] ids = Enumerable.Range(0, 3).Select(i => RunningApp.SaveBoard(i + 1)).ToArray();
                app.Host.Back();
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("label \"Jugar\"");
                Assert.Contains("label \"Selecciona Tablas\"", app.Screen);
                Assert.IsType<myTabletsScene>(app.Scene);

                CCPoint[] boxes = app.FindAll("sprite UI/checkbox.png");
                Assert.Equal(3, boxes.Length);
                // The grid is as wide as it was made: twice the new-board button.
                GSPanel page = app.Field<List<GSPanel>>(app.Field<GSPanelsLayer>(app.Scene, "layer"), "panels")[0];
                GSButton newBoard = app.Field<GSButton>(app.Scene, "newTabletButton");
                Assert.Equal(2 * newBoard.Width, page.Children.OfType<Loteria.GS.GSGridView>().Single().Width, 3);
                // Ticking the first and third boxes must start the game with exactly those two
                // ids, in that order.
                app.Tap(boxes[0].X, boxes[0].Y);
                app.Tap(boxes[2].X, boxes[2].Y);
                app.Tap("label \"Jugar\"");
                PlayScene play = Assert.IsType<PlayScene>(app.Scene);
                List<GameTablet> boards = app.Field<List<GameTablet>>(play, "tabletsList");
                Assert.Equal(new[] { ids[0], ids[2] }, boards.Select(b => b.Id));
            }
        }

        [Fact]
        public void EditorPlacesFillsErasesAndSaves()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("sprite UI/new_tablet_button.png");
                NewEditTabletScene editor = Assert.IsType<NewEditTabletScene>(app.Scene);
                EditTablet tablet = app.Field<EditTablet>(editor, "myTablet");
                List<GSButton> picker = app.Field<List<GSButton>>(editor, "cardPickerList");

                // Saving an empty board shows the fill prompt, keeps the same editor and writes
                // nothing.
                app.Tap("label \"Guardar\"");
                Assert.Contains("label \"Llena la carta\"", app.Screen);
                Assert.Same(editor, app.Scene);
                Assert.Empty(GameController.Database.GetPlayTabletList());

                // Card 25 goes into the first cell and disables picker entry 24, since the picker
                // is indexed by card id minus one; 25.png is then drawn twice, once in the picker
                // and once in the cell.
                app.Tap("sprite UI/add_card_button.png");
                app.Tap("sprite 25.png");
                Assert.Equal(25, tablet.cardList[0].CardId);
                Assert.True(picker[24].Disabled);
                Assert.Equal(2, app.FindAll("sprite 25.png").Length);

                // Auto fill keeps 25 first and fills the other 15 cells with distinct cards from 1
                // to 54, each of them disabled in the picker.
                app.Tap("label \"Auto Llenar\"");
                int[] cards = tablet.cardList.Select(c => c.CardId).ToArray();
                Assert.Equal(25, cards[0]);
                Assert.All(cards, c => Assert.InRange(c, 1, 54));
                Assert.Equal(16, cards.Distinct().Count());
                Assert.All(cards, c => Assert.True(picker[c - 1].Disabled));

                // Clearing zeroes every CardId, restores all 16 add buttons and re-enables the
                // whole picker.
                app.Tap("label \"Borrar Todo\"");
                Assert.All(tablet.cardList, c => Assert.Equal(0, c.CardId));
                Assert.Equal(16, app.FindAll("sprite UI/add_card_button.png").Length);
                Assert.DoesNotContain(picker, b => b.Disabled);

                // The filled cards are read before Guardar; the saved board must keep their order
                // and be listed as Tabla with its id.
                app.Tap("label \"Auto Llenar\"");
                cards = tablet.cardList.Select(c => c.CardId).ToArray();
                app.Tap("label \"Guardar\"");
                Assert.IsType<myTabletsScene>(app.Scene);
                PlayTablet saved = Assert.Single(GameController.Database.GetPlayTabletList());
                Assert.Equal(cards, saved.CardList.Select(c => c.CardId));
                Assert.Contains("label \"Tabla " + saved.Id + "\"", app.Screen);
            }
        }

        /// <summary>
        /// Eleven saved boards still let the editor open; twelve keep the tap on the list and show
        /// the limit message.
        /// </summary>
        [Theory]
        [InlineData(11, false)]
        [InlineData(12, true)]
        public void NewBoardStopsAtTwelve(int boards, bool refused)
        {
            using (RunningApp app = RunningApp.Start())
            {
                for (int i = 0; i < boards; i++)
                {
                    RunningApp.SaveBoard(i + 1);
                }
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("sprite UI/new_tablet_button.png");
                Assert.Equal(refused, app.Scene is myTabletsScene);
                Assert.Equal(refused, app.Screen.Contains("label \"12 es el límite de tabletas\""));
            }
        }

        [Fact]
        public void ZoomDialogEditsAndDeletesTheBoard()
        {
            using (RunningApp app = RunningApp.Start())
            {
                int id = RunningApp.SaveBoard(1);
                // The board's card-row ids are kept to prove that editing updates those same rows.
                int[] rowIds = GameController.Database.GetPlayTablet(id).CardList.Select(c => c.Id).ToArray();
                app.Tap("sprite UI/misTablasButtonImage1.png");
                // Tapping the board's background in the list opens the zoom dialog.
                app.Tap("sprite UI/background_home.png");
                Assert.IsType<ZoomTabletDialog>(app.Field<GSDialog>(app.Scene, "currentDialog"));
                app.Tap("label \"Editar\"");
                NewEditTabletScene editor = Assert.IsType<NewEditTabletScene>(app.Scene);
                Assert.Equal(id, app.Field<EditTablet>(editor, "myTablet").Id);
                // The marked cell is tapped and card 30 is picked, replacing the first card.
                app.Tap("sprite UI/selected_cell_icon.png");
                app.Tap("sprite 30.png");
                app.Tap("label \"Guardar\"");
                PlayTablet saved = Assert.Single(GameController.Database.GetPlayTabletList());
                Assert.Equal(id, saved.Id);
                Assert.Equal(30, saved.CardList[0].CardId);
                // Same board id, same row ids and 16 rows: the edit changed the existing rows and
                // added none.
                Assert.Equal(rowIds, saved.CardList.Select(c => c.Id));
                Assert.Equal(16, CardRows(app, id));

                app.Tap("sprite UI/background_home.png");
                app.Tap("label \"Borrar\"");
                Assert.Contains("label \"Esta seguro/a?\"", app.Screen);
                // No keeps the board; only Si deletes it.
                app.Tap("label \"No\"");
                Assert.Single(GameController.Database.GetPlayTabletList());
                app.Tap("label \"Borrar\"");
                app.Tap("label \"Si\"");
                Assert.Empty(GameController.Database.GetPlayTabletList());
                // Deleting also drops all 16 card rows, the board's sprite and its entry in the
                // list.
                Assert.Equal(0, CardRows(app, id));
                Assert.Empty(app.FindAll("sprite UI/background_home.png"));
                Assert.Empty(app.Field<List<CheckBoxTablet>>(app.Scene, "tabletsList"));
            }
        }

        /// <summary>
        /// Counts the board's PlayTablet_PlayCard rows on the database helper's databaseAsync
        /// connection, blocking on the async count through Result.
        /// </summary>
        static int CardRows(RunningApp app, int tabletId)
        {
            SQLiteAsyncConnection db = app.Field<SQLiteAsyncConnection>(GameController.Database, "databaseAsync");
            return db.Table<PlayTablet_PlayCard>().Where(c => c.TabletId == tabletId).CountAsync().Result;
        }
    }
}
