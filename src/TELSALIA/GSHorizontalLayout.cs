using CocosSharp;

namespace TELSALIA
{
	public class GSHorizontalLayout : GSLinearLayout
	{
		XAlign align;

		public GSHorizontalLayout(XAlign align = XAlign.LEFT)
		{
			this.align = align;
		}

		// The element is expected to have size and margins set already (this does not call resize on the elements)
		protected override void AdjustElements()
		{
			// calculate total and individual element sizes while positioning them in between margins
			float height = 0;
			float positionX = 0;
			float posX;
			foreach (GSBlock block in elements)
			{
				// Each element is placed at its centre: running left edge plus margin, padding and
				// half width. Example: margin 10, padding 10, width 60 at 0 gives 50.
				block.PositionX = positionX + block.Width / 2 + block.paddingLeft + block.marginLeft;
				positionX += block.WidthTotal;

				if (block.HeightTotal > height)
				{
					height = block.HeightTotal;
				}
			}
			totalElemWidth = positionX;

			// if we don't have a custom width set then the linear layout size should be calculated
			// from the elements and we can simply center them around the anchor point of self coordinates
			posX = totalElemWidth / 2;

			// if we have custom width set the elements need to be aligned to left or right
			// in case if width is set to greater than the elements combined width.
			if (customSetWidth > 0 && align != XAlign.CENTER)
			{
				if (align == XAlign.LEFT)
				{
					// LEFT with width 300 shifts by 150, so the first element starts at -150, the
					// box's left edge.
					posX = customSetWidth / 2;
				}
				else
				{
					// RIGHT with width 300 and total 200 shifts by 50, so the last element ends at
					// 150, the box's right edge.
					posX = -customSetWidth / 2 + totalElemWidth;
				}
			}

			foreach (GSBlock block in elements)
			{
				block.PositionX -= posX;
			}

			totalElemHeight = height;

			// content size needs to be updated after all positions of all elements are set, 
			// because the size might be to set relatively to height of layout, which might not be known
			// until after the element placement.
			UpdateContentSize();
		}

		protected override void UpdateContentSize()
		{
			float width = customSetWidth;
			if (customSetWidth > 0)
			{
				// When elements overflow the set width, the layout moves right by half the excess,
				// e.g. 400 in 300 gives PositionX 50.
				float diff = totalElemWidth - customSetWidth;
				if (diff > 0)
				{
					PositionX = diff / 2;
				}
			}
			else
			{
				width = totalElemWidth;
			}

			float height = customSetHeight;
			if (customSetHeight > 0)
			{
				// Height overflow moves the layout down by half the excess.
				float diff = totalElemHeight - customSetHeight;
				if (diff > 0)
				{
					PositionY = -diff / 2;
				}
			}
			else
			{
				height = totalElemHeight;
			}

			UpdateContentSize(width, height);
		}
	}
}
