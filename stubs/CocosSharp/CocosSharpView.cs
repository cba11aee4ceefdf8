// Stand-in for the CocosSharp engine: its Xamarin.Forms view and the Android renderer that creates the CCGameView.
using System;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CocosSharp.CocosSharpView), typeof(CocosSharp.CocosSharpViewRenderer))]

namespace CocosSharp
{
	public class CocosSharpView : Xamarin.Forms.View
	{
		public EventHandler<EventArgs> ViewCreated { get; set; }
	}

	public class CocosSharpViewRenderer : ViewRenderer<CocosSharpView, CCGameView>
	{
		CocosSharpView element;

		protected override void OnElementChanged(ElementChangedEventArgs<CocosSharpView> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null || element != null) return;
			element = e.NewElement;
			element.SizeChanged += (s, a) => CreateGameView();
			CreateGameView();
		}

		// One game view, sized in device pixels, once the element has a size.
		void CreateGameView()
		{
			if (Control != null || element.Width <= 0 || element.Height <= 0) return;
			float density = Context.Resources.DisplayMetrics.Density;
			var view = new CCGameView(Context, new CCSizeI((int)Math.Round(element.Width * density), (int)Math.Round(element.Height * density)));
			SetNativeControl(view);
			element.ViewCreated?.Invoke(view, EventArgs.Empty);
		}
	}
}
