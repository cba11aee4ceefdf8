/*
 * Drives the running app the way a user would: taps, drags and Back presses aimed at items found
 * in the host's text dump of the screen. The checks cover stored settings, the premium purchase
 * and banner ad, scrolling on the info screen, Back handling, the quit popup, tracker and
 * vibration output, muting, and panel swipes. Some results are read from private static fields of
 * MainPage and the popup library through reflection. Others are read from the lines the app prints
 * to the console, which RunningApp captures. Each test marks the printed length before acting so
 * earlier output does not count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CocosSharp;
using Loteria.Database;
using Loteria.Helpers;
using Loteria.Scenes;
using Plugin.InAppBilling;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xunit;

namespace Loteria.Tests
{
    public class SettingsAndNavigationTests
    {
        [Fact]
        public void SettingsMarkingSwitchAndPatternBoxesAreStoredAndSurviveRestart()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/settingsButtonImage.png");
                // Turning off the win marking hides the pattern options altogether: no checked box
                // and no four-corners label remain.
                app.Tap("label \"Marcar cuando gane?\"");
                Assert.False(Settings.ShowWin);
                Assert.Empty(app.FindAll("sprite UI/selected_checkbox.png"));
                Assert.Empty(app.FindAll("label \"Cuatro esquinas.\""));

                app.Tap("label \"Marcar cuando gane?\"");
                // Turning marking back on shows the three pattern options still checked, because
                // their own flags were never changed.
                Assert.True(Settings.ShowWin && Settings.LineWin && Settings.FourCornersWin && Settings.PositoWin);
                Assert.Equal(3, app.FindAll("sprite UI/selected_checkbox.png").Length);

                app.Tap("label \"Cuatro cartas en linea.\"");
                app.Tap("label \"Cuatro cartas del centro (Posito).\"");
                Assert.False(Settings.LineWin);
                Assert.False(Settings.PositoWin);
                Assert.True(Settings.FourCornersWin);

                // After the restart, only the four-corners option shows checked, matching the
                // stored flags.
                app.Restart();
                Assert.True(Settings.ShowWin && Settings.FourCornersWin);
                Assert.False(Settings.LineWin || Settings.PositoWin);
                app.Tap("sprite UI/settingsButtonImage.png");
                Assert.Single(app.FindAll("sprite UI/selected_checkbox.png"));
            }
        }

        [Fact]
        public void PremiumOfferUnpaidKeepsAdsAndPaidRemovesBanner()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/settingsButtonImage.png");
                // The banner is up as during a game, so the purchase has one to take down.
                GameController.ShowBannerAd();
                app.Host.Frame();
                // The banner view is read from a private static of MainPage and kept, so its
                // removal from the layout can be checked later.
                View banner = MainPageStatic<View>("bannerAdView");
                Assert.Contains(banner, MainPageStatic<RelativeLayout>("mainLayout").Children);

                app.Tap("label \"Incluir Anuncios?\"");
                // With AnswerPaid still false, the purchase fails. Premium stays off and the
                // banner stays.
                app.Tap("label \"Comprar\"");
                Assert.Contains("label \"La compra no se completo\"", app.Screen);
                Assert.False(Settings.Premium);
                Assert.True(GameController.AdsEnabled);
                Assert.True(MainPageStatic<bool>("bannerAdViewVisible"));

                app.Host.Run(3);
                InAppBillingImplementation.AnswerPaid = true;
                // AnswerPaid is static and would carry over into later tests, so it is reset even
                // if a tap fails.
                try
                {
                    app.Tap("label \"Incluir Anuncios?\"");
                    app.Tap("label \"Comprar\"");
                }
                finally
                {
                    InAppBillingImplementation.AnswerPaid = false;
                }
                Assert.True(Settings.Premium);
                Assert.False(GameController.AdsEnabled);
                Assert.False(MainPageStatic<bool>("bannerAdViewVisible"));
                // A paid purchase takes the banner out of the main layout, not only out of view.
                Assert.DoesNotContain(banner, MainPageStatic<RelativeLayout>("mainLayout").Children);
            }
        }

        [Fact]
        public void InfoScrollsItsTextAndItsBackButtonReturns()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/informacionButtonImage1.png");
                Assert.IsType<InfoScene>(app.Scene);
                float before = app.Find("label \"NoiseForFun.com\"").Y;
                // Dragging down 300 must carry the label down by more than 100.
                app.Host.Drag(192, 200, 192, 500);
                Assert.True(app.Find("label \"NoiseForFun.com\"").Y > before + 100);

                app.Tap("sprite UI/back-button.png");
                Assert.IsType<TitleScene>(app.Scene);
            }
        }

        [Fact]
        public void InfoTakesNoStaleSmallMovesAndFlingsAfterASlowDrag()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/informacionButtonImage1.png");
                float before = app.Find("label \"NoiseForFun.com\"").Y;
                // Two touches that each move 6, under the 10 that starts a drag.
                for (int i = 0; i < 2; i++)
                {
                    app.GameView.TouchDown(192, 200);
                    app.Host.Frame();
                    app.GameView.TouchMove(192, 206);
                    app.Host.Frame();
                    app.GameView.TouchUp(192, 206);
                    app.Host.Frame();
                }
                // The label must not move at all, so the two small moves are not added together
                // across touches.
                Assert.Equal(before, app.Find("label \"NoiseForFun.com\"").Y);

                // A drag of eight moves of 25, 60 ms apart: 200 in about 420 ms flings on.
                app.GameView.TouchDown(192, 200);
                app.Host.Frame();
                app.GameView.TouchMove(192, 220);
                app.Host.Frame();
                for (int i = 1; i <= 8; i++)
                {
                    Thread.Sleep(60);
                    app.GameView.TouchMove(192, 220 + 25 * i);
                    app.Host.Frame();
                }
                app.GameView.TouchUp(192, 420);
                float released = app.Find("label \"NoiseForFun.com\"").Y;
                // At release, the label has moved the whole 220 the finger travelled from 200 to
                // 420, including the first 20.
                Assert.Equal(before + 220, released);
                app.Host.Run(1);
                // After a second with no touch, the label has moved on by more than 20, so the
                // slow drag still ends in a fling.
                Assert.True(app.Find("label \"NoiseForFun.com\"").Y > released + 20, app.Screen);
            }
        }

        [Fact]
        public void BackClosesTheDialogThenTheSceneThenAsksAtTheTitle()
        {
            using (RunningApp app = RunningApp.Start())
            {
                SaveBoards(1);
                app.Tap("sprite UI/misTablasButtonImage1.png");
                // Tapping a board in the list opens its dialog, which offers Editar.
                app.Tap("label \"Tabla 1\"");
                Assert.Contains("label \"Editar\"", app.Screen);

                // The first Back closes only the dialog and leaves the boards list in place.
                app.Host.Back();
                Assert.DoesNotContain("label \"Editar\"", app.Screen);
                Assert.IsType<myTabletsScene>(app.Scene);

                // The second Back leaves the boards list for the title.
                app.Host.Back();
                Assert.IsType<TitleScene>(app.Scene);

                // "Si" would end the process, so the test answers "No".
                app.Host.Back();
                Assert.Contains("label \"Esta seguro/a?\"", app.Screen);
                app.Tap("label \"No\"");
                Assert.DoesNotContain("label \"Esta seguro/a?\"", app.Screen);
                Assert.IsType<TitleScene>(app.Scene);
            }
        }

        /// <summary>
        /// Opens the popup three times: twice in the same frame and once after a frame. Exactly one
        /// popup page may result.
        /// </summary>
        [Fact]
        public void QuitPopupOpensOnceAndBackClosesItBeforeTheScene()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/settingsButtonImage.png");
                MainPage page = MainPage.CurrentPage;
                page.OpenSomeDialog();
                page.OpenSomeDialog();
                app.Host.Frame();
                page.OpenSomeDialog();
                app.Host.Run(0.5);
                Assert.IsType<SomePopupPage>(Assert.Single(Popups()));

                app.Host.Back();
                // Back clears the page's dialog flag at once and keeps the settings scene.
                Assert.False(app.Field<bool>(page, "dialogOpen"));
                Assert.IsType<SettingsScene>(app.Scene);
                // The popup leaves the stack some time after Back. The loop waits up to 100 rounds
                // of 50 ms, 5 seconds in all, running frames meanwhile.
                for (int i = 0; i < 100 && Popups().Length > 0; i++)
                {
                    Thread.Sleep(50);
                    app.Host.Frame();
                }
                Assert.Empty(Popups());

                // With the popup gone, the next Back acts on the scene and returns to the title.
                app.Host.Back();
                Assert.IsType<TitleScene>(app.Scene);
            }
        }

        [Fact]
        public void PagesAndEventsReachTheTrackerAndVibrationTheVibrator()
        {
            using (RunningApp app = RunningApp.Start())
            {
                // Only output after this mark counts, so lines printed during start-up cannot
                // satisfy the checks.
                int mark = app.Printed.Length;
                app.Tap("sprite UI/settingsButtonImage.png");
                app.Tap("label \"Incluir Anuncios?\"");
                AudioManager.TriggerVibrationFeedback(40);
                string printed = app.Printed.Substring(mark);
                Assert.Contains("analytics: screen Settings", printed);
                Assert.Contains("analytics: event IAP Events/Settings Ads Switch", printed);
                Assert.Contains("vibrate: 40 ms", printed);
            }
        }

        [Fact]
        public void MuteSilencesMusicAndEffectsUntilUnmuted()
        {
            using (RunningApp app = RunningApp.Start())
            {
                int mark = app.Printed.Length;
                // Mutes at the title, then opens settings and goes Back. Those actions must print
                // no effect line, and music volume must be 0.
                app.Tap("label \"Sonido\"");
                app.Tap("sprite UI/settingsButtonImage.png");
                app.Host.Back();
                string muted = app.Printed.Substring(mark);
                Assert.Contains("audio: music volume 0", muted);
                Assert.DoesNotContain("audio: effect", muted);
                Assert.True(Settings.Muted);

                mark = app.Printed.Length;
                app.Tap("label \"Sonido\"");
                Assert.False(AudioManager.IsMuted());
                // After unmuting, music returns to volume 90 and effect lines are printed again.
                Assert.Contains("audio: music volume 90", app.Printed.Substring(mark));
                Assert.Contains("audio: effect", app.Printed.Substring(mark));
            }
        }

        [Fact]
        public void SwipesMoveTheBoardsListAndThePlayBoardsToTheNextPanelAndBack()
        {
            using (RunningApp app = RunningApp.Start())
            {
                // Five boards are enough to give the list more than one panel to swipe to.
                SaveBoards(5);
                app.Tap("sprite UI/misTablasButtonImage1.png");
                AssertSwipesPanels(app, "sprite UI/new_tablet_button.png", 350);

                // Only unchecked boxes are drawn with `checkbox.png`, so the first one found each
                // time belongs to a board not yet picked. Two rounds pick two boards to play.
                for (int i = 0; i < 2; i++)
                {
                    CCPoint box = app.FindAll("sprite UI/checkbox.png")[0];
                    app.Tap(box.X, box.Y);
                }
                app.Tap("label \"Jugar\"");
                Assert.IsType<PlayScene>(app.Scene);
                // The play screen shows the picked boards as panels, and they swipe the same way.
                AssertSwipesPanels(app, "label \"Tabla 1\"", 350);
            }
        }

        [Fact]
        public void DragScrollsTheEditorsCardPicker()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("sprite UI/new_tablet_button.png");
                Assert.IsType<NewEditTabletScene>(app.Scene);
                CCPoint card = app.Find("sprite 24.png");
                // Dragging right by 200 along the card row must move card 24 right by more than
                // 100.
                app.Host.Drag(100, card.Y, 300, card.Y);
                Assert.True(app.Find("sprite 24.png").X > card.X + 100);
            }
        }

        /// <summary>
        /// A swipe left moves the item one panel width left; a swipe right brings it back.
        /// </summary>
        static void AssertSwipesPanels(RunningApp app, string item, float y)
        {
            // Dragging 200 left must move the item more than 300, more than the finger travelled,
            // so a whole panel width turned. Dragging back must restore its position exactly.
            float x = app.Find(item).X;
            app.Host.Drag(300, y, 100, y);
            Assert.True(app.Find(item).X < x - 300, app.Screen);
            app.Host.Drag(100, y, 300, y);
            Assert.Equal(x, app.Find(item).X);
        }

        static void SaveBoards(int count)
        {
            for (int b = 0; b < count; b++)
            {
                // Board b starts at card b + 1, so each saved board holds a different set of
                // cards.
                RunningApp.SaveBoard(b + 1);
            }
        }

        static T MainPageStatic<T>(string name)
        {
            return (T)typeof(MainPage).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// The popup pages open in this app.
        /// </summary>
        static PopupPage[] Popups()
        {
            // Copies the popup library's private static page stack while holding a lock on it.
            // Only pages whose parent is the current Application count as this app's popups.
            IList stack = (IList)typeof(NavigationExtension).GetField("stack", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (stack)
            {
                return stack.Cast<PopupPage>().Where(p => p.Parent == Application.Current).ToArray();
            }
        }
    }
}
