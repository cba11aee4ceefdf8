/*
 * Adds a checkbox to the left of a Tablet's row, plus click handling over the row itself. Both
 * constructors build the same checkbox, which plays a sound on its own click. A touch on the
 * tablet counts as a click only when it both begins and ends inside the area from IsTouchInside.
 * Such a click stops the event, raises Clicked and flips the label colour between blue and black.
 */
namespace Loteria.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CocosSharp;
    using Loteria.Database;
    using global::TELSALIA;

    public class CheckBoxTablet : Tablet
    {
        public event EventHandler Clicked;

        public GSToggleButton checkBox;

        protected bool ClickBeganRegistered;

        public CheckBoxTablet(PlayTablet tablet) : base(tablet)
        {
            checkBox = new GSToggleButton("UI/checkbox.png", " ");
            checkBox.ClickResponse = GSButton.ClickReaction.TOUCHES_ENDED;

            checkBox.RegisterTapOnlyOnBeginAndEnd = true;
            checkBox.SetSecondState("UI/selected_checkbox.png", " ");
            checkBox.SetWidth(100f);
            // The checkbox sits just left of the row and top-aligned with it, positioned from the
            // tablet's centre.
            checkBox.PositionX = -rowLayout.WidthPadded / 2f - checkBox.Width / 2f;
            checkBox.PositionY = rowLayout.HeightPadded / 2f - checkBox.Height / 2f;

            checkBox.Clicked += CheckBox_Clicked;

            AddChild(checkBox, 0);

            OnSizeChanged();
        }

        public CheckBoxTablet(int id) : base (id)
        {
            checkBox = new GSToggleButton("UI/checkbox.png", " ");
            checkBox.ClickResponse = GSButton.ClickReaction.TOUCHES_ENDED;

            checkBox.RegisterTapOnlyOnBeginAndEnd = true;
            checkBox.SetSecondState("UI/selected_checkbox.png", " ");
            checkBox.SetWidth(100f);
            checkBox.PositionX = -rowLayout.WidthPadded / 2f - checkBox.Width / 2f;
            checkBox.PositionY = rowLayout.HeightPadded / 2f - checkBox.Height / 2f;

            checkBox.Clicked += CheckBox_Clicked;

            AddChild(checkBox, 0);

            OnSizeChanged();
        }

        private void CheckBox_Clicked(object sender, EventArgs e)
        {
            AudioManager.PlaySoundEffect(AudioManager.SoundEffect.SELECT_TABLET);
        }

        protected void CreateAllListeners()
        {
        }

        protected override void UpdateContentSize()
        {
            // checkBox is null until a constructor assigns it, so any earlier call sizes to the
            // row alone.
            float width = rowLayout.WidthPadded;
            float height = rowLayout.HeightPadded;

            if (checkBox != null)
            {
                // Reserves a strip as wide as the checkbox on each side of the row.
                width = rowLayout.WidthPadded + checkBox.Width * 2;
            }

            UpdateContentSize(width, height);
        }

        public void OnClicked()
        {
            if (Clicked != null)
            {
                // Clicked is raised with null event args.
                Clicked(this, null);
            }
        }

        public override void HandleTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {
            var touch = touches.First();

            if (touch != null)
            {
                var touchX = touch.Location.X;
                var touchY = touch.Location.Y;

                if (IsTouchInside(touchX, touchY))
                {
                    ClickBeganRegistered = true;
                }
            }
        }

        public override void HandleTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            var touch = touches.First();

            if (touch != null)
            {
                var touchX = touch.Location.X;
                var touchY = touch.Location.Y;

                if (IsTouchInside(touchX, touchY) && ClickBeganRegistered)
                {
                    // Stopping propagation keeps other listeners from handling this touch as well.
                    touchEvent.StopPropogation();

                    OnClicked();

                    if (loteriaLabel.Color != CCColor3B.Blue)
                    {
                        loteriaLabel.Color = CCColor3B.Blue;
                    }
                    else
                    {
                        loteriaLabel.Color = CCColor3B.Black;
                    }
                }

                // Every end clears the began flag, inside the area or not, so each click needs its
                // own began.
                ClickBeganRegistered = false;
            }
        }

        /// <summary>
        /// Checks if point is inside the admissible area of the block as determined 
        /// by the BoundingBoxTransformedToWorld, leaving out a left and right margin scaled by the checkbox width.
        /// </summary>
        protected bool IsTouchInside(float x, float y)
        {
            var bb = this.BoundingBoxTransformedToWorld;

            // Example: a 400-wide row with a 100-wide checkbox gives a ContentSize width of 600.
            // With WidthTotal also 600 the margin is 100, so only the middle 400 of the box
            // responds; all bounds are exclusive.
            var marginLeftRight = ((WidthTotal) * checkBox.Width / ContentSize.Width);
            var minY = bb.MinY;
            var maxY = bb.MaxY;
            var minX = bb.MinX + marginLeftRight;
            var maxX = bb.MaxX - marginLeftRight;

            if (y > minY && y < maxY && x > minX && x < maxX)
            {
                return true;
            }

            return false;
        }
    }
}
