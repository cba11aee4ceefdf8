using System;
using System.Collections.Generic;

using CocosSharp;

namespace TELSALIA
{
    /// <summary>
    /// Represents a GSBlock that organizes child elements in a linear manner (either is a column, or on a line, etc.)
    /// Is a base class. Do not use directly
    /// </summary>
	public abstract class GSLinearLayout : GSBlock
	{
        /// <summary>
        /// The list of elements that this linear layout manages
        /// </summary>
		protected List<GSBlock> elements;

        /// <summary>
        /// The sum of all width of all of the child elements
        /// </summary>
		protected float totalElemWidth;

        /// <summary>
        /// The sum of all height of all of the child elements
        /// </summary>
		protected float totalElemHeight;

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSLinearLayout"/> class
        /// </summary>
		public GSLinearLayout ()
		{
            // This list sets the layout order, separately from the z-order in the node tree.
            elements = new List <GSBlock> ();
		}

        /// <summary>
        /// Adds a GSBlock child to the linear layout
        /// </summary>
        /// <param name="elem">Element.</param>
        public void AddChild (GSBlock elem)
        {
            elements.Add (elem);
            // Every managed element is added at z-order 0, so only its place in the list decides
            // where it is laid out.
            base.AddChild (elem, 0);

            AdjustElements ();
        }

        /// <summary>
        /// Adds the child at a given index
        /// </summary>
        /// <param name="elem">Element.</param>
        /// <param name="index">Index.</param>
        public void AddChild (GSBlock elem, int index)
        {
            // An index past the end appends.
            elements.Insert (Math.Min (index, elements.Count), elem);
            base.AddChild (elem, 0);

            AdjustElements ();
        }

        /// <summary>
        /// Removes the child block
        /// </summary>
        /// <param name="elem">Element.</param>
        public bool RemoveChild (GSBlock elem)
        {
            // The result is false if elem was not managed, but node removal and re-layout still
            // run.
            bool result = elements.Remove (elem);
            base.RemoveChild (elem, true);

            AdjustElements ();

            return result;
        }

        /// <summary>
        /// Removes the child at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void Remove (int index)
        {
            // For an index past the end, ElementAt returns null. A negative index throws from the
            // list indexer.
            RemoveChild (ElementAt (index));
        }

        /// <summary>
        /// Adds a plain node child without registering it as a managed element
        /// </summary>
        /// <param name="child">Child.</param>
        /// <param name="zOrder">Z order.</param>
        private void AddChild (CCNode child, int zOrder = 0)
        {
            base.AddChild (child, zOrder);
        }

        /// <summary>
        /// Removes a plain node child without touching the managed elements
        /// </summary>
        /// <param name="child">Child.</param>
        /// <param name="cleanup">If set to <c>true</c> cleanup.</param>
        private void RemoveChild (CCNode child, bool cleanup = true)
        {
            base.RemoveChild (child, cleanup);
        }

        /// <summary>
        /// Removes all child elements
        /// </summary>
        new public void RemoveAllChildren (bool cleanup = true)
        {
            // The list is emptied before the nodes are removed, so AdjustElements runs on an empty
            // layout.
            elements.Clear ();

            base.RemoveAllChildren (cleanup);

            AdjustElements ();
        }

        /// <summary>
        /// Returns a child element at a gigven index
        /// </summary>
        /// <returns>The at.</returns>
        /// <param name="index">Index.</param>
		public GSBlock ElementAt (int index)
		{
            if (index < elements.Count)
            {
                return elements [index];
            }

            return null;
        }

        /// <summary>
        /// Sets opacity of all child elements
        /// </summary>
        /// <param name="val">Value.</param>
        public override void SetOpacity (byte val)
        {
            base.SetOpacity (val);

            // The field is assigned in the constructor body, so it can still be null if this runs
            // earlier.
            if (elements != null)
            {
                foreach (GSBlock b in elements)
                {
                    b.Opacity = val;
                }
            }
        }

        /// <summary>
        /// Callback to the event invoked when any of the child elements were resized
        /// </summary>
        protected override void OnSizeChanged()
        {
            // Children are repositioned first, so the base size handling sees the new arrangement.
            AdjustElements ();

            base.OnSizeChanged();
        }

        /// <summary>
        /// Moves all child elements in their correct position
        /// </summary>
        protected abstract void AdjustElements ();

	}
}
