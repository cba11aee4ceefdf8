/*
 * Platform hook that vibrates the device for a given number of milliseconds.
 */
namespace Loteria.Interfaces
{
    public interface IVibrateHelper
    {
        void TriggerVibrationFeedback(int millis);
    }
}
