/*
 * Runs one play session of the card-calling game: a header with the game number and won/lost
 * counters, a back button, a deck button, a horizontal row of called cards, and one paged panel
 * per tablet id. Tapping the deck takes the next id from a shuffled list, adds a small card to the
 * row and flips a large copy out of the deck, pausing the layer's touch listeners until that large
 * card is tapped away. Confirming the won or lost dialog bumps the game number and a counter,
 * reshuffles, rebuilds the row and unchecks every tablet card. dealtCardList, blankCard,
 * shuffledCardIds and sideScrollView are replaced together, always by InitDealtCardList before
 * InitSideScrollView, because the row is built from the new list. Leaving the scene goes through a
 * yes/no confirmation, whether from the back button or from ShutdownScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using TELSALIA;
using Loteria.Dialogs;
using Loteria.Views;
using Android.App;
using Android.Content;
using Android.OS;

namespace Loteria.Scenes
{
    public class PlayScene : BaseScene
    {
        /// <summary>
        /// Root layer for the scene: GetMainLayer returns it, every widget and dialog is attached
        /// to it, and its ContentSize drives all layout sizes.
        /// </summary>
        GSPanelsLayer layer;
        GSSideScrollView sideScrollView;
        /// <summary>
        /// Index 0 always holds the invisible blankCard and each dealt card is appended after it.
        /// So Count - 1 is both the number of cards dealt so far and the index of the next id in
        /// shuffledCardIds.
        /// </summary>
        List<GSButton> dealtCardList;
        GSButton blankCard;
        GSHorizontalLayout headerLayout;
        GSLabel gameLabel;
        int gameNumber;
        GSButton wonButton;
        /// <summary>
        /// The won and lost counters live only in this scene instance and are never reset between
        /// games.
        /// </summary>
        int wonCount;
        GSLabel wonCountLabel;
        GSButton lostButton;
        int lostCount;
        GSLabel lostCountLabel;
        GSButton dealButton;
        GSButton backButton;

        /// <summary>
        /// Replaced with a fresh shuffle at the start of every game by InitDealtCardList.
        /// </summary>
        List<int> shuffledCardIds;
        List<GameTablet> tabletsList;

        /// <summary>
        /// Cached in CreateInterface so InitSideScrollView, which also runs on each new game, can
        /// place the row from the top edge.
        /// </summary>
        float layerHeight;

        public PlayScene(CCGameView gameView, List<int> idList) : base(gameView)
        {
            // Leaving a game asks first; the yesConfirmed handlers set this back to true.
            canClose = false;
            gameNumber = 1;
            // The layer is attached before CreateInterface, which sizes everything from
            // layer.ContentSize.
            layer = new GSPanelsLayer();
            AddChild(layer);
            CreateInterface(idList);
            // Makes Update run every frame, which forwards the frame time to the called-cards row.
            Schedule();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            
            AudioManager.StopMusic();

            // The banner is visible only while this scene is on screen, and CreateInterface
            // reserves its height below the tablets.
            GameController.ShowBannerAd();
            
        }



        public override void OnExit()
        {
            base.OnExit();

            GameController.HideBannerAd();
            
        }



        public override CCLayer GetMainLayer()
        {
            return layer;
        }



        public override void Update(float dt)
        {
            // Forwards to whichever row instance is current, since InitSideScrollView replaces it
            // on every new game.
            if (sideScrollView!= null)
                sideScrollView.Update(dt);
        }

        public void UpdateInterface()
        { }



        private void CreateInterface(List<int> idList)
        {
            //White background
            CCDrawNode drawNode = new CCDrawNode();
            drawNode.DrawRect(new CCRect(0, 0, layer.ContentSize.Width, layer.ContentSize.Height), new CCColor4B(1f, 1f, 1f, 1f));
            layer.AddChild(drawNode);

            float centerX = layer.ContentSize.Width / 2;
            float centerY = layer.ContentSize.Height / 2;
            float layerWidth = layer.ContentSize.Width;
            layerHeight = layer.ContentSize.Height;

            // Banner height in design-resolution units, so it can be subtracted directly from
            // layer sizes.
            float bannerHeight = GameController.GetBannerAdHeightInDesignResolution();


            string title = "Juego " + gameNumber.ToString();

            tabletsList = new List<GameTablet>();
            
            backButton = new GSButton(Layout.VERTICAL, "", "");
            GSIcon backButtonIcon = new GSIcon("UI/back-button.png") { Width = 30, Height = 30 };
            backButton.SetIcon(backButtonIcon, IconPos.TOP);
            backButton.SetPadding(5, 0, 0, 5);
            // Positions are node centres, so half the padded size puts the button flush with the
            // top-left corner.
            backButton.PositionX = backButton.WidthPadded / 2;
            backButton.PositionY = layerHeight - backButton.HeightPadded / 2;
            layer.AddChild(backButton);


            headerLayout = new GSHorizontalLayout(XAlign.LEFT);
            

            gameLabel = new GSLabel(title, 15, new GSFont("tahoma-44", true)) { Color = CCColor3B.Blue };
            gameLabel.SetPadding(5, 10, 5, 5);

            wonButton = new GSButton("UI/white_button.png", "Gane");
            wonButton.SetFontSize(13);
            wonButton.SetPadding(0, 5, 0, 0);
            wonButton.TextColor = CCColor3B.Blue;
            // Both counter buttons share the width left beside the game label, divided by 3.2. For
            // example, a 320-wide layer and a 100-wide label give (320 - 100) / 3.2 = 68.75 each.
            wonButton.SetWidth((layerWidth - gameLabel.WidthPadded)/3.2f);
            wonCountLabel = new GSLabel(wonCount.ToString(), 4, null) { Color = CCColor3B.Black };
            // The count sits in the button's local coordinates, centred at one third of its width
            // and one quarter of its height.
            wonCountLabel.PositionX = wonButton.Width / 3 - wonCountLabel.Width / 2;
            wonCountLabel.PositionY = wonButton.Height / 4 - wonCountLabel.Height / 2;
            wonButton.AddChild(wonCountLabel);

            lostButton= new GSButton("UI/white_button.png", "Perdi");
            lostButton.SetFontSize(13);
            lostButton.TextColor = CCColor3B.Blue;
            lostButton.SetWidth((layerWidth - gameLabel.WidthPadded) / 3.2f);
            lostCountLabel = new GSLabel(lostCount.ToString(), 4, null) { Color = CCColor3B.Black };
            lostCountLabel.PositionX = lostButton.Width / 3 - lostCountLabel.Width / 2;
            lostCountLabel.PositionY = lostButton.Height / 4 - lostCountLabel.Height / 2;
            lostButton.AddChild(lostCountLabel);


            dealButton = new GSButton("UI/Deck.png", "");
            

            // The game label must already be in the header here, because InitSideScrollView reads
            // headerLayout.HeightPadded to place the row.
            headerLayout.AddChild(gameLabel);

            // Order matters: the dealt list and blankCard must exist before the row is built from
            // them.
            InitDealtCardList();

            InitSideScrollView();

            // The deck spans the header and the called-cards row together, less 5 units.
            dealButton.SetHeight(sideScrollView.HeightPadded + headerLayout.HeightPadded - 5);

            dealButton.SetPadding(5, 5, 0, 0);
            dealButton.PositionY = layerHeight - dealButton.HeightPadded / 2;
            dealButton.PositionX = layerWidth - dealButton.WidthPadded / 2;

            // A single back-of-card node is reused for every deal; it is added to the layer at the
            // start of each reveal and removed during it.
            GSButton backOfCard = new GSButton("UI/Deck.png", "")
            {
                Width = layerWidth * 0.75f
            };

            dealButton.Clicked += delegate
            {
                // Once every card has been dealt (the list also holds the blank placeholder), the
                // deck does nothing.
                if (dealtCardList.Count > shuffledCardIds.Count)
                {
                    return;
                }
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.CARD_REVEAL);

                // Example: on the first deal the list holds only the blank, so Count - 1 = 0 picks
                // the first shuffled id. The guard above stops once Count exceeds the id count, so
                // the index never goes out of range.
                int id = shuffledCardIds[dealtCardList.Count - 1];

                //Side scroll view
                GSButton sideScrollCard = new GSButton("", "");
                sideScrollCard.SetBGGraphic(Cards.GetCardFrame(id));

                sideScrollCard.SetWidth(50);
                sideScrollCard.SetHeight(70);



                dealtCardList.Add(sideScrollCard);
                sideScrollView.AddCardButton(sideScrollCard);


                // Blocks other touches while the big card is shown; bigCard's close sequence
                // resumes them.
                layer.PauseListeners(true);
                //big card
                GSButton bigCard = new GSButton("", "")
                {
                    Width = layerWidth * 0.75f,
                    PositionX = centerX,
                    PositionY = centerY
                };
                bigCard.SetBGGraphic(Cards.GetBigCardFrame(id));
                // The face starts fully transparent and becomes opaque only when the back has
                // turned edge-on.
                bigCard.SetOpacity(0);

                GSIcon bigCardCloseIcon = new GSIcon("UI/close_circle_button.png")
                {
                    Height = 20,
                    Opacity = 0
                };

                bigCardCloseIcon.PositionY = bigCard.Height / 2 - bigCardCloseIcon.Height / 2;
                bigCardCloseIcon.PositionX = bigCard.Width / 2 - bigCardCloseIcon.Width / 2;
                
                bigCard.AddChild(bigCardCloseIcon);

                backOfCard.PositionX = dealButton.PositionX;
                backOfCard.PositionY = dealButton.PositionY;
                // Starts the back the same size as the deck. For example, a 60-wide deck and a
                // 240-wide back give a scale of 0.25, which the ScaleTo below then grows to 1.
                backOfCard.Scale = dealButton.Width / backOfCard.Width;

                layer.AddChild(backOfCard);
                layer.AddChild(bigCard);

                bigCard.Clicked += (e, p) =>{
                    // The card shrinks to 0.3 while it moves onto the new card, centred in the
                    // called-cards row, and it is removed once the scale finishes.
                    bigCard.RunAction(new CCMoveTo(0.4f, new CCPoint(centerX, sideScrollView.PositionY)));
                    CCSequence seq = new CCSequence(new CCScaleTo(0.4f, 0.3f), new CCCallFunc(() => {
                        layer.RemoveChild(bigCard);
                        layer.ResumeListeners(true);
                    }));
                    bigCard.RunAction(seq);
                    
                    layer.RemoveChild(backOfCard);
                };
                CCSequence revealSeq = new CCSequence(
                    new CCMoveTo(0.4f, new CCPoint(centerX, centerY)),
                    new CCCallFunc(() =>
                    {
                        // The face spins a full 360 degrees over 1.33 s while the back turns 90
                        // degrees in 1 s until it is edge-on. At that point the face is shown and
                        // the back is swapped out, so the two read as one card flipping.
                        bigCard.RunAction(new CCOrbitCamera(1.33f, 1.0f, 0, 0, 360, 0, 0));
                        CCSequence animSeq = new CCSequence(new CCOrbitCamera(1.0f, 1.0f, 0, 0, 90, 0, 0), new CCCallFunc(() => {
                            bigCard.Opacity = 255;
                            bigCardCloseIcon.Opacity = 255;
                            layer.RemoveChild(backOfCard);
                            // Turns the reused back from 90 degrees back to 0 for the next deal.
                            backOfCard.RunAction(new CCOrbitCamera(0.1f, 1.0f, 0, 90, -90, 0, 0));
                        }));
                        backOfCard.RunAction(animSeq);

                    })

                    );

                // Runs alongside revealSeq, so the back grows to full size while it moves from the
                // deck to the centre.
                backOfCard.RunAction(new CCScaleTo(0.4f, 1));    
                backOfCard.RunAction(revealSeq);
            };

            float headerHeight = headerLayout.HeightPadded;
            // Height left for the tablets after the header, one card-row height (taken from
            // blankCard) and the banner. For example, 480 - 40 - 70 - 50 = 320.
            float remainingVerticalSpace = layerHeight - headerHeight - blankCard.HeightPadded - bannerHeight;

            // With the same numbers, (50 - 70 - 40) / 2 = -30, so the panels' default offset can
            // shift down as well as up.
            float bottomPadding = (bannerHeight - blankCard.HeightPadded - headerHeight) / 2;

            layer.ShiftDefaultOffset(0, bottomPadding);

            layer.VirtualHeight = remainingVerticalSpace;

            // The target tablet width is 95% of the layer on phones or the intended design width
            // on tablets. It is then capped by the vertical space, so it never exceeds the
            // available height.
            float gridWidthPlusPadding = layerWidth * 0.95f;
            if (GameController.IsTablet)
            {
                gridWidthPlusPadding = GameController.IntendedWidth;
            }

            gridWidthPlusPadding = Math.Min(gridWidthPlusPadding, remainingVerticalSpace);
           

            // One panel per id, in list order; duplicate ids produce duplicate tablets, and an
            // empty list produces none.
            foreach (int tabletId in idList)
            {
                GameTablet tablet = new GameTablet(tabletId);
                tablet.SetPadding(10);
                tablet = ScaleTablet(tablet, remainingVerticalSpace, gridWidthPlusPadding);
                GSPanel panel = new GSPanel(layer);
                panel.AddChild(tablet);
                tabletsList.Add(tablet);
                layer.AddPanel(panel);
            }
           
            
            
            // The counter buttons are added last, so the header's final padded width is known when
            // it is placed just right of the back button.
            headerLayout.AddChild(wonButton);
            headerLayout.AddChild(lostButton);
            

            headerLayout.PositionX = backButton.WidthPadded + headerLayout.WidthPadded/ 2;
            headerLayout.PositionY = layerHeight - headerLayout.HeightPadded/2;
            layer.AddChild(headerLayout);

            layer.AddChild(dealButton);

            CreateAllListeners();

            

            // Preloads an interstitial so one is ready when the first game ends.
            GameController.LoadInterstitialAd();
        }



        /// <summary>
        /// Each dialog is built once and reused for every game; RegisterDialog is called on every
        /// show.
        /// </summary>
        private void CreateAllListeners()
        {
            #region BACK BUTTON
            if (backButton != null)
            {
                backButton.Clicked += BackButton_Clicked;
            }
            #endregion
            #region GAME WON
            if (wonButton!= null)
            {

                GSDialog gameWonDialog = new GSDialog(this, layer, 0.8f, 0, XAlign.CENTER);

                gameWonDialog.SetBackgroundOverlay(0, 0, 0, 160);

                GSThreePatch patch = new GSThreePatch(Layout.VERTICAL, "UI/toast-top.png", "UI/toast-middle.png", "UI/toast-bottom.png");

                gameWonDialog.SetDialogBackground(patch);

                //content
                gameWonDialog.SetPadding(0.05f);

                //title
                GSLabel titleLabel = new GSLabel("Felicidades", 0) { Color = CCColor3B.Blue };
                gameWonDialog.AddTitle(titleLabel);

                GSVerticalLayout contentLayout = new GSVerticalLayout(YAlign.TOP, XAlign.CENTER);
                GSButton yesButton = new GSButton("UI/blue_button.png", "Si");
                yesButton.SetPadding(5);

                GSButton noButton = new GSButton("UI/blue_button.png", "No");
                noButton.SetPadding(5);

                GSLabel messageLabel = new GSLabel("Borrar tablas?", 0) { Color = CCColor3B.Black }; ;
                messageLabel.SetVerticalPadding(10);

                GSHorizontalLayout buttonLayout = new GSHorizontalLayout(XAlign.LEFT);

                contentLayout.AddChild(messageLabel);

                buttonLayout.AddChild(noButton);
                buttonLayout.AddChild(yesButton);
                contentLayout.AddChild(buttonLayout);

                gameWonDialog.AddContent(contentLayout);

                // Starts the next game: label and counter first, then a reshuffle and a new row in
                // the required order, then the tablets are cleared. The shown ad is replaced by
                // loading the next one.
                yesButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    gameNumber++;
                    //clear game tablets
                    gameLabel.Text = "Juego " + gameNumber.ToString();
                    wonCount++;
                    wonCountLabel.Text = wonCount.ToString();
                    InitDealtCardList();
                    InitSideScrollView();
                    ClearTablets();
   
                    gameWonDialog.Dismiss();

                    GameController.ShowInterstitialAd();

                    GameController.LoadInterstitialAd();
                };

                // Declining only closes the dialog; the dealt cards and the tablet marks stay as
                // they are.
                noButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    gameWonDialog.Dismiss();
                };

                wonButton.Clicked += delegate
                {
                    // Unlike the lost button, which plays a plain click, a win plays its own
                    // sound.
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.WON);
                    RegisterDialog(gameWonDialog);
                    gameWonDialog.Show(Direction.BOTTOM, AnimEffect.ELASTIC, true, 0.5f);
                };
                
            }
            #endregion

            #region GAME LOST
            if (lostButton!= null)
            {
                GSDialog gameLostDialog = new GSDialog(this, layer, 0.8f, 0, XAlign.CENTER);

                gameLostDialog.SetBackgroundOverlay(0, 0, 0, 160);

                GSThreePatch patch = new GSThreePatch(Layout.VERTICAL, "UI/toast-top.png", "UI/toast-middle.png", "UI/toast-bottom.png");

                gameLostDialog.SetDialogBackground(patch);

                //content
                gameLostDialog.SetPadding(0.05f);


                //title
                GSLabel titleLabel = new GSLabel("Buen Intento", 0) { Color = CCColor3B.Red };
                gameLostDialog.AddTitle(titleLabel);

                GSVerticalLayout contentLayout = new GSVerticalLayout(YAlign.TOP, XAlign.CENTER);
                GSButton yesButton = new GSButton("UI/blue_button.png", "Si");
                yesButton.SetPadding(5);

                GSButton noButton = new GSButton("UI/blue_button.png", "No");
                noButton.SetPadding(5);

                GSLabel messageLabel = new GSLabel("Borrar tablas?", 0) { Color = CCColor3B.Black }; ;
                messageLabel.SetVerticalPadding(10);

                GSHorizontalLayout buttonLayout = new GSHorizontalLayout(XAlign.LEFT);

                contentLayout.AddChild(messageLabel);

                buttonLayout.AddChild(noButton);
                buttonLayout.AddChild(yesButton);
                contentLayout.AddChild(buttonLayout);

                gameLostDialog.AddContent(contentLayout);

                yesButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    gameNumber++;
                    //clear game tablets
                    gameLabel.Text = "Juego " + gameNumber.ToString();
                    lostCount++;
                    lostCountLabel.Text = lostCount.ToString();
                    InitDealtCardList();
                    InitSideScrollView();
                    ClearTablets();
                    gameLostDialog.Dismiss();

                    GameController.ShowInterstitialAd();

                    GameController.LoadInterstitialAd();
                };

                noButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    gameLostDialog.Dismiss();
                };

                lostButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    RegisterDialog(gameLostDialog);
                    gameLostDialog.Show(Direction.BOTTOM, AnimEffect.ELASTIC, true, 0.5f);
                };
            }
            #endregion

        }



        /// <summary>
        /// Each tablet is expected to have at least 16 cards, indexes 0 to 15. Every checked card
        /// has a visible border switched off first, then is toggled back to unchecked; unchecked
        /// cards are left alone.
        /// </summary>
        void ClearTablets()
        {
            foreach (GameTablet tablet in tabletsList)
            {
                for (int i = 0; i < 16; i++)
                {
                    Card card = tablet.cardList[i];
                    if (card.IsChecked)
                    {
                        if (card.borderIcon.Opacity > 0)
                        {
                            card.ToggleBorder();
                        }
                        tablet.cardList[i].Toggle();
                    }
                }
            }
        }



        /// <summary>
        /// Always builds a new list and placeholder rather than clearing the old ones, so the
        /// previous row's buttons are dropped with it.
        /// </summary>
        void InitDealtCardList()
        {
            dealtCardList = new List<GSButton>();

            blankCard = new GSButton("UI/white_background.png", "");

            blankCard.SetWidth(50);
            blankCard.SetHeight(70);
            // Invisible, but it keeps a 50 x 70 slot in the row, and its padded height is what the
            // layout uses as the row height.
            blankCard.SetOpacity(0);
            dealtCardList.Add(blankCard);

            shuffledCardIds = GameController.ShuffleCardIds();
        }



        /// <summary>
        /// Removes the previous row first, so only one row is ever on the layer.
        /// </summary>
        void InitSideScrollView()
        {
            if (sideScrollView!= null)
            {
                layer.RemoveChild(sideScrollView);
            }

            sideScrollView = new PlayedCardsScroller(layer.ContentSize.Width, dealtCardList);

           

            sideScrollView.PositionX = sideScrollView.ContentSize.Width / 2;
            // Centres the row vertically just below the header, half a card height down.
            sideScrollView.PositionY = layerHeight- headerLayout.HeightPadded - blankCard.HeightPadded/2;

            layer.AddChild(sideScrollView);
        }



        /// <summary>
        /// Fits the tablet to the grid width unless that would overflow the vertical space, in
        /// which case it fits the height instead. For example, a 300 grid with a 200 x 260 tablet
        /// gives 1.5, which makes it 390 tall; that is over 320, so the scale becomes 320 / 260 ≈
        /// 1.23. The same instance is returned.
        /// </summary>
        GameTablet ScaleTablet(GameTablet tablet, float remainingVerticalSpace, float gridAreaSize)
        {
            float scale = gridAreaSize / tablet.WidthPadded;

            if (scale * tablet.HeightPadded>remainingVerticalSpace)
            {
                tablet.Scale = remainingVerticalSpace / tablet.HeightPadded;
            }
            else
            {
                tablet.Scale = scale;
            }

            return tablet;
        }



        /// <summary>
        /// While canClose is false, this refuses to close and queues the confirmation for the next
        /// frame via ScheduleOnce with a 0 delay. Answering yes sets canClose to true, so a later
        /// call returns true.
        /// </summary>
        public override bool ShutdownScene()
        {
            if (!canClose)
            {
                this.ScheduleOnce((dt) => {
                    AreYouSureDialog d = new AreYouSureDialog(this, layer, "Esta seguro/a?");
                    d.yesConfirmed += delegate
                    {
                        canClose = true;
                        GameController.GoToPreviousScene();
                    };

                    RegisterDialog(d);
                    d.Show(Direction.BOTTOM, AnimEffect.ELASTIC, true, 0.5f);
                }, 0);


                return false;
            }
            return true;
        }



        /// <summary>
        /// Asks for the same confirmation as ShutdownScene, but shows it at once instead of on the
        /// next frame.
        /// </summary>
        void BackButton_Clicked(object sender, EventArgs e)
        {
            AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
            AreYouSureDialog d = new AreYouSureDialog(this, layer, "Esta seguro/a?");

            d.yesConfirmed += delegate
            {
                canClose = true;
                GameController.GoToPreviousScene();
            };

            RegisterDialog(d);

           
            d.Show(Direction.BOTTOM, AnimEffect.ELASTIC, true, 0.5f);
        }
    }
}
