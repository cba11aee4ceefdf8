/*
 * An empty Xamarin.Forms content view that adds no children or behaviour of its own.
 */
using Xamarin.Forms;

namespace Loteria
{
	public class AdMobView : ContentView
	{
		public AdMobView ()
		{
		}
	}
}
