// Stand-in for Rg.Plugins.Popup: popup pages over a plain popup stack; page animations finish at once.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
	public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
	public interface IPopupAnimation
	{
		Task Appearing(View content, PopupPage page);
		Task Disappearing(View content, PopupPage page);
	}
}

namespace Rg.Plugins.Popup.Animations
{
	public class ScaleAnimation : IPopupAnimation
	{
		public MoveAnimationOptions PositionIn { get; set; }
		public MoveAnimationOptions PositionOut { get; set; }
		public double ScaleIn { get; set; }
		public double ScaleOut { get; set; }
		public uint DurationIn { get; set; }
		public uint DurationOut { get; set; }
		public Easing EasingIn { get; set; }
		public Easing EasingOut { get; set; }

		/// <summary>
		/// Completes at once without changing the view; the library's ScaleAnimation scales and
		/// moves the content over DurationIn, and its Disappearing likewise animates out.
		/// </summary>
		public Task Appearing(View content, PopupPage page)
		{
			return Task.CompletedTask;
		}

		public Task Disappearing(View content, PopupPage page)
		{
			return Task.CompletedTask;
		}
	}
}

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public IPopupAnimation Animation { get; set; }

		protected virtual Task OnAppearingAnimationEnd()
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnDisappearingAnimationBegin()
		{
			return Task.CompletedTask;
		}

		protected virtual bool OnBackgroundClicked()
		{
			return true;
		}

		internal Task AppearingAnimationEnd() { return OnAppearingAnimationEnd(); }
		internal Task DisappearingAnimationBegin() { return OnDisappearingAnimationBegin(); }
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtension
	{
		static readonly List<PopupPage> stack = new List<PopupPage>();

		/// <summary>
		/// The library shows the page on a native popup layer; this stub only parents it, lays it
		/// out over the main page and sends Appearing.
		/// </summary>
		public static async Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
		{
			lock (stack)
			{
				DropStale();
				stack.Add(page);
			}
			var main = Application.Current?.MainPage;
			if (main != null)
			{
				page.Parent = Application.Current;
				EnablePlatform(page);
				page.Layout(main.Bounds);
			}
			page.SendAppearing();
			if (animate && page.Animation != null)
				await page.Animation.Appearing(page.Content, page);
			await page.AppearingAnimationEnd();
		}

		// Popups left open by an earlier app in this process are dropped.
		static void DropStale()
		{
			stack.RemoveAll(p => p.Parent != Application.Current);
		}

		// Shown pages are platform-enabled, which lets Forms lay them out.
		static void EnablePlatform(Element element)
		{
			if (element is VisualElement v)
				v.IsPlatformEnabled = true;
			foreach (var child in ((IElementController)element).LogicalChildren)
				EnablePlatform(child);
		}

		public static async Task PopAllPopupAsync(this INavigation sender, bool animate = true)
		{
			PopupPage[] pages;
			lock (stack)
			{
				DropStale();
				pages = stack.ToArray();
			}
			await Task.WhenAll(pages.Select(p => p.DisappearingAnimationBegin()));
			if (animate)
				await Task.WhenAll(pages.Where(p => p.Animation != null).Select(p => p.Animation.Disappearing(p.Content, p)));
			foreach (var page in pages.Reverse())
			{
				lock (stack)
					if (!stack.Remove(page))
						continue;
				page.SendDisappearing();
				page.Parent = null;
			}
		}
	}
}
