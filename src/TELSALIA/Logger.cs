/*
 * Static forwarding points for analytics. Page views, events and exceptions each go to the
 * IGAService implementation resolved through DependencyService, and every call does nothing while
 * Configuration.GoogleAnalyticsSupported is false.
 */
using System;
using Loteria.Interfaces;
using Loteria.Helpers;
using Xamarin.Forms;

namespace TELSALIA {
	public class Logger {
		public static void Track_App_Page(String pageNameToTrack){
			if (Configuration.GoogleAnalyticsSupported) {
				DependencyService.Get<IGAService> ().Track_App_Page (pageNameToTrack);
			}
		}

		public static void Track_App_Event(String gaEventCategory, String eventToTrack){
			if (Configuration.GoogleAnalyticsSupported) {
				DependencyService.Get<IGAService> ().Track_App_Event (gaEventCategory, eventToTrack);
			}
		}

		/// <summary>
		/// The message and the fatal flag are passed through unchanged. AudioManager reports engine
		/// errors here with either flag value.
		/// </summary>
		public static void Track_App_Exception(String exceptionMessageToTrack, bool isFatalException){
			if (Configuration.GoogleAnalyticsSupported) {
				DependencyService.Get<IGAService> ().Track_App_Exception (exceptionMessageToTrack, isFatalException);
			}
		}
	}
}
