/*
 * Platform hook to prepare an interstitial ad and later show it.
 */
namespace Loteria.Interfaces
{
    public interface IAdMobService
    {
        void CreateInterstitialAd();
        void ShowInterstitialAd();
    }
}
