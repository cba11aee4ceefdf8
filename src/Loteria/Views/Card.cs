/*
 * A tablet card as a toggle button backed by a PlayTablet_PlayCard, with a border icon drawn above
 * it that other views show or hide. CardId reads and writes through to that record, and the border
 * only switches between opacity 0 and 255.
 */
namespace Loteria.Views
{
    using Loteria.Database;
    using global::TELSALIA;

    public class Card : GSToggleButton
    {
        public GSIcon borderIcon;

        private bool hasBorderIcon;

        public PlayTablet_PlayCard playCard;

        public string backgroundFileName { get; set; }

        public int CardId { get {  return playCard.CardId;  } set { playCard.CardId = value;  } }

        public Card(PlayTablet_PlayCard playCard, int id, int pos, string bgGraphicName = "", string textLabel = "")
            : base("", "")
        {
            backgroundFileName = bgGraphicName;

            Init(global::TELSALIA.Layout.HORIZONTAL, bgGraphicName, null, textLabel);

            if (playCard == null)
            {
                // Without a record, one is created from id and pos, with 0 for its first two
                // arguments.
                playCard = new PlayTablet_PlayCard(0, 0, id, pos);
            }

            this.playCard = playCard;

            // The local is handed to SetBorderIcon, which stores it in the field and hides it.
            var borderIcon = new GSIcon("UI/selected_cell_icon.png");
            borderIcon.Width = 100f;

            SetBorderIcon(borderIcon);
        }

        public PlayTablet_PlayCard GetPlayCard()
        {
            return playCard;
        }

        /// <summary>
        /// Sets the border icon of the card.
        /// </summary>
        public void SetBorderIcon(GSIcon icon)
        {
            // Any previous border is removed with cleanup before the new one is added at z-order
            // 1.
            if (hasBorderIcon)
            {
                RemoveChild(borderIcon, true);
            }

            AddChild(icon, 1);
            borderIcon = icon;
            hasBorderIcon = true;

            borderIcon.Opacity = 0;

            OnSizeChanged();
        }

        public void SetBorder(bool putBorder)
        {
            if (borderIcon != null)
            {
                if (putBorder)
                {
                    borderIcon.Opacity = 255;
                }
                else
                {
                    borderIcon.Opacity = 0;
                }
            }
        }

        public void ToggleBorder()
        {
            if (borderIcon != null)
            {
                // Any nonzero opacity counts as shown, so the toggle hides it.
                if (borderIcon.Opacity == 0)
                {
                    borderIcon.Opacity = 255;
                }
                else
                {
                    borderIcon.Opacity = 0;
                }
            }
        }
    }
}
