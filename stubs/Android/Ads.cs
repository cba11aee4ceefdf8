// Stand-in for Google Mobile Ads (Android.Gms.Ads): no network, every ad request loads a blank ad at once.
using System;
using Android.Content;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		public static AdSize SmartBanner { get; } = new AdSize();

		// 32, 50 or 90 dp for screen heights up to 400, up to 720 and above 720 dp.
		public int GetHeightInPixels(Context context)
		{
			var m = context.Resources.DisplayMetrics;
			float dp = m.HeightPixels / m.Density;
			return (int)((dp <= 400 ? 32 : dp <= 720 ? 50 : 90) * m.Density);
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdListener
	{
		public virtual void OnAdLoaded()
		{
		}

		public virtual void OnAdFailedToLoad(int errorCode)
		{
		}

		public virtual void OnAdOpened()
		{
		}

		public virtual void OnAdClosed()
		{
		}

		public virtual void OnAdLeftApplication()
		{
		}
	}

	public class AdView : Android.Views.View
	{
		public AdView(Context context) : base(context)
		{
		}

		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }

		public void LoadAd(AdRequest request)
		{
			Console.WriteLine("ad: banner loaded");
			AdListener?.OnAdLoaded();
		}
	}

	public class InterstitialAd
	{
		public InterstitialAd(Context context)
		{
		}

		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }

		public void LoadAd(AdRequest request)
		{
			IsLoaded = true;
			Console.WriteLine("ad: interstitial loaded");
			AdListener?.OnAdLoaded();
		}

		public void Show()
		{
			if (!IsLoaded)
				return;
			IsLoaded = false;
			Console.WriteLine("ad: interstitial shown");
			// Here Opened and Closed are reported back to back inside Show. The real interstitial
			// reports Closed only after the user dismisses the full-screen ad.
			AdListener?.OnAdOpened();
			AdListener?.OnAdClosed();
		}
	}
}
