/*
 * Builds a vertically stacked three-piece sprite block, with a top cap, a stretchable middle and a
 * bottom cap, and any piece can be left out by passing an empty name. UpdateContentSize scales the
 * pieces to whatever custom width and/or height was set, so that the middle takes up the height
 * the caps leave over, and then reports the resulting size. OnSizeChanged then places the caps
 * against the middle's top and bottom edges. Opacity goes to every piece that exists.
 */
using System;
using CocosSharp;
using Microsoft.Xna.Framework;

namespace TELSALIA {
	public class GSThreePatch: GSBlock {
		Layout layout;

		CCSprite first;
		CCSprite middle;
		CCSprite last;

		public GSThreePatch (Layout layout, string spriteFirst, string spriteMiddle, string spriteLast) {
			this.layout = layout;
			// A failure while creating a sprite is swallowed, and the pieces built before it stay
			// attached.
			try{
				if (!String.IsNullOrEmpty(spriteFirst)){
					first = new CCSprite (spriteFirst);
					first.IsAntialiased = true;
					first.BlendFunc = CCBlendFunc.NonPremultiplied;
					this.AddChild (first);
				}
				if (!String.IsNullOrEmpty(spriteMiddle)){
					middle = new CCSprite (spriteMiddle);
					middle.IsAntialiased = true;
					middle.BlendFunc = CCBlendFunc.NonPremultiplied;
					this.AddChild (middle);
				}
				if (!String.IsNullOrEmpty(spriteLast)){
					last = new CCSprite (spriteLast);
					last.IsAntialiased = true;
					last.BlendFunc = CCBlendFunc.NonPremultiplied;
					this.AddChild (last);
				}
			} catch (Exception e){
			}
		}

		public override void SetOpacity(byte val){
			base.SetOpacity (val);
			if (first != null)
				first.Opacity = val;
			if (middle != null)
				middle.Opacity = val;
			if (last != null)
				last.Opacity = val;
		}

		protected void AdjustElements() {
			// Uses the custom height when one is set, otherwise the middle's scaled height.
			// Example: with height 100, a 20-high first cap and PositionY 0, the half-height is 50
			// and firstY is 50 - 10 = 40, so the cap's top edge sits at 50. The last cap lands at
			// -40.
			float middleHalfHeight = customSetHeight;
			if (middleHalfHeight == 0 && middle != null) {
				middleHalfHeight = middle.ScaledContentSize.Height;
			}
			middleHalfHeight = middleHalfHeight / 2;
			if (first != null) {
				float firstY = this.PositionY + middleHalfHeight - first.ScaledContentSize.Height / 2;
				first.PositionY = firstY;
			}
			if (last != null) {
				float lastY = this.PositionY - middleHalfHeight + last.ScaledContentSize.Height / 2;
				last.PositionY = lastY;
			}
		}

		protected override void OnSizeChanged(){
			// The caps are repositioned before the base handler runs.
			AdjustElements ();
			base.OnSizeChanged ();
		}

		protected override void UpdateContentSize(){
			float width = customSetWidth;
			float height = customSetHeight;
			if (customSetWidth > 0 && customSetHeight > 0) {
				// Padding is taken off before the caps. Example: with width 200, height 300,
				// padding 10 on top and bottom and caps 100x20, each cap scales by 2 to 40 high,
				// which leaves 280 - 80 = 200 for the middle.
				float availableHeight = Math.Max(customSetHeight - paddingTop - paddingBottom, 0);
				if (first != null) {
					first.Scale = customSetWidth / first.ContentSize.Width;
					availableHeight = availableHeight - first.ScaledContentSize.Height;
				}
				if (last != null) {
					last.Scale = customSetWidth / last.ContentSize.Width;
					availableHeight = availableHeight - last.ScaledContentSize.Height;
				}
				if (middle != null) {
					// If the caps need more than the available height, the middle is squashed to
					// zero instead of flipped by a negative scale.
					availableHeight = Math.Max (availableHeight, 0);
					middle.ScaleX = customSetWidth / middle.ContentSize.Width;
					middle.ScaleY = availableHeight / middle.ContentSize.Height;
				}
			} else if (customSetWidth > 0) {
				if (first != null)
					first.Scale = customSetWidth / first.ContentSize.Width;
				if (last != null)
					last.Scale = customSetWidth / last.ContentSize.Width;
				if (middle != null){
					middle.ScaleX = customSetWidth / middle.ContentSize.Width;
					middle.ScaleY = 1;
					// With only a width set, the reported height is the middle's natural height.
					// Without a middle it stays 0.
					height = middle.ScaledContentSize.Height;
				}
			} else if (customSetHeight > 0){
				var availableHeight = Math.Max(customSetHeight - paddingTop - paddingBottom, 0);
				if (first != null){
					first.Scale = 1;
					availableHeight -= first.ScaledContentSize.Height;
					// With only a height set, the pieces keep their natural width. The width
					// reported is the last cap's width if there is one, otherwise the first cap's,
					// and it is raised to the middle's width when that is wider.
					width = first.ScaledContentSize.Width;
				}
				if (last != null){
					last.Scale = 1;
					availableHeight -= last.ScaledContentSize.Height;
					width = last.ScaledContentSize.Width;
				}
				if (middle != null){
					availableHeight = Math.Max (availableHeight, 0);
					middle.ScaleX = 1;
					middle.ScaleY = availableHeight / middle.ContentSize.Height;
					if (middle.ScaledContentSize.Width > width) {
						width = middle.ScaledContentSize.Width;
					}
				}
			}
			// If neither dimension is set, both values passed here are zero.
			this.UpdateContentSize (width, height);
		}
	}
}
