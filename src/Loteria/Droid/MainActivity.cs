using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Loteria;
using Loteria.Droid.Helpers;
using Android.Gms.Ads;
using Plugin.InAppBilling;

namespace Loteria.Droid
{
    /// <summary>
    /// ConfigurationChanges keeps the activity alive across orientation and screen-size changes, so
    /// OnCreate does not rerun for them.
    /// </summary>
    [Activity(
    Label = "Loteria", 
    Icon = "@drawable/ic_launcher",
    Theme="@style/MyTheme.Splash",
    MainLauncher = true, // make it possible to launch the main activity from the simulator or a device
    AlwaysRetainTaskState = true, // partial fix for the hardware back button exit the app or wrong BACKSTACK after ad is displayed
    ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
    MultiProcess = false, // force running in a single process to avoid spurious loading
    AllowTaskReparenting = false,
    ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsApplicationActivity
    {
        // BUG PATCH:  Hide status bar to fix resizing issues 
        // https://xamarin.uservoice.com/forums/365006-xamarin-android-client-ide-and-designer/suggestions/6573153-layout-is-not-resized-when-soft-keyboard-is-shown-on
        //https://xamarin.uservoice.com/forums/365006-xamarin-android-client-ide-and-designer/suggestions/1550103-cropped-ui
        protected override void OnCreate(Bundle bundle)
        {
            //fix
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            base.OnCreate(bundle);

            // Forms must be initialised before Forms services or LoadApplication are used.
            Xamarin.Forms.Forms.Init(this, bundle);

            //Init GA
            GAService.GetGASInstance ().Initialize_NativeGAS (this);

            // Stored in density-independent units, e.g. 1080 px at density 3.0 gives 360.
            App.ScreenWidth = (int) (Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            App.ScreenHeight = (int) (Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            // The banner height stays in raw pixels, unlike the width and height above.
            App.BannerAdHeightInPx = AdSize.SmartBanner.GetHeightInPixels(this);

            LoadApplication(new App());
        }

		/// <summary>
		/// The base method is not called, so Back never finishes the activity directly. It returns
		/// to the previous game scene instead.
		/// </summary>
		public override void OnBackPressed ()
		{
			GameController.GoToPreviousScene();
		}

        /// <summary>
        /// Ends the process at once, without running activity lifecycle callbacks.
        /// </summary>
        public static void KillApp()
        {
            global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
        }

        /// <summary>
        /// Purchase results arrive here. Passing them to the billing plugin lets in-app purchases
        /// complete.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Because Android does not handle it thru OnResume of the Activity..
            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }
    }
}
