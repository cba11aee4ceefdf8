/*
 * Supplies the Android view behind an AdMobView: when no native control exists yet and an element
 * is present, it builds a smart-banner AdView, starts loading an ad into it and sets it as the
 * control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Loteria;
using Loteria.Droid;
using Android.Gms.Ads;
using Android.Content;

[assembly: ExportRenderer(typeof(AdMobView), typeof(AdMobRenderer))]
namespace Loteria.Droid
{
	public class AdMobRenderer : ViewRenderer<AdMobView, AdView>
	{	
		protected override void OnElementChanged (ElementChangedEventArgs<AdMobView> e)
		{
			base.OnElementChanged (e);
			if (this.Control == null) 
			{
				AdMobView adView = e.NewElement != null ? e.NewElement : e.OldElement;

				if (adView != null) 
				{
					AdView ad = AdWrapper.ConstructStandardBanner(this.Context, e.NewElement, AdSize.SmartBanner);
					ad.CustomBuild();
					SetNativeControl (ad);
				}
			}
		}

	}
}
