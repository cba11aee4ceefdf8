/*
 * Builds the settings screen and writes each choice straight to Settings as the user clicks.
 * CreateInterface lays the controls out top to bottom, each placed from the one above, sets their
 * starting state from Settings, and then calls CreateAllListeners to attach the click handlers. A
 * show-win switch governs three win-rule checkboxes (line, four corners, centre): they are on the
 * layer only while showing wins is enabled, and turning it off unchecks and removes them.
 * Non-premium users also get an ads button that opens a PremiumDialog, and the back button returns
 * to the previous scene.
 */
using System;
using CocosSharp;
using TELSALIA;
using Loteria.Dialogs;
using Loteria.Helpers;
using Loteria.Interfaces;

namespace Loteria.Scenes
{
    class SettingsScene : BaseScene
    {
        private CCLayer layer;
        private GSButton backButton;
        /// <summary>
        /// The rule boxes are kept as fields even while off the layer so the switch handler can add
        /// them back.
        /// </summary>
        private GSToggleButton lineCheckBox;
        private GSToggleButton cornersCheckBox;
        private GSToggleButton positoCheckBox;
		private GSToggleButton showWinSwitch;
		private GSButton noAdsSwitch;

        public SettingsScene(CCGameView gameView) : base(gameView)
        {
            layer = new CCLayer();
            // CreateInterface sizes and places everything from this layer's ContentSize.
            AddChild(layer);

            CreateInterface();
            // The page view is tracked each time the scene is constructed.
            Logger.Track_App_Page("Settings");
        }

        public override CCLayer GetMainLayer() { return layer; }

        private void CreateInterface()
        {
            CCDrawNode backg = new CCDrawNode();
            // A white rectangle over the whole layer is the background; it is added first so the
            // later controls draw on top of it.
            backg.DrawRect(new CCRect(0f, 0f, layer.ContentSize.Width, layer.ContentSize.Height), new CCColor4B(1f, 1f, 1f, 1f));
            layer.AddChild(backg);

            float centerWidth = layer.ContentSize.Width / 2;
            float height = layer.ContentSize.Height;

            GSIcon title = new GSIcon("UI/settingsButtonImage.png");
            title.SetPadding(10f, 0f, 0f, 0f);
            title.Width = 120;
            title.PositionX = centerWidth;
            // Half the padded height down from the top edge puts the title flush with the top.
            title.PositionY = height - title.HeightPadded / 2;
            layer.AddChild(title);

            backButton = new GSButton(Layout.VERTICAL, "", "");
            GSIcon icon = new GSIcon("UI/back-button.png")
            {
                Width = 30,
                Height = 30
            };
            backButton.SetIcon(icon, IconPos.TOP);
            backButton.SetPadding(20f, 10f, 5f, 5f);
            // Centred on half its padded width and height, the back button sits in the top-left
            // corner.
            backButton.PositionX = backButton.WidthPadded / 2;
            backButton.PositionY = height - backButton.HeightPadded / 2;
            layer.AddChild(backButton);

			// Both states of the switch carry the same text and colour and differ only in the
			// icon: the yes image in the first state, the no image in the second.
			showWinSwitch = new GSToggleButton(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Marcar cuando gane?");
			showWinSwitch.SetFontSize(20);
			showWinSwitch.TextColor = CCColor3B.Blue;
			GSIcon yesImage = new GSIcon("UI/yesSwitch.png") { Height = 30 };
			yesImage.SetPadding(10f);
			showWinSwitch.SetIcon(yesImage, IconPos.RIGHT);
			showWinSwitch.SetSecondState(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Marcar cuando gane?");
			GSIcon noImage = new GSIcon("UI/noSwitch.png") { Height = 30 };
			noImage.SetPadding(10f);
			showWinSwitch.SecondTextColor = CCColor3B.Blue;
			showWinSwitch.SetSecondIcon(noImage, IconPos.RIGHT);
			showWinSwitch.SetSecondFontSize(20);
			showWinSwitch.SetPadding(10f);
			showWinSwitch.PositionX = showWinSwitch.WidthPadded / 2;
			// Each control below sits 10 points under the one above: its centre is the previous
			// centre minus half of each padded height minus 10, so a title centred at 500 with
			// padded height 60 and a switch of padded height 40 gives 500 - 30 - 20 - 10 = 440.
			showWinSwitch.PositionY = title.PositionY - title.HeightPadded / 2 - showWinSwitch.HeightPadded / 2 - 10;
			layer.AddChild(showWinSwitch);

			// The checked (second) state shows the no image and means ShowWin is off, so the
			// switch is toggled only when Settings has showing wins disabled.
			if (!Settings.ShowWin && !showWinSwitch.IsChecked)
				showWinSwitch.Toggle();

			lineCheckBox = new GSToggleButton(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro cartas en linea.");
			lineCheckBox.SetFontSize(16);
			lineCheckBox.TextColor = CCColor3B.Gray;
			GSIcon unselectedBox = new GSIcon("UI/checkbox.png") { Height = 30 };
			unselectedBox.SetPadding(10f);
			lineCheckBox.SetIcon(unselectedBox, IconPos.LEFT);
			lineCheckBox.SetSecondState(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro cartas en linea.");
			lineCheckBox.SetSecondFontSize(16);
			lineCheckBox.SecondTextColor = CCColor3B.Black;
			GSIcon selectedBox = new GSIcon("UI/selected_checkbox.png") { Height = 30 };
			selectedBox.SetPadding(10f);
			lineCheckBox.SetSecondIcon(selectedBox, IconPos.LEFT);
			// The rule boxes are indented 20 points from the left edge.
			lineCheckBox.PositionX = lineCheckBox.WidthPadded / 2 + 20;
			lineCheckBox.PositionY = showWinSwitch.PositionY - showWinSwitch.HeightPadded / 2 - lineCheckBox.HeightPadded / 2 - 10;
			// Positions are worked out even when the box is not added, so the boxes below keep
			// fixed places; the box is added and set from Settings only while showing wins is on.
			if (!showWinSwitch.IsChecked)
            {
                layer.AddChild(lineCheckBox);
                if (Settings.LineWin && !lineCheckBox.IsChecked)
                    lineCheckBox.Toggle();
            }

            cornersCheckBox = new GSToggleButton(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro esquinas.");
            cornersCheckBox.SetFontSize(16);
            cornersCheckBox.TextColor = CCColor3B.Gray;
            unselectedBox = new GSIcon("UI/checkbox.png") { Height = 30 };
            unselectedBox.SetPadding(10f);
            cornersCheckBox.SetIcon(unselectedBox, IconPos.LEFT);
            cornersCheckBox.SetSecondState(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro esquinas.");
            cornersCheckBox.SetSecondFontSize(16);
            cornersCheckBox.SecondTextColor = CCColor3B.Black;
            selectedBox = new GSIcon("UI/selected_checkbox.png") { Height = 30 };
            selectedBox.SetPadding(10f);
            cornersCheckBox.SetSecondIcon(selectedBox, IconPos.LEFT);
            cornersCheckBox.PositionX = cornersCheckBox.WidthPadded / 2 + 20;
            cornersCheckBox.PositionY = lineCheckBox.PositionY - lineCheckBox.HeightPadded / 2 - cornersCheckBox.HeightPadded / 2 - 10;
			if (!showWinSwitch.IsChecked)
            {
                layer.AddChild(cornersCheckBox);
                if (Settings.FourCornersWin && !cornersCheckBox.IsChecked)
                    cornersCheckBox.Toggle();
            }

            positoCheckBox = new GSToggleButton(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro cartas del centro (Posito).");
            positoCheckBox.SetFontSize(16);
            positoCheckBox.TextColor = CCColor3B.Gray;
            unselectedBox = new GSIcon("UI/checkbox.png") { Height = 30 };
            unselectedBox.SetPadding(10f);
            positoCheckBox.SetIcon(unselectedBox, IconPos.LEFT);
            positoCheckBox.SetSecondState(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Cuatro cartas del centro (Posito).");
            positoCheckBox.SetSecondFontSize(16);
            positoCheckBox.SecondTextColor = CCColor3B.Black;
            selectedBox = new GSIcon("UI/selected_checkbox.png") { Height = 30 };
            selectedBox.SetPadding(10f);
            positoCheckBox.SetSecondIcon(selectedBox, IconPos.LEFT);
            positoCheckBox.PositionX = positoCheckBox.WidthPadded / 2 + 20;
            positoCheckBox.PositionY = cornersCheckBox.PositionY - cornersCheckBox.HeightPadded / 2 - positoCheckBox.HeightPadded / 2 - 10;
			if (!showWinSwitch.IsChecked)
            {
                layer.AddChild(positoCheckBox);
                if (Settings.PositoWin && !positoCheckBox.IsChecked)
                    positoCheckBox.Toggle();
            }

			// Premium users get no ads button, leaving noAdsSwitch null, which CreateAllListeners
			// checks before attaching a handler.
			if (!Settings.Premium)
			{
				noAdsSwitch = new GSButton(TELSALIA.Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Incluir Anuncios?");
				noAdsSwitch.TextColor = CCColor3B.Blue;
				GSIcon noSwitchImage = new GSIcon("UI/yesSwitch.png") { Height = 30 };
				noSwitchImage.SetPadding(10f);
				noAdsSwitch.SetIcon(noSwitchImage, IconPos.RIGHT);
				noAdsSwitch.SetPadding(10f);
				noAdsSwitch.PositionX = noAdsSwitch.WidthPadded / 2;
				// Placed under the centre box whether or not that box is on the layer.
				noAdsSwitch.PositionY = positoCheckBox.PositionY - positoCheckBox.HeightPadded / 2 - noAdsSwitch.HeightPadded / 2 - 10;
				layer.AddChild(noAdsSwitch);
			}

			CreateAllListeners();
        }

        private void CreateAllListeners()
        {
			if (showWinSwitch != null)
			{
				showWinSwitch.Clicked += delegate (object b, EventArgs d)
				{
					// The handler reads IsChecked as the state after the click: checked means
					// showing wins was just turned off.
					if (showWinSwitch.IsChecked)
					{
						Settings.ShowWin = false;
						// This branch unchecks and removes all three boxes but writes only ShowWin
						// itself, leaving the LineWin, FourCornersWin and PositoWin values as they
						// were.
						if (lineCheckBox.IsChecked)
							lineCheckBox.Toggle();
						if(cornersCheckBox.IsChecked)
							cornersCheckBox.Toggle();
						if (positoCheckBox.IsChecked)
							positoCheckBox.Toggle();

						layer.RemoveChild(lineCheckBox, true);
						layer.RemoveChild(cornersCheckBox, true);
						layer.RemoveChild(positoCheckBox, true);
					}
					else
					{
						Settings.ShowWin = true;
						// Turning showing wins back on re-adds the boxes and switches all three
						// rules on, whatever they were set to before.
						layer.AddChild(lineCheckBox);
						layer.AddChild(cornersCheckBox);
						layer.AddChild(positoCheckBox);
						if (!lineCheckBox.IsChecked)
							lineCheckBox.Toggle();
						if (!cornersCheckBox.IsChecked)
							cornersCheckBox.Toggle();
						if (!positoCheckBox.IsChecked)
							positoCheckBox.Toggle();
						Settings.LineWin = true;
						Settings.FourCornersWin = true;
						Settings.PositoWin = true;
					}
				};

				// Each box mirrors its checked state into its own Settings flag.
				lineCheckBox.Clicked += delegate (object b, EventArgs d)
				{
					if (lineCheckBox.IsChecked)
					{
						Settings.LineWin = true;
						return;
					}
					Settings.LineWin = false;
				};
                cornersCheckBox.Clicked += delegate (object b, EventArgs d)
                {
                    if (cornersCheckBox.IsChecked)
                    {
                        Settings.FourCornersWin = true;
                        return;
                    }
                    Settings.FourCornersWin = false;
                };
                positoCheckBox.Clicked += delegate (object b, EventArgs d)
                {
                    if (positoCheckBox.IsChecked)
                    {
                        Settings.PositoWin = true;
                        return;
                    }
                    Settings.PositoWin = false;
                };
            }

			if (noAdsSwitch != null)
			{
				noAdsSwitch.Clicked += delegate (object b, EventArgs d)
				{
					Logger.Track_App_Event(GAEventCategory.IAPEvents, "Settings Ads Switch");
					// A new dialog is created on each click and shown over this scene's layer.
					PremiumDialog pd = new PremiumDialog(this, layer);
					pd.Show(Direction.BOTTOM, AnimEffect.ELASTIC);
				};
			}

            if (backButton != null)
            {
                backButton.Clicked += delegate (object b, EventArgs d)
                {
                    // The click sound plays before the scene changes.
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    GameController.GoToPreviousScene();
                };
            }
                
        }
    }
}
