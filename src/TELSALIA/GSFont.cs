using System;
using CocosSharp;

namespace TELSALIA
{
	public class GSFont
	{
		/// <summary>
		/// For sprite fonts, size is the point size the sheet was rendered at. It stays 0 when not
		/// known (system fonts, sprite font names without a number), and labels are then not scaled.
		/// </summary>
		private string name { get; set; }
		private CCLabelFormat type { get; set; }
		private float size { get; set; }

		public GSFont(string name, bool isSpriteFont)
		{
			this.name = name;
			type = isSpriteFont ? CCLabelFormat.SpriteFont : CCLabelFormat.SystemFont;

			if (isSpriteFont)
			{
				// The size is read from a trailing "-number", e.g. "arial-24" gives 24; if the
				// last part is not an integer, size stays 0.
				String[] nameComponents = name.Split(new Char[] { '-' });
				if (nameComponents.Length > 1)
				{
					String sizeName = nameComponents[nameComponents.Length - 1];
					int val = 1;
					if (Int32.TryParse(sizeName, out val))
					{
						this.size = val;
					}
				}
			}
		}

		public CCLabel GetLabel(int fontSize)
		{
			return GetLabel(fontSize, "");
		}

		public CCLabel GetLabel(int fontSize, String defaultText)
		{
			CCLabel label = new CCLabel(defaultText, name, fontSize, this.type);
			label.IsAntialiased = true;

			// Labels are scaled from the rendered size, e.g. 36 on a 24 font gives 1.5.
			float scale = size > 0 ? fontSize / size : 1;

			if (scale != 1)
			{
				label.Scale = scale;
			}

			return label;
		}

		public void UpdateLabel(ref CCLabel label, int fontSize)
		{
			// Unlike GetLabel, the scale is always assigned, so an earlier scale on the label is
			// replaced.
			float scale = size > 0 ? fontSize / size : 1;

			label.Scale = scale;
		}
	}
}
