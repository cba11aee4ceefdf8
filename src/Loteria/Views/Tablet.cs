/*
 * Displays one board as a block of cards in four rows of four. The block has a background image, a
 * label on the left of the header, a label with the board number on the right, and a banner image
 * between them. A board is built either from a PlayTablet record passed in or from an id. Id 0
 * gives sixteen add-card placeholders, and any other id is looked up through
 * GameController.Database. Save writes the current card list back through the same database,
 * refilling the held record when there is one. Touch handlers are registered but empty, so
 * subclasses can override them.
 */
using CocosSharp;
using TELSALIA;
using Loteria.Database;
using System.Collections.Generic;
namespace Loteria.Views
{
	public class Tablet : GSBlock
	{
		/// <summary>
		/// Board number shown in the header label; Save also passes it to any new PlayTablet
		/// record.
		/// </summary>
		public int Id { get; set; }

		protected GSVerticalLayout rowLayout;
		protected GSHorizontalLayout row1, row2, row3, row4;
		protected GSLabel loteriaLabel, tablaNumberLabel;
		protected GSIcon ixnotorBanner;
		/// <summary>
		/// Cards in display order. Index i lands in row i / 4, with every index from 12 up going to
		/// row4, and Save hands this list to the record.
		/// </summary>
		public List<Card> cardList;
		/// <summary>
		/// Backing record. It is null for a new board (id 0) or when the database lookup finds
		/// nothing, and in that case Save creates one.
		/// </summary>
		protected PlayTablet playTablet;
		protected GSIcon background;


        /// <summary>
        /// Builds the view from a record that is already loaded, so no database read happens here.
        /// </summary>
        public Tablet(PlayTablet playTablet)
        {
			background = new GSIcon("UI/background_home.png");
			this.Id = playTablet.Id;
			// Kept so that Save updates this record instead of building a new one.
			this.playTablet = playTablet;
			this.rowLayout = new GSVerticalLayout(YAlign.CENTER, XAlign.CENTER);
			this.row1 = new GSHorizontalLayout(XAlign.CENTER);
			this.row2 = new GSHorizontalLayout(XAlign.CENTER);
			this.row3 = new GSHorizontalLayout(XAlign.CENTER);
			this.row4 = new GSHorizontalLayout(XAlign.CENTER);
			this.loteriaLabel = new GSLabel("Loteria")
			{
				Color = CCColor3B.Black
			};
			this.loteriaLabel.SetPadding(15, 0f, 5, 20);
			this.tablaNumberLabel = new GSLabel("Tabla " + Id)
			{
				Color = CCColor3B.Black
			};
			this.tablaNumberLabel.SetPadding(15, 20, 5, 0);
			ixnotorBanner = new GSIcon("UI/ixnotor_banner.png");
			this.ixnotorBanner.SetHeight(loteriaLabel.Height);
			this.ixnotorBanner.SetPadding(15f, 0f, 10f, 0f);

			this.cardList = new List<Card>();
            foreach (PlayTablet_PlayCard card in playTablet.CardList)
            {
                // Each card keeps its record entry and card id, and its frame graphic is chosen
                // from that id.
                Card aCard = new Card(card, card.CardId, 0, "", "") { Width = 100 };
                aCard.SetBGGraphic(Cards.GetCardFrame(card.CardId));
                this.cardList.Add(aCard);
			}

            // Rows are filled by index: 0–3 go to row1, 4–7 to row2, 8–11 to row3, and every later
            // index to row4. A list longer than 16 makes row4 longer than the others, and a
            // shorter one leaves the trailing rows short or empty.
            for (int i = 0; i < cardList.Count; i++)
            {
                if (i < 4)
                {
                    this.row1.AddChild(cardList[i]);
                }
                else if (i < 8)
                {
                    this.row2.AddChild(cardList[i]);
                }
                else if (i < 12)
                {
                    this.row3.AddChild(cardList[i]);
                }
                else
                {
                    this.row4.AddChild(cardList[i]);
                }
			}
					
			// push the rows into the main row layout
			this.rowLayout.AddChild(row1);
			this.rowLayout.AddChild(row2);
			this.rowLayout.AddChild(row3);
			this.rowLayout.AddChild(row4);
			// The first padding value reserves space as tall as the header label, so the labels
			// fit above the cards; the other three sides get 15.
			this.rowLayout.SetPadding(loteriaLabel.HeightTotal, 15f, 15f, 15f);
            // This is half the difference between the reserved header space and the 15 on the
            // opposite side. For example, a header height of 55 gives (55 - 15) / 2 = 20. The
            // rows, labels and banner all move down by 20, so the padded block stays balanced
            // around the origin.
            var offset = (loteriaLabel.HeightTotal - 15) / 2;
            this.rowLayout.PositionY = -offset;

			// The background covers the full padded row block and is added at z order 0 before the
			// rows, so it draws behind them.
			background.Width = rowLayout.WidthTotal;
			background.Height = rowLayout.HeightTotal;
			AddChild(background, 0);
			this.AddChild(rowLayout);
			this.OnSizeChanged();
			// Both labels share one header line, one flush with the left edge of the card area and
			// one flush with its right edge. Their positions come from rowLayout's size after all
			// rows are added.
			this.loteriaLabel.PositionX = -this.rowLayout.Width / 2 + this.loteriaLabel.WidthTotal / 2;
			this.loteriaLabel.PositionY = this.rowLayout.Height / 2 + this.loteriaLabel.HeightTotal / 2 - offset;
			this.AddChild(loteriaLabel);
			this.tablaNumberLabel.PositionX = this.rowLayout.Width / 2 - this.tablaNumberLabel.WidthTotal / 2;
			this.tablaNumberLabel.PositionY = this.rowLayout.Height / 2 + this.tablaNumberLabel.HeightTotal / 2 - offset;
			this.AddChild(tablaNumberLabel);
			// The banner keeps its default X of 0, so it sits centred between the two labels.
			this.ixnotorBanner.PositionY = this.rowLayout.Height / 2 + this.ixnotorBanner.HeightTotal / 2 - offset;
			this.AddChild(ixnotorBanner);

			// Touches are routed to the virtual handlers below, which do nothing in this class.
			var touchListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesBegan = HandleTouchesBegan,
                OnTouchesEnded = HandleTouchesEnded
            };

            AddEventListener(touchListener);

        }
        /// <summary>
        /// Builds the view from an id; the record is fetched from the database only for non-zero
        /// ids.
        /// </summary>
        public Tablet(int id)
        {
            background = new GSIcon("UI/background_home.png");
            this.Id = id;
			this.rowLayout = new GSVerticalLayout(YAlign.CENTER, XAlign.CENTER);
			this.row1 = new GSHorizontalLayout(XAlign.CENTER);
			this.row2 = new GSHorizontalLayout(XAlign.CENTER);
			this.row3 = new GSHorizontalLayout(XAlign.CENTER);
			this.row4 = new GSHorizontalLayout(XAlign.CENTER);
			this.loteriaLabel = new GSLabel("Loteria")
			{
				Color = CCColor3B.Black
			};
			this.loteriaLabel.SetPadding(15, 0f, 5, 20);
			this.tablaNumberLabel = new GSLabel("Tabla " + id)
			{
				Color = CCColor3B.Black
			};
			this.tablaNumberLabel.SetPadding(15, 20, 5, 0);
			ixnotorBanner = new GSIcon("UI/ixnotor_banner.png");
			this.ixnotorBanner.SetHeight(loteriaLabel.Height);
			this.ixnotorBanner.SetPadding(15f, 0f, 10f, 0f);

			this.cardList = new List<Card>();
			// Id 0 means a new board: sixteen placeholder cards showing the add-card image,
			// numbered 0 to 15 through the third argument. No record is loaded, so playTablet
			// stays null and Save later creates one.
			if(id == 0){
				for(int j = 0; j<16;j++) {
					Card aCard = new Card(null, 0, j, "UI/add_card_button.png", "") { Width = 100 };
					this.cardList.Add(aCard);
				}
			} else { 
				this.playTablet = GameController.Database.GetPlayTablet(id);
				// A missing record leaves the card list empty. All four rows are then empty, and
				// the board shows only its background and header.
				if(playTablet != null) {
					foreach (PlayTablet_PlayCard card in playTablet.CardList)
					{
						Card aCard = new Card(card, card.CardId, 0, "", "") { Width = 100 };
						aCard.SetBGGraphic(Cards.GetCardFrame(card.CardId));
						this.cardList.Add(aCard);
					}
				}
			}
            for (int i =  0; i < cardList.Count; i++)
            {
                if (i < 4)
                {
                    this.row1.AddChild(cardList[i]);
                }
                else if (i < 8)
                {
                    this.row2.AddChild(cardList[i]);
                }
                else if (i < 12)
                {
                    this.row3.AddChild(cardList[i]);
                }
                else
                {
                    this.row4.AddChild(cardList[i]);
                }
			}
					
			// push the rows into the main row layout
			this.rowLayout.AddChild(row1);
			this.rowLayout.AddChild(row2);
			this.rowLayout.AddChild(row3);
			this.rowLayout.AddChild(row4);
			this.rowLayout.SetPadding(loteriaLabel.HeightTotal, 15f, 15f, 15f);
            var offset = (loteriaLabel.HeightTotal - 15) / 2;
            this.rowLayout.PositionY = -offset;

			background.Width = rowLayout.WidthTotal;
			background.Height = rowLayout.HeightTotal;
			AddChild(background, 0);
			this.AddChild(rowLayout);
			this.OnSizeChanged();
			this.loteriaLabel.PositionX = -this.rowLayout.Width / 2 + this.loteriaLabel.WidthTotal / 2;
			this.loteriaLabel.PositionY = this.rowLayout.Height / 2 + this.loteriaLabel.HeightTotal / 2 - offset;
			this.AddChild(loteriaLabel);
			this.tablaNumberLabel.PositionX = this.rowLayout.Width / 2 - this.tablaNumberLabel.WidthTotal / 2;
			this.tablaNumberLabel.PositionY = this.rowLayout.Height / 2 + this.tablaNumberLabel.HeightTotal / 2 - offset;
			this.AddChild(tablaNumberLabel);
			this.ixnotorBanner.PositionY = this.rowLayout.Height / 2 + this.ixnotorBanner.HeightTotal / 2 - offset;
			this.AddChild(ixnotorBanner);

			var touchListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesBegan = HandleTouchesBegan,
                OnTouchesEnded = HandleTouchesEnded
            };

            AddEventListener(touchListener);

        }

        /// <summary>
        /// Applies the same opacity to the background, rows, labels and banner, so the whole board
        /// fades as one.
        /// </summary>
        public override void SetOpacity(byte val)
        {
			base.SetOpacity(val);
            background.SetOpacity(val);
            rowLayout.SetOpacity(val);
            loteriaLabel.SetOpacity(val);
            tablaNumberLabel.SetOpacity(val);
            ixnotorBanner.SetOpacity(val);
        }

        /// <summary>
        /// When a record is held, it is refilled in place with LoadCards; otherwise a new one is
        /// built from Id and cardList. The result is then passed to SavePlayTablet, so the stored
        /// cards follow the current order of cardList.
        /// </summary>
        public void Save()
        {
            if (playTablet == null)
            {
                playTablet = new PlayTablet(Id, cardList);
            }
            else
            {
                playTablet.LoadCards(cardList);
            }
            GameController.Database.SavePlayTablet(playTablet);
        }

        public Tablet getTablet() {
            return this;
        }
        /// <summary>
        /// The content size is the row layout's padded size, which includes the header space, so
        /// the labels and banner fall inside the block's bounds.
        /// </summary>
        protected override void UpdateContentSize()
        {
            float width = rowLayout.WidthPadded;
            float height = rowLayout.HeightPadded;
            UpdateContentSize(width, height);
        }

        /// <summary>
        /// Empty hook for subclasses; both constructors register it as the touch-began callback.
        /// </summary>
        public virtual void HandleTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {

        }

        /// <summary>
        /// Empty hook for subclasses; both constructors register it as the touch-ended callback.
        /// </summary>
        public virtual void HandleTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {

        }

        public void updateTabletView(int index) {
            row1.Remove(0);
            row1.AddChild(cardList[0]);
        }

        protected int GetTouchedCard(float x, float y)
        {
            return -1;
        }
    }
}
