namespace TELSALIA
{
    using Loteria.Helpers;

    public static class GSApi
    {
        /// <summary>
        /// The app's store page: the App Store for "apple", the Play store for anything else.
        /// </summary>
        public static string getReviewLink(string store)
        {
            if (store == "apple")
            {
                return "https://apps.apple.com/app/id" + Configuration.APPLE_STORE_ID;
            }
            return "https://play.google.com/store/apps/details?id=" + Configuration.GOOGLE_STORE_ID;
        }
    }
}
