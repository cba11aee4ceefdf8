using Xamarin.Forms;

namespace Loteria {
	public partial class App : Application
	{
		MainPage page;
		/// <summary>
		/// Shared statics with no assignment in this class. They read 0 until something sets them.
		/// </summary>
		public static int ScreenWidth;
		public static int ScreenHeight;
		public static int BannerAdHeightInPx; 
			
		public App ()
		{
			page = new MainPage ();
			MainPage = page;
		}

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
