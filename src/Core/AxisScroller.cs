/*
 * Tracks a two-axis scroll offset for a touch area centred on (areaX, areaY). Init sets the area,
 * the view sizes and each axis's maximum. Update then runs once per frame: it consumes a touch
 * start from GameScreen, drags one axis while the finger stays inside the area, and ends with
 * ApplyMotion, which eases each position toward its target. The first axis is bounded by height
 * minus viewHeight and follows pointer Y when isHorizontal is set. The second uses width minus
 * viewWidth and follows pointer X otherwise. GetPosX and GetTargetX read the first axis, and
 * GetPosY and GetTargetY read the second.
 */
namespace Core {
    public class AxisScroller {
        private int areaX;
        private int areaY;
        private int areaWidth;
        private int areaHeight;
        private int frame;
        private long pressFrame;
        private long sampleFrame;
        private bool isHorizontal;
        private int firstTarget;
        private int firstPos;
        /// <summary>
        /// Carries the sub-unit remainder of the easing step in its low four bits (0 to 15), so a
        /// slow approach still advances over several frames.
        /// </summary>
        private int firstAccum;
        private int firstForce;
        private int firstMax;
        private int firstVelocity;
        private int firstView;
        private int pointerX;
        private int pointerY;
        /// <summary>
        /// Target value that the current drag builds on; this one field serves whichever axis
        /// isHorizontal selects.
        /// </summary>
        private int dragBase;
        private int firstSample;
        private int secondTarget;
        private int secondPos;
        private int secondAccum;
        private int secondForce;
        private int secondMax;
        private int secondVelocity;
        private int secondView;
        private int secondSample;
        private bool isPressed;

        public AxisScroller() { }

        /// <summary>
        /// Both positions and targets start at 0. A view larger than its area gives a maximum of 0,
        /// so that axis cannot scroll; height 400 with viewHeight 300 gives firstMax 100.
        /// Velocities, accumulators and isPressed keep whatever values they had before.
        /// </summary>
        public void Init(int x, int y, int width, int height, int viewWidth, int viewHeight, bool isHorizontal) {
            areaX = x;
            areaY = y;
            areaWidth = width;
            areaHeight = height;
            this.isHorizontal = isHorizontal;
            firstView = viewHeight;
            secondView = viewWidth;
            firstPos = (firstTarget = 0);
            firstMax = height - firstView;
            if (firstMax < 0) {
                firstMax = 0;
            }

            secondPos = (secondTarget = 0);
            secondMax = width - secondView;
            if (secondMax < 0) {
                secondMax = 0;
            }

            frame = 0;
        }

        public void Update() {
            frame++;
            // A touch start is consumed here whether or not it lands in the area, so code that
            // polls IsTouchBegan later in the same frame does not see it.
            if (GameScreen.IsTouchBegan) {
                GameScreen.IsTouchBegan = false;
                // The rectangle is built from the centre: areaX 100 with areaWidth 200 gives a
                // left edge of 0.
                if (GameScreen.PointInRectInt(areaX - (areaWidth / 2), areaY - (areaHeight / 2), areaWidth, areaHeight)) {
                    isPressed = true;
                    // Only the pointer coordinate of the driven axis is stored, so the first drag
                    // step is measured from the press point; the drag starts from the current
                    // target.
                    if (isHorizontal) {
                        pointerY = GameScreen.PointerY;
                        dragBase = firstTarget;
                    } else {
                        pointerX = GameScreen.PointerX;
                        dragBase = secondTarget;
                    }

                    pressFrame = frame;
                } else {
                    // A touch that starts outside the area clears the global drag flag and the
                    // overlay screen.
                    GameScreen.IsDragging = false;
                    GameScreen.OverlayScreen = null;
                }
            }

            if (isPressed) {
                // Steps are previous minus current pointer, so moving the finger up or left raises
                // the offset.
                int stepY = pointerY - GameScreen.PointerY;
                int stepX = pointerX - GameScreen.PointerX;
                pointerY = GameScreen.PointerY;
                pointerX = GameScreen.PointerX;
                // Movement counts only while the finger is down and still inside the area; leaving
                // the area freezes the offset without ending the press.
                if (GameScreen.IsTouchActive && GameScreen.PointInRectInt(areaX - (areaWidth / 2), areaY - (areaHeight / 2), areaWidth, areaHeight)) {
                    if (isHorizontal) {
                        if (frame % 2 == 0) {
                            firstSample = GameScreen.PointerY;
                            sampleFrame = frame;
                        }

                        firstVelocity = 0;
                        // Each step is halved, so a 10 px finger move shifts the target by 5.
                        // Integer division drops the remainder, so a 1 px move does nothing.
                        if (firstTarget < 0 || firstTarget > firstMax) {
                            firstTarget = dragBase + (stepY / 2);
                            dragBase = firstTarget;
                        } else {
                            firstTarget = dragBase + (stepY / 2);
                            dragBase = firstTarget;
                        }

                        // While dragging, the position jumps straight to the target instead of
                        // easing.
                        firstPos = firstTarget;
                    } else {
                        if (frame % 2 == 0) {
                            secondSample = GameScreen.PointerX;
                            sampleFrame = frame;
                        }

                        secondVelocity = 0;
                        if (secondTarget < 0 || secondTarget > secondMax) {
                            secondTarget = dragBase + (stepX / 2);
                            dragBase = secondTarget;
                        } else {
                            secondTarget = dragBase + (stepX / 2);
                            dragBase = secondTarget;
                        }

                        secondPos = secondTarget;
                    }
                }

                // The press ends on the first frame that GameScreen.IsDragging is set; after that,
                // ApplyMotion can pull an overscrolled axis back.
                if (GameScreen.IsDragging) {
                    isPressed = false;
                }
            }

            ApplyMotion();
        }

        public int GetPosX() {
            return firstPos;
        }

        public int GetPosY() {
            return secondPos;
        }

        public int GetTargetY() {
            return secondTarget;
        }

        public int GetTargetX() {
            return firstTarget;
        }

        /// <summary>
        /// Runs once per frame after input and applies the same sequence to each axis: decay any
        /// velocity, limit overshoot, choose a target, then take one easing step. When an axis is
        /// neither pressed nor moving and its position lies outside 0..max, the nearest bound
        /// becomes its target, so the easing step pulls it back.
        /// </summary>
        private void ApplyMotion() {
            if (firstVelocity != 0) {
                if (firstPos < 0 || firstPos > firstMax) {
                    // Outside the bounds, a velocity loses a quarter per frame and moves the
                    // position by only a twentieth of itself, which brakes the overshoot.
                    firstVelocity -= firstVelocity / 4;
                    firstPos += firstVelocity / 20;
                    if (firstVelocity / 10 <= 1) {
                        firstVelocity = 0;
                    }
                }

                if (firstPos < 0) {
                    // Overshoot below zero is capped at half a view. With firstView 200 the
                    // position stops at -100, with target 0 and no velocity, so easing brings it
                    // back.
                    if (firstPos < -firstView / 2) {
                        firstPos = -firstView / 2;
                        firstTarget = 0;
                        firstVelocity = 0;
                    }
                } else if (firstPos > firstMax) {
                    if (firstPos < firstMax + (firstView / 2)) {
                        firstPos = firstMax + (firstView / 2);
                        firstTarget = firstMax;
                        firstVelocity = 0;
                    }
                } else {
                    // Inside the bounds the position advances by a tenth of the velocity, so 100
                    // moves it 10.
                    firstPos += firstVelocity / 10;
                }

                firstTarget = firstPos;
                // The velocity then loses a tenth and is zeroed once its magnitude is under 10,
                // because the division truncates toward zero: 100, 90, 81, 73 and so on.
                firstVelocity -= firstVelocity / 10;
                if (firstVelocity / 10 == 0) {
                    firstVelocity = 0;
                }
            } else if (!isPressed) {
                if (firstPos < 0) {
                    firstTarget = 0;
                } else if (firstPos > firstMax) {
                    firstTarget = firstMax;
                }
            }

            if (firstPos != firstTarget) {
                // The gap times 4 is added to the accumulator and its sixteenths are applied, so
                // each frame covers about a quarter of the gap. For example, target 100 from 0
                // moves 25, then 18 with 12 carried. The shift rounds toward negative infinity and
                // the mask keeps a non-negative remainder, so the accumulator always equals 16
                // times the applied step plus what stays.
                firstForce = (firstTarget - firstPos) << 2;
                firstAccum += firstForce;
                firstPos += firstAccum >> 4;
                firstAccum &= 15;
            }

            // The second axis goes through the same sequence as the first, using its own fields.
            if (secondVelocity != 0) {
                if (secondPos < 0 || secondPos > secondMax) {
                    secondVelocity -= secondVelocity / 4;
                    secondPos += secondVelocity / 20;
                    if (secondVelocity / 10 <= 1) {
                        secondVelocity = 0;
                    }
                }

                if (secondPos < 0) {
                    if (secondPos < -secondView / 2) {
                        secondPos = -secondView / 2;
                        secondTarget = 0;
                        secondVelocity = 0;
                    }
                } else if (secondPos > secondMax) {
                    if (secondPos < secondMax + (secondView / 2)) {
                        secondPos = secondMax + (secondView / 2);
                        secondTarget = secondMax;
                        secondVelocity = 0;
                    }
                } else {
                    secondPos += secondVelocity / 10;
                }

                secondTarget = secondPos;
                secondVelocity -= secondVelocity / 10;
                if (secondVelocity / 10 == 0) {
                    secondVelocity = 0;
                }
            } else if (!isPressed) {
                if (secondPos < 0) {
                    secondTarget = 0;
                } else if (secondPos > secondMax) {
                    secondTarget = secondMax;
                }
            }

            if (secondPos != secondTarget) {
                secondForce = (secondTarget - secondPos) << 2;
                secondAccum += secondForce;
                secondPos += secondAccum >> 4;
                secondAccum &= 15;
            }
        }
    }
}
