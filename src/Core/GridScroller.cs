/*
 * Drives a touch-scrolled grid of cells and reports the picked cell to GameScreen.CurrentScene.
 * Setup sizes the grid and its scroll limits. Each frame, Update turns touches into drag offsets,
 * a cell index and flick velocity, and Animate applies that velocity and eases positions toward
 * their targets. SetupAndLog, UpdateAlt and AnimateAlt repeat this flow on the instance's Alt
 * positions, while Setup, Update and Animate use static positions shared by every instance. Both
 * flows share velocity, drag bases, accumulators, IdleFrames and the selection.
 */
namespace Core {
    using App.Dialogs;
    using App.Localization;
    using Gameplay;

    public class GridScroller {
        public GridScroller() { }

        /// <summary>
        /// RowCount counts whole cells along contentWidth and ColumnCount along contentHeight,
        /// dropping partial cells. For example, contentWidth 600 with cellWidth 100 gives 6 rows,
        /// and contentHeight 300 with cellHeight 100 gives 3 columns, 18 cells in all. Cell sizes
        /// must be non-zero. Resetting the static scroll positions affects every instance, while
        /// velocity, accumulators and gesture flags keep their old values.
        /// </summary>
        public void Setup(int startX, int originY, int cellHeight, int cellWidth, int contentHeight, int contentWidth, int viewHeight, int viewWidth, int padding) {
            SnapToCell = false;
            StartX = startX;
            // OriginY is kept in screen space by adding the global top offset; hit testing and row
            // picking both use it.
            OriginY = originY + GameScreen.TopOffset;
            RowCount = contentWidth / cellWidth;
            ColumnCount = contentHeight / cellHeight;
            Padding = padding;
            CellHeight = cellHeight;
            CellWidth = cellWidth;
            ContentWidth = contentWidth;
            ContentHeight = contentHeight;
            ViewWidth = viewWidth;
            ViewHeight = viewHeight;
            selectedIndex = 0;
            HorizontalScroll = (HorizontalTarget = 0);
            // Scroll limits are content minus view, floored at 0, so content smaller than its view
            // stays still.
            MaxScrollX = contentWidth - ViewWidth;
            if (MaxScrollX < 0) {
                MaxScrollX = 0;
            }

            VerticalScroll = (VerticalTarget = 0);
            MaxScrollY = contentHeight - ViewHeight;
            if (MaxScrollY < 0) {
                MaxScrollY = 0;
            }

            IsActive = true;
            frame = 0L;
        }

        /// <summary>
        /// Only IsActive is cleared; positions, velocity and the selection remain.
        /// </summary>
        public void Stop() {
            IsActive = false;
        }

        public void Hide() { Stop(); }

        public void Reset() { Stop(); }

        /// <summary>
        /// Stores the selection and, when no finger is down, moves the scroll targets so that cell
        /// is centred.
        /// </summary>
        public void SetTarget(int index) {
            selectedIndex = index;
            ScrollToSelection();
        }

        /// <summary>
        /// Must run once per frame before Animate. The frame counter advances even while input is
        /// blocked, so frames spent under a modal count toward a touch's elapsed time.
        /// </summary>
        public void Update() {
            frame += 1L;
            // QuickBar, PanelDialog and TradeWindow may stay open over the grid; any other modal,
            // or an overlay, stops all input handling.
            if (GameScreen.OverlayScreen != null || (GameScreen.ActiveModal != null && GameScreen.ActiveModal != QuickBar.GetInstance() && GameScreen.ActiveModal != PanelDialog.GetInstance() && GameScreen.ActiveModal != TradeWindow.GetInstance())) {
                return;
            }

            // A quick tap arms a five-frame countdown. While it runs no touch is read, and when it
            // reaches 0 the selection is committed with SetIndex and true, except on the Hud
            // scene.
            if (IdleFrames > 0) {
                IdleFrames--;
                if (IdleFrames == 0 && GameScreen.CurrentScene != Gameplay.Hud.Instance) {
                    GameScreen.CurrentScene.SetIndex(selectedIndex, true);
                }

                return;
            }

            // A touch starting inside the view begins a gesture. The touch start is consumed, the
            // drag bases come from the current scroll, and later steps are measured from the
            // pointer's start position.
            if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt(StartX, OriginY, ViewHeight, ViewWidth)) {
                lastPointerY = GameScreen.PointerStartY;
                lastPointerX = GameScreen.PointerStartX;
                GameScreen.IsTouchBegan = false;
                dragStartFrame = frame;
                DragStartX = HorizontalScroll;
                DragStartY = VerticalScroll;
                DragOriginY = VerticalScroll;
                HasGestureX = true;
                FlickSuppressed = false;
                IsDragging = true;
                // A touch that halts a still-moving flick is flagged so it skips the early
                // SetPaused(false) branch below; then the flick is stopped.
                if (VelocityX != 0 || VelocityY != 0) {
                    FlickSuppressed = true;
                }

                VelocityX = 0;
                VelocityY = 0;
            }

            if (HasGestureX) {
                // elapsed counts frames since the touch started and drives the preview, pause and
                // release decisions below.
                long elapsed = frame - dragStartFrame;
                int stepY = lastPointerY - GameScreen.PointerY;
                lastPointerY = GameScreen.PointerY;
                int stepX = lastPointerX - GameScreen.PointerX;
                lastPointerX = GameScreen.PointerX;
                if (GameScreen.IsTouchActive) {
                    // On even frames the pointer and frame are sampled; on release, flick speed is
                    // derived from the latest sample.
                    if (frame % 2L == 0L) {
                        LastTouchX = GameScreen.PointerY;
                        LastTouchY = GameScreen.PointerX;
                        lastSampleFrameX = frame;
                        lastSampleFrameY = frame;
                    }

                    VelocityX = 0;
                    VelocityY = 0;
                    // At or beyond an edge, a step moves the target by half (a rubber-band
                    // effect); inside the bounds it moves by the full step. So stepY 10 adds 5 at
                    // HorizontalTarget 0 but 10 at 50. HorizontalTarget follows vertical finger
                    // movement and VerticalTarget follows horizontal movement.
                    if (HorizontalTarget <= 0 || HorizontalTarget >= MaxScrollX) {
                        HorizontalTarget = DragStartX + (stepY / 2);
                        DragStartX = HorizontalTarget;
                    } else {
                        HorizontalTarget = DragStartX + stepY;
                        DragStartX = HorizontalTarget;
                    }

                    if (VerticalTarget <= 0 || VerticalTarget >= MaxScrollY) {
                        VerticalTarget = DragStartY + (stepX / 2);
                        DragStartY = VerticalTarget;
                    } else {
                        VerticalTarget = DragStartY + stepX;
                        DragStartY = VerticalTarget;
                    }

                    // While the finger is down, the scroll equals the target, so Animate's easing
                    // has nothing to close.
                    HorizontalScroll = HorizontalTarget;
                    VerticalScroll = VerticalTarget;
                    // During the first 20 frames, the cell under the finger is previewed with
                    // SetIndex and false. Take both targets at 0, PointerY - OriginY of 250,
                    // PointerX - StartX of 120, cell sizes of 100 and ColumnCount 3: row is 2 and
                    // column is 1, giving index 7. The index is clamped to
                    // 0..RowCount*ColumnCount-1.
                    if (elapsed < 20L) {
                        int row = (HorizontalTarget + GameScreen.PointerY - OriginY) / CellWidth;
                        int column = (VerticalTarget + GameScreen.PointerX - StartX) / CellHeight;
                        selectedIndex = (row * ColumnCount) + column;
                        if (selectedIndex < 0) {
                            selectedIndex = 0;
                        }

                        if (selectedIndex >= RowCount * ColumnCount) {
                            selectedIndex = (RowCount * ColumnCount) - 1;
                        }

                        SnapPending = true;
                        GameScreen.CurrentScene.SetIndex(selectedIndex, false);
                    }

                    // A drag of 10 px or more on either axis pauses the scene. A still finger held
                    // for 4 to 7 frames unpauses it, unless the touch stopped a flick.
                    if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10 || TrigMath.Abs(GameScreen.GetDragDeltaX()) >= 10) {
                        GameScreen.CurrentScene.SetPaused(true);
                    } else if (elapsed > 3L && elapsed < 8L && !FlickSuppressed) {
                        SnapPending = false;
                        GameScreen.CurrentScene.SetPaused(false);
                    }
                }

                // The frame on which GameScreen.IsDragging is set ends the gesture.
                if (GameScreen.IsDragging) {
                    FlickSuppressed = false;
                    HasGestureX = false;
                    // Flick speed is the distance since the last sample, divided by the frames
                    // since then, times 10. It applies only when the distance exceeds 40, fewer
                    // than 20 frames have passed, and the target lies strictly inside the bounds;
                    // for example, 60 px over 2 frames gives 300.
                    int frames = (int)(frame - lastSampleFrameX);
                    int distY = LastTouchX - GameScreen.PointerY;
                    int distX = LastTouchY - GameScreen.PointerX;
                    if (TrigMath.Abs(distY) > 40 && frames < 20 && HorizontalTarget > 0 && HorizontalTarget < MaxScrollX) {
                        VelocityX = (distY / frames) * 10;
                    }

                    frames = (int)(frame - lastSampleFrameY);
                    if (TrigMath.Abs(distX) > 40 && frames < 20 && VerticalTarget > 0 && VerticalTarget < MaxScrollY) {
                        VelocityY = (distX / frames) * 10;
                    }

                    // In snap mode, the vertical scroll settles on a multiple of ViewHeight. With
                    // ViewHeight 300 and VerticalScroll 450, a drag delta of 150 (over a third)
                    // targets 600, while a delta of 50 targets 300. For negative deltas the choice
                    // is reversed, and deltas within ±20 leave the target alone.
                    if (SnapToCell) {
                        if (GameScreen.GetDragDeltaX() > 20) {
                            if (GameScreen.GetDragDeltaX() > ViewHeight / 3) {
                                int nextCell = (VerticalScroll / ViewHeight) + 1;
                                VerticalTarget = nextCell * ViewHeight;
                                VelocityY = 0;
                            } else {
                                int currentCell = VerticalScroll / ViewHeight;
                                VerticalTarget = currentCell * ViewHeight;
                                VelocityY = 0;
                            }
                        }

                        if (GameScreen.GetDragDeltaX() < -20) {
                            if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > ViewHeight / 3) {
                                int currentCell = VerticalScroll / ViewHeight;
                                VerticalTarget = currentCell * ViewHeight;
                                VelocityY = 0;
                            } else {
                                int nextCell = (VerticalScroll / ViewHeight) + 1;
                                VerticalTarget = nextCell * ViewHeight;
                                VelocityY = 0;
                            }
                        }
                    }

                    // After this reset, a later gesture released before any new sample counts
                    // frame + 1 frames, which blocks a flick once frame has reached 19.
                    lastSampleFrameX = -1L;
                    lastSampleFrameY = -1L;
                    // A release with under 10 px of drag on both axes counts as a tap. A tap
                    // released within 4 frames unpauses the scene and defers the commit through
                    // the IdleFrames countdown. A longer press commits at once and pauses every
                    // scene except the Hud.
                    if (TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10) {
                        if (elapsed <= 4L) {
                            IdleFrames = 5;
                            GameScreen.CurrentScene.SetPaused(false);
                        } else {
                            GameScreen.CurrentScene.SetIndex(selectedIndex, true);
                            if (GameScreen.CurrentScene != Gameplay.Hud.Instance) {
                                GameScreen.CurrentScene.SetPaused(true);
                            }
                        }

                        SnapPending = false;
                        GameScreen.Backdrop.Refresh();
                    }

                    GestureEnded = false;
                    IsDragging = false;
                }
            }
        }

        /// <summary>
        /// Centres the selected cell, using row = index / ColumnCount and column = index %
        /// ColumnCount. With ColumnCount 3, index 7, CellWidth 100 and ViewWidth 300,
        /// HorizontalTarget = 200 - 150 + 50 = 100, which is then clamped to 0..MaxScrollX. Nothing
        /// changes while a finger is down, so a drag is never overridden. Setup must run first so
        /// that ColumnCount is non-zero.
        /// </summary>
        private void ScrollToSelection() {
            if (!GameScreen.IsTouchActive) {
                HorizontalTarget = (selectedIndex / ColumnCount * CellWidth) - (ViewWidth / 2) + (CellWidth / 2);
                if (HorizontalTarget < 0) {
                    HorizontalTarget = 0;
                }

                if (HorizontalTarget > MaxScrollX) {
                    HorizontalTarget = MaxScrollX;
                }

                // For the first row, or a row past RowCount - 1, the scroll jumps straight to the
                // target; Animate eases toward other rows.
                if (selectedIndex / ColumnCount > RowCount - 1 || selectedIndex / ColumnCount == 0) {
                    HorizontalScroll = HorizontalTarget;
                }

                VerticalTarget = (selectedIndex % ColumnCount * CellHeight) - (ViewHeight / 2) + (CellHeight / 2);
                if (VerticalTarget < 0) {
                    VerticalTarget = 0;
                }

                if (VerticalTarget > MaxScrollY) {
                    VerticalTarget = MaxScrollY;
                }

                // Column 0 likewise jumps at once, while other columns are eased.
                if (selectedIndex % ColumnCount > ColumnCount - 1 || selectedIndex % ColumnCount == 0) {
                    VerticalScroll = VerticalTarget;
                }
            }
        }

        /// <summary>
        /// Must run once per frame after Update and uses the same blocking test. Velocity moves the
        /// scroll directly and drags the target along, so the easing step acts only once velocity
        /// is gone or a target has been set elsewhere.
        /// </summary>
        public void Animate() {
            if (GameScreen.OverlayScreen != null || (GameScreen.ActiveModal != null && GameScreen.ActiveModal != QuickBar.GetInstance() && GameScreen.ActiveModal != PanelDialog.GetInstance() && GameScreen.ActiveModal != TradeWindow.GetInstance())) {
                return;
            }

            if (VelocityX != 0) {
                // Out of bounds, a velocity is first capped at ±500 and loses a fifth, and it is
                // dropped once its magnitude falls under 110. For example, 600 is capped to 500
                // and becomes 400, and the later five-percent decay leaves 380.
                if (HorizontalScroll < 0 || HorizontalScroll > MaxScrollX) {
                    if (VelocityX > 500) {
                        VelocityX = 500;
                    } else if (VelocityX < -500) {
                        VelocityX = -500;
                    }

                    VelocityX -= VelocityX / 5;
                    if (TrigMath.Abs(VelocityX / 10) <= 10) {
                        VelocityX = 0;
                    }
                }

                // The position gains a fifteenth of the velocity, so 300 moves it 20.
                HorizontalScroll += VelocityX / 15;
                HorizontalTarget = HorizontalScroll;
                VelocityX -= VelocityX / 20;
            } else if (HorizontalScroll < 0) {
                HorizontalTarget = 0;
            } else if (HorizontalScroll > MaxScrollX) {
                HorizontalTarget = MaxScrollX;
            }

            if (VelocityY != 0) {
                if (VerticalScroll < 0 || VerticalScroll > MaxScrollY) {
                    if (VelocityY > 500) {
                        VelocityY = 500;
                    } else if (VelocityY < -500) {
                        VelocityY = -500;
                    }

                    VelocityY -= VelocityY / 5;
                    if (TrigMath.Abs(VelocityY / 10) <= 10) {
                        VelocityY = 0;
                    }
                }

                VerticalScroll += VelocityY / 15;
                VerticalTarget = VerticalScroll;
                VelocityY -= VelocityY / 20;
            } else if (VerticalScroll < 0) {
                VerticalTarget = 0;
            } else if (VerticalScroll > MaxScrollY) {
                VerticalTarget = MaxScrollY;
            }

            // Each frame this easing closes about a quarter of the gap and carries a four-bit
            // remainder. Target 100 from 0 moves 25, then 18 with 12 carried.
            if (HorizontalScroll != HorizontalTarget) {
                ForceX = (HorizontalTarget - HorizontalScroll) << 2;
                AccumX += ForceX;
                HorizontalScroll += AccumX >> 4;
                AccumX &= 15;
            }

            if (VerticalScroll != VerticalTarget) {
                ForceY = (VerticalTarget - VerticalScroll) << 2;
                AccumY += ForceY;
                VerticalScroll += AccumY >> 4;
                AccumY &= 15;
            }
        }

        /// <summary>
        /// Sizes the grid the same way as Setup, but resets only this instance's Alt positions and
        /// leaves the static ones alone. It then logs MaxScrollX, contentWidth and ViewWidth joined
        /// by two resource strings.
        /// </summary>
        public void SetupAndLog(int startX, int originY, int cellHeight, int cellWidth, int contentHeight, int contentWidth, int viewHeight, int viewWidth, int padding) {
            SnapToCell = false;
            StartX = startX;
            OriginY = originY + GameScreen.TopOffset;
            RowCount = contentWidth / cellWidth;
            ColumnCount = contentHeight / cellHeight;
            Padding = padding;
            CellHeight = cellHeight;
            CellWidth = cellWidth;
            ContentWidth = contentWidth;
            ContentHeight = contentHeight;
            ViewWidth = viewWidth;
            ViewHeight = viewHeight;
            selectedIndex = 0;
            AltHorizontalScroll = (AltHorizontalTarget = 0);
            MaxScrollX = contentWidth - ViewWidth;
            if (MaxScrollX < 0) {
                MaxScrollX = 0;
            }

            AltVerticalScroll = (AltVerticalTarget = 0);
            MaxScrollY = contentHeight - ViewHeight;
            if (MaxScrollY < 0) {
                MaxScrollY = 0;
            }

            IsActive = true;
            frame = 0L;
            Logger.Log($"{MaxScrollX}{StringResources.GetString225()}{contentWidth}{StringResources.GetString196()}{ViewWidth}");
        }

        /// <summary>
        /// Applies Animate's steps to the Alt positions. Its blocking test has no TradeWindow
        /// exception, so that window also stops this flow. VelocityX, VelocityY and the
        /// accumulators are the same fields Animate uses.
        /// </summary>
        public void AnimateAlt() {
            if (GameScreen.OverlayScreen != null || (GameScreen.ActiveModal != null && GameScreen.ActiveModal != QuickBar.GetInstance() && GameScreen.ActiveModal != PanelDialog.GetInstance())) {
                return;
            }

            if (VelocityX != 0) {
                if (AltHorizontalScroll < 0 || AltHorizontalScroll > MaxScrollX) {
                    if (VelocityX > 500) {
                        VelocityX = 500;
                    } else if (VelocityX < -500) {
                        VelocityX = -500;
                    }

                    VelocityX -= VelocityX / 5;
                    if (TrigMath.Abs(VelocityX / 10) <= 10) {
                        VelocityX = 0;
                    }
                }

                AltHorizontalScroll += VelocityX / 15;
                AltHorizontalTarget = AltHorizontalScroll;
                VelocityX -= VelocityX / 20;
            } else if (AltHorizontalScroll < 0) {
                AltHorizontalTarget = 0;
            } else if (AltHorizontalScroll > MaxScrollX) {
                AltHorizontalTarget = MaxScrollX;
            }

            if (VelocityY != 0) {
                if (AltVerticalScroll < 0 || AltVerticalScroll > MaxScrollY) {
                    if (VelocityY > 500) {
                        VelocityY = 500;
                    } else if (VelocityY < -500) {
                        VelocityY = -500;
                    }

                    VelocityY -= VelocityY / 5;
                    if (TrigMath.Abs(VelocityY / 10) <= 10) {
                        VelocityY = 0;
                    }
                }

                AltVerticalScroll += VelocityY / 15;
                AltVerticalTarget = AltVerticalScroll;
                VelocityY -= VelocityY / 20;
            } else if (AltVerticalScroll < 0) {
                AltVerticalTarget = 0;
            } else if (AltVerticalScroll > MaxScrollY) {
                AltVerticalTarget = MaxScrollY;
            }

            if (AltHorizontalScroll != AltHorizontalTarget) {
                ForceX = (AltHorizontalTarget - AltHorizontalScroll) << 2;
                AccumX += ForceX;
                AltHorizontalScroll += AccumX >> 4;
                AccumX &= 15;
            }

            if (AltVerticalScroll != AltVerticalTarget) {
                ForceY = (AltVerticalTarget - AltVerticalScroll) << 2;
                AccumY += ForceY;
                AltVerticalScroll += AccumY >> 4;
                AccumY &= 15;
            }
        }

        /// <summary>
        /// Handles gestures the same way as Update, but on the Alt positions, with GestureY and
        /// IsDraggingAlt as its own flags. selectedIndex, IdleFrames, drag bases and velocities are
        /// shared with Update, so running both flows on one instance mixes their state.
        /// </summary>
        public void UpdateAlt() {
            frame += 1L;
            if (GameScreen.OverlayScreen != null || (GameScreen.ActiveModal != null && GameScreen.ActiveModal != QuickBar.GetInstance() && GameScreen.ActiveModal != PanelDialog.GetInstance())) {
                return;
            }

            if (IdleFrames > 0) {
                IdleFrames--;
                if (IdleFrames == 0 && GameScreen.CurrentScene != Gameplay.Hud.Instance) {
                    GameScreen.CurrentScene.SetIndex(selectedIndex, true);
                }

                return;
            }

            if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt(StartX, OriginY, ViewHeight, ViewWidth)) {
                lastPointerY = GameScreen.PointerStartY;
                lastPointerX = GameScreen.PointerStartX;
                GameScreen.IsTouchBegan = false;
                dragStartFrame = frame;
                DragStartX = AltHorizontalScroll;
                DragStartY = AltVerticalScroll;
                DragOriginY = AltVerticalScroll;
                GestureY = true;
                FlickSuppressed = false;
                IsDraggingAlt = true;
                if (VelocityX != 0 || VelocityY != 0) {
                    FlickSuppressed = true;
                }

                VelocityX = 0;
                VelocityY = 0;
            }

            if (GestureY) {
                long elapsed = frame - dragStartFrame;
                int stepY = lastPointerY - GameScreen.PointerY;
                lastPointerY = GameScreen.PointerY;
                int stepX = lastPointerX - GameScreen.PointerX;
                lastPointerX = GameScreen.PointerX;
                if (GameScreen.IsTouchActive) {
                    if (frame % 2L == 0L) {
                        LastTouchX = GameScreen.PointerY;
                        LastTouchY = GameScreen.PointerX;
                        lastSampleFrameX = frame;
                        lastSampleFrameY = frame;
                    }

                    VelocityX = 0;
                    VelocityY = 0;
                    // As in Update, a step moves the target by half at or beyond an edge and by
                    // the full step inside.
                    if (AltHorizontalTarget <= 0 || AltHorizontalTarget >= MaxScrollX) {
                        AltHorizontalTarget = DragStartX + (stepY / 2);
                        DragStartX = AltHorizontalTarget;
                    } else {
                        AltHorizontalTarget = DragStartX + stepY;
                        DragStartX = AltHorizontalTarget;
                    }

                    if (AltVerticalTarget <= 0 || AltVerticalTarget >= MaxScrollY) {
                        AltVerticalTarget = DragStartY + (stepX / 2);
                        DragStartY = AltVerticalTarget;
                    } else {
                        AltVerticalTarget = DragStartY + stepX;
                        DragStartY = AltVerticalTarget;
                    }

                    AltHorizontalScroll = AltHorizontalTarget;
                    AltVerticalScroll = AltVerticalTarget;
                    if (elapsed < 20L) {
                        // The cell preview uses the same arithmetic as Update, applied to the Alt
                        // targets.
                        int row = (AltHorizontalTarget + GameScreen.PointerY - OriginY) / CellWidth;
                        int column = (AltVerticalTarget + GameScreen.PointerX - StartX) / CellHeight;
                        selectedIndex = (row * ColumnCount) + column;
                        if (selectedIndex < 0) {
                            selectedIndex = 0;
                        }

                        if (selectedIndex >= RowCount * ColumnCount) {
                            selectedIndex = (RowCount * ColumnCount) - 1;
                        }

                        SnapPending = true;
                        GameScreen.CurrentScene.SetIndex(selectedIndex, false);
                    }

                    if (TrigMath.Abs(GameScreen.GetDragDeltaY()) >= 10 || TrigMath.Abs(GameScreen.GetDragDeltaX()) >= 10) {
                        GameScreen.CurrentScene.SetPaused(true);
                    } else if (elapsed > 3L && elapsed < 8L && !FlickSuppressed) {
                        SnapPending = false;
                        GameScreen.CurrentScene.SetPaused(false);
                    }
                }

                if (GameScreen.IsDragging) {
                    FlickSuppressed = false;
                    GestureY = false;
                    int frames = (int)(frame - lastSampleFrameX);
                    int distY = LastTouchX - GameScreen.PointerY;
                    int distX = LastTouchY - GameScreen.PointerX;
                    // The flick limits match Update: more than 40 px, fewer than 20 frames, and a
                    // target strictly inside the bounds.
                    if (TrigMath.Abs(distY) > 40 && frames < 20 && AltHorizontalTarget > 0 && AltHorizontalTarget < MaxScrollX) {
                        VelocityX = (distY / frames) * 10;
                    }

                    frames = (int)(frame - lastSampleFrameY);
                    if (TrigMath.Abs(distX) > 40 && frames < 20 && AltVerticalTarget > 0 && AltVerticalTarget < MaxScrollY) {
                        VelocityY = (distX / frames) * 10;
                    }

                    if (SnapToCell) {
                        if (GameScreen.GetDragDeltaX() > 20) {
                            if (GameScreen.GetDragDeltaX() > ViewHeight / 3) {
                                int nextCell = (AltVerticalScroll / ViewHeight) + 1;
                                AltVerticalTarget = nextCell * ViewHeight;
                                VelocityY = 0;
                            } else {
                                int currentCell = AltVerticalScroll / ViewHeight;
                                AltVerticalTarget = currentCell * ViewHeight;
                                VelocityY = 0;
                            }
                        }

                        if (GameScreen.GetDragDeltaX() < -20) {
                            if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > ViewHeight / 3) {
                                int currentCell = AltVerticalScroll / ViewHeight;
                                AltVerticalTarget = currentCell * ViewHeight;
                                VelocityY = 0;
                            } else {
                                int nextCell = (AltVerticalScroll / ViewHeight) + 1;
                                AltVerticalTarget = nextCell * ViewHeight;
                                VelocityY = 0;
                            }
                        }
                    }

                    lastSampleFrameX = -1L;
                    lastSampleFrameY = -1L;
                    if (TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10) {
                        if (elapsed <= 4L) {
                            IdleFrames = 5;
                            GameScreen.CurrentScene.SetPaused(false);
                        } else {
                            GameScreen.CurrentScene.SetIndex(selectedIndex, true);
                            if (GameScreen.CurrentScene != Gameplay.Hud.Instance) {
                                GameScreen.CurrentScene.SetPaused(true);
                            }
                        }

                        SnapPending = false;
                        GameScreen.Backdrop.Refresh();
                    }

                    GestureEnded = false;
                    IsDraggingAlt = false;
                }
            }
        }

        /// <summary>
        /// Easing accumulators, shared by both flows; each holds a remainder of 0 to 15 after a
        /// step.
        /// </summary>
        public int AccumX;
        public int ForceX;
        public int MaxScrollX;
        public int CellOriginX;
        public int ContentWidth;
        public int ContentHeight;
        public int ViewWidth;
        public int ViewHeight;
        public int ColumnCount;
        public int RowCount;
        public int CellHeight;
        public int CellWidth;
        public int StartX;
        public int OriginY;
        public int Padding;
        public int AccumY;
        public int ForceY;
        public int MaxScrollY;
        /// <summary>
        /// Static, so every GridScroller instance reads and writes these same positions through
        /// Setup, Update, Animate and SetTarget.
        /// </summary>
        public static int HorizontalScroll;
        public static int HorizontalTarget;
        public static int VerticalScroll;
        public static int VerticalTarget;
        public int AltHorizontalScroll;
        public int AltHorizontalTarget;
        public int AltVerticalScroll;
        public int AltVerticalTarget;
        /// <summary>
        /// Row-major cell index: row * ColumnCount + column.
        /// </summary>
        private int selectedIndex;
        public bool IsActive;
        public bool SnapToCell;
        public bool IsDragging;
        public bool IsDraggingAlt;
        private long dragStartFrame;
        private long frame;
        public int DragStartX;
        public int DragStartY;
        /// <summary>
        /// Flick velocities; each Animate frame moves the scroll by a fifteenth of them.
        /// </summary>
        public int VelocityX;
        public int VelocityY;
        public int LastTouchX;
        public int LastTouchY;
        /// <summary>
        /// Frames left before a deferred tap is committed; 0 when idle.
        /// </summary>
        public int IdleFrames;
        public int DragOriginY;
        public bool HasGestureX;
        public bool GestureEnded;
        public bool SnapPending;
        public bool FlickSuppressed;
        /// <summary>
        /// Frame of the last pointer sample, or -1 after a release.
        /// </summary>
        private long lastSampleFrameX;
        private long lastSampleFrameY;
        private int lastPointerX;
        private int lastPointerY;
        public bool GestureY;
    }
}
