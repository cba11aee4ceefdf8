/*
 * Shows a transient message box on a layer. Show adds it to the layer, slides or fades it to the
 * layer's center, and through OnShow schedules Dismiss after the constructor's duration. Dismiss
 * pauses its listeners, moves or fades it out, and ends in OnFinishedDimissing, which clears
 * Visible and removes it from the layer. The content sits in one vertical layout over either a
 * drawn solid rectangle or a three-patch graphic, and setting one background removes the other.
 * UpdateContentSize sizes the background, padding included, before setting the node's own size.
 */
using CocosSharp;

namespace TELSALIA
{
	public class GSToast:GSBlock
	{
	    private CCScene scene;
	    private CCLayer layer;
	    /// <summary>
	    /// Seconds the toast stays before dismissing itself, counted from Show. It is separate from
	    /// the animation durations passed to Show and Dismiss.
	    /// </summary>
	    private float duration = 2;

	    private CCDrawNode solidColorBackground;
	    private CCColor4B solidColorBackgroundColor;
	    private CCRect solidColorBackgroundRect;
	    private GSThreePatch backgroundThreePatch;

	    private GSVerticalLayout layout;

	    private GSBlock content;

	    private CCPoint screenCenter;
	    private float maxWidth;
	    /// <summary>
	    /// Set when a dismissal starts, so a second Dismiss, including the scheduled one, does
	    /// nothing.
	    /// </summary>
	    private bool dismissed;

	    /// <summary>
	    /// True from Show until the dismiss fade finishes. Show and Dismiss use it to ignore
	    /// repeated calls; Dismiss also ignores calls once a dismissal has started.
	    /// </summary>
	    public bool Visible { get; protected set; }

	    public GSToast (CCScene gameScene, CCLayer gameLayer, float duration)
	    {
	        Init (gameScene, gameLayer, duration);
	    }


	    public GSToast(CCScene gameScene, CCLayer gameLayer, float duration, string text)
	    {
	        Init(gameScene, gameLayer, duration);

	        var background = new GSThreePatch(Layout.VERTICAL, "UI/toast-top.png", "UI/toast-middle.png", "UI/toast-bottom.png");
	        SetDialogBackground(background);

	        layout.SetPadding(12);

	        var label = new GSLabel(text, 18, null);
	        label.Color = new CCColor3B(102, 102, 102);
	        label.TextAlignment = CCTextAlignment.Center;
	        AddContent(label);
	    }

	    protected void Init (CCScene gameScene, CCLayer gameLayer, float duration)
		{
			scene = gameScene;
			layer = gameLayer;
			this.duration = duration;

			// Content wider than this is narrowed in AddContent. A layer 1000 wide gives a limit
			// of 700.
			maxWidth = layer.ContentSize.Width * 0.7f;

			float xCenter = layer.ContentSize.Width / 2;
			float yCenter = layer.ContentSize.Height / 2;
			Visible = false;

			screenCenter = new CCPoint (xCenter, yCenter);
			Position = new CCPoint (-yCenter, -yCenter);

			layout = new GSVerticalLayout (YAlign.TOP, XAlign.CENTER);
			AddChild (layout, 0);
		}
	    public void Destroy()
	    {
	        // The references are cleared after removal, so the toast can't be shown or dismissed
	        // again.
	        layer.RemoveChild(this, true);
	        scene = null;
	        layer = null;
	        solidColorBackground = null;
	        layout = null;
	        content = null;
	    }

	    public void SetDialogBackground(float red, float green, float blue, float alpha)
		{
			if (solidColorBackground != null) 
			{
                RemoveChild(solidColorBackground, true);
			}
			else if (backgroundThreePatch != null) 
			{
				RemoveChild (backgroundThreePatch, true);
				backgroundThreePatch = null;
			}

			// The rectangle is drawn at the size last computed in UpdateDialogBackgroundSize, and
			// only while shown.
			solidColorBackground = new CCDrawNode ();
			solidColorBackgroundColor = new CCColor4B (red, green, blue, alpha);
            AddChild(solidColorBackground, -1);
		}

		public void SetDialogBackground(GSThreePatch threePatch)
		{
			if (backgroundThreePatch != null) 
			{
                RemoveChild(backgroundThreePatch, true);
			}
			else if (solidColorBackground != null) 
			{
                RemoveChild(solidColorBackground, true);
				solidColorBackground = null;
			}

			backgroundThreePatch = threePatch;

			// Sized from the padded size at this moment. Later size changes reach it through
			// UpdateDialogBackgroundSize.
			backgroundThreePatch.SetWidth (WidthPadded);
			backgroundThreePatch.SetHeight (HeightPadded);
            AddChild(backgroundThreePatch, -1);
		}

		public void AddContent(GSBlock block)
		{
			content = block;
			// A set width always wins. Otherwise only content wider than 70% of the layer is
			// narrowed.
			if (customSetWidth > 0) 
			{
				content.SetWidth (customSetWidth);
			} 
			else if (content.WidthTotal > maxWidth) 
			{
				content.SetWidth (maxWidth);
			}
			// The block is appended to the layout, and an earlier block stays in it. The field
			// tracks only the newest one.
			layout.AddChild(content);

			OnSizeChanged ();
		}


		public bool Show(Direction direction = Direction.BOTTOM, AnimEffect effect = AnimEffect.EASEOUT, bool fadeIn = true, float duration = 0.35f)
		{
			if (Visible == true) 
			{
				// A toast already shown is not restarted, and the false result tells the caller
				// so.
				return false;
			}
			Visible = true;
			dismissed = false;

			ResumeListeners (true);
			layer.AddChild (this, 101);
	
			UpdateBackground ();

			switch (direction) 
			{
			case Direction.BOTTOM:
                    Position = new CCPoint(screenCenter.X, screenCenter.Y - 120);
					// Every sliding direction ends at the center with the same easing and a 0.75
					// elastic period; only the start differs. BOTTOM, for example, starts 120
					// below the center.
					RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, screenCenter.Y, effect, 0.75f));
				break;
			case Direction.TOP:
                    Position = new CCPoint(screenCenter.X, layer.ContentSize.Height);
					RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, screenCenter.Y, effect, 0.75f));
				break;
			case Direction.LEFT:
                    Position = new CCPoint(0, screenCenter.Y);
					RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, screenCenter.Y, effect, 0.75f));
				break;
			case Direction.RIGHT:
                    Position = new CCPoint(layer.ContentSize.Width, screenCenter.Y);
					RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, screenCenter.Y, effect, 0.75f));
				break;
			case Direction.NONE:
				Position = screenCenter;
				break;
			}

			if (fadeIn == true) 
			{
				Opacity = 0;
				RunAction (GSActionsFactory.FadeIn (duration));
			} 
			else 
			{
				Opacity = 255;
			}

			// The auto-dismiss delay runs alongside the entry animation. With a duration of 2,
			// dismissal starts 2s after Show, whatever the slide time.
			OnShow ();
			return true;
		}

		public virtual void Dismiss()
		{
			Dismiss (direction: Direction.NONE);
		}

		public virtual void Dismiss(Direction direction, bool fadeOut = true, float duration = 0.75f)
		{
			if (Visible == false || dismissed == true) return;
			dismissed = true;

			PauseListeners (true);

			// Because dismissed is now true, this clears the solid rectangle at once while the
			// content fades.
			UpdateBackground ();

			switch (direction) 
			{
			case Direction.BOTTOM:
                    RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, 0, AnimEffect.NONE, 0));
				break;
			case Direction.TOP:
                    RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, layer.ContentSize.Height, AnimEffect.NONE, 0));
				break;
			case Direction.LEFT:
                    RunAction(GSActionsFactory.MoveTo(duration, 0, screenCenter.Y, AnimEffect.NONE, 0));
				break;
			case Direction.RIGHT:
                    RunAction(GSActionsFactory.MoveTo(duration, layer.ContentSize.Width, screenCenter.Y, AnimEffect.NONE, 0));
				break;
			case Direction.NONE:
				break;
			}

			if (fadeOut == true) 
			{
				RunAction (new CCSequence(GSActionsFactory.FadeOut(duration), new CCCallFunc(OnFinishedDimissing)));
			} 
			else 
			{
				Opacity = 0;
				// Without a fade the toast is removed at once, so any move started above is not
				// seen.
				OnFinishedDimissing ();
			}

			OnDismiss ();
		}

		protected virtual void OnDismiss()
		{

		}

		protected virtual void OnShow()
		{
            // Calls the parameterless Dismiss, so the timed dismissal fades out in place.
            RunAction(GSActionsFactory.DelayCallback(duration, new CCCallFunc(Dismiss)));
		}

		protected virtual void OnFinishedDimissing()
		{
			this.Visible = false;

            layer.RemoveChild(this, true);
		}

		protected virtual void UpdateBackground()		//update without resizing it
		{
			// When hidden or being dismissed, the drawn rectangle is cleared, but its size and
			// color are kept.
			if (Visible == true && dismissed == false && solidColorBackground != null) 
			{
				solidColorBackground.DrawRect (solidColorBackgroundRect, solidColorBackgroundColor);
			} 
			else if (solidColorBackground != null) 
			{
				solidColorBackground.Clear ();
			}
		}

		protected virtual void UpdateDialogBackgroundSize(float width, float height)
		{
			// Padding is added before drawing. Content of 200x40 with 12 on every side gives
			// 224x64, drawn as the rect (-112, -32, 224, 64) centered on the node's origin.
			width = width + paddingLeft + paddingRight;
			height =  height + paddingTop + paddingBottom;

			if (solidColorBackground != null) 
			{
				float halfWidth = width / 2;
				float halfHeight = height / 2;

				solidColorBackground.Clear ();
				solidColorBackgroundRect = new CCRect (-halfWidth, -halfHeight, width, height);
				if (Visible == true) 
				{
					solidColorBackground.DrawRect (solidColorBackgroundRect, solidColorBackgroundColor);
				}
			}
			if (backgroundThreePatch != null) 
			{
				backgroundThreePatch.SetWidth (width);
				backgroundThreePatch.SetHeight (height);
			}
		}

		public override void SetOpacity (byte val)
		{
			base.SetOpacity (val);
			if (layout != null) 
			{
				layout.Opacity = val;
			}
			if (backgroundThreePatch != null) 
			{
				backgroundThreePatch.Opacity = val;
			}
		}

        protected override void UpdateContentSize()
		{
			float width = customSetWidth;
			float height = customSetHeight;

			if (customSetWidth == 0)
			{
				// Without a set width the toast is as wide as its layout. With one, the content
				// and the layout are forced to that width.
				width = layout != null ? layout.WidthTotal : 0;
			} 
			else 
			{
				if (content != null) 
				{
					content.SetWidth (customSetWidth);
				}
				if (layout != null) 
				{
					layout.SetWidth (width);
				}
			}

			if (customSetHeight == 0)
			{
				height = layout != null ? layout.HeightTotal : 0;
			} 

			UpdateDialogBackgroundSize (width, height);
			UpdateContentSize (width, height);
		}
	}
}
