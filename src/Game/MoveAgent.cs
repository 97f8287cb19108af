/*
 * Holds a movable entity's position, a target point and per-axis step sizes. It offers several
 * ways to move toward the target: halving the remaining gap on each call, fixed per-axis steps
 * that snap on arrival, or adding the raw steps as velocity. Activation and drawing are delegated
 * to SceneRenderer at the current X and Y, so it must be assigned before Activate or Paint. Most
 * other fields are plain state with no logic here.
 */
using System;
using UnityEngine;
using Core;
using Network;
using App.Localization;
using Gameplay;

namespace Game
{
    public class MoveAgent : EntityBase
    {
        public RenderableBase SceneRenderer;
        public int Level;
        public int Lives;
        public int Rank;
        public int Health2;
        public int Ammo;
        public int Coins;
        public int Bonus;
        public int Combo;
        public int MoveCount;
        public int Stage;
        public int StepX;
        public int StepY;
        public int Tick;
        public int Timer;
        public int Cooldown;
        public int Rounds;
        public short Speed;
        public bool IsMoving;
        public bool IsPaused;
        public bool IsVisible;
        public bool IsActive;
        public Actor Score;
        public TextureImage FrontImage;
        public TextureImage BackImage;
        public TextureImage ShadowImage;
        public String Label = StringResources.GetString5();
        public TileSheet MoveSettings;
        public ObjectList History = new ObjectList();
        public int TargetY;
        public int TargetX;
        public int StartDistance;

        public MoveAgent() { }

        public MoveAgent(int lt, int rb)
        {
            this.X = lt;
            this.Y = rb;
        }

		public MoveAgent(int _left, int _top, int _value)
		{
			this.X = _left;
            this.Y = _top;
            // The short cast keeps only the low 16 bits, so 70000 becomes 4464.
            this.TargetX = ((short)_left);
            this.TargetY = ((short)_top);
			this.Speed = ((short)_value);
		}

		/** Aims a target. */
		public void SetTarget(int x, int y) {
			this.TargetX = ((short)x);
			this.TargetY = ((short)y);
            // Records the distance at targeting time as the baseline for AdvanceStep's near-target
            // test.
            this.StartDistance = (short)TrigMath.Distance(this.X, this.Y, this.TargetX, this.TargetY);
		}

		/** Trace */
		public int AdvanceStep() {
            // Return codes: -1 already at the target, 0 snapped onto it during this call, 2 within
            // a fifth of the starting distance, 1 still moving.
            if (X == TargetX && Y == TargetY) {
				return -1;
			}
			// Integer halving truncates toward zero, so gaps up to 3 on both axes count as close:
			// a gap of 3 halves to 1 and triggers the snap.
			if (TrigMath.Abs((TargetX - X) / 2) <= 1
					&& TrigMath.Abs((TargetY - Y) / 2) <= 1) {
				X = TargetX;
                Y = TargetY;
				return 0;
			}
            if (X != TargetX) {
                // Moves half the remaining gap: going from X=0 toward 100 gives 50, then 75, then
                // 87.
                X += (TargetX - X) / 2;
			}
            if (Y != TargetY) {
                Y += (TargetY - Y) / 2;
			}
            int distance = TrigMath.Distance(X, Y, TargetX, TargetY);
            // With StartDistance 100, returns 2 once the distance is 20 or less; a StartDistance
            // below 5 makes the threshold 0.
            if (distance <= StartDistance / 5) {
				return 2;
			}
			return 1;
		}
        // View

        public override void Activate()
		{
            SceneRenderer.Update();
		}

        public override void Paint(GuiPainter g)
		{
            SceneRenderer.Draw(g, X, Y);
		}

        public override void Place(short x, short y, int valueA, int valueB)
        {
            this.X = x;
            this.Y = y;
        }

		public void AdvanceTick() {
			// Same movement as ApplyVelocity, but also counts the move.
			MoveCount++;
            X += StepX;
            Y += StepY;
		}

		public void ApplyVelocity() {
            X += StepX;
            Y += StepY;
		}

		/** Run horizontally. */
		public void StepX2() {
			if (TrigMath.Abs(StepX) > 0) {
				// Moves by StepX toward the target and snaps once the gap is smaller than the
				// step. From X=10 toward 0 with StepX=4, X goes to 6, then 2, then 0, because 2 <
				// 4; StepX then becomes 0.
				if (TrigMath.Abs(X - TargetX) < TrigMath.Abs(StepX)) {
                    X = TargetX;
					StepX = 0;
				} else {
					int direction = 1;
                    if (X > TargetX) {
						direction = -1;
					}
                    X += StepX * direction;
				}
			} else {
                // A zero step snaps straight to the target.
                X = TargetX;
                StepX = 0;
			}
		}

		/** Run vertically. */
		public void StepY2() {
            // Works like StepX2 on the vertical axis, using Y, TargetY and StepY.
            if (TrigMath.Abs(StepY) > 0) {
                if (TrigMath.Abs(Y - TargetY) < TrigMath.Abs(StepY)) {
                    Y = TargetY;
                    StepY = 0;
				} else {
					int direction = 1;
                    if (Y > TargetY) {
						direction = -1;
					}
                    Y += StepY * direction;
				}
			} else {
                Y = TargetY;
                StepY = 0;
			}
		}
	}
}
