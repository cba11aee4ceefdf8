/*
 * Android side of IAdMobService: both calls take the current Forms context as an Activity, skip
 * when it is null, and queue the AdWrapper work onto the main thread.
 */
using Android.App;
using Loteria.Interfaces;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Loteria.Droid.AdMobService))]
namespace Loteria.Droid
{
    class AdMobService: IAdMobService
	{
		public void ShowInterstitialAd()
		{
			Activity context = (Activity)Xamarin.Forms.Forms.Context;
			if (context != null)
			{
				Device.BeginInvokeOnMainThread(()=>
					{
						AdWrapper.ShowInterstitial();
					});
			}
		}

		public void CreateInterstitialAd()
		{
			Activity currentActivity = (Activity)Xamarin.Forms.Forms.Context;
			if (currentActivity != null)
			{
				Device.BeginInvokeOnMainThread(()=>
					{
						AdWrapper.ConstructInterstitial(currentActivity);
					});
			}
		}
	}
}
