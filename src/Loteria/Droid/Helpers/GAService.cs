/*
 * Implements IGAService on Android by building Google Analytics hits and sending them through a
 * tracker. Initialize_NativeGAS must run before any Track_ call, because the tracker stays null
 * until it does. GetGASInstance lazily creates and then reuses one instance for that set-up.
 */
using Android.Content;
using Android.Gms.Analytics;
using Loteria.Helpers;
using Loteria.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Loteria.Droid.Helpers.GAService))]
namespace Loteria.Droid.Helpers
{
    /// <summary>
    /// Sends analytics hits through one Google Analytics tracker. The tracker is static, so the
    /// instance that DependencyService creates sends through the same tracker.
    /// </summary>
    public class GAService : IGAService
    {
        private static GAService instance;
        private static Tracker tracker;

        public static GAService GetGASInstance()
        {
            // The first call creates the instance, and later calls return that same object.
            return instance ?? (instance = new GAService());
        }

        public void Initialize_NativeGAS(Context context)
        {
            // Because the field is static, calling this again replaces the tracker for every
            // instance.
            tracker = GoogleAnalytics.GetInstance(context).NewTracker(Configuration.GA_TRACKING_ID);
        }

        public void Track_App_Page(string pageNameToTrack)
        {
            tracker.SetScreenName(pageNameToTrack);
            // The screen name stays set on the tracker, so later hits also carry it.
            tracker.Send(new HitBuilders.ScreenViewBuilder().Build());
        }

        public void Track_App_Event(string gaEventCategory, string eventToTrack)
        {
            tracker.Send(new HitBuilders.EventBuilder().SetCategory(gaEventCategory).SetAction(eventToTrack).Build());
        }

        public void Track_App_Exception(string exceptionMessageToTrack, bool isFatalException)
        {
            tracker.Send(new HitBuilders.ExceptionBuilder().SetDescription(exceptionMessageToTrack).SetFatal(isFatalException).Build());
        }
    }
}
