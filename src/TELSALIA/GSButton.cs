/*
 * Turns a GSBlock into a tappable button. A horizontal or vertical linear layout holds an optional
 * label and icon, and an optional background sprite behind it is scaled to a set size or to that
 * content. Init runs layout, font, text, background, then the touch listener, so the background is
 * first sized with the label in place. Touches reach HandleTouches on touch began or on touch
 * ended. A hit raises Clicked, plays the tap feedback and, while a touch delay is set, blocks taps
 * until TouchTimeoutDone runs. SetOpacity gives label and icon a dimmer value, which both Disabled
 * and the fade feedback rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace TELSALIA
{
	public class GSButton : GSBlock
	{
		public enum ClickReaction { TOUCHES_ENDED, TOUCHES_BEGAN };
		public enum TapResponses { NONE, BOUNCE, FADE, SHRINKGROW, GROWSHRINK };

		public event EventHandler Clicked;

		public ClickReaction ClickResponse
		{
			get
			{
				return clickResponse;
			}

			set
			{
				clickResponse = value;
			}
		}
		public bool RegisterTapOnlyOnBeginAndEnd
		{
			get
			{
				return registerTapOnlyOnBeginAndEnd;
			}

			set
			{
				registerTapOnlyOnBeginAndEnd = value;
				// Turning this on forces clicks onto touch ended. Turning it off leaves
				// ClickResponse as it is.
				if (registerTapOnlyOnBeginAndEnd)
				{
					clickResponse = ClickReaction.TOUCHES_ENDED;
				}
			}
		}

		protected ClickReaction clickResponse = ClickReaction.TOUCHES_BEGAN;
		protected TapResponses tapResponse = TapResponses.FADE;
		protected float touchDelayInSeconds = 1;
		/// <summary>
		/// Opacity used while Disabled. SetOpacity then gives label and icon 166 / 1.5, which is
		/// cast to 110.
		/// </summary>
		protected int _disabledOpacity = 166;

		private Layout layoutType;
		protected GSLinearLayout layout;
		protected CCSprite bgSprite;
		protected string bgGraphicName;
		protected CCSpriteFrame bgGraphicSpriteFrame;
		protected bool hasBgGraphic;
		protected GSIcon icon;
		protected bool hasIcon;
		protected GSLabel label;
		protected bool hasLabel;
		private GSFont font;
		private int fontSize;
		private bool hasFont;

		protected bool registerTapOnlyOnBeginAndEnd;
		protected bool ClickBeganRegistered;

		protected bool vibrationFeedbackOnTap;

		protected bool disableTouchHandler;

		protected CCSequence touchWaitActionSequence;

		protected bool _disabled;

		private int DisabledOpacity
		{
			get
			{
				return _disabledOpacity;
			}
			set
			{
				_disabledOpacity = value;
			}
		}
		public bool Disabled
		{
			get
			{
				return _disabled;
			}
			set
			{
				_disabled = value;
				if (value == true)
				{
					SetOpacity((byte)_disabledOpacity);
				}
				else
				{
					SetOpacity(255);
				}
			}
		}

		public string Text
		{
			get
			{
				if (hasLabel == false) return string.Empty;
				return label.Text;
			}
			set
			{
				// The first text creates the label. Later texts resize the layout, so the
				// background is rescaled to follow.
				if (hasLabel == false)
				{
					InitLabel(value);
				}
				else
				{
					label.Text = value;
					OnSizeChanged();
					ResizeGraphic();
				}
			}
		}

		public CCColor3B TextColor
		{
			get
			{
				if (hasLabel == false) return CCColor3B.White;
				return label.Color;
			}
			set
			{
				if(hasLabel == true)
				{
					label.Color = value;
				}
			}
		}

		public GSButton (string bgGraphicName = "", string textLabel = "")
		{
			Init (Layout.HORIZONTAL, bgGraphicName, null, textLabel);
		}

		public GSButton(Layout layout, string bgGraphicName = "", string textLabel = "")
		{
			Init (layout, bgGraphicName, null, textLabel);
		}

		public GSButton(Layout layout, string bgGraphicName = "", GSFont font = null, string textLabel = "")
		{
			Init (layout, bgGraphicName, font, textLabel);
		}

		protected virtual void Init(Layout layout, string bgGraphicName, GSFont font, string textLabel)
		{
			InitLayout (layout);

			SetFont (font);

			if (string.IsNullOrEmpty(textLabel) == false) 
			{
				Text = textLabel;
			}

			SetBGGraphic (bgGraphicName);

			InitTouchHandler ();
		}

		protected virtual void InitTouchHandler()
		{
			// Replaces the field's default of one second, so a new button ignores taps for 0.2s
			// after each tap that raises Clicked.
			SetTouchDelay (0.2f);
			CCEventListenerTouchAllAtOnce touchHandler = new CCEventListenerTouchAllAtOnce();
			touchHandler.OnTouchesBegan = HandleTouchesBegan;
			touchHandler.OnTouchesEnded = HandleTouchesEnded;
			AddEventListener (touchHandler, null);
		}

		protected void InitLayout(Layout layout)
		{
			layoutType = layout;
			GSLinearLayout oldLayout = this.layout;
			// Any previous layout is removed with cleanup before the new one is added, and its
			// label and icon move over to the new one in their order.
			if (this.layout != null) RemoveChild (this.layout, true);

			if (layout == Layout.HORIZONTAL) 
			{
				this.layout = new GSHorizontalLayout (XAlign.CENTER);
			}
			else 
			{
				this.layout = new GSVerticalLayout (YAlign.CENTER, XAlign.CENTER);
			}

			MoveElements (oldLayout, this.layout);

			AddChild (this.layout, 1);
		}

		/// <summary>
		/// Moves the label and icon of a replaced layout to its successor, keeping their order.
		/// </summary>
		protected static void MoveElements(GSLinearLayout from, GSLinearLayout to)
		{
			// Each pass takes the first remaining element, so appending it to the new layout keeps
			// the original order.
			while (from != null && from.ElementAt (0) != null) 
			{
				GSBlock element = from.ElementAt (0);
				from.RemoveChild (element);
				to.AddChild (element);
			}
		}

		protected void InitLabel(string textValue)
		{
			// Uses the font and size fields as they stand, so SetFont or SetFontSize must come
			// first to affect a new label.
			label = new GSLabel (textValue, fontSize, font);
			layout.AddChild (label);

			hasLabel = true;
			OnSizeChanged ();
		}

		protected void InitGraphic()
		{
			// With an empty name and no frame nothing happens, and an earlier sprite stays. A
			// frame takes precedence over a name.
			if (bgGraphicName != "" || bgGraphicSpriteFrame != null) 
			{
				if (bgSprite != null) 
				{
					RemoveChild (bgSprite, true);
				}

				hasBgGraphic = true;
				if (bgGraphicSpriteFrame != null) bgSprite = new CCSprite (bgGraphicSpriteFrame);
				else bgSprite = new CCSprite (bgGraphicName);
				bgSprite.IsAntialiased = true;
				// Z order -1 keeps the sprite behind the layout, which sits at 1.
				AddChild (bgSprite, -1);

				UpdateContentSize ();
			}
		}

		protected void SetLayout(Layout type)
		{
			if (type != layoutType) 
			{
				InitLayout(type);
				OnSizeChanged ();
			}
		}

		public void SetBGGraphic(string name)
		{
			bgGraphicSpriteFrame = null;
			bgGraphicName = name;
			InitGraphic ();
		}

		public void SetBGGraphic(CCSpriteFrame spriteFrame)
		{
			bgGraphicName = "";
			bgGraphicSpriteFrame = spriteFrame;
			InitGraphic ();
		}

		public void TintBGGraphic(CCColor3B color)
		{
			if (bgSprite != null) {
				bgSprite.Color = color;
			}
		}

		public void SetFont(GSFont font)
		{
			if (font == null)
			{
				font = new GSFont ("tahoma-44", true);
				if (fontSize == 0) fontSize = Loteria.GameController.DefaultFontSize;
			}

			this.font = font;
			this.hasFont = true;

			if (hasLabel == true) 
			{
				// An existing label keeps its text but is removed and built again with the new
				// font.
				var labelText = this.label.Text;
				this.layout.RemoveChild (this.label);
				InitLabel (labelText);
			}
		}

		public void SetFontSize(int fontSize)
		{
			this.fontSize = fontSize;
			if (hasLabel == true) 
			{
				this.label.SetFontSize (fontSize);
				OnSizeChanged ();
			}
		}

		public void SetIcon(GSIcon icon, IconPos position)
		{
			if (hasIcon == true) 
			{
				this.layout.RemoveChild (this.icon);
			}

			if (position == IconPos.LEFT) 
			{
				// Index 0 puts the icon before the label. Any other position puts it at index 1,
				// after a label if one is there.
				this.layout.AddChild (icon, 0);
			}
			else 
			{
				this.layout.AddChild (icon, 1);
			}

			this.icon = icon;
			hasIcon = true;

			OnSizeChanged ();
		}

		public void SetTapResponse(TapResponses response, bool vibrate)
		{
			this.tapResponse = response;
			this.vibrationFeedbackOnTap = vibrate;
		}

		public void OnClicked()
		{
			if (Clicked != null) 
			{
				// Raises Clicked with null event args, as a real tap does, but without the touch
				// guards or feedback.
				Clicked (this, null);
			}
		}

		protected void ResizeGraphic()
		{
			if (hasBgGraphic == false) return;

			float bgGraphicAspectRatio = this.bgSprite.ContentSize.Width / this.bgSprite.ContentSize.Height;
			if (this.customSetHeight > 0 && this.customSetWidth == 0) 
			{
				this.bgSprite.Scale = customSetHeight / (this.bgSprite.ContentSize.Height);
			}
			else if (this.customSetWidth > 0 && this.customSetHeight == 0) 
			{
				this.bgSprite.Scale = customSetWidth / (this.bgSprite.ContentSize.Width);
			}
			else if (this.customSetWidth > 0 && this.customSetHeight > 0) 
			{
				float customSetAspectRatio = this.customSetWidth / this.customSetHeight;
				// With both sides set, the graphic fits inside the box. A 200x100 graphic (ratio
				// 2) in a 300x100 box (ratio 3) scales by 100/100 = 1 to fit the height.
				if (bgGraphicAspectRatio > customSetAspectRatio) 
				{
					this.bgSprite.Scale = customSetWidth / (this.bgSprite.ContentSize.Width);
				}
				else 
				{
					this.bgSprite.Scale = customSetHeight / (this.bgSprite.ContentSize.Height);
				}
			}
			else 
			{
				//auto resize based on label/icon
				if (hasLabel == true || hasIcon == true) 
				{
					float width = this.layout.WidthTotal;
					width += this.paddingLeft + this.paddingRight;
					float height = this.layout.HeightTotal;
					height += this.paddingTop + this.paddingBottom;

					// Here the graphic covers the padded content instead. Content of 240x60 (ratio
					// 4) against a 200x100 graphic scales by 240/200 = 1.2, giving 240x120.
					float contentSizeAspectRatio = width / height;
					if(contentSizeAspectRatio > bgGraphicAspectRatio)
					{
						this.bgSprite.Scale = width / (this.bgSprite.ContentSize.Width);
					}
					else
					{
						this.bgSprite.Scale = height / (this.bgSprite.ContentSize.Height);
					}
				}
			}
		}

		protected void HandleTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
		{
			if (clickResponse == ClickReaction.TOUCHES_ENDED) 
			{
				HandleTouches (touches, touchEvent);
			}
		}

		protected void HandleTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
		{
			if (clickResponse == ClickReaction.TOUCHES_BEGAN) 
			{
				HandleTouches (touches, touchEvent);
			} 
			else 
			{
				if (registerTapOnlyOnBeginAndEnd) 
				{
					// In begin-and-end mode, touch began only records that the tap started on the
					// button. The click is decided when the touch ends.
					var firstTouch = touches.FirstOrDefault ();
					if (firstTouch != null) 
					{
						var bb = this.BoundingBoxTransformedToWorld;
						if (bb.ContainsPoint (firstTouch.Location)) 
						{
							ClickBeganRegistered = true;
						}
					}
				}
			}
		}

		protected void HandleTouches(List<CCTouch> touches, CCEvent touchEvent)
		{
			// Hidden, disabled, cooling down, or on a hidden layer, the button ignores the touch
			// entirely.
			if (Visible == true && _disabled == false && disableTouchHandler == false && (Layer == null || Layer.Visible == true)) 
			{
				var firstTouch = touches.FirstOrDefault ();
				if (firstTouch != null) 
				{
					var bb = this.BoundingBoxTransformedToWorld;
					if (bb.ContainsPoint (firstTouch.Location)) 
					{
						if (Clicked != null) 
						{
							if (registerTapOnlyOnBeginAndEnd == false || ClickBeganRegistered == true) 
							{
								// A touch delay of zero leaves this null, which drops both the
								// cooldown and the tap feedback animation.
								if (touchWaitActionSequence != null) 
								{
									disableTouchHandler = true;

									switch(tapResponse)
									{
									case TapResponses.BOUNCE:
										RunActionAsync (GSActionsFactory.Bounce (this));
										break;
									case TapResponses.FADE:
										// Opacity is only lowered, never raised, so an already
										// dimmer button is left as is.
										if (Opacity > 200) SetOpacity (200);
										break;
									case TapResponses.SHRINKGROW:
										this.RunAction(GSActionsFactory.ShrinkLoop(0.1f, 0.85f));
										break;
									case TapResponses.GROWSHRINK:
										this.RunAction(GSActionsFactory.GrowLoop(0.1f, 1.15f));
										break;
									}

									RunAction (touchWaitActionSequence);
								}
								// The event is consumed before Clicked is raised, so other
								// listeners don't receive this tap.
								touchEvent.StopPropogation ();
								Clicked (this, null);
							}
						}
					}
					// Reset after every touch that passes the guards, hit or miss, so the next tap
					// must begin on the button again.
					ClickBeganRegistered = false;		//reset for next tap sequence
				}
			}
		}

		protected virtual void TouchTimeoutDone()
		{
			disableTouchHandler = false;

			// Restores only the exact value set by the fade feedback, so an opacity changed in
			// between is kept.
			if (tapResponse == TapResponses.FADE && Opacity == 200 )
			{
				SetOpacity (255);
			}
		}

		public void SetTouchDelay(float seconds)
		{
			touchDelayInSeconds = seconds;

			if (seconds == 0) 
			{
				touchWaitActionSequence = null;
			}
			else 
			{
				touchWaitActionSequence = new CCSequence (new CCDelayTime (touchDelayInSeconds), new CCCallFunc (TouchTimeoutDone));
			}
		}

		public override void SetOpacity (byte val)
		{
			base.SetOpacity (val);

			// While the value is below 255, label and icon get two thirds of it: 200 becomes 133.
			byte secondaryOpacity = (byte)(val < 255 ? val / 1.5f : 255);

			if (hasBgGraphic == true) bgSprite.Opacity = val;
			if (hasIcon == true) icon.SetOpacity(secondaryOpacity);
			if (hasLabel == true) label.SetOpacity (secondaryOpacity);
		}

        protected override void UpdateContentSize()
		{
			// The background is rescaled first so that ScaledContentSize below reflects the
			// current content.
			ResizeGraphic ();

			// Without a set width, the button is as wide as the larger of the layout and the
			// scaled background. Height follows the same rule.
			var width = customSetWidth;
			if (customSetWidth <= 0)
			{
				width = layout.WidthTotal;
				if (hasBgGraphic && bgSprite.ScaledContentSize.Width > width) width = bgSprite.ScaledContentSize.Width;
			}
            var height = customSetHeight;
			if (customSetHeight <= 0)
			{
				height = layout.HeightTotal;
			    if (hasBgGraphic && bgSprite.ScaledContentSize.Height > height) height = bgSprite.ScaledContentSize.Height;
			}
			
			UpdateContentSize (width, height);
		}
	}
}
