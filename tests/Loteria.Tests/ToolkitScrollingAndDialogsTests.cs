// Tests of the toolkit's swipes, scrolling strips, dialog backgrounds and column alignment.
using System.Collections.Generic;
using System.Threading;
using CocosSharp;
using Loteria.Scenes;
using TELSALIA;
using Xunit;

namespace Loteria.Tests
{
    public class ToolkitScrollingAndDialogsTests
    {
        [Fact]
        public void ShortTouchesOnTheBoardsListDoNotAddUpToASwipe()
        {
            using (RunningApp app = RunningApp.Start())
            {
                for (int i = 0; i < 8; i++)
                {
                    // Eight saved boards give the list several panels to drag.
                    RunningApp.SaveBoard();
                }
                app.Tap("sprite UI/misTablasButtonImage1.png");
                // The panels list is taken from the private "layer" field of the boards scene; its
                // first panel's position is the baseline for the drag.
                List<GSPanel> panels = app.Field<List<GSPanel>>(app.Field<GSPanelsLayer>(app.Scene, "layer"), "panels");
                float rest = panels[0].PositionX, y = panels[0].PositionY;

                // Two touches of 4 px each, below the 10 px threshold, then a touch that moves 3 px.
                app.Host.Drag(380, y, 376, y);
                app.Host.Drag(380, y, 376, y);
                // This third touch moves 3 px and is held across frames, so the panel is checked
                // both during the touch and after release.
                app.GameView.TouchDown(380, y);
                app.Host.Frame();
                app.GameView.TouchMove(377, y);
                app.Host.Frame();
                Assert.Equal(rest, panels[0].PositionX);
                app.GameView.TouchUp(377, y);
                app.Host.Run(1);
                Assert.Equal(rest, panels[0].PositionX);
                // The scene must still be the boards list after the touches.
                Assert.IsType<myTabletsScene>(app.Scene);
            }
        }

        [Fact]
        public void AQuickSwipeOnTheEditorsCardPickerFlings()
        {
            using (RunningApp app = RunningApp.Start())
            {
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("sprite UI/new_tablet_button.png");
                // The picker and its inner strip are read from private fields; the strip's
                // PositionX is what scrolls.
                GSSideScrollView picker = app.Field<GSSideScrollView>(app.Scene, "sideScrollView");
                GSHorizontalLayout content = app.Field<GSHorizontalLayout>(picker, "content");
                float y = picker.PositionY, x = 100;

                // A 10 px move starts the drag, then eight moves of 15 px, 25 ms apart.
                app.GameView.TouchDown(x, y);
                app.Host.Frame();
                // The loop runs nine times. The first move is 10 px and the next eight are 15 px
                // each, so x goes from 100 to 230, at about 15 px per 25 ms, or 600 px per second.
                for (int i = 0; i <= 8; i++)
                {
                    x += i == 0 ? 10 : 15;
                    app.GameView.TouchMove(x, y);
                    app.Host.Frame();
                    Thread.Sleep(25);
                }
                app.GameView.TouchUp(x, y);
                app.Host.Frame();
                // The strip's position is taken on the frame of release, so the check below counts
                // only the motion that happens after the finger is lifted.
                float released = content.PositionX;
                app.Host.Run(2);
                // Without a fling the strip only settles on the nearest card, at most half a card away.
                Assert.True(content.PositionX - released > 50, "moved " + (content.PositionX - released));
            }
        }

        [Fact]
        public void ASmallDragOnTheDealtCardsSettlesBackWhereItWas()
        {
            using (RunningApp app = RunningApp.Start())
            {
                // One saved board is checked and played, and the deck is tapped before the close
                // button, so the strip holds dealt cards when it is dragged.
                RunningApp.SaveBoard();
                app.Tap("sprite UI/misTablasButtonImage1.png");
                app.Tap("sprite UI/checkbox.png");
                app.Tap("label \"Jugar\"");
                Assert.IsType<PlayScene>(app.Scene);
                app.Tap("sprite UI/Deck.png");
                app.Host.Run(1);
                app.Tap("sprite UI/close_circle_button.png");

                GSSideScrollView strip = app.Field<GSSideScrollView>(app.Scene, "sideScrollView");
                GSHorizontalLayout content = app.Field<GSHorizontalLayout>(strip, "content");
                float before = content.PositionX, y = strip.PositionY;
                // A 10 px drag is expected to leave the strip exactly where it was before, with no
                // offset left over.
                app.Host.Drag(150, y, 160, y);
                Assert.Equal(before, content.PositionX);
            }
        }

        [Fact]
        public void ADialogWithASolidBackgroundAndNoOverlayShowsItsBackground()
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSDialog dialog = new GSDialog(app.Scene, app.Scene.GetMainLayer());
                // The four ones are the background's components; no overlay is set, and the dialog
                // is sized at 200 by 100.
                dialog.SetDialogBackground(1, 1, 1, 1);
                dialog.SetWidth(200);
                dialog.SetHeight(100);
                // Show must return true, and after the host runs, the screen dump must list a rect
                // of exactly that size.
                Assert.True(dialog.Show(Direction.NONE));
                app.Host.Run(1);
                Assert.Contains("rect at (192,341) size 200x100", app.Screen);
            }
        }

        /// <summary>
        /// The side value gives the sign of the aligned edge: -1 for left and 1 for right.
        /// </summary>
        [Theory]
        [InlineData(XAlign.LEFT, -1)]
        [InlineData(XAlign.RIGHT, 1)]
        public void AColumnKeepsItsElementsOnTheAlignedEdgeAsElementsAreAdded(XAlign align, int side)
        {
            using (RunningApp app = RunningApp.Start())
            {
                GSVerticalLayout column = new GSVerticalLayout(YAlign.TOP, align);
                GSBlock[] blocks = { new GSBlock(), new GSBlock(), new GSBlock() };
                for (int i = 0; i < blocks.Length; i++)
                {
                    // The widths are 100, 50 and 25. With left alignment, the 25-wide block sits
                    // at -37.5, so its left edge is at -37.5 - 12.5 = -50, the same as the widest
                    // block's edge.
                    blocks[i].SetWidth(100 >> i);
                    blocks[i].SetHeight(10);
                    column.AddChild(blocks[i]);
                }
                // Each element's outer edge is on the widest one's, 50 from the column's centre.
                Assert.All(blocks, b => Assert.Equal(side * 50, b.PositionX + side * b.WidthTotal / 2));
            }
        }
    }
}
