/*
 * Turns each card of the base Tablet into a playable square and highlights winning patterns as
 * cards are marked. The constructor gives every card a checked state with its card frame and a
 * stamper icon picked from Settings.Stamper. It also adds a click handler that plays a sound,
 * shows a sparkle at the stamper and, when Settings.ShowWin is on, runs CheckForWin. The pattern
 * checks read cardList as a 4×4 grid in row order (index = row × 4 + column), so they need at
 * least 16 cards.
 */
namespace Loteria.Views
{
    using System.Collections.Generic;
    using CocosSharp;
    using global::TELSALIA;
    using Loteria.Helpers;

    /// <summary>
    /// GameTablet is the white board tablet player's tablet that they use to play the game.
    /// </summary>
    public class GameTablet : Tablet
    {
        public Tablet myTablet;

        public GameTablet(int id)
            : base(id)
        {
            // Read once here, so changing the setting later leaves existing tablets' stampers
            // unchanged.
            var stamperType = Settings.Stamper;

            foreach (var card in cardList)
            {
                card.SetSecondState("", "");

                //Set the Second State's backgroundGraphic
                card.SetSecondBGGraphic(Cards.GetCardFrame(card.CardId));

                GSIcon stamper;

                if (stamperType == Stamper.COIN)
                {
                    stamper = new GSIcon("UI/penny.png");
                }
                else if (stamperType == Stamper.COLORDOT)
                {
                    stamper = new GSIcon("UI/dot.png");
                }
                else
                {
                    // Any setting other than COIN or COLORDOT uses the bean.
                    stamper = new GSIcon("UI/bean.png");
                }
                //Sets the SecondState's icon
                stamper.SetWidth(50f);
                card.SetSecondIcon(stamper, IconPos.TOP);

                card.RegisterTapOnlyOnBeginAndEnd = true;

                //Set the Button Listener
                card.Clicked += (sender, e) =>
                {
                    AudioManager.PlaySoundEffect(AudioManager.SoundEffect.PLACE_MARKER);

                    // A failure to create the particle system is swallowed, so the win check still
                    // runs after the sound.
                    try
                    {
                        var sparkle = new CCParticleSystemQuad(@"Animations/AboutSparkle.plist");
                        sparkle.PositionX = stamper.PositionX;
                        sparkle.PositionY = stamper.PositionY;
                        sparkle.AutoRemoveOnFinish = true;
                        card.AddChild(sparkle, 0);
                    }
                    catch (System.Exception)
                    {
                        
                    }

                    // ShowWin and the pattern switches are read on every click, so changes take
                    // effect immediately.
                    if (Settings.ShowWin)
                    {
                        CheckForWin();
                    }
                };
            }

            OnSizeChanged();
        }

        private void CheckForWin()
        {
            /// First, clear all borders
            foreach (var c in cardList)
            {
                c.SetBorder(false);
            }

            // Clearing first means a pattern that is no longer complete loses its highlight. A
            // card shared by two complete patterns keeps its border from either.
            if (Settings.LineWin)
            {
                CheckLines();
            }

            if (Settings.FourCornersWin)
            {
                CheckCorners();
            }

            if (Settings.PositoWin)
            {
                CheckPosito();
            }
        }

        private void ShowWinParticleEffect()
        {
            try
            {
                var sparkle = new CCParticleSystemQuad(@"Animations/SnowingAsterisks.plist");
                sparkle.PositionX = PositionX;
                sparkle.PositionY = PositionY;
                sparkle.AutoRemoveOnFinish = true;
                AddChild(sparkle, 0);
            }
            catch (System.Exception)
            {
                //Catch the CCParticleSystemQuad instantiation error
            }
        }

        /// <summary>
        /// The centre 2×2 block: indices 5, 6, 9 and 10 are rows 1–2, columns 1–2.
        /// </summary>
        private void CheckPosito()
        {
            List<Card> list = cardList;
            if (list[5].IsChecked && list[6].IsChecked && list[9].IsChecked && list[10].IsChecked)
            {
                list[5].SetBorder(true);
                list[6].SetBorder(true);
                list[9].SetBorder(true);
                list[10].SetBorder(true);

                ShowWinParticleEffect();
            }
        }

        /// <summary>
        /// Corners of the grid: 0 and 3 on the top row, 12 and 15 on the bottom row.
        /// </summary>
        private void CheckCorners()
        {
            List<Card> list = cardList;
            if (list[0].IsChecked && list[3].IsChecked && list[12].IsChecked && list[15].IsChecked)
            {
                list[0].SetBorder(true);
                list[3].SetBorder(true);
                list[12].SetBorder(true);
                list[15].SetBorder(true);

                ShowWinParticleEffect();
            }
        }

        /// <summary>
        /// Checks ten lines one by one, so a card on several complete lines triggers the effect
        /// once per line.
        /// </summary>
        private void CheckLines()
        {
            List<Card> list = cardList;
            // Rows are runs of four consecutive indices, starting at 0, 4, 8 and 12.
            if (list[0].IsChecked && list[1].IsChecked && list[2].IsChecked && list[3].IsChecked)
            {
                list[0].SetBorder(true);
                list[1].SetBorder(true);
                list[2].SetBorder(true);
                list[3].SetBorder(true);

                ShowWinParticleEffect();
            }

            if (list[4].IsChecked && list[5].IsChecked && list[6].IsChecked && list[7].IsChecked)
            {
                list[4].SetBorder(true);
                list[5].SetBorder(true);
                list[6].SetBorder(true);
                list[7].SetBorder(true);

                ShowWinParticleEffect();
            }

            if (list[8].IsChecked && list[9].IsChecked && list[10].IsChecked && list[11].IsChecked)
            {
                list[8].SetBorder(true);
                list[9].SetBorder(true);
                list[10].SetBorder(true);
                list[11].SetBorder(true);
                ShowWinParticleEffect();
            }

            if (list[12].IsChecked && list[13].IsChecked && list[14].IsChecked && list[15].IsChecked)
            {
                list[12].SetBorder(true);
                list[13].SetBorder(true);
                list[14].SetBorder(true);
                list[15].SetBorder(true);

                ShowWinParticleEffect();
            }

            // Columns step by 4, starting at 0, 1, 2 and 3.
            if (list[0].IsChecked && list[4].IsChecked && list[8].IsChecked && list[12].IsChecked)
            {
                list[0].SetBorder(true);
                list[4].SetBorder(true);
                list[8].SetBorder(true);
                list[12].SetBorder(true);

                ShowWinParticleEffect();
            }

            if (list[1].IsChecked && list[5].IsChecked && list[9].IsChecked && list[13].IsChecked)
            {
                list[1].SetBorder(true);
                list[5].SetBorder(true);
                list[9].SetBorder(true);
                list[13].SetBorder(true);

                ShowWinParticleEffect();
            }

            if (list[2].IsChecked && list[6].IsChecked && list[10].IsChecked && list[14].IsChecked)
            {
                list[2].SetBorder(true);
                list[6].SetBorder(true);
                list[10].SetBorder(true);
                list[14].SetBorder(true);

                ShowWinParticleEffect();
            }

            if (list[3].IsChecked && list[7].IsChecked && list[11].IsChecked && list[15].IsChecked)
            {
                list[3].SetBorder(true);
                list[7].SetBorder(true);
                list[11].SetBorder(true);
                list[15].SetBorder(true);

                ShowWinParticleEffect();
            }

            // Main diagonal, stepping by 5 from the top-left.
            if (list[0].IsChecked && list[5].IsChecked && list[10].IsChecked && list[15].IsChecked)
            {
                list[0].SetBorder(true);
                list[5].SetBorder(true);
                list[10].SetBorder(true);
                list[15].SetBorder(true);

                ShowWinParticleEffect();
            }

            // Anti-diagonal, stepping by 3 from the top-right, 3 to 12.
            if (list[3].IsChecked && list[6].IsChecked && list[9].IsChecked && list[12].IsChecked)
            {
                list[3].SetBorder(true);
                list[6].SetBorder(true);
                list[9].SetBorder(true);
                list[12].SetBorder(true);
                ShowWinParticleEffect();
            }
        }
    }
}
