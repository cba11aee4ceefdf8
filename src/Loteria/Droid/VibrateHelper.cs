/*
 * Vibrates the device for the given number of milliseconds through Android's vibrator service. The
 * service is reached through the Forms context, which must already be set.
 */
using Android.Content;
using Android.OS;
using Loteria.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Loteria.Droid.VibrateHelper))]
namespace Loteria.Droid
{
    public class VibrateHelper : IVibrateHelper
    {
        public void TriggerVibrationFeedback(int millis)
        {
            Vibrator vibrator = Xamarin.Forms.Forms.Context.GetSystemService(Context.VibratorService) as Vibrator;
            vibrator.Vibrate(millis);
        }
    }
}
