/*
 * Loads a sprite sheet from a ".plist" and ".png" pair in a folder and plays its frames as an
 * endless loop. The constructor only loads the sheet. InitAnimation must run after it: it shows
 * the sheet's first frame as a child sprite and starts the loop at 0.125 s per frame.
 */
using System;
using CocosSharp;
using System.IO;

namespace TELSALIA
{
	public class GSAnimatedSprite : GSBlock
	{
		CCSpriteSheet spritesheet;
		CCSprite sprite;

		string spritesheetFilename;



		public GSAnimatedSprite(String folder, String sheetName)
		{
			// Path.Combine inserts the platform's separator, and backslashes are turned into
			// forward slashes so the sheet path always uses "/".
			string textureFilename = Path.Combine(folder, sheetName).Replace("\\", "/");
			this.spritesheetFilename = sheetName;
			this.spritesheet = new CCSpriteSheet(textureFilename + ".plist", textureFilename + ".png");
		}

		public void InitAnimation()
		{
			sprite = new CCSprite(spritesheet.Frames[0]);

			AddChild(sprite, 0);

			CCRepeatForever repeateforever = new CCRepeatForever(new CCAnimate(GetAnimation("", 0.125f)));
			sprite.RunAction(repeateforever);
		}

		protected CCAnimation GetAnimation(String animationName, float delay = 0.125f)
		{
			// Frames are picked by texture-name prefix, in the sheet's list order. For sheet
			// "hero" and animation "walk", only names starting with "hero/walk/" match. An empty
			// name matches everything under "hero/".
			String searchName = spritesheetFilename + "/";
			if (!string.IsNullOrEmpty(animationName))
			{
				searchName += animationName + "/";
			}

			return new CCAnimation(spritesheet.Frames.FindAll(f => { return f.TextureFilename.StartsWith(searchName); }), delay);
		}
	}
}
