namespace Loteria.Helpers
{
    /// <summary>
    /// Fixed build settings: feature switches, ad unit ids, analytics id, product and store ids.
    /// </summary>
    public static class Configuration
    {
        public static readonly bool AdsSupported = true;
        public static readonly bool GoogleAnalyticsSupported = true;

        // Google's published test ad units.
        public const string ADMOB_BANNER_ID = "ca-app-pub-3940256099942544/6300978111";
        public const string ADMOB_INTERSTITIAL_ID = "ca-app-pub-3940256099942544/1033173712";

        public const string GA_TRACKING_ID = "UA-00000000-1";
        public const string PREMIUM_PRODUCT_ID = "premium";
        public const string GOOGLE_STORE_ID = "com.example.loteria";
        public const string APPLE_STORE_ID = "000000000";
    }
}
