/*
 * Shows one saved board in a modal dialog, scaled to fit above a row of edit and delete buttons,
 * with a back button in the corner. Edit closes the dialog and opens the edit scene for the same
 * id. Delete asks for confirmation, removes the board from the database, raises TabletDeleted and
 * closes.
 */
using System;
using System.Linq;
using Xamarin;
using Xamarin.Forms;
using CocosSharp;
using TELSALIA;
using Loteria.Interfaces;
using Loteria.Scenes;
using Loteria.Views;

namespace Loteria.Dialogs
{
    class ZoomTabletDialog : GSDialog
    {
        protected GSVerticalLayout dialogContent;
        protected GSButton backButton;
        protected GSButton editButton;
        protected GSButton deleteButton;

        protected Tablet myTablet;
        /// <summary>
        /// Kept so the button handlers act on the same board that the Tablet view loaded.
        /// </summary>
        private int myId;

        /// <summary>
        /// Raised with null event args after the delete call returns and before the dialog closes.
        /// </summary>
        public EventHandler TabletDeleted;

        public ZoomTabletDialog(CCScene scene, CCLayer gameLayer, int id) 
        {
            Init(scene, gameLayer, gameLayer.ContentSize.Width, gameLayer.ContentSize.Height, XAlign.CENTER);

            SetBackgroundOverlay(0, 0, 0, 160);
            SetDialogBackground(1, 1, 1, 1);
            SetPadding(.05f);

            myId = id;
            float sceneWidth = gameLayer.ContentSize.Width;
            float sceneHeight = gameLayer.ContentSize.Height;
            float showX = sceneWidth / 2.0f;
            float showY = gameLayer.ContentSize.Height / 2.0f;

			myTablet = new Tablet(id);
			GSHorizontalLayout navigation = new GSHorizontalLayout(XAlign.CENTER);
            navigation.SetWidth(Width);

            editButton = new GSButton("UI/white_button.png", "Editar");
            editButton.SetHeight(30);
            editButton.TextColor = CCColor3B.Blue;
            editButton.SetMargin(0, 5, 5, 0);
            editButton.SetPadding(5,0,5,0);
            navigation.AddChild(editButton);

            deleteButton = new GSButton("UI/white_button.png", "Borrar");
            deleteButton.SetHeight(30);
            deleteButton.TextColor = CCColor3B.Blue;
            deleteButton.SetMargin(0, 0, 5, 5);
            deleteButton.SetPadding(5, 0, 5, 0);

            backButton = new GSButton("UI/back-button.png", " ");
            backButton.Width = 35;

            navigation.AddChild(deleteButton);

            // Fit example: a 320×568 scene with a navigation row 40 high gives maxHeight 528 and
            // maxWidth min(320, 528) = 320. A board padded to 300×400 gets width scale 320/300 ≈
            // 1.07, and 1.07 × 400 ≈ 427 fits in 528, so the width scale is used. If the height
            // would overflow, the height ratio wins. On tablets the width limit starts at
            // IntendedWidth.
            float maxHeight = sceneHeight - navigation.HeightPadded;
            float maxWidth = sceneWidth;

            if (GameController.IsTablet)
            {
                maxWidth = GameController.IntendedWidth;
            }
            maxWidth = Math.Min(maxWidth, maxHeight);

            float rawWidthScale = maxWidth / myTablet.WidthPadded;
            if (rawWidthScale * myTablet.HeightPadded > maxHeight)
            {
                myTablet.Scale = maxHeight / myTablet.HeightPadded;
            }
            else
            {
                myTablet.Scale = rawWidthScale;
            }

            dialogContent = new GSVerticalLayout(YAlign.CENTER, XAlign.CENTER);

            // Placed by offsets from the dialog centre, half the dialog size out and half its own
            // size back, which puts the button in the lower-left corner.
            backButton.PositionX = -this.Width / 2.0f + (backButton.Width / 2.0f);
            backButton.PositionY = -this.Height / 2.0f + (backButton.Height / 2.0f);
            this.AddChild(backButton, 0);

            dialogContent.AddChild(myTablet);
            dialogContent.AddChild(navigation);

            // Handlers are attached only after every button exists.
            CreateAllListeners();

            AddContent(dialogContent);
        }

        private void CreateAllListeners()
        {
            if (editButton != null)
            {
                editButton.Clicked += (object b, EventArgs ev) =>
                {
					AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                    this.Dismiss();
					GameController.GoToScene(new NewEditTabletScene(GameView, myId));
                };
            }
            if (deleteButton != null)
            {
                deleteButton.Clicked += (object b, EventArgs ev) =>
                {
                    // The confirmation is registered as a subdialog of this one, and only its yes
                    // event has a handler here, so declining leaves the board in place.
                    AreYouSureDialog dlg = new AreYouSureDialog(scene, layer, "Esta seguro/a?");
                    dlg.yesConfirmed += (object sender, EventArgs e) =>
                    {
                        AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
                        GameController.Database.DeletePlayTablet(myId);
                        if (TabletDeleted != null)
                        {
                            TabletDeleted.Invoke(this, null);
                        }
                        this.Dismiss();
                    };
                    RegisterSubdialog(dlg);
                    dlg.Show(Direction.BOTTOM, AnimEffect.ELASTIC, true, 0.5f);
                };
            }

            if (this.backButton != null)
			{
				this.backButton.Clicked += (sender, e) => {
					AudioManager.PlaySoundEffect(AudioManager.SoundEffect.BUTTON_CLICK);
					this.Dismiss();
				};
			}
        }

        public override bool Dismiss()
        {
            return base.Dismiss();
        }

        /// <summary>
        /// The back button is a direct child rather than part of dialogContent, so it is given the
        /// same opacity here to fade with the dialog.
        /// </summary>
        public override void SetOpacity(byte val)
        {
            base.SetOpacity(val);
            if (this.backButton != null)
                this.backButton.Opacity = val;
        }
    }
}
