/*
 * Holds the game's global state and entry points as static members. Initialize stores the
 * CCGameView, picks a design resolution from the view's aspect ratio, orders the content search
 * paths by pixel width, initialises settings and audio, and starts the title scene. Scene
 * navigation and the ad-height calculation read that stored view, and deck helpers build and
 * shuffle the 54 card ids or filenames. Ad helpers consult Settings.Premium and
 * Configuration.AdsSupported before calling the banner view or an IAdMobService, and a few
 * accessors expose the database and a default font.
 */
using System;
using System.Collections.Generic;

using CocosSharp;

using Loteria.Scenes;
using TELSALIA;
using Xamarin.Forms;
using Loteria.Helpers;
using Loteria.Database;
using Loteria.Interfaces;
using Loteria.Dialogs;
using Plugin.InAppBilling;

namespace Loteria
{
    class GameController
    {
        /// <summary>
        /// Set by Initialize. ScreenWidth, ScreenHeight, the scene methods and the ad-height
        /// calculation all read it, so Initialize must first have run with a non-null view.
        /// </summary>
        public static CCGameView GameView { get; private set; }
        /// <summary>
        /// View width divided by view height, so portrait screens give values below 1. Initialize
        /// compares it against 0.71 to decide IsTablet.
        /// </summary>
        public static double AspectRatio { get; private set; }

        /// <summary>
        /// Reports the design resolution rather than physical pixels, so the width is 384 or 432
        /// whatever the device.
        /// </summary>
        public static double ScreenWidth
        {
            get { return GameView.DesignResolution.Width; }
        }

        public static double ScreenHeight
        {
            get { return GameView.DesignResolution.Height; }
        }

        /// <summary>
        /// Design width for screens below the tablet ratio; tablets use 432 instead, and the height
        /// is derived from whichever width applies.
        /// </summary>
        public static readonly int IntendedWidth = 384;

		/// <summary>
		/// Creates one shared generator on first access and returns it afterwards. The shuffle
		/// methods use the separate random field rather than this property.
		/// </summary>
		public static Random Random
		{
			get
            {
				if (randomSingleton == null) {
					randomSingleton = new Random();
				}
				return randomSingleton;
			}
		}

        public static bool IsTablet { get; private set; }

 


        /// <summary>
        /// With a null view, this only stores the null and returns. Otherwise every step below runs
        /// in order, ending with the title scene being started.
        /// </summary>
        public static void Initialize(CCGameView gameView)
        {
            GameView = gameView;

            if (GameView != null)
            {
                List<string> contentFolders = new List<string>
                    {
                        // The order and presence of content folders matters. GameView will search each of these
                        // locations for content. Content found in earlier folders will take priority over content
                        // located in later folders.

                        "Fonts", "Sounds", "Music"
                    };

                // Customizing the Content folders based on the device Operating System is also important. This makes
                // sure that the game does not need to resize an image multiple times during gameplay. It needs a scale
                // image the first time, and can then save it for later.

                var size = GameView.ViewSize;
                // The starting height of 512 is always replaced by the aspect-ratio calculation
                // further down.
                var width = IntendedWidth;
                var height = 512;

                // calculate the correct screensize
                AspectRatio = (double)size.Width / (double)size.Height; //  aspect ratio of Nexus 7 (2013) is 0.625
                IsTablet = false;
                double tabletRatio = 0.71; // height ratio of displays that are considered tablets
                // Example: a 1536×2048 view gives 0.75, which reaches the threshold, so the design
                // width becomes 432. A 1080×1920 view gives 0.5625 and stays at 384.
                if (AspectRatio >= tabletRatio)
                {
                    IsTablet = true;
                    width = 432;

                }

                // Keeps the view's aspect ratio in design units: 384 / 0.5625 = 682.67, truncated
                // to 682, and 432 / 0.75 = 576.
                height = (int)(width / AspectRatio);

                GameView.DesignResolution = new CCSizeI(width, height);

                // The asset folder is chosen from the physical width, independent of the tablet
                // test. Up to 320 px uses Ld at one texel per unit, up to 720 px uses Hd at two,
                // and anything wider uses Hdx at three. A 1080 px-wide view therefore loads from
                // Images/Hdx/.
                if (size.Width <= 320)
                {
                    contentFolders.Add("Images/Ld/");
                    CCSprite.DefaultTexelToContentSizeRatio = 1;
                }
                else if (size.Width <= 720)
                {
                    contentFolders.Add("Images/Hd/");
                    CCSprite.DefaultTexelToContentSizeRatio = 2;
                }
                else
                {
                    contentFolders.Add("Images/Hdx/");
                    CCSprite.DefaultTexelToContentSizeRatio = 3;
                }

                // Appended after the resolution-specific folder, so this shared folder is searched
                // last.
                contentFolders.Add("Images/");

                GameView.ContentManager.SearchPaths = contentFolders;

                // Settings and audio are initialised before the first scene is constructed.
                Settings.Init();

                AudioManager.Init();

                // A failure while building or running the title scene is logged and not rethrown,
                // so Initialize still returns and the Home page is tracked. For an
                // AggregateException, the message of its base exception is the one logged.
                try
                {
                    CCScene scene = new TitleScene(GameView);
                    GameView.RunWithScene(scene);

                }
                catch (AggregateException ae)
                {
                    Logger.Track_App_Exception(ae.GetBaseException().Message, true);
                }
                catch (Exception e)
                {
                    Logger.Track_App_Exception(e.Message, true);
                }

                Logger.Track_App_Page("Home");
            }
        }

        public static void GoToRootScene()
        {
            GoToRootScene("");
        }
        /// <summary>
        /// Pops every scene above the root off the director's stack, leaving the root scene
        /// running.
        /// </summary>
        public static void GoToRootScene(string autoLoadView)
        {
            GameView.Director.PopToRootScene();
        }

        /// <summary>
        /// The current scene stays on the stack underneath and can be popped back to. ReplaceScene
        /// instead swaps out the current scene without growing the stack.
        /// </summary>
        public static void GoToScene(BaseScene scene)
        {
            GameView.Director.PushScene(scene);

        }

        public static void ReplaceScene(BaseScene scene)
        {
            GameView.Director.ReplaceScene(scene);
        }

        /// <summary>
        /// Handles a back request in priority order. First comes a dialog on the current page, then
        /// a dialog on the running scene. Next, the scene is popped if others lie beneath it and it
        /// agrees to shut down. Only on the last remaining scene is an exit confirmation shown.
        /// Returns true on every path.
        /// </summary>
        public static bool GoToPreviousScene()
        {
            if (!Loteria.MainPage.CurrentPage.CloseDialog() && GameView != null)
            { 

                BaseScene scene = (BaseScene)GameView.Director.RunningScene;

				// Then let the scene checks for any dialogs opened
				if ( !scene.CloseDialog() ) {
					// Popping needs at least one scene below the current one. If ShutdownScene
					// returns false, the scene stays where it is.
					if (GameView.Director.SceneCount > 1)
					{
						if (scene.ShutdownScene())
						{
							GameView.Director.PopScene();
						}
					}
					else
					{
						// Delay it a little to get the popup closed
						scene.ScheduleOnce((float dt) =>
						{
                                // Final scene, request for exit
                                CCLayer layer = scene.GetMainLayer();
							// This runs from the scheduler with a zero delay, on a later tick
							// rather than inside this call. The confirmation dialog is registered
							// with the scene before it is shown, and confirming it calls
							// MainPage.KillApp.
							if (scene != null && layer != null)
							{
								AreYouSureDialog dialog = new AreYouSureDialog(scene, layer, "Esta seguro/a?");
								dialog.yesConfirmed += (object sender, EventArgs e) =>
								{
									MainPage.KillApp();
								};
								scene.RegisterDialog(dialog);
								dialog.Show(Direction.BOTTOM, AnimEffect.ELASTIC, true, 0.5f);
							}
						}, 0.0f);
					}


				}
			}

			return true;
        }

        // *** Game Methods

        public static List<string> CreateCardsList()
        {
            // Lists the 54 card image paths in id order, starting from 1, without shuffling.
            List<string> results = new List<string>(); 

            for(int i=1;i<=54;i++)
            {
                results.Add(GetCardFilename(i));
            }

            return results;
        }

        /// <summary>
        /// Shuffles in place, swapping each position from the last down with a random one at or
        /// before it, so every order is equally likely, and returns the same list object.
        /// </summary>
        public List<string> Shuffle(List<string> cardsList)
        {
            // An empty or one-item list skips the loop and is returned unchanged.
            for (int i = cardsList.Count - 1; i > 0; i--)
            {
                // Next(i + 1) yields a value from 0 to i inclusive, so the current slot may keep
                // its own item. With 54 cards, the first pass picks among indexes 0–53.
                int j = random.Next(i + 1);

                string s = cardsList[i];
                cardsList[i] = cardsList[j];
                cardsList[j] = s;
            }
            return cardsList;
        }

        /// <summary>
        /// Builds the ids 1–54 and shuffles them as Shuffle does. Since items are only swapped, each
        /// id appears exactly once in the result.
        /// </summary>
        public static List<int> ShuffleCardIds()
        {
            List<int> results = new List<int>();

            for (int i = 1; i <= 54; i++)
            {
                results.Add(i);
            }

            for (int i = results.Count - 1; i > 0; i--)
            {
                // Example first step: i = 53, so j is drawn from 0–53 and results[53] is swapped
                // with results[j].
                int j = random.Next(i + 1);

                int s = results[i];
                results[i] = results[j];
                results[j] = s;
            }
            return results;
        }

        /// <summary>
        /// Same number-to-path table as Cards.GetCardFilename; CreateCardsList calls this one.
        /// Numbers outside 1–54 give an empty string.
        /// </summary>
        public static string GetCardFilename(int num)
        {
            string card = "";
            switch (num)
            {
                case 1:
                    card = "Cards/elgallo.png";
                    break;
                case 2:
                    card = "Cards/eldiablito.png";
                    break;
                case 3:
                    card = "Cards/ladama.png";
                    break;
                case 4:
                    card = "Cards/elcatrin.png";
                    break;
                case 5:
                    card = "Cards/elparaguas.png";
                    break;
                case 6:
                    card = "Cards/lasirena.png";
                    break;
                case 7:
                    card = "Cards/laescalera.png";
                    break;
                case 8:
                    card = "Cards/labotella.png";
                    break;
                case 9:
                    card = "Cards/elbarril.png";
                    break;
                case 10:
                    card = "Cards/elarbol.png";
                    break;

                case 11:
                    card = "Cards/elmelon.png";
                    break;
                case 12:
                    card = "Cards/elvaliente.png";
                    break;
                case 13:
                    card = "Cards/elgorrito.png";
                    break;
                case 14:
                    card = "Cards/lamuerte.png";
                    break;
                case 15:
                    card = "Cards/lapera.png";
                    break;
                case 16:
                    card = "Cards/labandera.png";
                    break;
                case 17:
                    card = "Cards/elbandolon.png";
                    break;
                case 18:
                    card = "Cards/elvioloncello.png";
                    break;
                case 19:
                    card = "Cards/lagarza.png";
                    break;
                case 20:
                    card = "Cards/elpajaro.png";
                    break;

                case 21:
                    card = "Cards/lamano.png";
                    break;
                case 22:
                    card = "Cards/labota.png";
                    break;
                case 23:
                    card = "Cards/laluna.png";
                    break;
                case 24:
                    card = "Cards/elcotorro.png";
                    break;
                case 25:
                    card = "Cards/elborracho.png";
                    break;
                case 26:
                    card = "Cards/elnegrito.png";
                    break;
                case 27:
                    card = "Cards/elcorazon.png";
                    break;
                case 28:
                    card = "Cards/lasandia.png";
                    break;
                case 29:
                    card = "Cards/eltambor.png";
                    break;
                case 30:
                    card = "Cards/elcamaron.png";
                    break;

                case 31:
                    card = "Cards/lasjaras.png";
                    break;
                case 32:
                    card = "Cards/elmusico.png";
                    break;
                case 33:
                    card = "Cards/laarana.png";
                    break;
                case 34:
                    card = "Cards/elsoldado.png";
                    break;
                case 35:
                    card = "Cards/laestrella.png";
                    break;
                case 36:
                    card = "Cards/elcazo.png";
                    break;
                case 37:
                    card = "Cards/elmundo.png";
                    break;
                case 38:
                    card = "Cards/elapache.png";
                    break;
                case 39:
                    card = "Cards/elnopal.png";
                    break;
                case 40:
                    card = "Cards/elalacran.png";
                    break;

                case 41:
                    card = "Cards/larosa.png";
                    break;
                case 42:
                    card = "Cards/lacalavera.png";
                    break;
                case 43:
                    card = "Cards/lacampana.png";
                    break;
                case 44:
                    card = "Cards/elcantarito.png";
                    break;
                case 45:
                    card = "Cards/elvenado.png";
                    break;
                case 46:
                    card = "Cards/elsol.png";
                    break;
                case 47:
                    card = "Cards/lacorona.png";
                    break;
                case 48:
                    card = "Cards/lachalupa.png";
                    break;
                case 49:
                    card = "Cards/elpino.png";
                    break;
                case 50:
                    card = "Cards/elpescado.png";
                    break;

                case 51:
                    card = "Cards/lapalma.png";
                    break;
                case 52:
                    card = "Cards/lamaceta.png";
                    break;
                case 53:
                    card = "Cards/elarpa.png";
                    break;
                case 54:
                    card = "Cards/larana.png";
                    break;
            }
            return card;
        }

        /// <summary>
        /// Converts the banner's height in physical pixels to design units by scaling it by design
        /// height over view height. For a 150 px banner on a 1920 px-high view with design height
        /// 682: 150 / 1920 = 0.078125, and 0.078125 × 682 ≈ 53.3. When ads are off it returns 0, so
        /// callers get no offset.
        /// </summary>
        public static float GetBannerAdHeightInDesignResolution()
        {
            if (!AdsEnabled)
            {
                return 0;
            }

            int designHeight = GameController.GameView.DesignResolution.Height;
            float designOverWindowHeight = (float)App.BannerAdHeightInPx / (float)GameController.GameView.ViewSize.Height;

            return designHeight * designOverWindowHeight;
        }

        /// <summary>
        /// True only when ads are supported and the player is not premium.
        /// GetBannerAdHeightInDesignResolution reads this property, and ShowBannerAd and both
        /// interstitial helpers check the same two conditions separately; HideBannerAd checks
        /// neither.
        /// </summary>
        public static bool AdsEnabled
        {
            get
            {
                return (Configuration.AdsSupported && !Settings.Premium);
            }
        }

        public static void ShowBannerAd()
        {
            if (Settings.Premium)
            {
                return;
            }

            if (!Configuration.AdsSupported)
            {
                return;
            }

            try
            {
                MainPage.ShowBannerAdView();
            }
			catch (Exception e)
			{
                Logger.Track_App_Exception(e.Message, false);
            }
        }

        /// <summary>
        /// Runs whatever the premium or ad-support state; any exception is logged rather than
        /// raised.
        /// </summary>
        public static void HideBannerAd()
        {
			try
			{
                MainPage.HideBannerAdView();
			}
            catch (Exception e)
			{
                Logger.Track_App_Exception(e.Message, false);
            }
        }

        /// <summary>
        /// Resolves IAdMobService from DependencyService as a global instance. If none is returned,
        /// the call does nothing, and any exception is logged rather than raised.
        /// </summary>
        public static void LoadInterstitialAd()
        {
			if (Settings.Premium)
			{
				return;
			}

			if (!Configuration.AdsSupported)
			{
				return;
			}

			try
			{
                IAdMobService adMobService = DependencyService.Get<IAdMobService>(DependencyFetchTarget.GlobalInstance);

                if (adMobService != null)
				{
                    adMobService.CreateInterstitialAd();
				}
			}
            catch (Exception e)
			{
                Logger.Track_App_Exception(e.Message, false);
            }
		}

        /// <summary>
        /// Uses the same service lookup, premium and support checks, and logging as
        /// LoadInterstitialAd.
        /// </summary>
        public static void ShowInterstitialAd()
        {
			if (Settings.Premium)
			{
				return;
			}

			if (!Configuration.AdsSupported)
			{
				return;
			}

			try
			{
                IAdMobService adMobService = DependencyService.Get<IAdMobService>(DependencyFetchTarget.GlobalInstance);

                if (adMobService != null)
				{
                    adMobService.ShowInterstitialAd();
				}
			}
            catch (Exception e)
            {
                Logger.Track_App_Exception(e.Message, false);
            }
		}

        /// <summary>
        /// Starts from the review link for "google", switches to "apple" on iOS, and keeps the
        /// "google" link on every other platform. The chosen link is then opened with
        /// Device.OpenUri.
        /// </summary>
        public static void ReviewGame()
        {
            string url = GSApi.getReviewLink("google");

            switch (Device.RuntimePlatform)
            {
                
                case Device.iOS:
                    url = GSApi.getReviewLink("apple");
                    break;
                case Device.Android:
                    url = GSApi.getReviewLink("google");
                    break;
            }

            Device.OpenUri(new Uri(url));

        }

		/// <summary>
		/// Forwards to GameDatabase.DB on each read; nothing is cached here.
		/// </summary>
		public static GameDatabase Database
		{
			get
			{
				return GameDatabase.DB;
            }
		}

        private static GSFont defaultFont;

        /// <summary>
        /// Built on the first read and reused afterwards. The setter is private and empty, so the
        /// cached font is never replaced.
        /// </summary>
        public static GSFont DefaultFont
        {
            get
            {
                if ( defaultFont == null)
                {
                    defaultFont = new GSFont("Cambria-44", true);
                }
                return defaultFont;
            }
            private set
            {

            }
        }

        /// <summary>
        /// Always reports 22; the private setter discards any value given to it.
        /// </summary>
        public static int DefaultFontSize
        {
            get
            {
                return 22;
            }
            private set
            {

            }
        }
        static Database.GameDatabase database;
        static Random randomSingleton;
        /// <summary>
        /// Created when the class is initialised and used by both shuffle methods.
        /// </summary>
        static Random random = new Random();

    }
}
