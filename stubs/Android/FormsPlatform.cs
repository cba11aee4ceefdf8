// Stand-in for the Android half of Xamarin.Forms (Forms.Init, FormsApplicationActivity, renderers) plus the host's frame hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : Attribute
	{
		public ExportRendererAttribute(Type handler, Type target)
		{
			ViewType = handler;
			RendererType = target;
		}

		public Type ViewType { get; }
		public Type RendererType { get; }
	}

	public static class Forms
	{
		public static Context Context { get; private set; }

		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			FormsHost.Reset();
			Device.PlatformServices = new AndroidPlatformServices();
			var m = activity.Resources.DisplayMetrics;
			Device.Info = new AndroidDeviceInfo(m.WidthPixels, m.HeightPixels, m.Density);
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
		}
	}

	class SystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			return new ResourceDictionary();
		}
	}

	class AndroidDeviceInfo : DeviceInfo
	{
		readonly Size pixels;
		readonly double density;

		public AndroidDeviceInfo(int width, int height, double density)
		{
			pixels = new Size(width, height);
			this.density = density;
		}

		public override Size PixelScreenSize { get { return pixels; } }
		public override Size ScaledScreenSize { get { return new Size(pixels.Width / density, pixels.Height / density); } }
		public override double ScalingFactor { get { return density; } }
	}

	class AndroidPlatformServices : IPlatformServices
	{
		/// <summary>
		/// Always false, so Device.BeginInvokeOnMainThread always queues. Xamarin.Forms on Android
		/// answers true off the main looper's thread.
		/// </summary>
		public bool IsInvokeRequired { get { return false; } }
		public string RuntimePlatform { get { return Device.Android; } }
		public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }

		/// <summary>
		/// The action waits in FormsHost until the host calls RunMainThreadQueue, where Android
		/// posts it to the main looper.
		/// </summary>
		public void BeginInvokeOnMainThread(Action action)
		{
			FormsHost.Enqueue(action);
		}

		public Ticker CreateTicker()
		{
			return new HostTicker();
		}

		public Assembly[] GetAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies();
		}

		public string GetHash(string input)
		{
			return GetMD5Hash(input);
		}

		public string GetMD5Hash(string input)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
		}

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: case NamedSize.Caption: return 12;
				case NamedSize.Medium: case NamedSize.Subtitle: return 17;
				case NamedSize.Large: case NamedSize.Header: return 22;
				case NamedSize.Title: return 24;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name)
		{
			return Color.Default;
		}

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			// Always throws, where Xamarin.Forms downloads the stream over HTTP.
			throw new NotSupportedException("no network");
		}

		public IIsolatedStorageFile GetUserStoreForApplication()
		{
			throw new NotSupportedException();
		}

		public void OpenUriAction(Uri uri)
		{
			// Only prints the address, where Xamarin.Forms starts an Android view intent for it.
			Console.WriteLine("open: " + uri.OriginalString);
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			// The timer advances only by SendTick's 16 ms steps. Android schedules the callback on
			// the main looper in real time.
			FormsHost.AddTimer(interval, callback);
		}

		public void QuitApplication()
		{
			Environment.Exit(0);
		}

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			// Always 0x0, where Xamarin.Forms measures the view's native renderer.
			return new SizeRequest(new Size(0, 0));
		}
	}

	// Ticker signalled once per host frame (16 ms of animation time).
	class HostTicker : Ticker
	{
		internal static readonly object Gate = new object();

		protected override void EnableTimer()
		{
		}

		protected override void DisableTimer()
		{
		}

		public override int Insert(Func<long, bool> timeout)
		{
			lock (Gate) return base.Insert(timeout);
		}

		public override void Remove(int handle)
		{
			lock (Gate) base.Remove(handle);
		}

		public override void Remove(int handle, IDispatcher dispatcher)
		{
			lock (Gate) base.Remove(handle, dispatcher);
		}

		/// <summary>
		/// Each signal counts as 16 ms. The Android ticker reports the real time elapsed between
		/// animator frames.
		/// </summary>
		internal void Signal()
		{
			lock (Gate) SendSignals(16);
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	// The host drives the Forms main thread through these.
	public static class FormsHost
	{
		static readonly List<Action> queue = new List<Action>();
		static readonly List<(long due, long interval, Func<bool> callback)> timers = new List<(long, long, Func<bool>)>();
		static long clock;

		// A new start drops what an earlier app in this process left queued.
		internal static void Reset()
		{
			lock (queue) queue.Clear();
			lock (timers) timers.Clear();
		}

		internal static void Enqueue(Action action)
		{
			lock (queue) queue.Add(action);
		}

		internal static void AddTimer(TimeSpan interval, Func<bool> callback)
		{
			long ms = (long)interval.TotalMilliseconds;
			lock (timers) timers.Add((clock + ms, ms, callback));
		}

		public static void RunMainThreadQueue()
		{
			Action[] actions;
			lock (queue)
			{
				actions = queue.ToArray();
				queue.Clear();
			}
			foreach (var action in actions)
				action();
		}

		public static void SendTick()
		{
			(Ticker.Default as HostTicker)?.Signal();
			clock += 16;
			List<(long due, long interval, Func<bool> callback)> ready;
			lock (timers)
			{
				ready = timers.Where(t => t.due <= clock).ToList();
				timers.RemoveAll(t => t.due <= clock);
			}
			foreach (var t in ready)
				if (t.callback())
					lock (timers) timers.Add((clock + t.interval, t.interval, t.callback));
		}
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }
		public TElement NewElement { get; }
	}

	interface IElementRenderer
	{
		void SetElement(VisualElement element);
	}

	public class ViewRenderer<TView, TNativeView> : IElementRenderer where TView : View where TNativeView : global::Android.Views.View
	{
		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }
		public Context Context { get { return Forms.Context; } }

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
		}

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
		}

		void IElementRenderer.SetElement(VisualElement element)
		{
			var old = Element;
			Element = (TView)element;
			OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
		}
	}

	public class FormsApplicationActivity : global::Android.App.Activity
	{
		Application application;
		Dictionary<Type, Type> rendererTypes;
		readonly Dictionary<Element, object> renderers = new Dictionary<Element, object>();

		protected override void OnStart()
		{
			base.OnStart();
			application?.SendStart();
		}

		protected void LoadApplication(Application application)
		{
			this.application = application;
			Application.Current = application;
			rendererTypes = new Dictionary<Type, Type>();
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				foreach (ExportRendererAttribute a in asm.GetCustomAttributes(typeof(ExportRendererAttribute), false))
					rendererTypes[a.ViewType] = a.RendererType;
			Page page = application.MainPage;
			// Views added later are shown on the next main-thread turn, once their layout has taken them in.
			bool pending = false;
			page.DescendantAdded += (s, e) =>
			{
				if (pending)
					return;
				pending = true;
				Device.BeginInvokeOnMainThread(() => { pending = false; Show(page); });
			};
			page.DescendantRemoved += (s, e) => renderers.Remove(e.Element);
			Show(page);
		}

		// Lays the page out at the display size, then gives each view without a renderer its registered one.
		void Show(Page page)
		{
			var m = Resources.DisplayMetrics;
			Walk(page, e => { if (e is VisualElement v) v.IsPlatformEnabled = true; });
			page.Layout(new Rectangle(0, 0, m.WidthPixels / m.Density, m.HeightPixels / m.Density));
			page.ForceLayout();
			Walk(page, e => (e as Layout)?.ForceLayout());
			Walk(page, e =>
			{
				Type type;
				// Only an exact type registered with ExportRenderer gets a renderer. Xamarin.Forms
				// also looks up base types and falls back to built-in renderers.
				if (e is View && !renderers.ContainsKey(e) && rendererTypes.TryGetValue(e.GetType(), out type))
				{
					var renderer = Activator.CreateInstance(type);
					renderers[e] = renderer;
					((IElementRenderer)renderer).SetElement((VisualElement)e);
				}
			});
		}

		static void Walk(Element element, Action<Element> action)
		{
			action(element);
			foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
				Walk(child, action);
		}
	}
}
