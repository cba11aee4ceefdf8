/*
 * Builds the screen for filling a tablet with cards, either a new one (id 0) or an existing one
 * loaded by id. The constructor attaches the layer, creates the EditTablet, and then
 * CreateInterface stacks three bands from top to bottom: a scrolling strip of 54 card buttons, the
 * tablet scaled into the space left over, and a footer of erase, autofill and save buttons beside
 * a back button. The shared state is the tablet's selectedCell and each cell's CardId. Picking a
 * card writes into the selected cell, and cardPickerList entries are disabled for every card
 * placed and re-enabled when that card is replaced or erased. Saving needs every cell filled, and
 * it flags the tablets list scene to rebuild before going back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CocosSharp;
using TELSALIA;
using Loteria.Helpers;
using Loteria.Database;

namespace Loteria.Scenes
{
    public class NewEditTabletScene : BaseScene
    {
        // fields specific to this scene
        CCLayer layer;
        /// <summary>
        /// Its Update is driven from this scene's Update, which the constructor's Schedule() call
        /// keeps running each frame.
        /// </summary>
        GSSideScrollView sideScrollView;
        GSHorizontalLayout cardPickerLayout;
        GSButton cardPickerCard;
        GSHorizontalLayout footerLayout;
        GSButton backButton, eraseButton, autofillButton, saveButton;
        Views.EditTablet myTablet;
        /// <summary>
        /// Picker buttons in card order, so the button for card id n sits at index n - 1; every
        /// enable and disable in this scene relies on that mapping.
        /// </summary>
        List<GSButton> cardPickerList;

        public NewEditTabletScene(CCGameView gameView, int id) : base(gameView)
        {
            // The layer is attached before CreateInterface, which sizes everything from
            // layer.ContentSize.
            layer = new CCLayer();
            AddChild(layer);
            // The id is passed through to the tablet view. Later checks treat Id 0 as a tablet
            // that has not been saved yet.
            myTablet = new Views.EditTablet(id);
            CreateInterface(myTablet);
            Schedule();
        }

        // basic lifecycle methods
        public override void OnEnter()
        {
            base.OnEnter();
        }
        public override CCLayer GetMainLayer()
        {
            return layer;
        }
        public override void Update(float dt)
        {
            // Guards the frames that may arrive before CreateInterface has built the scroll view.
            if (sideScrollView != null)
            {
                sideScrollView.Update(dt);
            }
        }

        // other methods
        void CreateInterface(Views.EditTablet tablet)
        {
            var overlay = new CCDrawNode();
            overlay.DrawRect(new CCRect(0, 0, layer.ContentSize.Width, layer.ContentSize.Height),
                              new CCColor4B(1f, 1f, 1f, 1f));
            layer.AddChild(overlay);

            // create the dimensions of the screen
            float centerX = layer.ContentSize.Width / 2f;
            float centerY = layer.ContentSize.Height / 2f;
            float sceneWidth = layer.ContentSize.Width;
            float screenHeight = layer.ContentSize.Height;

            #region Card Selection Carousel Creation
            cardPickerLayout = new GSHorizontalLayout(XAlign.LEFT);
            cardPickerList = new List<GSButton>();
            // Card ids run from 1 to 54, giving 54 picker buttons.
            for (int i = 1; i < 55; i++)
            {
                cardPickerCard = new GSButton("", "");
                cardPickerCard.SetBGGraphic(Cards.GetCardFrame(i));
                cardPickerCard.ClickResponse = GSButton.ClickReaction.TOUCHES_ENDED;
                cardPickerCard.SetTapResponse(GSButton.TapResponses.BOUNCE, false);
                cardPickerCard.SetWidth(50);
                cardPickerCard.SetHeight(70);
                // A C# for loop shares one variable across iterations, so each handler needs its
                // own copy. Without it, every button would see the final value 55 and index past
                // the list.
                int cardId = i;
                cardPickerCard.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    // selectedCell is -1 when no cell is selected, and then a tap on a picker card
                    // does nothing.
                    int cell = tablet.selectedCell;
                    if (cell > -1)
                    {
                        // The card being replaced goes back into the picker before the new one is
                        // taken. If the same card is picked again, it is enabled and then
                        // disabled, so it stays disabled.
                        if (tablet.cardList[cell].CardId > 0)
                        {
                            int id = tablet.cardList[cell].CardId;
                            cardPickerList[id-1].Disabled = false;
                        }
                        tablet.cardList[cell].SetBGGraphic(Cards.GetCardFrame(cardId));
                        tablet.cardList[cell].CardId = cardId;
                        cardPickerList[cardId-1].Disabled = true;
                    }
                };
                cardPickerList.Add(cardPickerCard);
                cardPickerLayout.AddChild(cardPickerCard);
            }
            // An existing tablet starts out with its cards already placed, so those cards are
            // marked used in the picker. This relies on every cell of a saved tablet holding an id
            // from 1 to 54.
            if(tablet.Id > 0)
            {
                foreach(Views.Card c in tablet.cardList)
                {
                    cardPickerList[c.CardId-1].Disabled = true;
                }
            }
            cardPickerLayout.SetPadding(10f);
            // The strip is built from the button list and not from cardPickerLayout. The layout's
            // padded height still decides the strip's height and vertical position.
            sideScrollView = new GSSideScrollView(layer.ContentSize.Width, cardPickerList);
            // Setting the center to half the strip's width lines its left edge up with the
            // screen's left edge.
            sideScrollView.PositionX = sideScrollView.ContentSize.Width / 2f;
            sideScrollView.PositionY = screenHeight - cardPickerLayout.HeightPadded / 2f;
            layer.AddChild(sideScrollView);
            #endregion

            #region Footer Layout Creation
            footerLayout = new GSHorizontalLayout(XAlign.CENTER);

            // back button
            backButton = new GSButton(Layout.VERTICAL, "", " ");
            GSIcon backButtonImage = new GSIcon("UI/back-button.png")
            {
                Width = 30f,
                Height = 30f
            };
            backButton.SetIcon(backButtonImage, IconPos.TOP);
            backButton.SetPadding(0f, 10f, 5f, 5f);
            // Places the back button at the bottom-left corner, on the same row as the footer.
            backButton.PositionX = 12f;
            backButton.PositionY = 0f;

            // erase button
            eraseButton = new GSButton("UI/white_button.png", "Borrar Todo");
            eraseButton.SetFontSize(12);
            eraseButton.TextColor = CCColor3B.Blue;
            // Each of the three footer buttons gets the width left after the 30-pt back icon,
            // divided by 3.5. For a 380-wide scene that is (380 - 30) / 3.5 = 100 each, which
            // leaves room for margins.
            eraseButton.Width = (sceneWidth - backButtonImage.Width)/3.5f;

            // autofill button
            autofillButton = new GSButton("UI/white_button", "Auto Llenar");
            autofillButton.SetFontSize(12);
            autofillButton.TextColor = CCColor3B.Blue;
            autofillButton.Width = (sceneWidth - backButtonImage.Width) / 3.5f;
            autofillButton.SetMargin(0, 10, 0, 10);

            // save button
            saveButton = new GSButton("UI/white_button", "Guardar");
            saveButton.SetFontSize(12);
            saveButton.TextColor = CCColor3B.Blue;
            saveButton.Width = (sceneWidth - backButtonImage.Width) / 3.5f;

            footerLayout.AddChild(eraseButton);
            footerLayout.AddChild(autofillButton);
            footerLayout.AddChild(saveButton);
            footerLayout.Width = layer.ContentSize.Width - backButtonImage.WidthPadded;
            #endregion

            #region Compute Sizes and Positions
            // determine remaining vertical space
            float cardSelectionHeight = cardPickerLayout.HeightPadded;
            float footerHeight = footerLayout.HeightPadded;
            // The tablet gets whatever height the picker strip and the footer leave between them.
            float remainingVerticalSpace = screenHeight - cardSelectionHeight - footerHeight;
            float tabletAreaSize = sceneWidth * 0.95f;
            if (GameController.IsTablet) tabletAreaSize = GameController.IntendedWidth;
            // The target size starts at 95% of the width, or the fixed intended width on tablet
            // devices, and is capped by the free height.
            tabletAreaSize = System.Math.Min(tabletAreaSize, remainingVerticalSpace);
            float defaultHorizontalScale = tabletAreaSize / tablet.Width;
            float totalHeightThisWay = defaultHorizontalScale * tablet.Height;
            // This first tries to fit by width and falls back to fitting by height. For example,
            // with a free height of 500, a target of 380 and a 200×300 tablet, the width scale is
            // 1.9, which gives 570 > 500, so the scale becomes 500 / 300 ≈ 1.67.
            if (totalHeightThisWay > remainingVerticalSpace)
            {
                tablet.Scale = remainingVerticalSpace / tablet.Height;
            }
            else
            {
                tablet.Scale = defaultHorizontalScale;
            }

            tablet.PositionX = centerX;
            // Centers the tablet vertically inside the free band under the picker strip.
            tablet.PositionY = screenHeight - cardSelectionHeight - remainingVerticalSpace / 2f;
            layer.AddChild(tablet);

            // Moves the footer right by half the back icon's width (15 for 30 pt), so it centers
            // in the space beside the back button.
            footerLayout.PositionX = centerX + backButtonImage.Width / 2f;
            footerLayout.PositionY = screenHeight - cardSelectionHeight - remainingVerticalSpace - footerLayout.HeightPadded / 2f;
            layer.AddChild(footerLayout);
            layer.AddChild(backButton);
            #endregion
            // Listeners are attached last because the handlers read the buttons and cardPickerList
            // that were built above.
            CreateAllListeners();
        }

        void CreateAllListeners()
        {
            if (autofillButton != null)
            {
                autofillButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    // Ids already on the tablet are removed from the shuffled list, so autofill
                    // never repeats a card that was placed by hand.
                    List<int> shuffledIds = GameController.ShuffleCardIds();
                    // remove any previously placed cards from the full list of numbers
                    foreach (Views.Card c in myTablet.cardList)
                    {
                        if (c.CardId > 0)
                        {
                            shuffledIds.Remove(c.CardId);
                        }
                    }
                    // if a cell is empty take the next shuffled id and use it
                    for (int i = 0; i < myTablet.cardList.Count; i++)
                    {
                        if (myTablet.cardList[i].CardId < 1)
                        {
                            // Indexing by cell position i instead of a separate counter still
                            // gives each empty cell a different id, because each one reads a
                            // different slot of the filtered list.
                            myTablet.cardList[i].SetBGGraphic(Cards.GetCardFrame(shuffledIds[i]));
                            myTablet.cardList[i].CardId = shuffledIds[i];
                            cardPickerList[myTablet.cardList[i].CardId - 1].Disabled = true;
                        }
                    }
                };
            }

            if(backButton != null)
            {
                backButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    GameController.GoToPreviousScene();
                };
            }

            if(saveButton != null)
            {
                saveButton.Clicked += delegate
                {
                    // A tablet is saved only when it is completely filled. Otherwise an error
                    // sound plays and a toast appears, and the scene stays open.
                    if (GetEmptiesCount() == 0)
                    {
                        // Id 0 means the tablet was never saved, so only the first save of a new
                        // tablet is logged as a creation.
                        if(myTablet.Id == 0)
                        {
                            Logger.Track_App_Event(Interfaces.GAEventCategory.AppEvents, "New Tablet Created");
                        }
                        AudioManager.PlaySoundEffect(AudioManager.SoundEffect.TABLET_SAVE_SUCCESS);
                        myTablet.Save();
                        // The tablets list scene reads this flag in OnEnter and rebuilds its grid,
                        // so the saved tablet appears when the player goes back.
                        myTabletsScene.ForceUpdate = true;
                        GameController.GoToPreviousScene();
                    }
                    else
                    {
                        AudioManager.PlaySoundEffect(AudioManager.SoundEffect.TABLET_SAVE_ERROR);
                        GSToast toast = new GSToast(this, layer, 3f, "Llena la carta");
                        toast.Show(Direction.BOTTOM, AnimEffect.EASEOUT);
                    }
                };
            }

            if(eraseButton != null)
            {
                eraseButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    // remove cards from tablet
                    for (int i = 0; i < myTablet.cardList.Count; i++)
                    {
                        if (myTablet.cardList[i].CardId > 0)
                        {
                            cardPickerList[myTablet.cardList[i].CardId - 1].Disabled = false;
                        }
                        myTablet.cardList[i].SetBGGraphic("UI/add_card_button.png");
                        // CardId 0 marks a cell as empty. GetEmptiesCount and autofill both treat
                        // it that way.
                        myTablet.cardList[i].CardId = 0;
                    }
                };
            }
        }

        /// <summary>
        /// Counts cells whose CardId is below 1, so zero and negative ids both count as empty. For
        /// a tablet with no cards filled in, it returns the full cell count.
        /// </summary>
        private int GetEmptiesCount()
        {
            int count = 0;
            foreach(Views.Card c in myTablet.cardList)
            {
                if(c.CardId < 1)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
