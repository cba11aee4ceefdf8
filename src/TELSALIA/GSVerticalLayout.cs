/*
 * Stacks child blocks from top to bottom. Each child is centered or pushed left or right within
 * the widest one, and the whole stack is placed vertically inside an optional custom height.
 * AdjustElements sets each child's Y from a running offset and records the total height and the
 * widest width. It then shifts every child by the vertical alignment and calls UpdateContentSize.
 * UpdateContentSize reports the size and moves the layout itself when its content is larger than
 * the custom size.
 */
using CocosSharp;
using GPoint = Microsoft.Xna.Framework.Point;
using GRectangle = Microsoft.Xna.Framework.Rectangle;
using GSize = Microsoft.Xna.Framework.Vector2;

namespace TELSALIA {
	public class GSVerticalLayout: GSLinearLayout {

		XAlign xAlign;
		YAlign yAlign;

		public GSVerticalLayout(YAlign yAlign = YAlign.TOP, XAlign xAlign = XAlign.CENTER )
		{
			this.xAlign = xAlign;
			this.yAlign = yAlign;
		}

		protected override void AdjustElements(){
			float totalWidth = 0;
			float currentY = 0;

			foreach (GSBlock aux in this.elements) {
				// Puts the child's center below the running top edge, past its top padding and
				// margin. Example: a first child 40 high with paddingTop 5 and marginTop 5 gets Y
				// = 0 - 20 - 5 - 5 = -30.
				aux.PositionY = currentY - aux.Height / 2 - aux.paddingTop - aux.marginTop;
				currentY -= aux.HeightTotal;
				if (aux.WidthTotal > totalWidth) {
					totalWidth = aux.WidthTotal;
				}
			}
			totalElemHeight = -currentY;
			// Without a custom height, the stack is centered on the origin. Example: content 100
			// high with custom height 300 gets a shift of 150 for TOP (spanning 150 to 50) and
			// -150 + 100 = -50 for BOTTOM (spanning -50 to -150).
			float extraYPos = totalElemHeight / 2; // center
			if (customSetHeight > 0 && yAlign != YAlign.CENTER) {
				if (yAlign == YAlign.TOP){
					extraYPos = customSetHeight / 2;
				} else { // YAlign.BOTTOM
					extraYPos = -customSetHeight / 2 + totalElemHeight;
				}
			}
			// CENTER leaves each child's PositionX untouched. LEFT and RIGHT move each child by
			// half the gap between its width and the widest child's.
			if (xAlign == XAlign.CENTER) {
				foreach (GSBlock aux in this.elements) {
					aux.PositionY += extraYPos;
				}
			} else if (xAlign == XAlign.LEFT) {
				foreach (GSBlock aux in this.elements) {
					aux.PositionY += extraYPos;
					aux.PositionX = -(totalWidth - aux.WidthTotal) / 2;
				}
			} else if (xAlign == XAlign.RIGHT) {
				foreach (GSBlock aux in this.elements) {
					aux.PositionY += extraYPos;
					aux.PositionX = (totalWidth - aux.WidthTotal) / 2;
				}
			}

			totalElemWidth = totalWidth;

			UpdateContentSize();
		}


		protected override void UpdateContentSize () {
			float width = customSetWidth;
			if (customSetWidth > 0) {
				// The layout's own position changes only when the content is larger than the
				// custom size, and it moves by half the excess.
				float extraX = totalElemWidth - customSetWidth;
				if (extraX > 0) {
					PositionX = extraX / 2;
				}
			} else {
				width = totalElemWidth;
			}

			float height = customSetHeight;
			if (customSetHeight > 0) {
				float extraY = totalElemHeight - customSetHeight; // extra height
				if (extraY > 0) {
					PositionY = -extraY / 2;
				}
			} else {
				height = totalElemHeight;
			}
			UpdateContentSize (width, height);
		}
	}

}
