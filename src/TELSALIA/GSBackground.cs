/*
 * Draws an image sprite that fills a layer, with the scaling chosen once in the constructor.
 * STRETCH scales each axis separately to the layer size. FIT scales both axes by one factor so the
 * image covers the layer, then shifts it so the overflow is split evenly on both sides. Any other
 * mode leaves the sprite unscaled.
 */
using CocosSharp;

namespace TELSALIA
{
	class GSBackground : CCSprite
	{
		private CCLayer layer;

		public GSBackground(CCLayer layer, string filename, ImageMode mode) : base(filename)
		{
			this.layer = layer;
			IsAntialiased = true;

			switch (mode)
			{
				case ImageMode.STRETCH:
					ScaleX = layer.ContentSize.Width / this.ContentSize.Width;
					ScaleY = layer.ContentSize.Height / this.ContentSize.Height;

					AnchorPoint = new CCPoint(0, 0);
					return;

				case ImageMode.FIT:
					double layerAspectRatio = (double)layer.ContentSize.Width / (double)layer.ContentSize.Height;
					double imageAspectRatio = (double)this.ContentSize.Width / (double)this.ContentSize.Height;

					// Example: a 1920x1080 layer has ratio 1.78 and a 1000x1000 image has ratio 1.
					// The image is scaled by 1.92 to 1920x1920, the overflow is 840, and PositionY
					// becomes -420.
					if (imageAspectRatio < layerAspectRatio)
					{
						Scale = layer.ContentSize.Width / this.ContentSize.Width;

						float diff = this.ContentSize.Height * ScaleY - layer.ContentSize.Height;
						PositionY = -diff / 2;

						AnchorPoint = new CCPoint(0, 0);
					}
					else
					{
						Scale = layer.ContentSize.Height / this.ContentSize.Height;

						float diff = this.ContentSize.Width * ScaleX - layer.ContentSize.Width;
						PositionX = -diff / 2;

						AnchorPoint = new CCPoint(0, 0);
					}
					return;
			}
		}
	}
}
