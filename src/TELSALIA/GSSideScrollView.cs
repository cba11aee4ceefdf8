using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using CocosSharp;

namespace TELSALIA
{
    /// <summary>
    /// Represents a scroll view component that displays the set of GSButtons in a horizontal line,
    /// centering the item that is the closest to the center of the screen with each swipe
    /// </summary>
	public class GSSideScrollView : GSBlock
    {
        #region Fields

        /// <summary>
        /// Represents the internal GSHorizontalLayout that contains items and transforms them
        /// every frame
        /// </summary>
        protected GSHorizontalLayout content;

        /// <summary>
        /// The list of GSButtons that are going to be added to this scroll view
        /// </summary>
		protected List <GSButton> cardItems;

        /// <summary>
        /// Indicates that the animation is running
        /// </summary>
        protected bool isAnimating;

        /// <summary>
        /// Indicates that the scroll view is dragged at the moment
        /// </summary>
		protected bool isBeingDragged;

        /// <summary>
        /// Tracks the initial scroll offset value, assigned when the items are being moved
        /// </summary>
		protected float defaultScrollOffset;

        /// <summary>
        /// Tracks the minimum accumulated drag distance needed in order for GSSideScrollView
        /// to register the swipe. This is a custom threshold to make swipes not too difficult
        /// </summary>
        protected float swipeDetectThreshold = 6;

        /// <summary>
        /// Tracks the scroll offset
        /// </summary>
		protected float scrollOffset;

        /// <summary>
        /// Tracks the max scroll offset, i.e. how far one can go before the GSSideScrollView
        /// stops moving
        /// </summary>
		protected float maxScrollOffset;

        /// <summary>
        /// Indicates the maximum amount the layer is shifted after DragEnd before it starts
        /// realigning itself
        /// </summary>
        protected float maxWrongfulDragAmount = 45f;

        /// <summary>
        /// Keeps track and accumulates drag swipes before the threshold for the layer to start moving
        /// is reached
        /// </summary>
		protected float swipeDetectThresholdCollection;
			
        /// <summary>
        /// Measures time between touch events in order to calculate swipe acceleration and when the movement
        /// should be stopped
        /// </summary>
		protected Stopwatch lastTouchEventStopwatch;

        /// <summary>
        /// The calculated velocity for the layer's movement, after the swipe ends
        /// </summary>
		protected float velocity;

        /// <summary>
        /// The collection of last touches received from the OS
        /// </summary>
		protected List <KeyValuePair <float, float>> lastTouches;

        /// <summary>
        /// Holds the last swipe to detect when the direction of the swipe changes
        /// </summary>
		protected float lastTouchXDelta;

        /// <summary>
        /// Keeps track of the item width, in order to calculate the case when together with the scroll offset,
        /// the last element goes beyond the scroll view
        /// </summary>
		protected float itemWidth;

        /// <summary>
        /// Represents the velocity constant for deceleration
        /// </summary>
        protected float decelerationConstant = 500f;

        /// <summary>
        /// Represents the deceleration setting to make layer decelerate faster
        /// or slower
        /// </summary>
        protected float deceleration = 500f;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSSideScrollView"/> class.
        /// </summary>
        protected GSSideScrollView (): base ()
		{
            
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="TELSALIA.GSSideScrollView"/> class.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="items">Items.</param>
        public GSSideScrollView (float width, List <GSButton> items)
		{
            // The content is centre aligned, and its X position shifts the whole strip of cards.
            content = new GSHorizontalLayout (XAlign.CENTER);

            if (items.Count > 0)
            {
                foreach (GSButton item in items)
                {
                    content.AddChild (item);
                }

                // Every item is measured by the first one's padded width. With an empty list,
                // itemWidth stays 0.
                itemWidth = items.First ().WidthPadded;
            }

			base.AddChild (content);

			ContentSize = new CCSize (width, content.HeightTotal);

            cardItems = items;

            // scrollOffset is content.PositionX plus defaultScrollOffset. 0 centres the first item
            // and maxScrollOffset centres the last. Example: 5 items 200 wide give default -400
            // and max -800.
            defaultScrollOffset = -(content.WidthTotal - itemWidth) / 2;
            scrollOffset = defaultScrollOffset;

            maxScrollOffset = defaultScrollOffset * 2;

            lastTouches = new List<KeyValuePair<float, float>> ();

            InitTouchHandler ();

            ApplyItemAffectBasedOnPosition ();
		}

        #endregion

        #region Methods

        /// <summary>
        /// Inits the touch handler. Must be overloaded in order to change listener settings
        /// </summary>
        protected virtual void InitTouchHandler ()
        {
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

            if (touch != null && !isAnimating)
            {
                if (isBeingDragged)
                {
                    // The stopwatch and samples restart on the first move after a release or when
                    // the direction reverses, so velocity uses only the latest one-way motion.
                    if (lastTouchEventStopwatch == null)
                    {
                        lastTouchEventStopwatch = Stopwatch.StartNew ();
                    }
                    else if (lastTouchXDelta == 0 || lastTouchXDelta * touch.Delta.X < 0)
                    {
                        lastTouches.Clear ();
                        lastTouchEventStopwatch.Reset ();
                        lastTouchEventStopwatch.Start ();
                    }

                    lastTouchXDelta = touch.Delta.X;
                    // Key is the ms since the previous move (0 for the first), and Value is this
                    // move's X delta.
                    lastTouches.Add (new KeyValuePair<float, float> (lastTouchEventStopwatch.ElapsedMilliseconds, lastTouchXDelta));
                    lastTouchEventStopwatch.Restart ();

                    ApplyMotionOffset (touch.Delta.X);

                    //indicates that we already found our swipes. We don't want touches being succeded by children
                    touchEvent.StopPropogation ();
                }
                else
                {
                    //see if we are still touching the layer itself
                    float touchPositionY = touch.Location.Y;
                
                    // Only the vertical bounds are checked, so a touch at any X within them
                    // counts.
                    CCRect panelBB = BoundingBoxTransformedToWorld;

                    if (touchPositionY > panelBB.MinY && touchPositionY < panelBB.MaxY)
                    {
                        // A new drag cancels any fling still running.
                        velocity = 0;
                        swipeDetectThresholdCollection += touch.Delta.X;

                        if (Math.Abs (swipeDetectThresholdCollection) > swipeDetectThreshold)
                        {
                            isBeingDragged = true;
                            // Card buttons are paused so a swipe does not also press a card.
                            PauseListenersOnChildren ();
                            ApplyMotionOffset (swipeDetectThresholdCollection);
                            swipeDetectThresholdCollection = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the GSSideScrollView and its content, with regards to the deceleration
        /// speed
        /// </summary>
        /// <param name="delta">Delta.</param>
        public override void Update (float delta)
        {
            base.Update (delta);

            // The content is updated explicitly as part of this view's update.
            content.Update (delta);

            //if we are in an animation or movement state
            if (velocity != 0 && !isAnimating)
            {
                // Fling step: for example, velocity -1200 at delta 1/60 moves 20 px left this
                // frame.
                float mov = velocity * delta;
                content.PositionX += mov;
                scrollOffset += mov;

                if (velocity < 0)
                {
                    // Velocity is pulled toward zero. Once it crosses zero it becomes 0, and the
                    // nearest card is centred.
                    velocity += deceleration * delta;

                    if (velocity > 0)
                    {
                        velocity = 0;
                        CenterItemNearestToCenter ();
                    }

                    //avoid overscrolling
                    if (scrollOffset < maxScrollOffset)
                    {
                        velocity = 0;
                        content.PositionX -= (scrollOffset - maxScrollOffset);

                        scrollOffset = maxScrollOffset;
                        CenterItemNearestToCenter ();
                    }
                }
                else
                {
                    velocity -= deceleration * delta;

                    if (velocity < 0)
                    {
                        velocity = 0;
                        CenterItemNearestToCenter ();
                    }

                    //avoid overscrolling
                    if (scrollOffset > 0)
                    {
                        velocity = 0;
                        content.PositionX -= scrollOffset;

                        scrollOffset = 0f;
                        CenterItemNearestToCenter ();
                    }
                }

                ApplyItemAffectBasedOnPosition ();
            }
			else if (isAnimating)
			{
				// While a MoveTo runs, scrollOffset already holds the target and the effects are
				// reapplied each frame.
				ApplyItemAffectBasedOnPosition ();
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

                ResumeListenersOnChildren ();

                //if we going too right
                if (scrollOffset > 0)
                {
                    isAnimating = true;
                    // Content X for scrollOffset 0. Example: default -400 gives 400.
                    float moveAllowed = -defaultScrollOffset;

                    var sequence = new CCSequence (
						GSActionsFactory.MoveTo (0.15f, moveAllowed, content.PositionY, AnimEffect.EASEOUT),
                        new CCCallFunc (AnimationFinished)
                    );

                    content.RunAction (sequence);

                    // The target is recorded at once, although the content reaches it only after
                    // 0.15 s.
                    scrollOffset = 0;
                }
                else if (scrollOffset < maxScrollOffset)
                {
                    isAnimating = true;
                    // Content X for the last item. Example: -800 - (-400) = -400.
                    float moveAllowed = maxScrollOffset - defaultScrollOffset;

                    var sequence = new CCSequence (
						GSActionsFactory.MoveTo (0.15f, moveAllowed, content.PositionY, AnimEffect.EASEOUT),
                        new CCCallFunc (AnimationFinished)
                    );

                    content.RunAction (sequence);

                    scrollOffset = maxScrollOffset;
                }
                else
                {
                    //stop the animation
                    isAnimating = false;

                    if (lastTouches.Count > 0)
                    {
                        // Samples are read newest first, summing keys and deltas until the summed
                        // key passes 500.
                        lastTouches.Reverse ();
                        float totalTime = 0;
                        float totalDistance = 0;

                        foreach (KeyValuePair<float, float> pair in lastTouches)
                        {
                            totalTime += pair.Key;
                            totalDistance += pair.Value;

                            if (totalTime > 500)
                            {
                                break;
                            }
                        }

                        // Only moves summing to more than 80 px either way start a fling. A total
                        // time of 0 gives an infinite ratio, which the clamp turns into ±2000.
                        if (totalDistance > 80 || totalDistance < -80)
                        {
                            velocity = totalDistance * (1000 / totalTime);

                            if (velocity > 2000)
                            {
                                velocity = 2000;
                            }
                            else if (velocity < -2000)
                            {
                                velocity = -2000;
                            }

                            // Deceleration by speed: above 1500 it is 500, above 1000 it is 1000,
                            // above 500 it is 1500, otherwise 500. Example: 1200 px/s with 1000
                            // px/s² stops in 1.2 s.
                            float absVelocity = Math.Abs(velocity);

                            if (absVelocity > 1500)
                            {
                                deceleration = decelerationConstant;
                            }
                            else if (absVelocity > 1000)
                            {
                                deceleration = decelerationConstant * 2f;
                            }
                            else if (absVelocity > 500)
                            {
                                deceleration = decelerationConstant * 3f;
                            }
                            else
                            {
                                deceleration = decelerationConstant;
                            }

                        }

                        lastTouches.Clear ();
                    }

                    // This acts only when velocity is 0. After a fling, Update centres the card
                    // when the motion stops.
                    CenterItemNearestToCenter ();
                }

                // Cleared so the next drag restarts the stopwatch and the direction check.
                lastTouchXDelta = 0;
                lastTouches.Clear ();

                if (lastTouchEventStopwatch != null)
                {
                    lastTouchEventStopwatch.Reset ();
                }

                touchEvent.StopPropogation ();
            }
        }

        /// <summary>
        /// Adds a card item to the GSSideScrollView
        /// </summary>
        /// <param name="cardButton">Cs.</param>
        public virtual void AddCardButton (GSButton cardButton)
		{
			content.AddChild (cardButton);


			// The bounds are recomputed from the new total width. itemWidth is not changed here,
			// so it stays 0 if the view started empty.
			defaultScrollOffset = -(content.WidthTotal - itemWidth) / 2;
            maxScrollOffset = defaultScrollOffset * 2;

			// The scroll state is moved to the last-item bound.
			scrollOffset = maxScrollOffset;
            content.PositionX = defaultScrollOffset;
		}

        /// <summary>
        /// Moves the GSSideScrollView to the position, previously calculated, in order to center
        /// the item that is currently nearest to the center of the screen
        /// </summary>
		protected virtual void CenterItemNearestToCenter () 
		{
            // Runs only when the view is still, so a fling is not cut short.
            if (velocity == 0) 
			{
                isAnimating = true;
				// Rounds scrollOffset to the nearest multiple of itemWidth and turns it into a
				// content X. Example: width 200, default -400, offset -330 gives 0, which is the
				// target offset -400. At exactly half a width it rounds away from zero.
				float moveDist = -(float)(Math.Floor(-(scrollOffset - itemWidth / 2) / itemWidth) * itemWidth) - defaultScrollOffset;

				var sequence = new CCSequence (
					GSActionsFactory.MoveTo (0.15f, moveDist, content.PositionY, AnimEffect.EASEOUT),
                    new CCCallFunc (AnimationFinished)
				);

                content.RunAction (sequence);
				scrollOffset = moveDist + defaultScrollOffset;
            }
        }

        /// <summary>
        /// Calculates for each button in the layer its distance to the center based on (x + defaultScroll) value, where 
        /// x is position defined by the button in the layer.
        /// </summary>
        protected virtual void ApplyItemAffectBasedOnPosition () 
		{
            float contentOffset = scrollOffset;
            float halfWidth = (content.WidthTotal - itemWidth) / 2;

            // A card's distance to the centre is capped at 2.5 item widths, which is 500 px for
            // 200 px cards.
            double maxDistanceToRunEffect = itemWidth * 2.5;

            foreach (CCNode child in content.Children) 
			{
                // The distance is 0 when a card is centred. The first card sits at -halfWidth
                // inside the content.
                double distToCenter = Math.Min (Math.Abs (child.PositionX + halfWidth + contentOffset), maxDistanceToRunEffect);
            }

        }

        /// <summary>
        /// Applies the motion offset per touch to the layer
        /// </summary>
        /// <param name="offsetDelta">Offset delta in pixels</param>
        protected virtual void ApplyMotionOffset (float offsetDelta) 
		{
			// Drags may go past the first item only while scrollOffset is under 45 px. The check
			// comes before the delta is added, so one move can go further. Moves back toward the
			// items are always taken.
			if (scrollOffset > 0 && scrollOffset >= maxWrongfulDragAmount && offsetDelta > 0) 
			{
				return;
			}

            // The same 45 px allowance applies past the last item.
            if (scrollOffset < maxScrollOffset && scrollOffset <= maxScrollOffset - maxWrongfulDragAmount && offsetDelta < 0)
			{
				return;
			}

            content.PositionX += offsetDelta;
            scrollOffset += offsetDelta;

            ApplyItemAffectBasedOnPosition ();
        }

        /// <summary>
        /// Animation finished.
        /// </summary>
		protected virtual void AnimationFinished ()
        {
            isAnimating = false;
        }

        /// <summary>
        /// Sets the opacity for the GSSideScrollView
        /// </summary>
        /// <param name="val">Value.</param>
        public override void SetOpacity (byte val)
        {
            base.SetOpacity (val);
			// Above 200 the content snaps to fully opaque, and the position effects are reapplied.
			if (val > 200) {
				if (content.Opacity != 255) {
					content.Opacity = 255;
					ApplyItemAffectBasedOnPosition ();
				}
			} else {
				content.Opacity = val;
			}
        }

        /// <summary>
        /// Updates the content size.
        /// </summary>
        protected override void UpdateContentSize ()
        {
            float width = content.WidthTotal;
            float height = content.HeightTotal;

            UpdateContentSize (width, height);
		}

        /// <summary>
        /// Pauses the listeners on the children in the layer
        /// </summary>
		protected virtual void PauseListenersOnChildren ()
        {
            //Pause/Resume touches listeners for all children panels
            foreach (GSButton block in cardItems)
            {
                // Only buttons in cardItems are paused, and the same list is resumed on release.
                block.PauseListeners (true);
            }
        }

        /// <summary>
        /// Resumes the listeners on children in the layer
        /// </summary>
        protected virtual void ResumeListenersOnChildren ()
        {
            //Pause/Resume touches listeners for all children panels
            foreach (GSButton block in cardItems)
            {
                block.ResumeListeners (true);
            }
        }
        #endregion
    }
}
