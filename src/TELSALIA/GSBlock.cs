/*
 * Base node for the layout system, with a box model. The requested inner size plus padding becomes
 * ContentSize, and margins are added outside it only in WidthTotal and HeightTotal. The size,
 * padding and margin setters store values and then call OnSizeChanged, which by default recomputes
 * ContentSize; subclasses override UpdateContentSize to lay out their children first. Setting
 * Opacity or AnchorPoint goes through virtual methods. SetAnchorPoint is empty here, so
 * SetBaseAnchorPoint is the way to change the real anchor.
 */
using CocosSharp;

namespace TELSALIA
{
	public class GSBlock : CCNode
	{
		/// <summary>
		/// Padding lies inside ContentSize. Its setters are protected, so outside code changes it
		/// only through the SetPadding methods, which also recompute the size.
		/// </summary>
		public float paddingLeft { get; protected set; }
		public float paddingRight { get; protected set; }
		public float paddingTop { get; protected set; }
		public float paddingBottom { get; protected set; }

		/// <summary>
		/// These are public fields, so writing them directly skips OnSizeChanged, unlike the
		/// SetMargin methods.
		/// </summary>
		public float marginLeft;
		public float marginRight;
		public float marginTop;
		public float marginBottom;

		/// <summary>
		/// Requested inner size without padding. Subclasses treat 0 as "not set" and derive the
		/// size from their children instead.
		/// </summary>
		protected float customSetWidth;
		protected float customSetHeight;


		public override byte Opacity
		{
			get { return base.Opacity; }
			set { SetOpacity(value); }
		}

		public override CCPoint AnchorPoint
		{
			get { return base.AnchorPoint; }
			set { SetAnchorPoint(value); }
		}

		/// <summary>
		/// Reads the scaled size but subtracts unscaled padding. Example: ContentSize width 120,
		/// Scale 2, padding 10 on each side gives 240 - 20 = 220. Setting the width stores an
		/// unscaled inner width, so reading it back differs whenever the node is scaled.
		/// </summary>
		public float Width
		{
			get { return ScaledContentSize.Width - paddingLeft - paddingRight; }
			set { SetWidth(value); }
		}
		public float Height
		{
			get { return ScaledContentSize.Height - paddingTop - paddingBottom; }
			set { SetHeight(value); }
		}

		public float WidthPadded
		{
			get { return ScaledContentSize.Width; }
		}

		public float HeightPadded
		{
			get { return ScaledContentSize.Height; }
		}

		public float WidthTotal
		{
			get { return ScaledContentSize.Width + marginLeft + marginRight; }
		}
		public float HeightTotal
		{
			get { return ScaledContentSize.Height + marginTop + marginBottom; }
		}

		/// <summary>
		/// Moves the world box's origin back by half its size, so a 100x40 box at (50,20) becomes
		/// one at (0,0). It is declared without override, so it applies only when read through a
		/// GSBlock-typed reference.
		/// </summary>
		public CCRect BoundingBoxTransformedToWorld
		{
			get
			{
				CCRect boundingBox = base.BoundingBoxTransformedToWorld;
				float halfW = boundingBox.Size.Width / 2;
				float halfH = boundingBox.Size.Height / 2;
				boundingBox.Origin -= new CCPoint(halfW, halfH);
				return boundingBox;
			}
		}


		/// <summary>
		/// Feeds the stored requested sizes to the overload below, which adds padding. Inner width
		/// 100 with 5 padding on each side gives a ContentSize width of 110.
		/// </summary>
		protected virtual void UpdateContentSize()
		{
			UpdateContentSize(customSetWidth, customSetHeight);
		}

		// Width/height only of the element itself without padding
		protected virtual void UpdateContentSize(float width, float height)
		{
			ContentSize = new CCSize(width + paddingLeft + paddingRight, height + paddingTop + paddingBottom);
		}


		protected virtual void OnSizeChanged()
		{
			UpdateContentSize();
		}


		public virtual void SetWidth(float w)
		{
			this.customSetWidth = w;
			OnSizeChanged();
		}

		public virtual void SetHeight(float h)
		{
			this.customSetHeight = h;
			OnSizeChanged();
		}

		public virtual void SetOpacity(byte val)
		{
			base.Opacity = val;
		}

		/// <summary>
		/// Empty, so assigning AnchorPoint does not change the base anchor unless a subclass
		/// overrides this.
		/// </summary>
		public virtual void SetAnchorPoint(CCPoint point)
		{

		}

		public void SetBaseAnchorPoint(CCPoint point)
		{
			base.AnchorPoint = point;
		}


		public virtual void SetPadding(float pad)
		{
			this.paddingLeft = pad;
			this.paddingRight = pad;
			this.paddingTop = pad;
			this.paddingBottom = pad;
			OnSizeChanged();
		}

		public virtual void SetPadding(float padTop, float padRight, float padBottom, float padLeft)
		{
			this.paddingTop = padTop;
			this.paddingRight = padRight;
			this.paddingBottom = padBottom;
			this.paddingLeft = padLeft;
			OnSizeChanged();
		}

		public virtual void SetVerticalPadding(float pad)
		{
			this.paddingTop = pad;
			this.paddingBottom = pad;
			OnSizeChanged();
		}

		public virtual void SetVerticalPadding(float padTop, float padBottom)
		{
			this.paddingTop = padTop;
			this.paddingBottom = padBottom;
			OnSizeChanged();
		}

		public virtual void SetHorizontalPadding(float pad)
		{
			this.paddingLeft = pad;
			this.paddingRight = pad;
			OnSizeChanged();
		}

		public virtual void SetHorizontalPadding(float padLeft, float padRight)
		{
			this.paddingLeft = padLeft;
			this.paddingRight = padRight;
			OnSizeChanged();
		}


		/// <summary>
		/// Margins never change ContentSize here. The call still runs OnSizeChanged so subclasses
		/// relayout.
		/// </summary>
		public void SetMargin(float margin)
		{
			this.marginLeft = margin;
			this.marginRight = margin;
			this.marginTop = margin;
			this.marginBottom = margin;
			OnSizeChanged();
		}

		public void SetMargin(float margTop, float margRight, float margBottom, float margLeft)
		{
			this.marginTop = margTop;
			this.marginRight = margRight;
			this.marginBottom = margBottom;
			this.marginLeft = margLeft;
			OnSizeChanged();
		}

		public void SetVerticalMargin(float margin)
		{
			this.marginTop = margin;
			this.marginBottom = margin;
			OnSizeChanged();
		}

		public void SetVerticalMargin(float margTop, float margBottom)
		{
			this.marginTop = margTop;
			this.marginBottom = margBottom;
			OnSizeChanged();
		}

		public void SetHorizontalMargin(float margin)
		{
			this.marginLeft = margin;
			this.marginRight = margin;
			OnSizeChanged();
		}

		public void SetHorizontalMargin(float margLeft, float margRight)
		{
			this.marginLeft = margLeft;
			this.marginRight = margRight;
			OnSizeChanged();
		}


		/// <summary>
		/// Empty hook for subclasses.
		/// </summary>
		public virtual void InitWithMainThread()
		{

		}
	}
}
