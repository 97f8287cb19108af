/*
 * Simulates and draws a chain of integer points hanging from an actor. Point 0 is pinned at one of
 * two hand anchors taken from the actor's equipped tile renderer, and the other points are pulled
 * back whenever a link grows longer than Tension + 1. Attach resets state and computes the
 * anchors, which starts a flip countdown; when the countdown ends, Advance gathers all points at
 * anchor 1 and enables the simulation. Tick must run once per frame before Draw. It updates
 * Segments, the flip, boost, reset and spark state and the wandering tip, then rebuilds
 * DisplaySegments, the mirrored and offset copy that Draw renders.
 */
using UnityEngine;

namespace Network
{
    public class SegmentChain
    {
        public SegmentChain()
        {
            // The count is 7 plus RandomUpTo(4), replacing the field default of 9; both point
            // arrays are sized from it.
            this.SegmentCount = (sbyte)(7 + Core.TrigMath.RandomUpTo(4));
            this.Segments = new Core.GridPoint[(int) this.SegmentCount];
            this.DisplaySegments = new Core.GridPoint[(int) this.SegmentCount];
            this.anchors = new Core.GridPoint[2];
            this.anchors[0] = new Core.GridPoint();
            this.anchors[1] = new Core.GridPoint();
            this.sparks = new Core.GridPoint[2];
            int index = 0;
            while(index < 2)
            {
                // X = -10 marks a spark as unplaced, so UpdateSparks moves it onto the chain on
                // first use; Z is its age, starting at 0 and 15 so the two sparks run out of
                // phase.
                this.sparks[index] = new Core.GridPoint(-10, 0, index * 15);
                ++index;
            }
            index = 0;
            while(index < this.SegmentCount)
            {
                this.Segments[index] = new Core.GridPoint();
                this.DisplaySegments[index] = new Core.GridPoint();
                ++index;
            }
            // Z = -1 on tipOrigin tells UpdateTip to re-seed the tip from the last segment.
            this.tipOrigin = new Core.GridPoint(0, 0, -(1));
            this.tipTarget = new Core.GridPoint(0, 0, -(1));
            this.tipPosition = new Core.GridPoint();
            return;
        }

        public void ResetState()
        {
            this.advanceCount = 0;
            this.Mode = 0;
            // Negative start speed: the tail's Y first moves by -(10 plus a random amount) per
            // tick, and UpdateSegments adds 1 each tick. With -10 the steps go -10, -9 and so on
            // down to 0, then turn positive.
            this.VerticalSpeed = -(10 + Core.TrigMath.RandomUpTo(4));
            this.FlipTimer = -(1);
            this.Boosting = false;
            this.Reversed = false;
            this.pendingIndex = -(1);
            this.settled = false;
            return;
        }

        public void Attach(Gameplay.Actor actor)
        {
            if(actor != null)
            {
                this.Owner = actor;
            }
            else
            {
                // A null actor gets a fresh Actor, so later code can always dereference Owner.
                this.Owner = new Gameplay.Actor();
            }
            // Direction is +1 on the default walker layer and -1 otherwise; Tick uses it to mirror
            // X offsets.
            if(this.Owner.Layer == App.Core.Walker.DefaultLayer)
            {
                this.Direction = 1;
            }
            else
            {
                this.Direction = -1;
            }
            this.ResetState();
            this.InitAnchors(this.Owner);
            // Action 13 is sent only when the owner is on the same team as the local connection.
            if(this.Owner.Team == Game.GameBootstrap.Connection.Team)
            {
                App.Dialogs.MainScene.SendAction((short)13);
            }
            return;
        }

        public void InitAnchors(Gameplay.Actor actor)
        {
            // FlipTimer 0 starts the UpdateFlip sequence that ends in Advance; ActiveItem 0 keeps
            // the item icon hidden, since Draw needs a value above 0.
            this.FlipTimer = 0;
            this.ActiveItem = 0;
            DrawableElement element = ItemCatalog.gcy(actor.Inventory, 70);
            Game.TileRenderer renderer = null;
            if(element != null)
            {
                if(element.tileId >= 0)
                {
                    // A non-negative tileId redirects to the catalog entry with that id; the
                    // result is then cast to TileRenderer, which throws if it is another element
                    // type.
                    element = ItemCatalog.gdb(element.tileId);
                }
                renderer = (Game.TileRenderer)element;
            }
            Core.CardInfo firstCard = new Core.CardInfo();
            Core.CardInfo secondCard = new Core.CardInfo();
            if(renderer != null)
            {
                // Tile slots 3 and 14 supply the two anchor images; sprite ids above 4000 take the
                // images from gdd, and lower ids take whole cards from gbs.
                if(renderer.spriteId > 4000)
                {
                    firstCard.Image = ItemCatalog.gdd(renderer.TileIds[3]).Image;
                    secondCard.Image = ItemCatalog.gdd(renderer.TileIds[14]).Image;
                }
                else
                {
                    firstCard = ItemCatalog.gbs[renderer.TileIds[3]];
                    secondCard = ItemCatalog.gbs[renderer.TileIds[14]];
                }
            }
            int baseX = actor.X;
            int baseY = actor.Y + actor.VerticalOffset;
            // Without a renderer the anchors keep their previous coordinates. Otherwise each
            // anchor is the actor position plus the slot offset plus the card tile size, with 5
            // subtracted in Y.
            if(renderer != null)
            {
                this.anchors[0].X = baseX + renderer.TileOffsetsX[3] + firstCard.ctb(-1).TileWidth();
                this.anchors[0].Y = baseY + renderer.TileOffsetsY[3] + firstCard.ctb(-1).TileHeight() - 5;
                this.anchors[1].X = baseX + renderer.TileOffsetsX[14] + secondCard.ctb(-1).TileWidth();
                this.anchors[1].Y = baseY + renderer.TileOffsetsY[14] + secondCard.ctb(-1).TileHeight() - 5;
            }
            // Tick adds handOffset * Direction to display X, and Draw takes it back out.
            this.handOffset = -2;
            // Makes UpdateTip re-seed the tip from the chain's last point on its next run.
            this.tipOrigin.Z = -1;
            return;
        }

        public void Advance()
        {
            // A nonzero advanceCount lets UpdateSegments run. This also restores Tension, which
            // Mode 1 and boosting lower, then stacks every point on anchor 1 so the constraints
            // spread them out from one spot.
            ++this.advanceCount;
            this.Tension = DefaultTension;
            int index;
            for(index = 0; index < this.SegmentCount; ++index)
            {
                this.Segments[index].X = this.anchors[1].X;
                this.Segments[index].Y = this.anchors[1].Y;
            }
            return;
        }

        public void SetAnchor(int anchor)
        {
            // Pins point 0 to the chosen anchor. Anchor 1 sets owner state 13, and any other
            // anchor sets 2; IsLanded treats both states as landed.
            this.Segments[0].X = this.anchors[anchor].X;
            this.Segments[0].Y = this.anchors[anchor].Y;
            if(anchor != 1)
            {
                this.Owner.State = 2;
            }
            else
            {
                this.Owner.State = 13;
            }
            return;
        }

        public void Tick()
        {
            if(this.Owner == null)
            {
                return;
            }
            else
            {
                // animFrame cycles from 0 to 5; Draw uses animFrame / 3, which holds frame 0 and
                // then frame 1 for three ticks each.
                this.animFrame = this.animFrame + 1;
                if(this.animFrame >= 6)
                {
                    this.animFrame = 0;
                }
                // Order matters: points move first, then flip, boost and reset may change anchors
                // or state, and DisplaySegments is rebuilt last from the final positions.
                this.UpdateSegments();
                this.UpdateFlip();
                this.UpdateBoost();
                if(this.NeedsReset)
                {
                    this.CheckReset();
                }
                if(this.Mode != 0)
                {
                    // Sparks run only after UpdateSegments has moved Mode away from 0.
                    this.UpdateSparks();
                }
                if(!this.Reversed)
                {
                    // The tip stays fixed while Reversed.
                    this.UpdateTip();
                }
                if(this.Owner.Layer == App.Core.Walker.DefaultLayer)
                {
                    this.Direction = 1;
                }
                else
                {
                    this.Direction = -1;
                }
                int index = 0;
                while(index < this.SegmentCount)
                {
                    int relativeX = this.Segments[index].X - this.Owner.X;
                    // The second-to-last display point is rewritten only when it would move by
                    // more than 1 pixel. This suppresses 1-pixel jitter where the ProgressTrack
                    // image and sparks are drawn. The test compares positions without handOffset.
                    if(index != this.SegmentCount - 2 || Core.TrigMath.Abs(this.DisplaySegments[index].X - (this.Owner.X + this.Direction * relativeX)) > 1)
                    {
                        // X is mirrored about Owner.X: with Owner.X 100, point X 110, Direction -1
                        // and handOffset -2, display X is 100 - 10 + 2 = 92.
                        this.DisplaySegments[index].X = this.Owner.X + this.Direction * relativeX + this.handOffset * this.Direction;
                    }
                    // Display Y follows the owner's vertical offset, minus 3.
                    this.DisplaySegments[index].Y = this.Segments[index].Y + this.Owner.VerticalOffset - 3;
                    ++index;
                }
                return;
            }
        }

        private void UpdateTip()
        {
            // Acts only in Mode 1; Tick skips this method entirely while Reversed.
            if(this.Mode == 1)
            {
                // First pass after a re-seed request: origin, target and tip all start at the last
                // point, and idleTimer -1 lets movement begin at once.
                if(this.tipOrigin.Z == -1)
                {
                    int lastX = this.Segments[this.SegmentCount - 1].X;
                    this.tipPosition.X = lastX;
                    this.tipTarget.X = lastX;
                    this.tipOrigin.X = lastX;
                    int lastY = this.Segments[this.SegmentCount - 1].Y;
                    this.tipPosition.Y = lastY;
                    this.tipTarget.Y = lastY;
                    this.tipOrigin.Y = lastY;
                    this.tipOrigin.Z = 0;
                    this.idleTimer = -1;
                }
                // The deltas are taken before this tick's step, so arrival is noticed on the tick
                // after the last step.
                int deltaX = this.tipPosition.X - this.tipTarget.X;
                int deltaY = this.tipPosition.Y - this.tipTarget.Y;
                if(this.idleTimer > 0)
                {
                    --this.idleTimer;
                }
                if(this.idleTimer <= 0 || this.Boosting)
                {
                    // Only on odd frames does the tip step 1 pixel toward its target on each axis
                    // that still differs, so it moves at half speed; the last segment follows it.
                    if(Core.GameScreen.FrameCounter % 2 == 1)
                    {
                        if(Core.TrigMath.Abs(deltaX) > 0)
                        {
                            if(deltaX <= 0)
                            {
                                ++this.tipPosition.X;
                            }
                            else
                            {
                                --this.tipPosition.X;
                            }
                            this.Segments[this.SegmentCount - 1].X = this.tipPosition.X;
                        }
                        if(Core.TrigMath.Abs(deltaY) > 0)
                        {
                            if(deltaY <= 0)
                            {
                                ++this.tipPosition.Y;
                            }
                            else
                            {
                                --this.tipPosition.Y;
                            }
                            this.Segments[this.SegmentCount - 1].Y = this.tipPosition.Y;
                        }
                    }
                }
                if(Core.TrigMath.Abs(deltaX) <= 0 && Core.TrigMath.Abs(deltaY) <= 0)
                {
                    // Once on target, the tip waits 50 plus RandomUpTo(100) ticks. Its new target
                    // is the origin X + 10 minus RandomUpTo(20), and the origin Y plus
                    // RandomUpTo(6).
                    this.idleTimer = 50 + Core.TrigMath.RandomUpTo(100);
                    this.tipTarget.X = this.tipOrigin.X + 10 - Core.TrigMath.RandomUpTo(20);
                    this.tipTarget.Y = this.tipOrigin.Y + Core.TrigMath.RandomUpTo(6);
                }
            }
            return;
        }

        private void UpdateSparks()
        {
            int index = 0;
            while(index < 2)
            {
                // A spark whose age wrapped to 0, or that was never placed, restarts at the
                // second-to-last display point.
                if(this.sparks[index].Z == 0 || this.sparks[index].X == -10)
                {
                    this.sparks[index].X = this.DisplaySegments[this.SegmentCount - 2].X;
                    this.sparks[index].Y = this.DisplaySegments[this.SegmentCount - 2].Y;
                }
                if(this.Boosting)
                {
                    this.sparks[index].Z = this.sparks[index].Z + 2;
                }
                else
                {
                    this.sparks[index].Z = this.sparks[index].Z + 1;
                }
                // A spark lives until its age exceeds sparkCycle, or sparkCycle + 10 while
                // boosting. That is 26 ticks at 1 per tick against a limit of 25, or 18 ticks at 2
                // per tick against a limit of 35.
                if(this.sparks[index].Z > this.sparkCycle + (this.Boosting?10:0))
                {
                    this.sparks[index].Z = 0;
                }
                ++index;
            }
            return;
        }

        private void CheckReset()
        {
            // Waits until the owner is in state 2 or 13, then re-runs Attach, which resets the
            // chain, and only then clears the flag.
            if(this.IsLanded())
            {
                this.Attach(this.Owner);
                this.NeedsReset = false;
            }
            return;
        }

        private void UpdateBoost()
        {
            if(!this.Boosting)
            {
                return;
            }
            else
            {
                // On frames where FrameCounter % 6 is 3, Tension drops by 1, but not below 4.
                if(this.Tension > 4 && Core.GameScreen.FrameCounter % 6 == 3)
                {
                    this.Tension = this.Tension - 1;
                }
                if(!this.Reversed && Core.GameScreen.FrameCounter % 6 == 3)
                {
                    // For owners other than the local connection, the pinned point swaps between
                    // the two anchors on those same frames, following the owner's current state.
                    if(this.Owner != Game.GameBootstrap.Connection)
                    {
                        if(this.Owner.State == 2)
                        {
                            this.SetAnchor(1);
                        }
                        else
                        {
                            this.SetAnchor(0);
                        }
                    }
                }
                // Once Reversed and Tension is 4 or less, Tension is forced to 2. The loop counts
                // links whose ends IsNearX does not accept within 1. When there are none, settled
                // is set once and tipOrigin.Z becomes -2, which UpdateTip does not treat as a
                // re-seed request.
                if(this.Reversed && this.Tension <= 4)
                {
                    this.Tension = 2;
                    int looseCount = 0;
                    if(!this.settled)
                    {
                        int index;
                        for(index = 0; index < this.SegmentCount - 1; ++index)
                        {
                            if(!this.Segments[index].IsNearX(this.Segments[index + 1].X, 1))
                            {
                                looseCount = looseCount + 1;
                            }
                        }
                    }
                    if(looseCount == 0 && !this.settled)
                    {
                        this.tipOrigin.Z = -(2);
                        this.settled = true;
                    }
                }
                return;
            }
        }

        private void UpdateFlip()
        {
            // FlipTimer -1 means no flip is running; otherwise it counts ticks, and on every
            // fourth frame the owner's state toggles between 2 and 13.
            if(this.FlipTimer != -1)
            {
                ++this.FlipTimer;
                if(Core.GameScreen.FrameCounter % 4 == 2)
                {
                    if(this.Owner.State == 2)
                    {
                        this.Owner.State = 13;
                        // The flip ends only on a toggle into state 13 after more than 16 ticks.
                        // Advance then releases the chain, and FlipTimer returns to -1, which also
                        // lets Draw render again.
                        if(this.FlipTimer > 16)
                        {
                            this.Advance();
                            this.FlipTimer = -(1);
                        }
                    }
                    else
                    {
                        this.Owner.State = 2;
                    }
                }
            }
            return;
        }

        private void UpdateWiggle()
        {
            // Wiggling needs settled and an active item above 0; otherwise only wiggleDelay is
            // rerolled.
            if(this.settled && this.ActiveItem > 0)
            {
                this.wiggleFrame = this.wiggleFrame + 1;
                // Frame 1 subtracts 6 from X on every point except the pinned one. Frames 5 to 7
                // each add 6, and frames 2 to 4 and 8 to 14 change nothing.
                if(this.wiggleFrame < 2)
                {
                    int index;
                    for(index = 1; index < this.SegmentCount; ++index)
                    {
                        this.Segments[index].X = this.Segments[index].X - 6;
                    }
                    return;
                }
                else
                {
                    if(this.wiggleFrame > 4 && this.wiggleFrame < 8)
                    {
                        int index;
                        for(index = 1; index < this.SegmentCount; ++index)
                        {
                            this.Segments[index].X = this.Segments[index].X + 6;
                        }
                        return;
                    }
                    else
                    {
                        // After frame 14, wiggleDelay counts down each tick; when it drops below
                        // 0, the cycle restarts at frame 0 with a new RandomUpTo(20) delay.
                        if(this.wiggleFrame > 14)
                        {
                            this.wiggleDelay = this.wiggleDelay - 1;
                            if(this.wiggleDelay < 0)
                            {
                                this.wiggleFrame = 0;
                                this.wiggleDelay = Core.TrigMath.RandomUpTo(20);
                            }
                        }
                    }
                }
            return;
            }
            else
            {
                this.wiggleDelay = Core.TrigMath.RandomUpTo(20);
                return;
            }
        }

        private void UpdateSegments()
        {
            // Nothing moves until Advance has run since the last ResetState.
            if(this.advanceCount == 0)
            {
                return;
            }
            else
            {
                // In Mode 1 the middle points, 1 through SegmentCount - 3, sag 6 in Y per tick
                // before the constraints pull them back, and Tension drops once from the default
                // 10 to 7.
                if(this.Mode == 1)
                {
                    int index;
                    for(index = 1; index < this.SegmentCount - 2; ++index)
                    {
                        this.Segments[index].Y = this.Segments[index].Y + 6;
                    }
                    this.UpdateWiggle();
                    if(this.Tension == DefaultTension)
                    {
                        this.Tension = 7;
                    }
                }
                bool moved = false;
                int lastIndex = this.SegmentCount - 1;
                int reverseFactor = 1;
                if(this.Reversed)
                {
                    reverseFactor = 0;
                }
                int current = 1;
                // Forward pass: each point is pulled toward its predecessor. In Mode 1, unless
                // Reversed, the bound drops by one, leaving the last point to UpdateTip.
                while(current < this.SegmentCount - this.Mode * reverseFactor)
                {
                    int distance = Core.TrigMath.Distance(this.Segments[current].X, this.Segments[current].Y, this.Segments[current - 1].X, this.Segments[current - 1].Y);
                    // A link longer than Tension + 1 moves the point by the excess along the link.
                    // The >>10 divides by 1024, so the sine and cosine values act as fixed-point
                    // with 1024 as one. For example, distance 15 with Tension 10 gives excess 5,
                    // and a cosine of 1024 moves X by 5 * 1024 >> 10 = 5.
                    if(distance > this.Tension + 1)
                    {
                        moved = true;
                        int excess = distance - this.Tension;
                        int angle = Core.TrigMath.Atan2Degrees(this.Segments[current - 1].X - this.Segments[current].X,
                            -(this.Segments[current - 1].Y - gravityOffset - this.Segments[current].Y));
                        this.Segments[current].X = this.Segments[current].X + (excess * Core.TrigMath.CosDegrees(Core.TrigMath.WrapAngle(angle)) >> 10);
                        this.Segments[current].Y = this.Segments[current].Y + (-(excess * Core.TrigMath.SinDegrees(
                            Core.TrigMath.WrapAngle(angle))) >> 10);
                    }
                    ++current;
                }
                // While the tail's Y is below owner Y + VerticalOffset + 5, it drifts 10 in X and
                // moves by VerticalSpeed, which grows by 1 per tick.
                if(this.Segments[lastIndex].Y < this.Owner.Y + this.Owner.VerticalOffset + 5)
                {
                    this.Segments[lastIndex].X = this.Segments[lastIndex].X + drift;
                    this.Segments[lastIndex].Y = this.Segments[lastIndex].Y + this.VerticalSpeed;
                    this.VerticalSpeed = this.VerticalSpeed + 1;
                }
                // Backward pass, skipped while Reversed: points from lastIndex - 1 down to 1 are
                // pulled toward their successor, so the tail drags the chain too; point 0 stays
                // pinned.
                if(!this.Reversed)
                {
                    int back;
                    for(back = lastIndex - 1; back > 0; --back)
                    {
                        int distance = Core.TrigMath.Distance(this.Segments[back].X, this.Segments[back].Y, this.Segments[back + 1].X, this.Segments[back + 1].Y);
                        if(distance > this.Tension + 1)
                        {
                            moved = true;
                            int angle = Core.TrigMath.Atan2Degrees(this.Segments[back + 1].X - this.Segments[back].X,
                                -(this.Segments[back + 1].Y - this.Segments[back].Y));
                            int excess = distance - this.Tension;
                            this.Segments[back].X = this.Segments[back].X + (excess * Core.TrigMath.CosDegrees(
                                Core.TrigMath.WrapAngle(angle)) >> 10);
                            this.Segments[back].Y = this.Segments[back].Y + (-(excess * Core.TrigMath.SinDegrees(
                                Core.TrigMath.WrapAngle(angle))) >> 10);
                        }
                    }
                }
                // When neither pass moved a point, Mode becomes 1; only ResetState sets it back to
                // 0.
                if(!moved)
                {
                    this.Mode = 1;
                }
                return;
            }
        }

        public void Draw(Core.GuiPainter a)
        {
            // Nothing is drawn while a reset is pending or a flip is running.
            if(this.NeedsReset || this.FlipTimer != -1)
            {
                return;
            }
            else
            {
                if(this.Mode != 0 && !this.Reversed && this.sparks[0].X > CameraViewport.GetShared().ViewX && this.sparks[0].X < CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth)
                {
                    a.SetColor(Palette[(int)GameState.imw]);
                }
                a.SetColor(3947580);
                // The chain is drawn only if its first or last display point lies strictly inside
                // the horizontal view span.
                if(this.DisplaySegments[0].X > CameraViewport.GetShared().ViewX && this.DisplaySegments[0].X < CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth
                   || this.DisplaySegments[this.SegmentCount - 1].X > CameraViewport.GetShared().ViewX && this.DisplaySegments[this.SegmentCount - 1].X < CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth)
                {
                    if(this.Reversed)
                    {
                        // Lines are drawn with the GUI matrix scaled by 1 / Scale, and the Scale
                        // call afterwards restores it, so the two calls must stay paired.
                        UnityEngine.GUIUtility.ScaleAroundPivot(
                            new UnityEngine.Vector2(1f / Core.Controller.Scale,
                                                    1f / Core.Controller.Scale),
                            UnityEngine.Vector2.zero);
                        int index;
                        // In Mode 1 the final link is not drawn, and any link is skipped once its
                        // far end's Y reaches owner Y + VerticalOffset + 20.
                        for(index = 0; index < this.SegmentCount - 1 - this.Mode; ++index)
                        {
                            if(this.DisplaySegments[index + 1].Y < this.Owner.Y + this.Owner.VerticalOffset + 20)
                            {
                                // Subtracting handOffset * Direction undoes the offset Tick added,
                                // so these lines use the raw mirrored positions.
                                a.DrawLine((float)(this.DisplaySegments[index].X - this.handOffset * this.Direction),
                                    (float)this.DisplaySegments[index].Y,
                                    (float)(this.DisplaySegments[index + 1].X - this.handOffset * this.Direction),
                                    (float)this.DisplaySegments[index + 1].Y);
                            }
                        }
                        UnityEngine.GUIUtility.ScaleAroundPivot(
                            new UnityEngine.Vector2(Core.Controller.Scale, Core.Controller.Scale),
                            UnityEngine.Vector2.zero);
                        // In Mode 0 a 2x2 rectangle marks the tail while its Y is below owner Y +
                        // VerticalOffset + 10.
                        if(this.Mode == 0 &&
                           this.DisplaySegments[this.SegmentCount - 1].Y <
                           this.Owner.Y + this.Owner.VerticalOffset + 10)
                        {
                            ListMenu.DrawRect(this.DisplaySegments[this.SegmentCount - 1].X - this.handOffset * this.Direction,
                                this.DisplaySegments[this.SegmentCount - 1].Y,
                                2, 2, 0, a);
                        }
                        a.DrawImageAt(App.Dialogs.BattleScreen.ProgressTrack,
                            (float)(this.DisplaySegments[this.SegmentCount - 2].X - this.handOffset * this.Direction),
                            (float)this.DisplaySegments[this.SegmentCount - 2].Y, 3);
                        // LineSprite frame animFrame / 3 is drawn next to the second-to-last
                        // point, offset by 2 in X and 4 in Y.
                        App.Dialogs.BattleScreen.LineSprite.cmy(this.animFrame / 3,
                            (float)(this.DisplaySegments[this.SegmentCount - 2].X + 2 - this.handOffset * this.Direction),
                            (float)(this.DisplaySegments[this.SegmentCount - 2].Y + 4),
                            0, Core.GuiPainter.AlignRight | Core.GuiPainter.AlignLeft, a);
                        // The active item's icon blinks: it shows on frames where FrameCounter %
                        // 10 is 6 to 9, 55 above the owner's Y.
                        if(Core.GameScreen.FrameCounter % 10 > 5 && this.ActiveItem > 0)
                        {
                            Game.PlaceholderElement item = ItemCatalog.gdb((short)this.ActiveItem) != null ? (Game.PlaceholderElement)ItemCatalog.gdb((short)this.ActiveItem) : null;
                            if(item != null)
                            {
                                item.Draw(a,
                                    this.Owner.X - this.handOffset * this.Direction,
                                    this.Owner.Y - 55, 3);
                            }
                        }
                        return;
                    }
                    else
                    {
                        UnityEngine.GUIUtility.ScaleAroundPivot(
                            new UnityEngine.Vector2(1f / Core.Controller.Scale, 1f / Core.Controller.Scale),
                            UnityEngine.Vector2.zero);
                        int index;
                        for(index = 0; index < this.SegmentCount - 1 - this.Mode; ++index)
                        {
                            if(this.DisplaySegments[index + 1].Y < this.Owner.Y + this.Owner.VerticalOffset + 20)
                            {
                                // Here the added offset is -handOffset on the default layer and 0
                                // otherwise. With handOffset -2, the default layer (Direction 1)
                                // gets -2 from Tick and +2 here, ending at the raw position, while
                                // the other layer (Direction -1) keeps the +2 from Tick.
                                a.DrawLine(this.DisplaySegments[index].X +
                                      this.handOffset * ((this.Owner.Layer == App.Core.Walker.DefaultLayer ? -1 : 0)),
                                        this.DisplaySegments[index].Y,
                                        (float)(this.DisplaySegments[index + 1].X + 
                                               this.handOffset * ((this.Owner.Layer == App.Core.Walker.DefaultLayer ? -1 : 0))),
                                        (float)this.DisplaySegments[index + 1].Y);
                            }
                        }
                        UnityEngine.GUIUtility.ScaleAroundPivot(new UnityEngine.Vector2(Core.Controller.Scale, Core.Controller.Scale), 
                            UnityEngine.Vector2.zero);
                        if(this.Mode == 0 && this.DisplaySegments[this.SegmentCount - 1].Y < this.Owner.Y + this.Owner.VerticalOffset + 10)
                        {
                            ListMenu.DrawRect(
                                this.DisplaySegments[this.SegmentCount - 1].X +
                                this.handOffset * ((this.Owner.Layer == App.Core.Walker.DefaultLayer ? -1 : 0)),
                                this.DisplaySegments[this.SegmentCount - 1].Y, 2, 2, 0, a);
                        }
                        a.DrawImageAt(App.Dialogs.BattleScreen.ProgressTrack,
                            (float)(this.DisplaySegments[this.SegmentCount - 2].X + this.handOffset * ((this.Owner.Layer == App.Core.Walker.DefaultLayer ? -1 : 0))),
                            (float)this.DisplaySegments[this.SegmentCount - 2].Y, 3);
                    }
                }
                return;
            }
        }

        public bool IsLanded()
        {
            bool landed;
            // States 2 and 13 are the two states that SetAnchor and UpdateFlip assign; either one
            // counts as landed.
            if(this.Owner.State == 2 || this.Owner.State == 13)
            {
                landed = true;
            }
            else
            {
                landed = false;
            }
            return landed;
        }

        public Gameplay.Actor Owner;

        public int Direction = 1;

        /// <summary>
        /// Default only; the constructor replaces it with a random count.
        /// </summary>
        public sbyte SegmentCount = 9;

        public Core.GridPoint[] Segments;

        /// <summary>
        /// Rebuilt every Tick from Segments and used for drawing and sparks; nothing here copies it
        /// back into Segments.
        /// </summary>
        public Core.GridPoint[] DisplaySegments;

        /// <summary>
        /// Two pin positions set by InitAnchors; SetAnchor copies one of them into point 0, and
        /// Advance stacks every point on index 1.
        /// </summary>
        private Core.GridPoint[] anchors;

        private int advanceCount;

        /// <summary>
        /// Links up to Tension + 1 long are left alone by the constraints.
        /// </summary>
        public int Tension = DefaultTension;

        public int VerticalSpeed = -(8);

        /// <summary>
        /// 0 after ResetState and set to 1 by UpdateSegments once the chain stops moving; loop
        /// bounds in UpdateSegments and Draw subtract it.
        /// </summary>
        public int Mode;

        public int FlipTimer = -(1);

        private int sparkCycle = 25;

        /// <summary>
        /// Item id whose icon Draw shows; only values above 0 show the icon or enable wiggling.
        /// </summary>
        public int ActiveItem = -(1);

        private int pendingIndex = -(1);

        private int idleTimer;

        public bool Boosting;

        public bool Reversed;

        public bool NeedsReset;

        private bool settled;

        /// <summary>
        /// X and Y hold a spark's position, and Z holds its age in ticks.
        /// </summary>
        private Core.GridPoint[] sparks;

        /// <summary>
        /// Z works as a flag: -1 requests a re-seed, 0 follows seeding, and -2 is set once the
        /// chain has settled.
        /// </summary>
        private Core.GridPoint tipOrigin;

        private Core.GridPoint tipTarget;

        private Core.GridPoint tipPosition;

        private int handOffset;

        private int wiggleFrame;

        private int wiggleDelay;

        private int animFrame;

        public static int Width = 322;

        public static int ModeIdle = 0;

        public static int ModeRun = 1;

        public static int ModeFall = 2;

        public static int DefaultTension = 10;

        /// <summary>
        /// Subtracted from the predecessor's Y when the forward pass computes its pull angle.
        /// </summary>
        private static int gravityOffset = 0;

        /// <summary>
        /// Added to the tail's X each tick while the tail's Y is below the owner's Y +
        /// VerticalOffset + 5.
        /// </summary>
        private static int drift = 10;

        public static int[] Palette = new int[] {12577266, 10341591};
    }
}
