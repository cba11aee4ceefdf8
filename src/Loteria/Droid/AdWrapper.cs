/*
 * Builds banner ad views and manages one shared interstitial ad. The banner overloads fill in a
 * null AdMobView or the configured unit id and end in the four-argument version; callers then load
 * the banner with CustomBuild. ConstructInterstitial creates and starts loading the shared
 * interstitial only when none exists. ShowInterstitial consumes it and a failed load clears it, so
 * in either case the next construct call starts a new one.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Gms.Ads;
using TELSALIA;
using Xamarin;
using Loteria;
using Loteria.Droid;
using Xamarin.Forms;
using Loteria.Interfaces;
using Loteria.Helpers;

namespace Loteria.Droid
{

    public static class AdWrapper
    {
		/// <summary>
		/// Null when no interstitial is pending; a non-null value may still be loading, which
		/// ShowInterstitial checks through IsLoaded.
		/// </summary>
		private static InterstitialAd _interstitialAd;

        public static AdView ConstructStandardBanner(Context con, AdSize adsize)
		{
			return ConstructStandardBanner (con, null, adsize, Configuration.ADMOB_BANNER_ID);
		}

        public static AdView ConstructStandardBanner(Context con, AdSize adsize, string UnitID)
		{
			return ConstructStandardBanner (con, null, adsize, UnitID);
		}

        public static AdView ConstructStandardBanner(Context con, AdMobView adControl, AdSize adsize)
		{
			return ConstructStandardBanner (con, adControl, adsize, Configuration.ADMOB_BANNER_ID);
		}

        public static AdView ConstructStandardBanner(Context con, AdMobView adControl, AdSize adsize, string UnitID)
        {
            AdView ad = new AdView(con);
            ad.AdSize = adsize;
            ad.AdUnitId = UnitID;
            // The listener receives the Forms view, which may be null, so that load events can
            // recolour it.
            ad.AdListener = new MyAdListener(adControl);

            return ad;
        }


		public static void ConstructInterstitial(Context con)
		{
			ConstructInterstitial (con, Configuration.ADMOB_INTERSTITIAL_ID);
		}

		public static void ConstructInterstitial(Context con, string UnitID)
		{
			// Skips building while one exists, so repeated calls never start a second load.
			if (_interstitialAd == null)
			{
				try
				{
					_interstitialAd = new InterstitialAd(con);
					_interstitialAd.AdUnitId = UnitID;
					InterstitialAdListener adListener = new InterstitialAdListener (_interstitialAd);
					_interstitialAd.AdListener = adListener;

					AdRequest.Builder requestBuilder = new AdRequest.Builder();

					AdRequest adRequest = requestBuilder.Build();
					_interstitialAd.LoadAd(adRequest);
				}
				catch (Exception e)
				{
					Logger.Track_App_Exception(e.Message, false);
				}
			}
		}

        /// <summary>
        /// Extension method: loads a default request into the given view and returns the same view,
        /// so it can be chained after ConstructStandardBanner.
        /// </summary>
        public static AdView CustomBuild(this AdView ad)
        {
            AdRequest.Builder requestBuilder = new AdRequest.Builder();

            AdRequest adRequest = requestBuilder.Build();
            ad.LoadAd(adRequest);
            return ad;
        }

		/// <summary>
		/// Returns true only when an ad had finished loading and was shown; clearing the field
		/// afterward means each interstitial is shown at most once. Calling it while the ad is
		/// still loading returns false and keeps the ad for a later try.
		/// </summary>
		public static bool ShowInterstitial()
		{
			if (_interstitialAd == null)
				return false;
			
			if( _interstitialAd.IsLoaded )
			{
				_interstitialAd.Show();
				_interstitialAd = null;
				return true;
			}
			return false;
		}

		public class MyAdListener : AdListener
		{
			AdMobView adView;

			public MyAdListener(AdMobView ad) : base()
			{
				adView = ad;
			}

			public override void OnAdLoaded()
			{
				base.OnAdLoaded ();
				// Banners built without a Forms view pass null here, so the colour change is
				// skipped.
				if (adView != null)
					adView.BackgroundColor = Xamarin.Forms.Color.Black;
				Logger.Track_App_Event (GAEventCategory.AdStats, "Ad Loaded");
			}

			public override void OnAdFailedToLoad(int errorCode)
			{
				base.OnAdFailedToLoad (errorCode);
				Logger.Track_App_Event (GAEventCategory.AdStats, "failed to load ad");
			}

			public override void OnAdOpened()
			{
				base.OnAdOpened ();
				Logger.Track_App_Event (GAEventCategory.AdStats, "ad click");
			}

			public override void OnAdClosed()
			{
				base.OnAdClosed ();
			}

			public override void OnAdLeftApplication()
			{
				base.OnAdLeftApplication ();
			}
		}

		public class InterstitialAdListener : AdListener
		{
			private readonly InterstitialAd interstitialAd;

			public InterstitialAdListener(InterstitialAd ad) : base()
			{
				interstitialAd = ad;
			}

			public override void OnAdLoaded()
			{
				base.OnAdLoaded();
			}

			public override void OnAdFailedToLoad(int errorCode)
			{
				base.OnAdFailedToLoad (errorCode);
				Logger.Track_App_Event (GAEventCategory.AdStats, "failed to load ad");
				// Clearing the shared field lets the next ConstructInterstitial call build and
				// load a fresh ad.
				AdWrapper._interstitialAd = null;
			}

			public override void OnAdOpened()
			{
				base.OnAdOpened ();
				Logger.Track_App_Event (GAEventCategory.AdStats, "ad click");
			}

			public override void OnAdClosed()
			{
				base.OnAdClosed ();
			}

			public override void OnAdLeftApplication()
			{
				base.OnAdLeftApplication ();
			}
		}
    }

}
