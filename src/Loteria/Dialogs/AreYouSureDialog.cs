/*
 * A modal yes/no box. The constructor builds a dimming overlay, a three-part background, the
 * question label and a button row, then wires the two buttons. Callers subscribe to yesConfirmed
 * to act on the answer. A No answer only closes the box, so it plays no click sound and raises no
 * event.
 */
using System;
using CocosSharp;
using TELSALIA;

namespace Loteria.Dialogs
{
    /// <summary>
    /// Yes/no question. "Si" dismisses, then raises yesConfirmed; "No" only dismisses.
    /// </summary>
    class AreYouSureDialog : GSDialog
    {
        public event EventHandler yesConfirmed;

        public AreYouSureDialog(CCScene scene, CCLayer layer, string question) : base(scene, layer, 0.8f, 0, XAlign.CENTER)
        {
            // Black at alpha 160 of 255 dims the scene behind the dialog by about 63 percent.
            SetBackgroundOverlay(0, 0, 0, 160);
            SetDialogBackground(new GSThreePatch(Layout.VERTICAL, "UI/toast-top.png", "UI/toast-middle.png", "UI/toast-bottom.png"));
            SetPadding(0.05f);

            GSVerticalLayout contentLayout = new GSVerticalLayout(YAlign.TOP, XAlign.CENTER);
            GSLabel questionLabel = new GSLabel(question, 0) { Color = CCColor3B.Black };
            questionLabel.SetVerticalPadding(10);
            GSButton yesButton = new GSButton("UI/blue_button.png", "Si");
            yesButton.SetPadding(5);
            GSButton noButton = new GSButton("UI/blue_button.png", "No");
            noButton.SetPadding(5);

            // The row is left-aligned and No is added first, so No sits to the left of Si.
            GSHorizontalLayout buttonLayout = new GSHorizontalLayout(XAlign.LEFT);
            buttonLayout.AddChild(noButton);
            buttonLayout.AddChild(yesButton);
            contentLayout.AddChild(questionLabel);
            contentLayout.AddChild(buttonLayout);
            AddContent(contentLayout);

            yesButton.Clicked += delegate
            {
                AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                // Dismissed first, so a handler that goes back finds no open dialog to close.
                Dismiss();
                // The call is null-conditional, so with no subscriber Si just closes the dialog.
                yesConfirmed?.Invoke(this, EventArgs.Empty);
            };
            noButton.Clicked += delegate
            {
                Dismiss();
            };
        }
    }
}
