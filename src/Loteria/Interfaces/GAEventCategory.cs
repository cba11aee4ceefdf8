namespace Loteria.Interfaces
{
    /// <summary>
    /// Analytics event categories, passed as the category of Logger.Track_App_Event.
    /// </summary>
    public static class GAEventCategory
    {
        public const string AdStats = "Ad Stats";
        public const string AppEvents = "App Events";
        public const string IAPEvents = "IAP Events";
    }
}
