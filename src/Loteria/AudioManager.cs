/*
 * A static wrapper around CocosSharp's shared audio engine that handles looping background music,
 * one-shot sound effects and a mute flag stored in Settings. Init sets the music volume and
 * applies the stored mute flag. PlayMusic records the current file name and a playing flag, and
 * PauseMusic, ResumeMusic and StopMusic act only while that flag is set. Muting drops the music
 * volume to zero and makes PlaySoundEffect return early. Engine failures are passed to Logger
 * instead of being thrown to the caller.
 */
using System;
using CocosSharp;
using TELSALIA;
using Loteria.Helpers;

namespace Loteria {
	public class AudioManager {
		public enum SoundEffect {
			BUTTON_CLICK,
			BUTTON_CLICK_IMP,
			MENU_BUTTON_CLICK,
			SELECT_TABLET,
			TABLET_SAVE_SUCCESS,
			TABLET_SAVE_ERROR,
			PLACE_MARKER,
			CARD_REVEAL,
			WON,
		}

		/// <summary>
		/// Starts false, so SetMuteStatus changes something only when the stored setting is true or
		/// a later call flips it.
		/// </summary>
		private static bool isGameMuted;
		private static bool isPlayingMusic;
		private static string musicFilename;
		/// <summary>
		/// The music volume restored on unmute; muting sets the volume to 0 rather than stopping
		/// playback.
		/// </summary>
		private static int maxVolume = 90;


		public static void Init(){
			try {
				CCAudioEngine.SharedEngine.BackgroundMusicVolume = maxVolume;
				// Because isGameMuted starts false, a stored unmuted setting is a no-op here and
				// only the volume above takes effect.
				SetMuteStatus(Settings.Muted);
			} catch (Exception e) {
				Logger.Track_App_Exception(e.Message, false);
			}
		}

		public static void PlayMusic(string filename){
			PlayMusic (filename, false);
		}

		public static void PlayMusic(string fileName, bool forceRestart){
			try {
				if (isPlayingMusic) {
					// A repeat call with the name that is already playing does nothing unless
					// forceRestart is set, so screens can call this freely without restarting the
					// loop.
					if (forceRestart || !musicFilename.Equals (fileName)) {
						CCAudioEngine.SharedEngine.StopBackgroundMusic ();
						CCAudioEngine.SharedEngine.PlayBackgroundMusic ("Music/" + fileName, true);
					}
				} else {
					CCAudioEngine.SharedEngine.PlayBackgroundMusic ("Music/" + fileName, true);
					musicFilename = fileName;
					isPlayingMusic = true;
				}
				// Runs on every path, so the name matches whatever was last started.
				musicFilename = fileName;
			} catch (AggregateException e) {
				// Errors wrapped in an AggregateException are reported by their innermost message.
				Logger.Track_App_Exception (e.GetBaseException ().Message, true);
			} catch (Exception e) {
				Logger.Track_App_Exception (e.Message, true);
			}
		}

		public static void PauseMusic(){
			if (isPlayingMusic) {
				CCAudioEngine.SharedEngine.PauseBackgroundMusic ();
			}
		}

		public static void ResumeMusic(){
			if (isPlayingMusic) {
				CCAudioEngine.SharedEngine.ResumeBackgroundMusic ();
			}
		}

		public static void StopMusic(){
			if (isPlayingMusic) {
				try {
					// The flag is cleared before the engine call, so even if stopping throws,
					// later pause and resume calls treat the music as stopped.
					isPlayingMusic = false;
					CCAudioEngine.SharedEngine.StopBackgroundMusic ();
				} catch (AggregateException e) {
					Logger.Track_App_Exception (e.GetBaseException ().Message, true);
				} catch (Exception e) {
					Logger.Track_App_Exception (e.Message, true);
				}
			}
		}

		public static void PlaySoundEffect(SoundEffect sound){
			if (isGameMuted) {
				return;
			}
			try {
				// Several values share the "place_marker" effect: BUTTON_CLICK, SELECT_TABLET and
				// PLACE_MARKER.
				switch (sound) {
				   case SoundEffect.BUTTON_CLICK:
					   CCAudioEngine.SharedEngine.PlayEffect ("place_marker");
					   break;
				   case SoundEffect.BUTTON_CLICK_IMP:
					   CCAudioEngine.SharedEngine.PlayEffect ("button_click");
					   break;
				   case SoundEffect.MENU_BUTTON_CLICK:
					   CCAudioEngine.SharedEngine.PlayEffect ("menu_button_click");
					   break;
				   case SoundEffect.SELECT_TABLET:
					   CCAudioEngine.SharedEngine.PlayEffect ("place_marker");
					   break;
				   case SoundEffect.TABLET_SAVE_SUCCESS:
					   CCAudioEngine.SharedEngine.PlayEffect ("tablet_save_success");
					   break;
				   case SoundEffect.TABLET_SAVE_ERROR:
					   CCAudioEngine.SharedEngine.PlayEffect ("tablet_save_error");
					   break;
				   case SoundEffect.PLACE_MARKER:
					   CCAudioEngine.SharedEngine.PlayEffect ("place_marker");
					   break;
				   case SoundEffect.CARD_REVEAL:
					   CCAudioEngine.SharedEngine.PlayEffect ("reveal_card");
					   break;
				   case SoundEffect.WON:
					   CCAudioEngine.SharedEngine.PlayEffect ("win");
					   break;
				}
			} catch (AggregateException e) {
				Logger.Track_App_Exception (e.GetBaseException ().Message, true);
			} catch (Exception e) {
				Logger.Track_App_Exception (e.Message, true);
			}
		}

		public static void SetMuteStatus(bool mute){
			// Unchanged input is ignored, so Settings is written only when the state really flips.
			if (mute != isGameMuted) {
				isGameMuted = mute;
				Settings.Muted = isGameMuted;
				if (isGameMuted) {
					CCAudioEngine.SharedEngine.BackgroundMusicVolume = 0f;
				} else {
					CCAudioEngine.SharedEngine.BackgroundMusicVolume = maxVolume;
				}
			}
		}

		public static bool IsMuted(){
			return isGameMuted;
		}

		public static void TriggerVibrationFeedback(int millis){
			try{
				// Resolves the platform implementation through DependencyService, and any failure
				// is logged as non-fatal.
				Xamarin.Forms.DependencyService.Get<Interfaces.IVibrateHelper>().TriggerVibrationFeedback(millis);
			} catch (Exception e) {
				Logger.Track_App_Exception(e.Message, false);
			}
		}
	}



}
