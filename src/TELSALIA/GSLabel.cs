using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using CocosSharp;

namespace TELSALIA
{
    /// <summary>
    /// Represents a basic CCLabel element wraped to display correctly in the TELSALIA elements tree
    /// </summary>
	public class GSLabel : GSBlock
	{
        /// <summary>
        /// The CCLabel element that takes care of the text displaying
        /// </summary>
		protected CCLabel label;

        /// <summary>
        /// The font which will be used to display the text
        /// Could be set later by the SetFont method call
        /// </summary>
		protected GSFont font;

        /// <summary>
        /// The font size which will be used to display the text
        /// Could be set later by the SetFont or the SetFontSize method call
        /// </summary>
		protected int fontSize;

        /// <summary>
        /// Gets or sets the element's text.
        /// </summary>
        /// <value>The string.</value>
        public string Text {
            get { 
                return label.Text;
            }

            set {
                label.Text = value;
                // Changing the text changes the label's measured size, so the block recomputes its
                // own size.
                OnSizeChanged ();
            }
        }

        /// <summary>
        /// Gets or sets the color of the element
        /// </summary>
        /// <value>The color.</value>
        new public CCColor3B Color
        {
            get { return label.Color; } set { label.Color = value; }
        }

        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        /// <value>The text alignment.</value>
        public CCTextAlignment TextAlignment 
        {
            get { return label.HorizontalAlignment; }
            set {
                label.HorizontalAlignment = value;
                // The anchor depends on alignment, so it is reset before the size update positions
                // the label.
                UpdateLabelAnchorPoint ();
                OnSizeChanged ();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSLabel"/> class
        /// </summary>
        /// <param name="text">The text to dislpay.</param>
        /// <param name="fontSize">Font size.</param>
        /// <param name="font">Font.</param>
		public GSLabel (string text, int fontSize = 0, GSFont font = null)
		{
            Init (font, fontSize, text);
		}

        /// <summary>
        /// Inits the GSLabel
        /// </summary>
        /// <param name="font">Font.</param>
        /// <param name="fontSize">Font size.</param>
        /// <param name="text">Text.</param>
		protected void Init (GSFont font, int fontSize, string text)
		{
            SetFont (font, fontSize);
            Text = text;
		}

        /// <summary>
        /// Inits the CCLabel with the current font and string
        /// </summary>
        protected void InitCCLabel ()
        {
            // Without a font, the default font and default size are used and this.fontSize is
            // ignored.
            label = (font != null) ? font.GetLabel (fontSize) : Loteria.GameController.DefaultFont.GetLabel (Loteria.GameController.DefaultFontSize);

            // Long text wraps at word boundaries once the label has a width to wrap to.
            label.LineBreak = CCLabelLineBreak.Word;

            AddChild (label);
        }

        /// <summary>
        /// Sets the font.
        /// </summary>
        /// <param name="font">Font.</param>
        /// <param name="fontSize">Font size.</param>
		public void SetFont (GSFont font, int fontSize)
		{
            // After this line font is never null, so later calls such as SetFontSize can use it.
            if (font == null) font = Loteria.GameController.DefaultFont;

			// A positive size replaces the current one. Zero keeps the current size, or takes the
			// default if none was set yet. A negative size keeps the current size. Example: a size
			// of 24 followed by SetFont(f, 0) stays 24.
			if (fontSize > 0) {
				this.fontSize = fontSize;
			} else if (fontSize == 0 && this.fontSize == 0) {
				this.fontSize = Loteria.GameController.DefaultFontSize;
			}

			this.font = font;

            if (label == null)
            {
                InitCCLabel ();
            }
            else
            {
                // The CCLabel is rebuilt from the font. The text is saved, the old label removed,
                // its alignment, color, opacity, anchor and width carried over to the new one, and
                // the text put back on it, which also triggers a size update.
                string tmpStr = label.Text;
                CCLabel oldLabel = label;
                RemoveChild (label, true);
                InitCCLabel ();
                label.HorizontalAlignment = oldLabel.HorizontalAlignment;
                label.Color = oldLabel.Color;
                label.Opacity = oldLabel.Opacity;
                label.AnchorPoint = oldLabel.AnchorPoint;
                label.Dimensions = new CCSize (customSetWidth, 0);
                Text = tmpStr;
            }
		}

        /// <summary>
        /// Sets the size of the currently used font in the label
        /// </summary>
        /// <param name="fontSize">Font size.</param>
        public void SetFontSize (int fontSize)
        {
            // Makes sure a font exists before UpdateLabel is called on it.
            if (font == null) SetFont (null, fontSize);

            this.fontSize = fontSize;
            font.UpdateLabel (ref label, fontSize);

            OnSizeChanged ();
        }

        /// <summary>
        /// Sets the width/height of the label. N/A
        /// </summary>
        /// <param name="w">width/height</param>
        public override void SetWidth (float w)
        {
            // Only the width is fixed. The height is passed as 0 so it is not fixed here.
            label.Dimensions = new CCSize (w, 0);
            UpdateLabelAnchorPoint ();
            base.SetWidth (w);
        }

        /// <summary>
        /// Sets opacity of the used CCLabel
        /// </summary>
        /// <param name="val">Value.</param>
        public override void SetOpacity (byte val)
        {
            base.SetOpacity (val);
            label.Opacity = val;
        }

        /// <summary>
        /// Sets the new anchor point for the block. The point is expressed in percents of width and height the block
        /// occupies on screen.
        /// </summary>
        /// <param name="point">Point.</param>
        public override void SetAnchorPoint (CCPoint point)
        {
            base.SetAnchorPoint (point);
            label.AnchorPoint = point;
        }

        /// <summary>
        /// Updates the label anchor point, when setting a width/height on the object
        /// </summary>
        protected void UpdateLabelAnchorPoint ()
        {
            // The anchor sits on the edge the text is aligned to, so the text stays on that edge.
            // Any other alignment keeps the current anchor.
            if (label.HorizontalAlignment == CCTextAlignment.Left)
            {
                label.AnchorPoint = new CCPoint (0, 0.5f);
            }
            else if (label.HorizontalAlignment == CCTextAlignment.Right)
            {
                label.AnchorPoint = new CCPoint (1f, 0.5f);
            }
            else if (label.HorizontalAlignment == CCTextAlignment.Center)
            {
                label.AnchorPoint = new CCPoint (0.5f, 0.5f);
            }
        }

        /// <summary>
        /// Updates the content size.
        /// </summary>
        protected override void UpdateContentSize ()
        {
            // With a custom width the label is placed by alignment: left at -width/2, right at
            // +width/2, centre at 0. Example: width 200, left aligned gives X = -100. Without a
            // custom width the block takes the label's scaled width.
            float tmpWidth = customSetWidth;

            if (customSetWidth > 0) {
                float posMove = label.ScaledContentSize.Width - customSetWidth;

                if (posMove > 0) {
                    label.PositionX = posMove / 2;
                }

                if (label.HorizontalAlignment == CCTextAlignment.Left)
                {
                    label.PositionX = -customSetWidth / 2;
                } 
                else if (label.HorizontalAlignment == CCTextAlignment.Right)
                {
                    label.PositionX = customSetWidth / 2;
                }
                else if (label.HorizontalAlignment == CCTextAlignment.Center)
                {
                    label.PositionX = 0f;
                }

            } else {
                tmpWidth = label.ScaledContentSize.Width;
            }

            float tmpHeight = customSetHeight;

            // With a custom height, a taller label is moved down by half the overflow. Example: a
            // 60 px label in a 40 px block gets Y = -10. Otherwise the block takes the label's
            // height.
            if (customSetHeight > 0) {
                float posMove = label.ScaledContentSize.Height - customSetHeight;

                if (posMove > 0) {
                    label.PositionY = -posMove / 2;
                }
            } else {
                tmpHeight = label.ScaledContentSize.Height;
            }

            UpdateContentSize (tmpWidth, tmpHeight);
        }

	}
}
