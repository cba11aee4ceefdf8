/*
 * Places the elements of a GSLinearLayout in left-to-right rows that wrap at customSetWidth, and
 * centres each row on x = 0. AdjustElements makes one pass over the elements to assign positions
 * and record the grid's totals. UpdateContentSize then sizes the grid from customSetWidth, or from
 * the widest row when that width is 0.
 */
namespace Loteria.GS
{
    using System.Collections.Generic;
    using global::TELSALIA;

    public class GSGridView : GSLinearLayout
    {
        public GSGridView(float width)
        {
            SetWidth(width);
        }

        protected override void AdjustElements()
        {
            float tempPosXCorrector;
            float totalHeight = 0f;
            float xContentSize = 0;
            float maxElemHeight = 0;
            float newPosX = 0;
            float newPosY = 0;

            List<GSBlock> tempBlocks = new List<GSBlock>();

            foreach (GSBlock block in elements)
            {
                if (block.HeightTotal > maxElemHeight)
                {
                    maxElemHeight = block.HeightTotal;
                }

                // A block wraps only when its row already holds something, so a block wider than
                // customSetWidth sits alone on its own row. With customSetWidth at 0, every block
                // after the first starts a new row.
                if (newPosX > 0 && newPosX + block.WidthTotal > customSetWidth)
                {
                    // Rows grow downward. Each step is the tallest block seen so far, which
                    // already includes the block causing this wrap.
                    newPosY -= maxElemHeight;
                    totalHeight += maxElemHeight;

                    // Example: blocks 40 and 60 wide with no margins sit at 20 and 70, so newPosX
                    // is 100; subtracting 50 moves them to -30 and 20.
                    tempPosXCorrector = newPosX / 2;
                    foreach (GSBlock b in tempBlocks)
                    {
                        b.PositionX -= tempPosXCorrector;
                    }

                    newPosX = 0;
                    tempBlocks.Clear();
                }

                tempBlocks.Add(block);

                block.PositionX = newPosX + block.WidthPadded / 2 + block.marginLeft;
                block.PositionY = newPosY - block.HeightPadded / 2 + block.marginTop;

                newPosX += block.WidthTotal;

                if (newPosX > xContentSize)
                {
                    xContentSize = newPosX;
                }
            }

            tempPosXCorrector = newPosX / 2;
            foreach (GSBlock b in tempBlocks)
            {
                b.PositionX -= tempPosXCorrector;
            }

            tempBlocks.Clear();
            
            // The loop adds a height only when it wraps, so the last row's height is added here.
            // With no elements both totals stay 0.
            totalElemHeight = totalHeight + maxElemHeight;
            totalElemWidth = xContentSize;

            UpdateContentSize();
        }

        protected override void UpdateContentSize()
        {
            float width = customSetWidth;

            if (customSetWidth == 0)
            {
                width = totalElemWidth;
            }

            float height = totalElemHeight;
            UpdateContentSize(width, height);
        }
    }
}
