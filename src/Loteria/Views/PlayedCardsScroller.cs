/*
 * Side scroller over the given buttons, placed in a centred GSHorizontalLayout and started at one
 * end of its range. Offsets come from the first item's padded width. Example: five items 100 wide
 * in content 500 wide give defaultScrollOffset -200 and maxScrollOffset -400; scrollOffset starts
 * at -400 while content.PositionX is -200.
 */
namespace Loteria.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using global::TELSALIA;

    using CocosSharp;

    /// <summary>
    /// Horizontal side scroller for the played cards. All items contained in the list are assumed to be native GSButtons.
    /// </summary>
    public class PlayedCardsScroller : GSSideScrollView
    {
        public PlayedCardsScroller(float width, List<GSButton> items)
        {
            content = new GSHorizontalLayout(XAlign.CENTER);

            // With no items, itemWidth keeps whatever value it already had.
            if (items.Count > 0)
            {
                foreach (var e in items)
                {
                    content.AddChild(e);
                }

                itemWidth = items.First().WidthPadded;
            }

            AddChild(content);

            ContentSize = new CCSize(width, content.HeightTotal);

            cardItems = items;

            defaultScrollOffset = -(content.WidthTotal - itemWidth) / 2;
            maxScrollOffset = defaultScrollOffset * 2;
            scrollOffset = maxScrollOffset;

            content.PositionX = defaultScrollOffset;

            lastTouches = new List<KeyValuePair<float, float>>();

            InitTouchHandler();

            ApplyItemAffectBasedOnPosition();
        }
    }
}
