/*
 * Scrolls one child block vertically inside a fixed-size node, by touch drag with a decaying fling
 * afterwards. OnTouchesMoved waits until the drag threshold is passed, then moves the content
 * through ApplyMotionOffset and records timed move samples. OnTouchesEnded either animates
 * overscrolled content back to the nearest edge or turns the recent samples into a velocity, which
 * Update decays every frame. scrollOffset measures movement from defaultContentYPosition, and 0 to
 * max(content height - view height, 0) is its resting range. isAnimating blocks both dragging and
 * flinging until the snap-back action calls AnimationFinished.
 */
namespace Loteria.GS
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using CocosSharp;
    using global::TELSALIA;

    /// <summary>
    /// Assumption made by this class's implementation:
    /// content has X-Anchor set to zero and by default positioned in center-X
    /// thus the viewable area can be easily calculated by assuming that content's pivot point is in default scroll position
    /// </summary>
    public class GSScrollView : CCNode
    {
        /// <summary>
        /// A drag starts only once the summed Y movement of a touch exceeds this many units.
        /// </summary>
        protected float swipeDetectThreshold = 10f;
        protected float maxWrongfulDragAmount = 45f; /// Sensitivity (unit) in dragging when reaching boundaries of content max offset limits
        
        /// <summary>
        /// Base rate; OnTouchesEnded sets deceleration to one, two or three times this value,
        /// depending on fling speed.
        /// </summary>
        protected float decelerationConstant = 500f;
        protected float deceleration = 500f;

        private CCLayer layer;
        private GSBlock content;

        protected bool isAnimating;
        protected bool isBeingDragged;
        /// <summary>
        /// 0 means the content sits at defaultContentYPosition; values below 0 or above maxOffset
        /// mean overscroll.
        /// </summary>
        protected float scrollOffset;

        /// <summary>
        /// Running sum of Y deltas before a drag starts. It is cleared when the drag starts and at
        /// every touch end.
        /// </summary>
        protected float swipeDetectThresholdCollection;

        protected float defaultContentYPosition;

        protected Stopwatch lastTouchEventStopwatch;

        protected float velocity;

        /// <summary>
        /// Each pair holds the milliseconds since the previous move and the Y delta of one move in
        /// the current stroke. OnTouchesEnded uses them to compute the fling velocity.
        /// </summary>
        protected List<KeyValuePair<float, float>> lastTouches;

        /// <summary>
        /// Y delta of the previous move. 0 marks the start of a stroke, and a sign change against
        /// it starts a new sample run.
        /// </summary>
        protected float lastTouchYDelta;

        public GSScrollView(CCLayer layer, GSBlock content, float width, float height)
        {
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            ContentSize = new CCSize(width, height);

            this.layer = layer;
            this.content = content;

            // Example: a 1000-high content in a 400-high view gives -100. Scrolling to the far end
            // of the 600-unit range then moves it to 500.
            defaultContentYPosition = -(content.HeightTotal/2 - height);
            
            content.PositionY = defaultContentYPosition;
            content.PositionX = width/2;
            AddChild(content);

            lastTouches = new List<KeyValuePair<float, float>>();

            InitTouchHandler();
        }

        protected virtual void InitTouchHandler()
        {
            var touchHandler = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesMoved = OnTouchesMoved,
                OnTouchesEnded = OnTouchesEnded
            };

            AddEventListener(touchHandler, this);
        }

        protected virtual void OnTouchesMoved(List<CCTouch> touches, CCEvent touchEvent)
        {
            var touch = touches.FirstOrDefault();
            if (touch != null && !isAnimating)
            {
                if (isBeingDragged)
                {
                    // The first drag move only creates the stopwatch, so its sample records about
                    // 0 ms.
                    if (lastTouchEventStopwatch == null)
                    {
                        lastTouchEventStopwatch = Stopwatch.StartNew();
                    }
                    else
                    {
                        // A reversal of direction, or a previous delta of 0, discards earlier
                        // samples so the fling measures only the current stroke.
                        if (lastTouchYDelta == 0 || lastTouchYDelta * touch.Delta.Y < 0)
                        {
                            lastTouches.Clear();
                            lastTouchEventStopwatch.Reset();
                            lastTouchEventStopwatch.Start();
                        }
                    }

                    lastTouchYDelta = touch.Delta.Y;
                    lastTouches.Add(new KeyValuePair<float, float>(lastTouchEventStopwatch.ElapsedMilliseconds, lastTouchYDelta));
                    // Each sample's key is the gap since the previous sample, so summing the keys
                    // gives the stroke's duration.
                    lastTouchEventStopwatch.Restart();

                    ApplyMotionOffset(touch.Delta.Y);
                }
                else
                {
                    // Any movement before a drag starts stops a running fling.
                    velocity = 0f;
                    swipeDetectThresholdCollection += touch.Delta.Y;
                    if (Math.Abs(swipeDetectThresholdCollection) > swipeDetectThreshold)
                    {
                        isBeingDragged = true;
                        // The whole collected sum is applied at once, so the content catches up
                        // with the finger.
                        ApplyMotionOffset(swipeDetectThresholdCollection);
                        swipeDetectThresholdCollection = 0f;
                    }
                }
            }
        }

        public override void Update(float delta)
        {
            /// Velocity positive value is shifting to above (unseen elements located above visible area)
            /// Velocity negative value is shifting to below (unseen elements located below visible area)
            base.Update(delta);

            if (velocity != 0 && !isAnimating)
            {
                // Example: velocity 1000, deceleration 500 and a 0.016 s frame move the content 16
                // units and leave velocity at 992.
                var change = velocity*delta;

                content.PositionY += change;
                scrollOffset += change;

                var maxOffset = Math.Max(content.Height - ContentSize.Height, 0);

                if (velocity > 0)
                {
                    velocity -= deceleration * delta;
                    if (velocity < 0)
                    {
                        velocity = 0;
                    }

                    // Passing the far edge pulls the content back by the excess and ends the
                    // fling, so a fling never overscrolls. The 0 edge is handled the same way
                    // below.
                    if (scrollOffset > maxOffset)
                    {
                        content.PositionY -= scrollOffset - maxOffset;
                        velocity = 0;
                        scrollOffset = maxOffset;
                    }
                }
                else
                {
                    velocity += deceleration * delta;
                    if (velocity > 0)
                    {
                        velocity = 0;
                    }

                    if (scrollOffset < 0)
                    {
                        content.PositionY -= scrollOffset;
                        velocity = 0;
                        scrollOffset = 0;
                    }
                }
            }
        }

        protected virtual void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {
            var touch = touches.FirstOrDefault();
            // A touch that never started a drag leaves no sum behind for the next one.
            swipeDetectThresholdCollection = 0f;
            if (touch != null && isBeingDragged)
            {
                isBeingDragged = false;

                var maxOffset = Math.Max(content.Height - ContentSize.Height, 0);

                // Overscroll at either end snaps back over 0.15 s. scrollOffset takes its final
                // value at once, while isAnimating keeps moves and Update out until
                // AnimationFinished runs.
                if (scrollOffset < 0)
                {
                    isAnimating = true;
                    float contentYPosition = defaultContentYPosition;
                    var action = new CCSequence(GSActionsFactory.MoveTo(0.15f, content.PositionX, contentYPosition, AnimEffect.EASEOUT),
                        new CCCallFunc(AnimationFinished));
                    content.RunAction(action);
                    scrollOffset = 0;
                }
                else if (scrollOffset > maxOffset)
                {
                    isAnimating = true;
                    float contentYPosition = defaultContentYPosition + maxOffset;
                    var action = new CCSequence(GSActionsFactory.MoveTo(0.15f, content.PositionX, contentYPosition, AnimEffect.EASEOUT),
                        new CCCallFunc(AnimationFinished));
                    content.RunAction(action);
                    scrollOffset = maxOffset;
                }
                else
                {
                    isAnimating = false;
                    if (lastTouches.Count > 0)
                    {
                        // Puts the newest samples first, so the loop sums the most recent movement
                        // and stops after the sample that passes 500 ms.
                        lastTouches.Reverse();

                        float totalTime = 0;
                        float totalDelta = 0;

                        foreach (var pair in lastTouches)
                        {
                            totalTime += pair.Key;
                            totalDelta += pair.Value;
                            if (totalTime > 500)
                            {
                                break;
                            }
                        }

                        // A window that moved 80 units or less leaves velocity at 0.
                        if (totalDelta > 80f || totalDelta < -80f)
                        {
                            // Velocity is in units per second. Example: 120 units over 100 ms
                            // gives 1200, which gets deceleration 1000 and stops in 1.2 s. If
                            // every sample took 0 ms, the float quotient is infinite and the clamp
                            // below turns it into ±2000.
                            velocity = totalDelta * (1000 / totalTime);
                            if (velocity > 2000f)
                            {
                                velocity = 2000f;
                            }
                            else if (velocity < -2000f)
                            {
                                velocity = -2000f;
                            }
                            var absVelocity = Math.Abs(velocity);

                            // The fastest flings and those at 500 or less use the base rate, while
                            // mid-speed flings slow two or three times as fast.
                            if (absVelocity > 1500f)
                            {
                                deceleration = decelerationConstant;
                            }
                            else if (absVelocity > 1000f)
                            {
                                deceleration = decelerationConstant * 2f;
                            }
                            else if (absVelocity > 500f)
                            {
                                deceleration = decelerationConstant * 3f;
                            }
                            else
                            {
                                deceleration = decelerationConstant;
                            }
                        }

                        lastTouches.Clear();
                    }
                }

                // Clearing the stored delta makes the next stroke start a fresh sample run.
                lastTouchYDelta = 0f;

                lastTouches.Clear();
                lastTouchEventStopwatch?.Reset();
            }
        }

        protected virtual void ApplyMotionOffset(float offsetDelta)
        {
            // Once the overscroll passes maxWrongfulDragAmount at either end, deltas further out are
            // ignored until release; deltas back toward the content are taken. A single delta can
            // still carry past the limit.
            if (scrollOffset < 0 && scrollOffset <= -maxWrongfulDragAmount && offsetDelta < 0)
            {
                return;
            }

            // When the content is shorter than the view, maxOffset is 0, so any positive offset is
            // overscroll.
            var maxOffset = Math.Max(content.Height - this.ContentSize.Height, 0);

            if (scrollOffset > maxOffset && scrollOffset >= maxOffset + maxWrongfulDragAmount && offsetDelta > 0)
            {
                return;
            }

            content.PositionY += offsetDelta;
            scrollOffset += offsetDelta;
        }

        protected virtual void AnimationFinished()
        {
            // Reached through the CCCallFunc at the end of the snap-back sequence.
            isAnimating = false;
        }
    }
}
