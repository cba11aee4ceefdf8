/*
 * Editing tablet in which clicking an unchecked card shows its border and stores its cardList
 * index in selectedCell. Before that, DeselectCell toggles the previous selection's border.
 * selectedCell is -1 until a card is picked.
 */
using System;

namespace Loteria.Views
{
    public class EditTablet : Tablet
    {
        public int selectedCell = -1;

        public EditTablet(int id) : base(id)
        {
            foreach (var card in cardList)
            {
                card.Clicked += (sender, e) =>
                {
                    if (!card.IsChecked)
                    {
                        DeselectCell();

                        selectedCell = cardList.IndexOf(card);

                        card.ToggleBorder();
                    }
                };
            }
        }

        public void UpdateTablet()
        {
        }

        public void DeselectCell()
        {
            if (selectedCell > -1)
            {
                cardList[selectedCell].ToggleBorder();
            }
        }
    }
}
