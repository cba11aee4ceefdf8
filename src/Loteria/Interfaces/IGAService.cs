/*
 * Analytics calls made from shared code, implemented on each platform.
 */
namespace Loteria.Interfaces
{
    public interface IGAService
    {
        void Track_App_Page(string pageNameToTrack);
        void Track_App_Event(string gaEventCategory, string eventToTrack);
        void Track_App_Exception(string exceptionMessageToTrack, bool isFatalException);
    }
}
