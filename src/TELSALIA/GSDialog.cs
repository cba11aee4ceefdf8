/*
 * Builds a modal dialog: a vertical layout holding an optional title row, a content block and a
 * button row. Behind it can sit a full-layer overlay and either a solid-color or a three-patch
 * background. Show adds the overlay at z 100 and the dialog at z 101 to the layer, pauses the
 * scene's touch listeners while resuming its own, and slides and fades the dialog to the layer
 * center. Dismiss swaps the listeners back, animates the dialog away and removes both nodes once
 * the fade ends. Sizes and paddings of 1 or less are read as fractions of the layer's size, and
 * each change reruns UpdateContentSize, which sizes the children and the background.
 */
using System;
using CocosSharp;


namespace TELSALIA
{
	public class GSDialog : GSBlock
	{
		protected CCScene scene;
		protected CCLayer layer;

		/// <summary>
		/// The overlay is added to the layer, not to the dialog, and only while the dialog is
		/// shown.
		/// </summary>
		protected CCDrawNode background;
		protected CCColor4B backgroundColor;
		protected CCRect backgroundRect;

		/// <summary>
		/// Child at z -1, drawn in a rectangle centered on the dialog's origin.
		/// </summary>
		protected CCDrawNode solidColorBackground;
		protected CCColor4B solidColorBackgroundColor;
		protected CCRect solidColorBackgroundRect;

		protected GSThreePatch backgroundThreePatch;

		protected GSVerticalLayout layout;
		protected GSHorizontalLayout titleLayout;
		protected GSLinearLayout buttonLayout;

		protected XAlign align;

		protected GSDialog subDialog;

		protected GSBlock content;


		/// <summary>
		/// Visible stays true from Show until the fade-out ends. Dismissed is true from the start
		/// of Dismiss until the next Show.
		/// </summary>
		public bool Visible { get; protected set; }
		public bool Dismissed { get; protected set; }


		/// <summary>
		/// Center of the layer in layer coordinates; every Show animation ends here.
		/// </summary>
		protected CCPoint screenCenter;


		/// <summary>
		/// Subclasses using this constructor must call Init before the setters, Show or Dismiss,
		/// since these read layer and scene.
		/// </summary>
		protected GSDialog() { }

		public GSDialog(CCScene gameScene, CCLayer gameLayer, float dialogWidth, float dialogHeight, XAlign childAlignment)
		{
			Init(gameScene, gameLayer, dialogWidth, dialogHeight, childAlignment);
		}

		public GSDialog(CCScene gameScene, CCLayer gameLayer)
		{
			Init(gameScene, gameLayer, 0, 0, XAlign.CENTER);
		}

		/// <summary>
		/// Layer and layout are assigned before SetWidth and SetHeight, because those scale
		/// fractions by the layer size and UpdateContentSize sizes the layout.
		/// </summary>
		protected void Init(CCScene gameScene, CCLayer gameLayer, float dialogWidth, float dialogHeight, XAlign childAlignment)
		{
			scene = gameScene;
			layer = gameLayer;

			align = childAlignment;
			float halfWidth = layer.ContentSize.Width / 2;
			float halfHeight = layer.ContentSize.Height / 2;

			Visible = false;
			Dismissed = false;
			screenCenter = new CCPoint(halfWidth, halfHeight);

			Position = new CCPoint(-halfWidth, -halfHeight);

			this.layout = new GSVerticalLayout(YAlign.TOP, childAlignment);
			AddChild(layout, 0);


			// A value of 0 keeps the size derived from the children. A value like 0.8 becomes 80%
			// of the layer.
			if (dialogWidth > 0)
			{
				SetWidth(dialogWidth);
			}
			if (dialogHeight > 0)
			{
				SetHeight(dialogHeight);
			}
		}

		/// <summary>
		/// Clears every reference after removing the nodes, so no method that uses layer or scene
		/// may run afterwards.
		/// </summary>
		public void Destroy()
		{
			layer.RemoveChild(this, true);

			if (background != null)
			{
				layer.RemoveChild(background, true);
			}

			scene = null;
			layer = null;
			background = null;
			solidColorBackground = null;
			layout = null;
			titleLayout = null;
			buttonLayout = null;
			content = null;
		}

		/// <summary>
		/// Only creates and sizes the overlay to the whole layer. It is drawn by UpdateBackground
		/// and added to the layer only by the next Show.
		/// </summary>
		public void SetBackgroundOverlay(byte red, byte green, byte blue, byte alpha)
		{
			if (background != null)
			{
				layer.RemoveChild(background, true);
			}

			background = new CCDrawNode();
			backgroundColor = new CCColor4B(red, green, blue, alpha);
			backgroundRect = new CCRect(0, 0, layer.ContentSize.Width, layer.ContentSize.Height);
		}

		/// <summary>
		/// Replaces either kind of background; the two setters keep at most one at a time. The
		/// rectangle comes from UpdateDialogBackgroundSize on the next size change.
		/// </summary>
		public void SetDialogBackground(float red, float green, float blue, float alpha)
		{
			if (solidColorBackground != null)
			{
				RemoveChild(solidColorBackground, true);
			}
			else if (backgroundThreePatch != null)
			{
				RemoveChild(backgroundThreePatch, true);
				backgroundThreePatch = null;
			}

			solidColorBackground = new CCDrawNode();
			solidColorBackgroundColor = new CCColor4B(red, green, blue, alpha);

			AddChild(solidColorBackground, -1);
		}

		/// <summary>
		/// The three-patch is sized to the padded size at once and resized by later size changes.
		/// </summary>
		public void SetDialogBackground(GSThreePatch threePatch)
		{
			if (backgroundThreePatch != null)
			{
				RemoveChild(backgroundThreePatch, true);
			}

			// If current background is a solid dialog background remove it
			else if (solidColorBackground != null)
			{
				RemoveChild(solidColorBackground, true);
				solidColorBackground = null;
			}

			backgroundThreePatch = threePatch;
			backgroundThreePatch.SetWidth(WidthPadded);
			backgroundThreePatch.SetHeight(HeightPadded);

			AddChild(backgroundThreePatch, -1);
		}

		public void AddTitle(String titleText)
		{
			GSLabel titleLabel = new GSLabel(titleText, 0);
			AddTitle(titleLabel);
		}

		/// <summary>
		/// With an existing title row, the row is emptied first, so it holds only the new label.
		/// </summary>
		public void AddTitle(GSLabel label)
		{
			// If title container already created just add the label to current container.
			if (titleLayout != null)
			{
				titleLayout.RemoveAllChildren(true);
				titleLayout.AddChild(label);

				OnSizeChanged();
			}
			else
			{
				GSHorizontalLayout titleLayout = new GSHorizontalLayout(XAlign.CENTER);
				titleLayout.AddChild(label);
				AddTitle(titleLayout);
			}
		}

		public void AddTitle(GSHorizontalLayout titleLayout)
		{
			if (this.titleLayout != null)
			{
				layout.RemoveChild(this.titleLayout);
			}

			this.titleLayout = titleLayout;
			layout.AddChild(titleLayout, 0);

			OnSizeChanged();
		}

		/// <summary>
		/// The content gets the dialog's fixed width before it is added. If the width is 0, the
		/// content keeps its own width and the dialog grows to fit it.
		/// </summary>
		public void AddContent(GSBlock block)
		{
			this.content = block;
			if (customSetWidth > 0)
			{
				content.SetWidth(customSetWidth);
			}

			layout.AddChild(content);
			OnSizeChanged();
		}

		/// <summary>
		/// The button row is created on the first button and reused; later buttons are appended to
		/// it.
		/// </summary>
		public void AddActionButton(GSButton button)
		{
			if (buttonLayout == null)
			{
				buttonLayout = new GSHorizontalLayout(XAlign.CENTER);
				layout.AddChild(buttonLayout);
			}

			buttonLayout.AddChild(button);
			OnSizeChanged();
		}

		/// <summary>
		/// The handler calls the parameterless Dismiss, so the dialog moves toward the bottom and
		/// fades out.
		/// </summary>
		public void AddDismissActionButton(GSButton button)
		{
			button.Clicked += new EventHandler ((sender, e) => 
			{
				Dismiss();
			});
			AddActionButton(button);

		}

		public void AddButtonLayout(GSLinearLayout buttonLayout)
		{
			if (this.buttonLayout != null)
			{
				layout.RemoveChild(this.buttonLayout);
			}

			this.buttonLayout = buttonLayout;
			layout.AddChild(this.buttonLayout);
			OnSizeChanged();
		}


		/// <summary>
		/// Returns false while Visible. Visible stays true during a fade-out, so a Show call made
		/// while the dialog is still dismissing is ignored. Each direction sets a start point at
		/// the layer's edge, e.g. BOTTOM starts at (center X, 0), then moves to the center; NONE
		/// places the dialog at the center with no motion.
		/// </summary>
		public bool Show(Direction direction = Direction.BOTTOM, AnimEffect effect = AnimEffect.ELASTIC, bool fadeIn = true, float duration = 0.5f)
		{
			// If already visible, ignore Show()
			if (Visible)
			{
				return false;
			}


			Visible = true;
			Dismissed = false;

			// Block all touches on other layers, enable all on this layer.
			scene.PauseListeners(true);
			ResumeListeners(true);


			if (background != null)
			{
				layer.AddChild(background, 100);
			}
			layer.AddChild(this, 101);

			// First initialize background
			UpdateBackground(true);

			switch (direction)
			{
				case Direction.BOTTOM:
					Position = new CCPoint(screenCenter.X, 0);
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

			// The fade-in takes half the movement duration and runs alongside it.
			if (fadeIn)
			{
				Opacity = 0;
				RunAction(GSActionsFactory.FadeIn(duration * 0.5f));
			}
			else
			{
				Opacity = 0xFF;
			}

			OnShow();

			return true;
		}


		public virtual bool Dismiss()
		{
			return Dismiss(Direction.BOTTOM);
		}

		/// <summary>
		/// Returns false when the dialog is not shown or is already dismissing. If a registered
		/// subdialog accepts the dismiss, only that subdialog closes; the next call closes this
		/// dialog.
		/// </summary>
		public virtual bool Dismiss(Direction direction, bool fadeOut = true, float duration = 0.5f)
		{
			// If already invisible, ignore Dismiss()
			if (!Visible)
			{
				return false;
			}

			if (Dismissed)
			{
				return false;
			}

			if (subDialog != null && subDialog.Dismiss())
			{
				return true;
			}


			Dismissed = true;

			// Resume touches on other layers, block all on this layer.
			scene.ResumeListeners(true);
			PauseListeners(true);


			UpdateBackground(false);

			switch (direction)
			{
				case Direction.BOTTOM:
					RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, 0, AnimEffect.NONE, 0f));
					break;

				case Direction.TOP:
					RunAction(GSActionsFactory.MoveTo(duration, screenCenter.X, layer.ContentSize.Height, AnimEffect.NONE, 0f));
					break;

				case Direction.LEFT:
					RunAction(GSActionsFactory.MoveTo(duration, 0, screenCenter.Y, AnimEffect.NONE, 0f));
					break;

				case Direction.RIGHT:
					RunAction(GSActionsFactory.MoveTo(duration, layer.ContentSize.Width, screenCenter.Y, AnimEffect.NONE, 0f));
					break;

				// NONE jumps straight to the bottom center instead of animating.
				case Direction.NONE:
					Position = new CCPoint(screenCenter.X, 0);
					break;
			}

			// With a fade, the cleanup runs through the sequence after the fade, in parallel with
			// the move. Without one, it runs at once.
			if (fadeOut)
			{
				RunAction(new CCSequence(GSActionsFactory.FadeOut(duration), new CCCallFunc(OnFinishedDimissing)));
			}
			else
			{
				Opacity = 0;
				OnFinishedDimissing();
			}

			// Runs right away, before the nodes are removed when fading.
			OnDismiss();

			return true;
		}

		protected virtual void OnDismiss()
		{
		}

		protected virtual void OnShow()
		{
		}

		/// <summary>
		/// Clearing Visible here is what lets Show work again.
		/// </summary>
		protected virtual void OnFinishedDimissing()
		{
			Visible = false;

			if (background != null)
			{
				layer.RemoveChild(background, true);
			}

			layer.RemoveChild(this, true);
		}

		/// <summary>
		/// Holds only one subdialog; registering another replaces it.
		/// </summary>
		public void RegisterSubdialog(GSDialog dialog)
		{
			this.subDialog = dialog;
		}

		/// <summary>
		/// A value of 1 or less is a fraction of the layer width, e.g. 0.5 on a 1024-wide layer
		/// gives 512. Zero stays 0, which means the width is derived from the children.
		/// </summary>
		public override void SetWidth(float w)
		{
			if (w <= 1f)
			{
				w = this.layer.ContentSize.Width * w;
			}
			base.SetWidth(w);
		}

		public override void SetHeight(float h)
		{
			if (h <= 1f)
			{
				h = this.layer.ContentSize.Height * h;
			}
			base.SetHeight(h);
		}

		/// <summary>
		/// Draws or clears the overlay and the solid dialog background, each when it is set.
		/// </summary>
		protected virtual void UpdateBackground(bool visible)
		{
			if (visible == true)
			{
				if (background != null)
				{
					background.DrawRect(backgroundRect, backgroundColor);
				}

				if (solidColorBackground != null)
				{
					solidColorBackground.DrawRect(solidColorBackgroundRect, solidColorBackgroundColor);
				}
			}
			else
			{
				if (background != null)
				{
					background.Clear();
				}

				if (solidColorBackground != null)
				{
					solidColorBackground.Clear();
				}
			}
		}

		/// <summary>
		/// Adds padding so the background covers the padded box. Inner 200x100 with padding 10
		/// gives the rectangle (-110,-60,220,120). The rectangle is redrawn only while visible;
		/// otherwise Show draws it.
		/// </summary>
		protected virtual void UpdateDialogBackgroundSize(float width, float height)
		{
			width += paddingLeft + paddingRight;
			height += paddingTop + paddingBottom;

			if (solidColorBackground != null)
			{
				float halfWidth = width / 2;
				float halfHeight = height / 2;

				solidColorBackground.Clear();
				solidColorBackgroundRect = new CCRect(-halfWidth, -halfHeight, width, height);

				if (Visible == true)
				{
					solidColorBackground.DrawRect(solidColorBackgroundRect, solidColorBackgroundColor);
				}
			}
			if (backgroundThreePatch != null)
			{
				backgroundThreePatch.SetWidth(width);
				backgroundThreePatch.SetHeight(height);
			}
		}

		/// <summary>
		/// Passes the value to the overlay, the layout, the title and button rows and the
		/// three-patch. The solid-color background is not among them.
		/// </summary>
		public override void SetOpacity(byte val)
		{
			base.SetOpacity(val);

			if (this.background != null)
			{
				this.background.Opacity = val;
			}
			if (layout != null)
			{
				layout.Opacity = val;
			}
			if (titleLayout != null)
			{
				titleLayout.Opacity = val;
			}
			if (buttonLayout != null)
			{
				buttonLayout.Opacity = val;
			}
			if(backgroundThreePatch != null){
				backgroundThreePatch.Opacity = val;
			}
		}

		/// <summary>
		/// With no fixed width, the width is taken from the layout's WidthTotal. Otherwise the
		/// fixed width is pushed to the content, layout and rows first. The height is read
		/// afterwards, so it reflects any change those widths cause. The background is sized next,
		/// and the last call adds padding to form ContentSize.
		/// </summary>
		protected override void UpdateContentSize()
		{
			float width = customSetWidth;
			float height = customSetHeight;

			if (customSetWidth == 0)
			{
				// First set the width to the dialog and all inner components...
				width = layout != null ? layout.WidthTotal : 0;
			}
			else
			{
				if (content != null)
				{
					content.SetWidth(customSetWidth);
				}
				if (layout != null)
				{
					layout.SetWidth(width);
				}
				if (titleLayout != null)
				{
					titleLayout.SetWidth(width);
				}
				if (buttonLayout != null)
				{
					buttonLayout.SetWidth(width);
				}
			}


			if (customSetHeight == 0)
			{
				// ...Then update the height
				height = layout != null ? layout.HeightTotal : 0;
			}


			UpdateDialogBackgroundSize(width, height);


			// Align the title to the center,
			// after the width has been adjusted to layout width
			if (titleLayout != null)
			{
				titleLayout.SetWidth(width);
			}

			UpdateContentSize(width, height);
		}

		/// <summary>
		/// Fractions here are always taken of the layer width, even for vertical padding. So 0.05
		/// on a 1024x768 layer gives 51.2 on each side.
		/// </summary>
		public override void SetPadding(float pad)
		{
			if (pad <= 1f)
			{
				pad = this.layer.ContentSize.Width * pad;
			}
			base.SetPadding(pad);
		}

		public override void SetPadding(float padTop, float padRight, float padBottom, float padLeft)
		{
			if (padTop <= 1f)
			{
				padTop = this.layer.ContentSize.Width * padTop;
			}

			if (padRight <= 1f)
			{
				padRight = this.layer.ContentSize.Width * padRight;
			}

			if (padBottom <= 1f)
			{
				padBottom = this.layer.ContentSize.Width * padBottom;
			}

			if (padLeft <= 1f)
			{
				padLeft = this.layer.ContentSize.Width * padLeft;
			}

			base.SetPadding(padTop, padRight, padBottom, padLeft);
		}

		public override void SetVerticalPadding(float pad)
		{
			if (pad <= 1f)
			{
				pad = this.layer.ContentSize.Width * pad;
			}
			base.SetVerticalPadding(pad);
		}

		public override void SetVerticalPadding(float padTop, float padBottom)
		{
			if (padTop <= 1f)
			{
				padTop = this.layer.ContentSize.Width * padTop;
			}

			if (padBottom <= 1f)
			{
				padBottom = this.layer.ContentSize.Width * padBottom;
			}

			base.SetVerticalPadding(padTop, padBottom);
		}

		public override void SetHorizontalPadding(float pad)
		{
			if (pad <= 1f)
			{
				pad = this.layer.ContentSize.Width * pad;
			}
			base.SetHorizontalPadding(pad);
		}

		public override void SetHorizontalPadding(float padLeft, float padRight)
		{
			if (padRight <= 1f)
			{
				padRight = this.layer.ContentSize.Width * padRight;
			}
			if (padLeft <= 1f)
			{
				padLeft = this.layer.ContentSize.Width * padLeft;
			}

			base.SetHorizontalPadding(padLeft, padRight);
		}
	}
}
