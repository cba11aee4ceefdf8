/*
 * Describes a label font and creates CocosSharp labels from it. A sprite font name ending in a
 * number after a dash is taken as baked at that size, and labels are scaled to reach the requested
 * size.
 */
using CocosSharp;

namespace TELSALIA
{
    public class GameFont
    {
        string name {get; set;}
        CCLabelFormat type {get; set;}
        float size {get; set;}
        float scale {get; set;}

        public GameFont(string name, int size, bool isSpriteFont)
        {
            this.name = name;
            // Sizes of zero or below become 1.
            this.size = size > 0 ? size : 1;
            this.scale = 1.0f;
            this.type = isSpriteFont ? CCLabelFormat.SpriteFont : CCLabelFormat.SystemFont;

            if (isSpriteFont == true)
            {
                var nameComponents = name.Split('-');
                if (nameComponents.Length > 1)
                {
                    var lastComponent = nameComponents[nameComponents.Length - 1];
                    int spriteFontSize = 1;
                    if (int.TryParse(lastComponent, out spriteFontSize))
                    {
                        // Only the part after the last dash counts: "tahoma-44" requested at 22
                        // gives 22 / 44 = 0.5. No dash, or a non-numeric suffix, keeps the scale
                        // at 1.
                        scale = this.size / (float)spriteFontSize;
                    }
                }
            }
        }

        public CCLabel getLabel()
        {
            return getLabel("");
        }

        public CCLabel getLabel(string defaultText)
        {
            var label = new CCLabel(defaultText, name, this.size, this.type);
            label.IsAntialiased = true;

            if (scale != 1.0f)
            {
                label.Scale = scale;
            }

            return label;
        }
    }
}
