/*
 * Shows one sprite, built from a sprite frame or an image name, as a layout block.
 * UpdateContentSize scales the sprite to the requested size, and the block's ContentSize follows
 * the sprite's scaled size.
 */
using System;
using CocosSharp;

namespace TELSALIA
{
	public class GSIcon : GSBlock
	{
		string graphicName;
		CCSprite sprite;


		public GSIcon(CCSpriteFrame spriteFrame)
		{
			sprite = new CCSprite(spriteFrame);
			sprite.IsAntialiased = true;

			AddChild(sprite, 0);
			OnSizeChanged();
		}


		public GSIcon(String graphicName)
		{
			this.graphicName = graphicName;
			sprite = new CCSprite(graphicName);
			sprite.IsAntialiased = true;

			AddChild(sprite, 0);
			OnSizeChanged();
		}


		public override void SetOpacity(byte val)
		{
			base.SetOpacity(val);
			sprite.Opacity = val;
		}


		/// <summary>
		/// When both sizes are set, each axis is scaled separately. When only one is set, both axes
		/// share one scale, so a 64x32 sprite with width 128 gets scale 2 and a size of 128x64.
		/// </summary>
		protected override void UpdateContentSize()
		{
			// if sizes are not set the icon scale will default to 1,
			// therefore leaving the icon expand/shrink to original size.
			if (customSetWidth > 0 && customSetHeight > 0)
			{
				sprite.ScaleX = customSetWidth / sprite.ContentSize.Width;
				sprite.ScaleY = customSetHeight / sprite.ContentSize.Height;
			}
			else if (customSetWidth > 0)
			{
				sprite.Scale = customSetWidth / sprite.ContentSize.Width;
			}
			else if (customSetHeight > 0)
			{
				sprite.Scale = customSetHeight / sprite.ContentSize.Height;
			}

			UpdateContentSize(sprite.ScaledContentSize.Width, sprite.ScaledContentSize.Height);
		}
	}
}
