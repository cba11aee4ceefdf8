/*
 * A confirmation popup that animates in, then offers a Yes choice that calls MainPage.KillApp and
 * No, close and background taps that all dismiss every popup. OnAppearing puts the texts, image
 * and buttons into a hidden starting state, and OnAppearingAnimationEnd animates them from there
 * to their final values. On dismissal, OnDisappearingAnimationBegin fades the controls and shrinks
 * the frame before the popup is removed.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loteria
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SomePopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SomePopupPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Setting -1 clears any height left by the shrink animation on an earlier dismissal,
            // so the frame sizes to its content again.
            this.FrameContainer.HeightRequest = -1;
            this.CloseImage.Rotation = 30;
            this.CloseImage.Scale = 0.3;
            this.CloseImage.Opacity = 0;
            this.YesButton.Scale = 0.3;
            this.YesButton.Opacity = 0;
            this.NoButton.Scale = 0.3;
            this.NoButton.Opacity = 0;

            // Both texts start 10 units left and invisible, so the spring translation to 0 slides
            // them in.
            this.QuitText.TranslationX = this.RogueText.TranslationX = -10;
            this.QuitText.Opacity = this.RogueText.Opacity = 0;
        }

        protected override async Task OnAppearingAnimationEnd()
        {
            uint translateLength = 400;

            await Task.WhenAll(
                this.RogueText.TranslateTo(0, 0, translateLength, Easing.SpringOut),
                this.RogueText.FadeTo(1, 250),
                new Func<Task>(async () =>
                {
                    // QuitText starts 200 ms after RogueText, so this group ends after about 600
                    // ms (200 ms delay plus the 400 ms slide).
                    await Task.Delay(200);
                    await Task.WhenAll(
                        this.QuitText.TranslateTo(0, 0, translateLength, Easing.SpringOut),
                        this.QuitText.FadeTo(1, 250)
                    );
                })()
            );

            // The close image and buttons appear only after both texts have finished.
            await Task.WhenAll(
                this.CloseImage.FadeTo(1, 250),
                this.CloseImage.ScaleTo(1, 250, Easing.SpringOut),
                this.CloseImage.RotateTo(0, 250),
                this.YesButton.ScaleTo(1, 250),
                this.YesButton.FadeTo(1, 250),
                this.NoButton.ScaleTo(1, 250),
                this.NoButton.FadeTo(1, 250)
            );
        }

        protected override async Task OnDisappearingAnimationBegin()
        {
            // Animate's finished callback cannot be awaited, so this source lets the method wait
            // until the callback has run.
            TaskCompletionSource<bool> taskSource = new TaskCompletionSource<bool>();
            var currentHeight = this.FrameContainer.Height;

            await Task.WhenAll(
                this.QuitText.FadeTo(0, 250),
                this.YesButton.FadeTo(0, 250),
                this.NoButton.FadeTo(0, 250)
            );

            // HeightRequest is stepped every 16 ms over 250 ms, for example from a measured 400
            // down to 170.
            this.FrameContainer.Animate("HideAnimation", d => {
                this.FrameContainer.HeightRequest = d;
            },
                currentHeight, 170, 16, 250, Easing.Linear, async (d, b) =>
                {
                    // Adds a 300 ms pause after the shrink before the disappearing step is allowed
                    // to finish.
                    await Task.Delay(300);
                    taskSource.TrySetResult(true);
                }
            );

            await taskSource.Task;
        }

        /*Event handlers*/
        private void OnYes(object sender, EventArgs e)
        {
            MainPage.KillApp();
        }

        private void OnNo(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /*Invoke when background is clicked*/
        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();

            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        public async void CloseAllPopup()
        {
            // Clears the main page's dialog flag before the popups are popped.
            MainPage.CurrentPage.setDialogFlagClosed();
            await Navigation.PopAllPopupAsync();
        }
    }
}
