/*
 * Runs the "my tablets" screen, which lists the saved tablets in pages of a grid, lets the player
 * tick tablets to play, pick a stamper, and open, create or delete tablets. CreateInterface builds
 * the whole layer from the database: a header, a paged grid whose first cell is a new-tablet
 * button, a play button and the stamper radio row, and then it attaches the listeners and syncs
 * the selection with the current stamper. The layout is never patched in place. RecreateInterface
 * clears the layer and rebuilds it, both when the static ForceUpdate flag is set by the edit scene
 * and when the zoom dialog reports a deletion. Play passes the ids of the ticked tablets on to
 * PlayScene.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using TELSALIA;
using Loteria.Helpers;
using Loteria.Database;
using System.Linq;
using Loteria.Views;

namespace Loteria.Scenes
{
	public class myTabletsScene : BaseScene
    {
        // static fields
        public static bool ForceUpdate { get; set; }

		// fields
		GSPanelsLayer layer;
		/// <summary>
		/// screen1 is the first page. screen always points at the most recently added later page,
		/// which the grid loop fills.
		/// </summary>
		GSPanel screen1, screen;

        /// <summary>
        /// Radio ids 1, 2 and 3 map to coin, color dot and bean. UpdateInterface selects by the
        /// same ids.
        /// </summary>
        GSRadioButtonController stamperButtonsController;
        GSRadioButton coinButton;
        GSRadioButton colordotButton;
        GSRadioButton beanButton;

        GSButton settingsButton, muteButton, backButton, playButton;
        GSButton newTabletButton, premiumButton, reviewButton;

        protected List<PlayTablet> playTabletList;
        /// <summary>
        /// Holds one checkbox view per database tablet and is rebuilt on every CreateInterface.
        /// Play reads the ticked state from it.
        /// </summary>
        protected List<CheckBoxTablet> tabletsList;
        /// <summary>
        /// Records the tablet count at the last build. The new-tablet button checks it against the
        /// limit of 12.
        /// </summary>
        protected int tabletCount;


        Tablet chosenTabletForEdit;

        public myTabletsScene(CCGameView gameView) : base(gameView)
        {
            // The layer is attached before CreateInterface, which sizes everything from
            // layer.ContentSize.
            layer = new GSPanelsLayer();
            // The layer is attached before CreateInterface, which sizes everything from
            // layer.ContentSize.
            AddChild(layer);
            CreateInterface();
        }

        public static bool SceneDataLoaded()
        {
            // Whether this scene can be shown depends only on the card sprite sheet data, which
            // PreloadSceneData loads ahead of time.
            return Cards.SpriteSheetDataLoaded();
        }

        public static void PreloadSceneData(CCGameView gameView)
        {
            Cards.PreloadSpriteSheetData(gameView);
        }

        // basic lifecycle methods
        public override void OnEnter()
		{
            base.OnEnter();

            AudioManager.PlayMusic("nature_sketch");

            // The flag is set elsewhere, for example after a tablet is saved in the edit scene, so
            // returning here rebuilds the grid with fresh database data.
            if (ForceUpdate)
            {
                RecreateInterface();
            }
		}

		public override CCLayer GetMainLayer()
		{
			return layer;
		}

		public override void Update(float delta)
		{
            base.Update(delta);
		}

        private void RecreateInterface()
        {
            // Panels and children are both removed because CreateInterface adds panels and plain
            // children again. Skipping either step would leave duplicates. The flag is cleared
            // even when there is no layer.
            if (layer != null)
            {
                layer.RemoveAllPanels();
                layer.RemoveAllChildren();
                CreateInterface();
            }
            ForceUpdate = false;
        }

        private void UpdateInterface()
        {
            if (isPremium && premiumButton != null)
            {
                layer.RemoveChild(premiumButton);
            }

            // Switches the radio row to the stamper currently in use. A stamper value outside
            // these three cases leaves the selection unchanged.
            switch (stamper)
            {
                case Stamper.COIN:
                    if(stamperButtonsController != null)
                        stamperButtonsController.SetSelected(1);
                    break;
                case Stamper.COLORDOT:
                    if(stamperButtonsController != null)
                        stamperButtonsController.SetSelected(2);
                    break;
                case Stamper.BEAN:
                    if (stamperButtonsController != null)
                        stamperButtonsController.SetSelected(3);
                    break;
            }
        }

		private void CreateInterface()
		{
            var overlay = new CCDrawNode();
            overlay.DrawRect(new CCRect(0, 0, layer.ContentSize.Width, layer.ContentSize.Height),
                              new CCColor4B(1f, 1f, 1f, 1f));
            layer.AddChild(overlay);
            // Starts an empty list on each build so that tablets from an earlier build are not
            // counted by the play button.
            tabletsList = new List<CheckBoxTablet>();

            // create the dimensions of the screen
            float centerX = layer.ContentSize.Width / 2f;
            float centerY = layer.ContentSize.Height / 2f;
            float sceneWidth = layer.ContentSize.Width;
            float screenHeight = layer.ContentSize.Height;

            // create storage screen
            screen1 = new GSPanel(layer);
            layer.AddPanel(screen1);

            // create and position title
            GSIcon titleStrip = new GSIcon("UI/misTablasButtonImage1.png");
            titleStrip.SetPadding(10f, 0f, 0f, 0f);
            titleStrip.Width = 120f;
            titleStrip.PositionX = centerX;
            titleStrip.PositionY = screenHeight - titleStrip.HeightPadded / 2f;
            layer.AddChild(titleStrip);

            // create and position play instructions
            GSLabel topLabel = new GSLabel("Elige Tablas Para Jugar");
            topLabel.Color = CCColor3B.Blue;
            topLabel.SetPadding(10, 0, 10, 0);
            topLabel.PositionX = centerX;
            topLabel.PositionY = titleStrip.PositionY - titleStrip.HeightPadded / 2f - topLabel.HeightPadded / 2f;
            layer.AddChild(topLabel);

            // The play button is created here so its height can be counted in the footer height
            // before the grid is sized.
            playButton = new GSButton("UI/blue_button.png", "Jugar");
            playButton.SetPadding(5f, 0f, 5f, 0f);

            // Radio button to switch stampers
            stamperButtonsController = new GSRadioButtonController();

            var stamperChoiceLayout = new GSHorizontalLayout(XAlign.CENTER);

            coinButton = new GSRadioButton(id: 1, Layout.VERTICAL, "", "Moneda");
            coinButton.SetFontSize(11);
            coinButton.TextColor = CCColor3B.Black;
            GSIcon coinOffIcon = new GSIcon("UI/penny.png");
            coinOffIcon.SetWidth(35f);
            coinButton.SetIcon(coinOffIcon, IconPos.TOP);
            GSIcon coinOnIcon = new GSIcon("UI/selected_penny.png");
            coinOnIcon.SetWidth(35f);
            coinButton.SetSecondState(Layout.VERTICAL, "", "Moneda");
            coinButton.SetSecondIcon(coinOnIcon, IconPos.TOP);
            coinButton.SecondTextColor = CCColor3B.Blue;
            coinButton.SetSecondFontSize(11);
            stamperChoiceLayout.AddChild(coinButton);
            // The second argument sets the initial check, so only the radio matching the current
            // stamper starts selected.
            stamperButtonsController.AddRadio(coinButton, stamper == Stamper.COIN);

            colordotButton = new GSRadioButton(id: 2, Layout.VERTICAL, "", "Marcador");
            colordotButton.SetFontSize(11);
            colordotButton.TextColor = CCColor3B.Black;
            GSIcon colordotOffIcon = new GSIcon("UI/dot.png");
            colordotOffIcon.SetWidth(35f);
            colordotButton.SetIcon(colordotOffIcon, IconPos.TOP);
            // The middle radio gets a horizontal margin, which spaces the three options apart.
            colordotButton.SetHorizontalMargin(40f);
            GSIcon colordotOnIcon = new GSIcon("UI/selected_dot.png");
            colordotOnIcon.SetWidth(35f);
            colordotButton.SetSecondState(Layout.VERTICAL, "", "Marcador");
            colordotButton.SetSecondIcon(colordotOnIcon, IconPos.TOP);
            colordotButton.SecondTextColor = CCColor3B.Blue;
            colordotButton.SetSecondFontSize(11);
            stamperChoiceLayout.AddChild(colordotButton);
            stamperButtonsController.AddRadio(colordotButton, stamper == Stamper.COLORDOT);

            beanButton = new GSRadioButton(id: 3, Layout.VERTICAL, "", "Frijol");
            beanButton.SetFontSize(11);
            beanButton.TextColor = CCColor3B.Black;
            GSIcon beanOffIcon = new GSIcon("UI/bean.png");
            beanOffIcon.SetWidth(35f);
            beanButton.SetIcon(beanOffIcon, IconPos.TOP);
            GSIcon beanOnIcon = new GSIcon("UI/selected_bean.png");
            beanOnIcon.SetWidth(35f);
            beanButton.SetSecondState(Layout.VERTICAL, "", "Frijol");
            beanButton.SetSecondIcon(beanOnIcon, IconPos.TOP);
            beanButton.SetSecondFontSize(11);
            beanButton.SecondTextColor = CCColor3B.Blue;
            stamperChoiceLayout.AddChild(beanButton);
            stamperButtonsController.AddRadio(beanButton, stamper == Stamper.BEAN);

            stamperChoiceLayout.SetPadding(5f, 0f, 10f, 0f);

            // determine remaining vertical space
            float headerHeight = titleStrip.HeightPadded + topLabel.HeightPadded;
            float footerHeight = playButton.HeightPadded + stamperChoiceLayout.HeightPadded;
            float remainingVerticalSpace = screenHeight - headerHeight - footerHeight;
            // The default offset moves by half the difference between footer and header heights.
            // With a header of 80 and a footer of 120 it moves by 20, which centers the grid band
            // between them.
            float centeringOffset = (footerHeight - headerHeight) / 2f;
            layer.ShiftDefaultOffset(0f, centeringOffset);

            // set the virtual height for the GSPanelsLayer
            layer.VirtualHeight = remainingVerticalSpace;

            // create the grid of tablets
            float gridAreaSize = sceneWidth * 0.95f;
            if (GameController.IsTablet) gridAreaSize = GameController.IntendedWidth;
            // Uses the same sizing rule as the edit scene: 95% of the width, or the intended width
            // on tablet devices, capped by the free height.
            gridAreaSize = System.Math.Min(gridAreaSize, remainingVerticalSpace);
            Loteria.GS.GSGridView gridView = new Loteria.GS.GSGridView(gridAreaSize);

            newTabletButton = new GSButton("UI/new_tablet_button.png", "");
            // The new-tablet button takes half the grid's width and half the free height, the same
            // cell size that ScaleCheckboxTablet fits each tablet into.
            newTabletButton.SetWidth(gridAreaSize / 2f);
            newTabletButton.SetHeight(remainingVerticalSpace / 2f);
            gridView.AddChild(newTabletButton);

            playTabletList = GameController.Database.GetPlayTabletList();
            tabletCount = playTabletList.Count;
            // screen is empty; put the grid on the first screen
            if (playTabletList.Count == 0)
            {
                gridView.PositionY = gridView.HeightPadded / 2f;
                screen1.AddChild(gridView);
            }

            for (int i = 0; i < playTabletList.Count; i++)
            {
                int tabletNumber = i + 1;
                PlayTablet playTablet = playTabletList[i];
                int tabletId = playTablet.Id;
                // tabletId is a fresh local in each iteration, so each click handler opens the
                // zoom dialog for its own tablet.
                CheckBoxTablet tablet = new CheckBoxTablet(playTablet);
                tabletsList.Add(tablet);

                tablet.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    StartZoomDialog(tabletId);
                };
                tablet.SetPadding(10f, 0f, 0f, 0f);
                tablet = ScaleCheckboxTablet(tablet, remainingVerticalSpace, gridAreaSize);
                // Tablets 1 to 3 share the first grid with the new-tablet button, which fills its
                // four cells. The grid is attached once tablet 3 or the last tablet is added.
                if (tabletNumber < 4)
                {
                    gridView.AddChild(tablet);
                    // reached the end of the list or the end of a grid view
                    if (tabletNumber == 3 || tabletNumber == playTabletList.Count)
                    {
                        gridView.PositionY = gridView.HeightPadded / 2f;
                        screen1.AddChild(gridView);
                    }
                }
                else // past the first row, begin adding another screen for every 4 additional tablets
                {
                    // From tablet 4 on, every multiple of 4 starts a new grid on a new page. The
                    // grid is attached at numbers that leave remainder 3, or at the last tablet.
                    // With 12 tablets the pages hold 1–3 plus the button, then 4–7, 8–11 and 12.
                    if (tabletNumber % 4 == 0)
                    {
                        gridView = new Loteria.GS.GSGridView(gridAreaSize);

                        screen = new GSPanel(layer);
                        layer.AddPanel(screen);
                    }
                    gridView.AddChild(tablet);
                    // reached the end of a grid view
                    if (tabletNumber % 4 == 3 || tabletNumber == playTabletList.Count)
                    {
                        gridView.PositionY = gridView.HeightPadded / 2f;
                        screen.AddChild(gridView);
                    }
                }
            }
            playButton.PositionX = centerX;
            // The play button sits just below the grid band: below the label's bottom edge and the
            // whole free height.
            playButton.PositionY = topLabel.PositionY - topLabel.HeightPadded / 2f - remainingVerticalSpace - playButton.HeightPadded / 2f;
            layer.AddChild(playButton);

            stamperChoiceLayout.PositionX = centerX;
            stamperChoiceLayout.PositionY = playButton.PositionY - playButton.HeightPadded / 2f - stamperChoiceLayout.HeightPadded / 2f;
            layer.AddChild(stamperChoiceLayout);

            // top left back button
            backButton = new GSButton(Layout.VERTICAL, "", " ");
            GSIcon backButtonImage = new GSIcon("UI/back-button.png")
            {
                Width = 30f,
                Height = 30f
            };
            backButton.SetIcon(backButtonImage, IconPos.TOP);
            backButton.SetPadding(20f, 10f, 5f, 5f);
            // Positions the center at half the button's total size, which pins the back button to
            // the top-left corner.
            backButton.PositionX = backButton.WidthTotal / 2f;
            backButton.PositionY = screenHeight - backButton.HeightTotal / 2f;
            layer.AddChild(backButton);

            settingsButton = new GSButton("UI/gear.png", "");
            settingsButton.SetHeight(40f);
            settingsButton.SetPadding(5f);
            // Pins the gear to the top-right corner using its padded size.
            settingsButton.PositionX = layer.ContentSize.Width - settingsButton.WidthPadded / 2f;
            settingsButton.PositionY = layer.ContentSize.Height - settingsButton.HeightPadded / 2f;
            layer.AddChild(settingsButton);

            // Listeners come before UpdateInterface, and both run only after every control they
            // touch exists. Each rebuild attaches them to the newly created controls.
            CreateAllListeners();
            UpdateInterface();
        }

        void CreateAllListeners()
        {
            if (coinButton != null)
            {
                coinButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    // Settings changes only when the clicked radio ends up checked.
                    if (coinButton.IsChecked)
                    {
                        Settings.Stamper = Stamper.COIN;
                    }
                };
            }
            if (colordotButton != null)
            {
                colordotButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    if (colordotButton.IsChecked)
                    {
                        Settings.Stamper = Stamper.COLORDOT;
                    }
                };
            }
            if (beanButton != null)
            {
                beanButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    if (beanButton.IsChecked)
                    {
                        Settings.Stamper = Stamper.BEAN;
                    }
                };
            }
            if (settingsButton != null) {
                settingsButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    GameController.GoToScene(new SettingsScene(GameView));
                };
            }

            if (backButton != null)
            {
                backButton.Clicked += delegate
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    GameController.GoToRootScene();
                };
            }

            if (newTabletButton != null)
            {
                newTabletButton.Clicked += delegate
                {
                    // New tablets are refused once 12 exist, counted at the last build. Otherwise
                    // the edit scene opens with id 0, which it treats as a new tablet.
                    if (tabletCount >= 12)
                    {
                        AudioManager.PlaySoundEffect(AudioManager.SoundEffect.TABLET_SAVE_ERROR);
                        GSToast toast = new GSToast(this, layer, 3f, "12 es el límite de tabletas");
                        toast.Show(Direction.BOTTOM, AnimEffect.EASEOUT);
                    }
                    else
                    {
                        AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK_IMP);
                        GameController.GoToScene(new NewEditTabletScene(GameView, 0));
                    }
                };
            }

            if (playButton != null)
            {
                playButton.Clicked += delegate
                {
                    // With no tablets at all the player is prompted to create some. With tablets
                    // but none ticked, an error sound plays and a toast asks for a selection.
                    if (tabletsList.Count > 0)
                    {
                        List<int> checkedIds = new List<int>();
                        foreach (CheckBoxTablet tablet in tabletsList)
                        {
                            if (tablet.checkBox.IsChecked)
                            {
                                // These are tablet ids from the checkbox views, not list
                                // positions. PlayScene receives them in list order.
                                checkedIds.Add(tablet.Id);
                            }
                        }
                        if (checkedIds.Count > 0)
                        {
                            AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                            GameController.GoToScene(new PlayScene(GameView, checkedIds));
                        }
                        else
                        {
                            AudioManager.PlaySoundEffect(AudioManager.SoundEffect.TABLET_SAVE_ERROR);
                            GSToast toast = new GSToast(this, layer, 3f, "Selecciona Tablas");
                            toast.Show(Direction.BOTTOM, AnimEffect.EASEOUT);
                        }
                    }
                    else {
                        GSToast toast = new GSToast(this, layer, 3f, "Crear Tablas");
                        toast.Show(Direction.BOTTOM, AnimEffect.EASEOUT);
                    }
                };
            }
        }

        public void StartZoomDialog(int id)
        {
            // Each call makes a new dialog. Registering it with the scene comes before the
            // deletion handler and Show.
            var zoomTabletDialog = new Dialogs.ZoomTabletDialog(this, layer, id);
            RegisterDialog(zoomTabletDialog);
            zoomTabletDialog.TabletDeleted += delegate
            {
                // A deleted tablet changes both the page layout and tabletCount, so the whole
                // interface is rebuilt instead of one grid cell being removed.
                RecreateInterface();
            };
            zoomTabletDialog.Show(Direction.BOTTOM, AnimEffect.ELASTIC);
        }

        private CheckBoxTablet ScaleCheckboxTablet(CheckBoxTablet tablet, float remainingVerticalSpace, float gridAreaSize)
        {
            float totalAllowedWidth = gridAreaSize / 2f;
            // First scales the tablet to half the grid width, then checks whether that makes it
            // taller than half the free height.
            float defaultHorizontalScale = totalAllowedWidth / tablet.WidthTotal;
            float defaultTotalHeight = defaultHorizontalScale * tablet.HeightTotal;
            // make sure tablet is not too tall
            if (defaultTotalHeight > remainingVerticalSpace / 2f)
            {
                // When width fitting makes it too tall, the tablet is scaled to half the free
                // height instead.
                tablet.Scale = remainingVerticalSpace / 2f / tablet.HeightTotal;
            }
            else
            {
                // Multiplying by 0.9999 keeps the scaled width just under half the grid. For
                // example, with a grid of 360, a tablet 200 wide and 260 tall, and a free height
                // of 500, the scale 0.9 gives a height of 234 ≤ 250, so the final scale is
                // 0.89991.
                tablet.Scale = defaultHorizontalScale * 0.9999f;
            }

            // Returns the same instance it was given, now scaled.
            return tablet;
        }
    }
}
