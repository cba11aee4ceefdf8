/*
 * MainPage fills the page with a black RelativeLayout holding a CocosSharp game view, covered by a
 * white splash overlay until the native game view is created and handed to GameController. Static
 * fields keep the layout, the banner ad and the current page, so other code can show or hide the
 * banner, close the app or reach the page without holding a reference. A dialogOpen flag keeps to
 * one popup at a time: OpenSomeDialog sets it and pushes a popup, CloseDialog pops all popups and
 * clears it, and setDialogFlagClosed clears it when a dialog closes some other way. The static
 * helpers post their layout changes to the main thread.
 */
using System;
using System.Threading.Tasks;

using Plugin.CurrentActivity;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace Loteria
{
    public partial class MainPage : ContentPage
    {
        // Layout 
        private static RelativeLayout mainLayout;
        /// <summary>
        /// Single-cell container that holds the game view and fills the whole layout.
        /// </summary>
        private Grid gameviewGrid;
        private CocosSharp.CocosSharpView cocosGameview;
        /// <summary>
        /// Static so the static show and hide helpers can add or remove it without a page instance.
        /// </summary>
        private static AdMobView bannerAdView;
        /// <summary>
        /// Set true when a banner is added and false on hide; hide clears it at once, before the
        /// posted removal runs.
        /// </summary>
        private static bool bannerAdViewVisible;
        // Splash screen 
        private RelativeLayout splashOverlay;
        // Dialogs 
        private Rg.Plugins.Popup.Pages.PopupPage dialog;
        /// <summary>
        /// Set on the calling thread before the popup is pushed, so a second OpenSomeDialog call in
        /// between does nothing.
        /// </summary>
        private bool dialogOpen;

        // Self reference
        private static MainPage selfReference;
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed MainPage.
        /// </summary>
        public static MainPage CurrentPage
        {
            get { return selfReference; }
            set { selfReference = value; }
        }

        public MainPage()
        {
            // Self reference
            CurrentPage = this;
            // Initialize components
            InitializeComponent();
            // Dialog flag
            dialogOpen = false;
            // Create main layout
            mainLayout = new RelativeLayout
            {
                 HorizontalOptions = LayoutOptions.FillAndExpand,
                 VerticalOptions = LayoutOptions.FillAndExpand,
                 BackgroundColor = Color.Black,
            };
            // Replaces whatever content InitializeComponent set up with the code-built layout.
            Content = mainLayout;
            // Create subviews for layout
            CreateGameView(mainLayout);
        }

        /// <summary>
        /// Set flag to closed so the dialog can be reopened.
        /// </summary>
        public void setDialogFlagClosed()
        {
            dialogOpen = false;
        }

        /// <summary>
        /// Open some dialog.
        /// </summary>
        public void OpenSomeDialog()
        {
            // The flag is tested and set before posting to the main thread; the popup itself is
            // created and pushed later.
            if (!dialogOpen)
            {
                dialogOpen = true;
                Device.BeginInvokeOnMainThread(() => {
                    dialog = new SomePopupPage();
                    var task = Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, dialog, true);
                    // The push is already started; this only awaits its task on the thread pool so
                    // the main-thread lambda returns at once.
                    Task.Run(async () =>
                    {
                        await task;
                    });
                });
            }
        }

        /// <summary>
        /// Closes other pages.
        /// </summary>
        public bool CloseDialog()
        {
            if (dialogOpen)
            {
                if (dialog != null)
                {
                    // The pop is not awaited, so the flag below is cleared before the popups are
                    // actually gone.
                    Rg.Plugins.Popup.Extensions.NavigationExtension.PopAllPopupAsync(dialog.Navigation, true);
                }
                dialogOpen = false;
                // Returns true only when a dialog was marked open, so the caller can tell whether
                // anything was closed.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Kill app.
        /// </summary>
        public static void KillApp()
        {
            Device.BeginInvokeOnMainThread(() => {
                Droid.MainActivity.KillApp();
            });
        }

        /// <summary>
        /// Shows a banner ad.
        /// </summary>
        public static void ShowBannerAdView()
        {
            // Does nothing until a MainPage has been constructed and mainLayout exists.
            if (mainLayout != null)
            {
                Device.BeginInvokeOnMainThread(() => {
                    MainPage.CreateBannerAdView(mainLayout);
                });
            }
        }

        /// <summary>
        /// Hides a banner ad.
        /// </summary>
        public static void HideBannerAdView()
        {
            if (mainLayout != null && bannerAdView != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    mainLayout.Children.Remove(bannerAdView);
                });
            }
            bannerAdViewVisible = false;
        }

        private static void CreateBannerAdView(RelativeLayout layout)
        {
            // When ads are not supported nothing is added and bannerAdViewVisible keeps its old
            // value.
            if (Helpers.Configuration.AdsSupported)
            {
                // A banner still on screen is replaced, so only one is ever shown.
                if (bannerAdView != null)
                {
                    layout.Children.Remove(bannerAdView);
                }
                bannerAdView = new AdMobView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    MinimumHeightRequest = 50,
                    MinimumWidthRequest = layout.Width,
                };
                layout.Children.Add(bannerAdView,
                   Constraint.Constant(0),
                   Constraint.RelativeToParent((parent) =>
                   {
                       // The banner height tiers follow screen height: ScreenHeight 600 gives 50,
                       // so the top sits at parent.Height - 50; 400 or less gives 32; above 720
                       // gives 90. The height constraint uses the same tiers, so the banner ends
                       // flush with the bottom.
                       return parent.Height - (App.ScreenHeight <= 400 ? 32 : App.ScreenHeight <= 720 ? 50 : 90);
                   }),
                   Constraint.RelativeToParent((parent) => { return parent.Width; }),
                   Constraint.RelativeToParent((parent) => { return (App.ScreenHeight <= 400 ? 32 : App.ScreenHeight <= 720 ? 50 : 90); })
                );
                bannerAdViewVisible = true;
            }

        }

        private void CreateGameView(RelativeLayout layout)
        {
            //  Game container
            gameviewGrid = new Grid() { BackgroundColor = Color.White };
            // Android/iOS native view
            cocosGameview = new CocosSharp.CocosSharpView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ViewCreated = HandleViewCreated,
                BackgroundColor = Color.White,
            };
            gameviewGrid.Children.Add(cocosGameview, 0, 0);
            // Added first, so later children such as the splash overlay and banner are drawn over
            // it.
            layout.Children.Add(gameviewGrid,
               Constraint.Constant(0),
               Constraint.Constant(0),
               Constraint.RelativeToParent((parent) => { return parent.Width; }),
               Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
            // Loading overlay for splashscreen 
            splashOverlay = new RelativeLayout()
            { BackgroundColor = Color.White };
            Image splashImage = new Image() { Source = ImageSource.FromFile("splash_loteria.png") };
            // The image is a square of side 0.65 × width, centred on the page: at width 400 the
            // side is 260, x is 70 and y is (height - 260) / 2.
            splashOverlay.Children.Add(splashImage,
                Constraint.RelativeToParent((parent) => { return ((parent.Width * 0.35) / 2); }),
                Constraint.RelativeToParent((parent) => { return ((parent.Height - parent.Width * 0.65) / 2); }),
                Constraint.RelativeToParent((parent) => { return ((parent.Width * 0.65)); }),
                Constraint.RelativeToParent((parent) => { return ((parent.Width * 0.65)); })
            );
            layout.Children.Add(splashOverlay,
               Constraint.Constant(0),
               Constraint.Constant(0),
               Constraint.RelativeToParent((parent) => { return parent.Width; }),
               Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
        }

        /// <summary>
        /// Runs as the CocosSharpView ViewCreated callback. If the sender is not a CCGameView,
        /// GameController is skipped but the splash is still removed.
        /// </summary>
        private void HandleViewCreated(object sender, EventArgs e)
        {
            try
            {
                // Start gameview.
                CocosSharp.CCGameView gameView = sender as CocosSharp.CCGameView;
                if (gameView != null)
                {
                    GameController.Initialize(gameView);
                }
                // Remove splash overlay
                Device.BeginInvokeOnMainThread(() => {
                    mainLayout.Children.Remove(splashOverlay);
                });
            }
            catch (Exception ex)
            {
                // Only the message is logged and the exception is not rethrown; if Initialize
                // throws, the splash removal is never posted and the overlay stays.
                TELSALIA.Logger.Track_App_Exception(ex.Message, false);
            }
        }
    }
}
