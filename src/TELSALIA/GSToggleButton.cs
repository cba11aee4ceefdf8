/*
 * Extends GSButton with a second "checked" look that has its own layout, background sprite, label,
 * icon and font, held in fields parallel to the base button's. SetSecondState builds that look and
 * subscribes Toggle to Clicked, so each click flips IsChecked through SetState. SetState swaps the
 * background sprite and layout children between the two looks. Text, opacity and content sizing
 * read from whichever look is current. While checked, the size comes from the second layout and
 * background instead of the base ones. Some second-state setters resize straight away only while
 * that look is showing.
 */
using System;
using CocosSharp;

namespace TELSALIA {
	public class GSToggleButton: GSButton {

		/// <summary>
		/// Starts false, so the base look shows until SetState or a click flips it.
		/// </summary>
		public bool IsChecked { get; protected set; }

		private Layout secondLayoutType;
		private GSLinearLayout secondLayout;

		private CCSprite secondBgSprite; 
		private string secondBgGraphicName;
		private CCSpriteFrame secondBgGraphicSpriteFrame;
		private bool secondHasBgGraphic;
		private GSIcon secondIcon;
		private bool secondHasIcon;

		private GSLabel secondLabel;
		private bool secondHasLabel;

		private GSFont secondFont;
		private int secondFontSize;
		private bool secondHasFont;

		public string Text {
			get{ 
				// Returns an empty string when the current look has no label.
				if (IsChecked) {
					if (!secondHasLabel) {
						return String.Empty;
					}
					return secondLabel.Text;
				} else {
					if (!hasLabel) {
						return String.Empty;
					}
					return label.Text;
				}
			}
			set{
				// Writes only to the label of the current look, and creates that label on first
				// use. The other look's text is left alone.
				if (!IsChecked) {
					if (!hasLabel) {
						InitLabel (value);
					} else {
						label.Text = value;
						ResizeGraphic ();
						OnSizeChanged ();
					}
				} else {
					if (!secondHasLabel) {
						InitSecondLabel (value);
					} else {
						secondLabel.Text = value;
						ResizeSecondGraphic ();
						OnSizeChanged ();
					}
				}
			}
		}

		public CCColor3B SecondTextColor {
			get {
				// Reads white while no second label exists. The setter is dropped until the label
				// is created, so set the color after SetSecondState has been given text.
				if (!secondHasLabel)
					return CCColor3B.White;
				return secondLabel.Color;
			}
			set {
				if (secondHasLabel) {
					secondLabel.Color = value;
				}
			}
		}

		public GSToggleButton(string bgGraphicName = "", string textLabel = "")
		: base("", ""){
			// The base is built with empty strings, and Init then applies the real layout,
			// background, font and label.
			Init (Layout.HORIZONTAL, bgGraphicName, null, textLabel);
		}

		public GSToggleButton(Layout layout, string bgGraphicName = "", string textLabel = "")
		: base("", ""){
			Init (layout, bgGraphicName, null, textLabel);
		}

		public GSToggleButton(Layout layout, string bgGraphicName = "", GSFont font = null, string textLabel = "")
		: base("", ""){
			Init (layout, bgGraphicName, font, textLabel);
		}

		public void SetSecondState(string bgGraphicName = "", string textLabel = ""){
			InitSecondState (Layout.HORIZONTAL, bgGraphicName, null, textLabel);
		}

		public void SetSecondState(Layout layout, string bgGraphicName = "", string textLabel = ""){
			InitSecondState (layout, bgGraphicName, null, textLabel);
		}

		public void SetSecondState(Layout layout, string bgGraphicName = "", GSFont font = null, string textLabel = ""){
			InitSecondState (layout, bgGraphicName, font, textLabel);
		}

		public void Toggle(){
			SetState (!IsChecked);
		}

		/// <summary>
		/// This event-handler form is the one added to and removed from Clicked. Because it is the
		/// same method group, the -= calls match it.
		/// </summary>
		protected void Toggle(object sender, EventArgs args){
			SetState (!IsChecked);
		}

		/// <summary>
		/// Removes the Toggle subscription that SetSecondState adds. Use this to drive the state
		/// only through SetState.
		/// </summary>
		public void RemoveDefaultClickHandler(){
			this.Clicked -= Toggle;
		}

		public void SetState(bool toggled){
			// Calling it with the current state does nothing, so no children are moved twice.
			if (IsChecked != toggled) {
				IsChecked = toggled;
				if (toggled) {
					if (secondHasBgGraphic) {
						if (hasBgGraphic) {
							RemoveChild (bgSprite, true);
						}
						// The second background goes in at z-order -1, behind the content, and the
						// second layout at 1.
						AddChild (secondBgSprite, -1);
					}
					if (secondLayout != null) {
						if (layout != null) {
							RemoveChild (layout, true);
						}
						AddChild (secondLayout, 1);
						ResizeSecondGraphic ();
					}
				} else {
					if (secondHasBgGraphic) {
						RemoveChild (secondBgSprite, true);
					}
					// On unchecking, each base piece is put back only if a second piece had
					// replaced it, because SetState removed the base piece only in that case.
					if (hasBgGraphic && secondHasBgGraphic) {
						AddChild (bgSprite, -1);
					}
					if (secondLayout != null) {
						RemoveChild (secondLayout, true);
					}

					if (layout != null && secondLayout != null) {
						AddChild (layout, 1);
					}
				}
			}
		}

		protected virtual void InitSecondState (Layout layout, string bgGraphicName, GSFont font, string textLabel) {
			// The second layout is rebuilt on every call. Its existing label and icon move over to
			// the new layout.
			InitSecondLayout (layout);

			// Setup Font; SetSecondFont takes the default font for null.
			SetSecondFont (font);

			// An empty textLabel leaves any existing second label and its text as they are.
			if (!String.IsNullOrEmpty (textLabel)) {
				// Setup Label
				if (!secondHasLabel) {
					InitSecondLabel (textLabel);
				} else {
					secondLabel.Text = textLabel;
				}
			}

			SetSecondBGGraphic (bgGraphicName);

			// Subscribes once, however often this is called.
			this.Clicked -= Toggle;
			this.Clicked += Toggle;
		}

		protected void InitSecondLayout(Layout layout){
			secondLayoutType = layout;
			// The old layout is kept so its children can be moved before it is dropped.
			GSLinearLayout oldLayout = secondLayout;
			if (secondLayout != null) {
				RemoveChild (secondLayout);
			}
			if (layout == Layout.HORIZONTAL) {
				secondLayout = new GSHorizontalLayout (XAlign.CENTER);
			} else {
				secondLayout = new GSVerticalLayout (YAlign.CENTER, XAlign.CENTER);
			}
			// The second label and icon move over to the new layout in their order.
			MoveElements (oldLayout, secondLayout);
			// While unchecked, the layout is left detached, and SetState attaches it later.
			if (IsChecked) {
				AddChild (secondLayout, 1);
			}
		}

		protected void InitSecondLabel(string textValue){
			// Uses the stored second font and size. If a non-null font was given and
			// SetSecondFontSize was never called, the size here is still 0.
			secondLabel = new GSLabel (textValue, secondFontSize, secondFont);
			secondLayout.AddChild (secondLabel);
			secondHasLabel = true;
			OnSizeChanged ();
		}

		protected void InitSecondGraphic(){
			// A sprite frame takes priority over a name. An empty name with no frame changes
			// nothing, so any earlier second background stays.
			if (secondBgGraphicName != "" || secondBgGraphicSpriteFrame != null) {
				if (secondBgSprite != null) {
					RemoveChild (secondBgSprite, true);
				}
				secondHasBgGraphic = true;
				if (secondBgGraphicSpriteFrame != null) {
					secondBgSprite = new CCSprite (secondBgGraphicSpriteFrame);
				} else {
					secondBgSprite = new CCSprite (secondBgGraphicName);
				}
				secondBgSprite.IsAntialiased = true;
				if (IsChecked) {
					AddChild (this.secondBgSprite, -1);
					ResizeSecondGraphic ();
				}
			}
		}

		public void SetSecondBGGraphic(CCSpriteFrame spriteFrame){
			// The name is cleared so InitSecondGraphic uses the frame.
			secondBgGraphicName = "";
			secondBgGraphicSpriteFrame = spriteFrame;
			InitSecondGraphic ();
		}

		protected void SetSecondLayout(Layout type){
			// A rebuild happens only when the layout type really changes.
			if (type != secondLayoutType) {
				InitSecondLayout (type);

				if (IsChecked) {
					OnSizeChanged ();
				}
			}
		}

		public void SetSecondBGGraphic(string name){
			secondBgGraphicSpriteFrame = null;
			secondBgGraphicName = name;
			InitSecondGraphic ();
		}

		public void SetSecondFont(GSFont font){
			if (font == null) {
				// A default font is substituted. The default size is applied only if no size has
				// been set yet, so an explicit SetSecondFontSize value survives.
				font = new GSFont ("tahoma-44", true);
				if (secondFontSize == 0) {
					secondFontSize = Loteria.GameController.DefaultFontSize;
				}
			}
			secondFont = font;
			secondHasFont = true;

			// The label is built with its font, so changing the font means rebuilding the label
			// with the same text.
			if (secondHasLabel) {
				string lastText = secondLabel.Text;
				secondLayout.RemoveChild (secondLabel);
				InitSecondLabel (lastText);
			}
		}

		public void SetSecondFontSize(int fontSize){
			// The size is stored for labels created later and also applied to any existing one.
			secondFontSize = fontSize;
			if (secondHasLabel) {
				secondLabel.SetFontSize (fontSize);
				if (IsChecked) {
					OnSizeChanged ();
				}
			}
		}

		public void SetSecondIcon(GSIcon icon, IconPos position){
			// Only one second icon is kept, and an earlier one is removed from the layout first.
			if (secondHasIcon) {
				secondLayout.RemoveChild (secondIcon);
			}
			// LEFT passes 0 to AddChild, and any other position passes 1.
			if (position == IconPos.LEFT) {
				secondLayout.AddChild (icon, 0);
			} else {
				secondLayout.AddChild (icon, 1);
			}
			secondIcon = icon;
			secondHasIcon = true;
			if (IsChecked) {
				OnSizeChanged ();
			}
		}

		protected void ResizeSecondGraphic () {
			// With no second background, the base background is sized instead.
			if (!secondHasBgGraphic) {
				ResizeGraphic ();
				return;
			}
			float spriteRatio =  secondBgSprite.ContentSize.Width / secondBgSprite.ContentSize.Height;
			if (customSetHeight > 0 && customSetWidth == 0) {
				secondBgSprite.Scale = customSetHeight / secondBgSprite.ContentSize.Height;
			} else if (customSetWidth > 0 && customSetHeight == 0) {
				secondBgSprite.Scale = customSetWidth / secondBgSprite.ContentSize.Width;
			} else if (customSetWidth > 0 && customSetHeight > 0) {
				// With both dimensions set, the sprite is scaled along the side where it is
				// relatively larger, so it fits inside the box. Example: a 200x100 sprite has
				// ratio 2, and in a 300x300 box (ratio 1) it scales by 300/200 = 1.5 to 300x150.
				float customRatio = customSetWidth / customSetHeight;
				if (spriteRatio > customRatio) {
					secondBgSprite.Scale = customSetWidth / secondBgSprite.ContentSize.Width;
				} else {
					secondBgSprite.Scale = customSetHeight / secondBgSprite.ContentSize.Height;
				}
			} else if (secondHasLabel || secondHasIcon) {
				float width = secondLayout.WidthTotal;
				width += paddingLeft + paddingRight;
				float height = secondLayout.HeightTotal;
				height += paddingTop + paddingBottom;
				float layoutRatio = width / height;
				if (layoutRatio > spriteRatio) {
					secondBgSprite.Scale = width / secondBgSprite.ContentSize.Width;
				} else {
					secondBgSprite.Scale = height / secondBgSprite.ContentSize.Height;
				}
			}
		}

		public override void SetOpacity(byte val){
			base.SetOpacity (val);
			// The label and icon fade faster than the background while partly transparent.
			// Example: 150 becomes 100, and 255 stays 255.
			byte smallerOp = val < 255 ? (byte)(val / 1.5f) : (byte)255;
			if (secondHasBgGraphic) {
				secondBgSprite.Opacity = val;
			}
			if (secondHasIcon) {
				secondIcon.SetOpacity (smallerOp);
			}
			if (secondHasLabel) {
				secondLabel.SetOpacity (smallerOp);
			}
		}

		protected override void UpdateContentSize () {
			if (!IsChecked) {
				base.UpdateContentSize ();
				return;
			}

			ResizeSecondGraphic ();
			float width = customSetWidth;
			if (customSetWidth <= 0) {
				// Falls back to the base layout's width if no second layout exists. The width is
				// then raised to the scaled second background when that is larger.
				width = secondLayout != null ? secondLayout.WidthTotal : layout.WidthTotal;
				if (secondHasBgGraphic && secondBgSprite.ScaledContentSize.Width > width) {
					width = secondBgSprite.ScaledContentSize.Width;
				}
			}
			float height = customSetHeight;
			if (customSetHeight <= 0) {
				height = secondLayout != null ? secondLayout.HeightTotal : layout.HeightTotal;
				if (secondHasBgGraphic && secondBgSprite.ScaledContentSize.Height > height) {
					height = secondBgSprite.ScaledContentSize.Height;
				}
			}
			this.UpdateContentSize (width, height);
		}
	}
}
