using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using CocosSharp;

namespace TELSALIA
{
    /// <summary>
    /// Represents a layer in CocosSharp that creates an illusion of panels moving left and right
    /// through swiping. GSPanelsLayer manages multiple panels of GSPanel type. Panels could contain GSBlocks or native
    /// CCNodes. GSPanelsLayer uses a small pixel threshold for gesture recognition, meaning that after your finger
    /// is moved past the threshold, GSPanelsLayer pauses the touch listeners of its panels and every time your finger is
    /// moved, GSPanelsLayer moves all panels at the same time to the needed position.
    /// </summary>
	public class GSPanelsLayer : CCLayer
	{
        #region Fields

        /// <summary>
        /// Keeps the list of all panels
        /// </summary>
        protected List<GSPanel> panels;

        /// <summary>
        /// Keeps track of current panel in the layer, based to the offset
        /// </summary>
        protected int currentPanelIndex;

        /// <summary>
        /// Keeps track of the state - animating or not
        /// </summary>
		protected bool isAnimating;

        /// <summary>
        /// Keeps track of the state - is the layer being dragged or not
        /// </summary>
		protected bool isBeingDragged;

        /// <summary>
        /// The value of the offset which was applied to the layer
        /// </summary>
		protected float inMotionOffset;

        /// <summary>
        /// Holds the collection of offset, before the swipe detect threshold is reached for
        /// layer recognition.
        /// </summary>
		protected float swipeDetectThresholdCollection;

        /// <summary>
        /// Indicates that custom offset was set for the layer
        /// </summary>
		protected bool hasCustomPanelOffset;

        /// <summary>
        /// Holds the custom offset for the layer
        /// </summary>
		protected CCPoint panelOffset;

        /// <summary>
        /// The minimum drag distance in pixels below which this layer does not start moving
        /// </summary>
        protected float swipeDetectThreshold = 10;

        /// <summary>
        /// The swipe threshold. If swipe is below this threshold, GSPanelsLayer is not moving
        /// to next panel, when touch is realsed
        /// </summary>
        protected float moveSwipeThreshold = 65;

        /// <summary>
        /// The maximum pixels amount above which this layer will not longer be able to move
        /// towards a certain direction
        /// </summary>
        protected float maxWrongfulDragAmount = 35;

        /// <summary>
        /// Indicates whether swipe is enabled or not
        /// </summary>
        protected bool isSwipeEnabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the width of the layer
        /// </summary>
        protected float OnePanelWidth
        {
            get
            {
                // A panel is as wide as the layer, and panel i rests at i times this width from
                // the offset.
                return ContentSize.Width;
            }
        }
            
        /// <summary>
        /// Gets or sets the panel offset
        /// </summary>
        /// <value>The panel offset.</value>
		protected CCPoint PanelOffset
		{
			get {
				if (!hasCustomPanelOffset) {
                    // Without a custom offset, panels sit at the layer centre. Example: a 720x1280
                    // layer gives (360, 640).
                    return new CCPoint (ContentSize.Width / 2, 
                        ContentSize.Height / 2);
				}

				return panelOffset;
			}

			set {
				// Once set, the custom offset stays in use. RemoveAllPanels does not clear it.
				panelOffset = value;
				hasCustomPanelOffset = true;
			}
		}

        /// <summary>
        /// Gets or sets virtual height of the layer, which will be taken into account when
        /// calculating the finger touches position for swipe
        /// </summary>
        public float VirtualHeight { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSPanelsLayer"/> class.
        /// </summary>
		public GSPanelsLayer ()
		{
			panels = new List<GSPanel> ();

            InitTouchHandler ();
		}

        #endregion

        #region Protected methods

        /// <summary>
        /// Initialises the touch handlers for the layer
        /// </summary>
        protected virtual void InitTouchHandler ()
		{
			// No began handler is set, so a drag is detected only from the summed move deltas.
			var touchHandler = new CCEventListenerTouchAllAtOnce ();

			touchHandler.OnTouchesMoved = OnTouchesMoved;
			touchHandler.OnTouchesEnded = OnTouchesEnded;

			AddEventListener (touchHandler, this);
		}

        /// <summary>
        /// Called when touch is moved (i.e. finger moves on the screen)
        /// </summary>
        /// <param name="touches">Touches.</param>
        /// <param name="touchEvent">Touch event.</param>
        protected virtual void OnTouchesMoved (List <CCTouch> touches, CCEvent touchEvent)
		{
            CCTouch touch = touches.FirstOrDefault ();

            // Moves that arrive during an animation are dropped and also do not count toward the
            // threshold.
            if (touch != null && !isAnimating)
            {
                if (isBeingDragged)
                {
                    ApplyMotionOffset (touch.Delta.X);
                }
                else
                {
                    float touchPositionY = touch.Location.Y;
                    float maxTouchHeigth = ContentSize.Height;
                    float minTouchHeigth = 0;

                    // With a virtual height, only touches in a band around PanelOffset.Y start a
                    // swipe. Example: offset Y 640 and VirtualHeight 400 accept Y from 440 to 840.
                    if (VirtualHeight > 0)
                    {
                        maxTouchHeigth = PanelOffset.Y + VirtualHeight / 2;
                        minTouchHeigth = PanelOffset.Y - VirtualHeight / 2;
                    }

                    if (touchPositionY >= minTouchHeigth && touchPositionY <= maxTouchHeigth)
                    {

                        // Deltas add up across moves, so back-and-forth motion cancels out. Past
                        // 10 px the whole sum is applied at once, so the panels catch up with the
                        // finger, and then the sum is reset.
                        swipeDetectThresholdCollection += touch.Delta.X;

                        if (Math.Abs (swipeDetectThresholdCollection) > swipeDetectThreshold && isSwipeEnabled)
                        {
                            isBeingDragged = true;
                            // Panel listeners are paused while dragging so controls on the panels
                            // do not react to the swipe.
                            PauseResumeChildrenListeners (true);
                            ApplyMotionOffset (swipeDetectThresholdCollection);
                            swipeDetectThresholdCollection = 0;
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Called when touch has ended (i.e. finger is taken off the surface)
        /// </summary>
        /// <param name="touches">Touches.</param>
        /// <param name="touchEvent">Touch event.</param>
        protected virtual void OnTouchesEnded (List <CCTouch> touches, CCEvent touchEvent)
		{
            CCTouch touch = touches.FirstOrDefault ();

            // A touch that never started a drag leaves no sum behind for the next one.
            swipeDetectThresholdCollection = 0;

            if (touch != null && isBeingDragged)
            {
                //the layer is not being dragged any longer
                isBeingDragged = false;
                PauseResumeChildrenListeners (false);

                // Stops the release from reaching other listeners, so the end of a drag is not
                // also handled as a tap.
                touchEvent.StopPropogation ();

                bool moveFailed = true;

                //we moved more than the threshold in any direction - move the next or previous panel
                if (Math.Abs (inMotionOffset) >= moveSwipeThreshold)
                {
                    // A negative offset means the finger moved left, which goes to the next panel.
                    // GoToPanel returns false at either end, so moveFailed stays true and the
                    // panels snap back.
                    if (inMotionOffset < 0)
                    {
                        moveFailed = !GoToPanel (currentPanelIndex + 1);
                    }
                    else
                    {
                        moveFailed = !GoToPanel (currentPanelIndex - 1);
                    }
                }

                //if the move failed, make the panels move back
                if (moveFailed)
                {
					// Snap back: every panel moves by -inMotionOffset over 0.15 s. Each panel's
					// sequence calls AnimationFinished, so the first one to finish clears
					// isAnimating.
					isAnimating = true;

					foreach (GSPanel panel in panels) 
					{
                        float newPosX = panel.PositionX - inMotionOffset;

						var sequence = new CCSequence (
							               GSActionsFactory.MoveTo (0.15f, newPosX, panel.PositionY, AnimEffect.EASEOUT),
							               new CCCallFunc (AnimationFinished)
						               );

						panel.RunAction (sequence);
					}


					// Reset so the next drag measures from the resting position.
					inMotionOffset = 0;
                } 
            }
		}
        
        /// <summary>
        /// Pauses or resumes listeners on panels
        /// </summary>
        /// <param name="pause">If set to <c>true</c> method will pause handlers.</param>
        protected void PauseResumeChildrenListeners (bool pause)
        {
			//Pause or resume touches listeners for all children panels
			foreach (GSPanel panel in panels) 
			{
                if (pause)
                {
                    panel.PauseListeners (true);
                }
                else
                {
                    panel.ResumeListeners (true);
                }
			}


        }

        /// <summary>
        /// Applies the motion offset to the layer, based on gesture
        /// </summary>
        /// <param name="offsetDelta">Offset delta.</param>
        protected virtual void ApplyMotionOffset (float offsetDelta)
		{
            //if we are already at the end and we are trying to move past the end - do nothing (just wait)
            if (inMotionOffset > 0 && currentPanelIndex == 0 && inMotionOffset >= maxWrongfulDragAmount && offsetDelta > 0)
            {
                // On the first panel, dragging right stops once the offset has reached 35 px. The
                // offset is checked before the delta is added, so it can end past 35 by one delta.
                // Example: offset 30 plus delta 20 gives 50, and later moves to the right are
                // ignored; moves back to the left are taken.
                return;
            }

            //if we are already at the end and we are trying to move past the end - do nothing (just wait)
            if (inMotionOffset < 0 && currentPanelIndex == panels.Count - 1 && inMotionOffset <= -maxWrongfulDragAmount && offsetDelta < 0)
            {
                // Same limit at the last panel for dragging left, at -35 px.
                return;
            }

            foreach (GSPanel panel in panels)
            {
                // All panels move together. inMotionOffset is the total shift since the drag
                // started.
                panel.PositionX += offsetDelta;
            }

			inMotionOffset += offsetDelta; 
		}
			
        /// <summary>
        /// Shifts the default offset in the panels layer
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public virtual void ShiftDefaultOffset (float x, float y)
        {
            // The result is measured from the layer centre, not from the current offset, so
            // repeated calls do not add up. Example: (0, -100) on 720x1280 always gives (360,
            // 540).
            CCPoint newOffset = new CCPoint (ContentSize.Width / 2, 
                ContentSize.Height / 2);

            newOffset.X += x;
            newOffset.Y += y;

            SetOffset (newOffset);
        }

        /// <summary>
        /// Sets new panels offset in the layer. All panels are moved by the difference
        /// between the new offset and the current one
        /// </summary>
        /// <param name="offset">New offset.</param>
        public virtual void SetOffset (CCPoint offset)
        {
            // The difference must be taken before assigning, because the getter returns the new
            // offset afterwards.
            CCPoint offsetChange = offset - PanelOffset;
            PanelOffset = offset;

            ApplyOffsetChangeToAllPanels (offsetChange.X, offsetChange.Y);
        }

        /// <summary>
        /// Adds single GSPanel child
        /// </summary>
        /// <param name="panel">Panel.</param>
		public virtual void AddPanel (GSPanel panel)
		{
			// Panel n is placed at n panel widths. The first panel keeps its own PositionX.
			// Example: width 720 puts the third panel at 1440 plus the offset.
			if (panels.Count > 0) {
                panel.PositionX = panels.Count * OnePanelWidth;
			}

			// The offset is added to the panel's own position, not assigned.
			panel.Position += PanelOffset;

			panels.Add (panel);
            AddChild (panel);
		}

        /// <summary>
        /// Removes a given Panel object
        /// </summary>
        /// <param name="panel">Panel.</param>
        public virtual void RemovePanel (GSPanel panel)
        {
            // Panels after the removed one move left by one width to close the gap.
            int panelIndex = panels.IndexOf (panel);

            panels.Remove (panel);
            RemoveChild (panel);

            for (int i = panelIndex; i < panels.Count; i++)
            {
                panels [i].PositionX -= OnePanelWidth;
            }
        }

        /// <summary>
        /// Removes all panel objects
        /// </summary>
        public virtual void RemoveAllPanels ()
        {
            // Resets drag and animation state and the index. The custom panel offset is kept.
            foreach (GSPanel panel in panels)
            {
                RemoveChild (panel);
            }

            panels.Clear ();

            currentPanelIndex = 0;

            isAnimating = false;
            isBeingDragged = false;
            isSwipeEnabled = true;
            inMotionOffset = 0;
        }

        /// <summary>
        /// Shifts the panels by a certain offset for the layer i.e. moves panels by the given x and y offsets from the current positions
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public virtual void ShiftOffset (float x, float y)
        {
            // Unlike ShiftDefaultOffset, this adds to the current offset, so repeated calls add
            // up.
            PanelOffset = new CCPoint (PanelOffset.X + x, PanelOffset.Y + y);

            ApplyOffsetChangeToAllPanels (x, y);
        }

        /// <summary>
        /// Goes to panel at the given index
        /// </summary>
        /// <returns><c>true</c>, if to panel was gone, <c>false</c> otherwise.</returns>
        /// <param name="index">Index.</param>
        public virtual bool GoToPanel (int index)
        {
            //if the index is wrong, tell so
            if (index < 0 || index >= panels.Count || index == currentPanelIndex)
                return false;

			// Input is blocked until AnimationFinished runs. Jumping several panels moves by that
			// many widths.
			isAnimating = true;

            GSPanel nextPanel = panels [index];
            float diff = Math.Abs (index - currentPanelIndex) * OnePanelWidth;

            //if next panel is to the right of the current panel
			if (index > currentPanelIndex) {
				foreach (GSPanel panel in panels) 
				{
                    // Subtracting inMotionOffset first undoes the drag. Example: width 720 and a
                    // drag of -100 shifts each panel a further -620, which is -720 from rest.
                    float newPosX = panel.PositionX - inMotionOffset - diff;

					var sequence = new CCSequence (
						GSActionsFactory.MoveTo (0.15f, newPosX, panel.PositionY, AnimEffect.EASEOUT),
						new CCCallFunc (AnimationFinished)
					);
					
					// The target panel grows to full scale while the others shrink to 0.92,
					// alongside the move.
					if (panel != nextPanel) {
						panel.RunActions (sequence,
                            new CCScaleTo (0.15f, 0.92f)
						);
					} else {
						panel.RunActions (sequence,
                            new CCScaleTo (0.15f, 1f)
						);
					}
				}
			} 
            //if next panel is to the left of the current panel
            else
            {
				foreach (GSPanel panel in panels) 
				{
					float newPosX = panel.PositionX - inMotionOffset + diff;

					var sequence = new CCSequence (
						GSActionsFactory.MoveTo (0.15f, newPosX, panel.PositionY, AnimEffect.EASEOUT),
						new CCCallFunc (AnimationFinished)
					);

					if (panel != nextPanel) {
						panel.RunActions (sequence,
                            new CCScaleTo (0.15f, 0.92f)
						);
					} else {
						panel.RunActions (sequence,
                            new CCScaleTo (0.15f, 1f)
						);
					}
				}
			}

			// The index changes at once, although the panels reach their places only after 0.15 s.
			inMotionOffset = 0;
			currentPanelIndex = index;

            return true;
		}

        /// <summary>
        /// Applies the offset ch ange to all panels.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        protected virtual void ApplyOffsetChangeToAllPanels (float x, float y)
        {
            foreach (GSPanel panel in panels)
            {
                panel.PositionX += x;
                panel.PositionY += y;
            }
        }

        /// <summary>
        /// Enables or disables swipe in the layer.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        public virtual void EnableSwipe (bool enabled)
        {
            isSwipeEnabled = enabled;
        }

        /// <summary>
        /// Something to do once animation is finished.
        /// </summary>
        protected virtual void AnimationFinished ()
		{
			// Runs once per animated panel, and the first call clears the flag.
			isAnimating = false;
		}

        #endregion
	}
}
