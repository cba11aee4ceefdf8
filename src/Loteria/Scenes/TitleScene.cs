/*
 * Builds the title menu on a single full-size layer: a white background, then a centered column of
 * three image buttons, a sound switch and a smaller review button, and finally the click handlers.
 * Each handler plays the click sound and leaves navigation to GameController. The boards button
 * goes through a loading screen and loads the card data only if it is not loaded yet. The sound
 * switch is set from AudioManager's mute state when it is built, and its clicks write the new
 * state back.
 */
using System;
using CocosSharp;
using TELSALIA;

namespace Loteria.Scenes
{
    /// <summary>
    /// Root scene. It leads to the boards list, info and settings, and holds the sound switch and
    /// the review link.
    /// </summary>
    public class TitleScene : BaseScene
    {
        /// <summary>
        /// This is the scene's only direct child, and every widget is added under it.
        /// </summary>
        private CCLayer layer;
        private GSButton myTabletsButton, infoButton, settingsButton, reviewButton;
        private GSToggleButton soundSwitch;

        public TitleScene(CCGameView gameView) : base(gameView)
        {
            // The layer must be attached before CreateInterface, which sizes everything from
            // layer.ContentSize.
            layer = new CCLayer();
            AddChild(layer);

            CreateInterface();
        }

        public override CCLayer GetMainLayer() { return layer; }

        private void CreateInterface()
        {
            CCDrawNode backg = new CCDrawNode();
            // CCColor4B with float arguments takes components from 0 to 1, so (1, 1, 1, 1) is
            // opaque white over the whole layer.
            backg.DrawRect(new CCRect(0f, 0f, layer.ContentSize.Width, layer.ContentSize.Height), new CCColor4B(1f, 1f, 1f, 1f));
            layer.AddChild(backg);

            // All three main buttons are 60 percent of the layer width, which is 648 on a
            // 1080-wide layer. The review button gets 60 percent of that, 388.8.
            float buttonWidth = layer.ContentSize.Width * 0.6f;

            myTabletsButton = new GSButton("UI/misTablasButtonImage1.png", "");
            myTabletsButton.SetWidth(buttonWidth);
            myTabletsButton.SetPadding(10f);

            infoButton = new GSButton("UI/informacionButtonImage1.png", "");
            infoButton.SetWidth(buttonWidth);
            infoButton.SetPadding(10f);

            settingsButton = new GSButton("UI/settingsButtonImage.png", "");
            settingsButton.SetWidth(buttonWidth);
            settingsButton.SetPadding(10f);

            // Checked means muted: the first state shows the "yes" switch.
            soundSwitch = new GSToggleButton(Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Sonido");
            soundSwitch.SetFontSize(20);
            soundSwitch.TextColor = CCColor3B.Blue;
            GSIcon yesImage = new GSIcon("UI/yesSwitch.png") { Height = 30 };
            yesImage.SetPadding(10f);
            soundSwitch.SetIcon(yesImage, IconPos.RIGHT);
            // The second state repeats the label, font, size and color, so a toggle swaps only the
            // icon.
            soundSwitch.SetSecondState(Layout.HORIZONTAL, "", new GSFont("tahoma-44", true), "Sonido");
            GSIcon noImage = new GSIcon("UI/noSwitch.png") { Height = 30 };
            noImage.SetPadding(10f);
            soundSwitch.SecondTextColor = CCColor3B.Blue;
            soundSwitch.SetSecondIcon(noImage, IconPos.RIGHT);
            soundSwitch.SetSecondFontSize(20);
            soundSwitch.SetPadding(10f);

            reviewButton = new GSButton("UI/white_button.png", "Calificanos");
            reviewButton.SetFontSize(16);
            reviewButton.TextColor = CCColor3B.Blue;
            reviewButton.SetWidth(buttonWidth * 0.6f);
            reviewButton.SetPadding(10f);

            GSVerticalLayout menuLayout = new GSVerticalLayout(YAlign.TOP, XAlign.CENTER);
            menuLayout.AddChild(myTabletsButton);
            menuLayout.AddChild(infoButton);
            menuLayout.AddChild(settingsButton);
            menuLayout.AddChild(soundSwitch);
            menuLayout.AddChild(reviewButton);
            menuLayout.PositionX = layer.ContentSize.Width / 2;
            menuLayout.PositionY = layer.ContentSize.Height / 2;
            layer.AddChild(menuLayout);

            // The switch is flipped only when audio is muted and the switch is not already
            // checked. This runs before CreateAllListeners, so no click handler reacts to this
            // flip.
            if (AudioManager.IsMuted() && !soundSwitch.IsChecked)
                soundSwitch.Toggle();

            CreateAllListeners();
        }

        private void CreateAllListeners()
        {
            myTabletsButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                // UseLoadingScreen passes in endCallback, which this code calls once the data is
                // ready.
                UseLoadingScreen((endCallback) =>
                {
                    // Scheduled on the next tick, so "Loading..." is up while the card data loads.
                    ScheduleOnce((dt) =>
                    {
                        // The data is loaded only on the first visit. The check is a static call
                        // on the scene class, so later visits reuse the loaded data.
                        if (!myTabletsScene.SceneDataLoaded())
                            myTabletsScene.PreloadSceneData(GameView);
                        // endCallback runs before the scene switch, so the loading screen is
                        // finished before the boards scene is entered.
                        endCallback();
                        GameController.GoToScene(new myTabletsScene(GameView));
                    }, 0f);
                });
            };

            infoButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                // Info and settings change scene at once, with no loading screen.
                GameController.GoToScene(new InfoScene(GameView));
            };

            settingsButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                GameController.GoToScene(new SettingsScene(GameView));
            };

            soundSwitch.Clicked += delegate
            {
                // The switch's checked state is passed as the muted flag, following the
                // checked-means-muted rule. Mute is set before the click sound is requested.
                AudioManager.SetMuteStatus(soundSwitch.IsChecked);
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
            };

            reviewButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                GameController.ReviewGame();
            };
        }
    }
}
