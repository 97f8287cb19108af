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
            this.Health = lt;
            this.MaxHealth = rb;
        }

		public MoveAgent(int _left, int _top, int _value)
		{
			this.Health = _left;
            this.MaxHealth = _top;
            this.TargetX = ((short)_left);
            this.TargetY = ((short)_top);
			this.Speed = ((short)_value);
		}

		/** Aims a target. */
		public void SetTarget(int x, int y) {
			this.TargetX = ((short)x);
			this.TargetY = ((short)y);
            this.StartDistance = (short)TrigMath.Distance(this.Health, this.MaxHealth, this.TargetX, this.TargetY);
		}

		/** Trace */
		public int AdvanceStep() {
            if (Health == TargetX && MaxHealth == TargetY) {
				return -1;
			}
			if (TrigMath.Abs((TargetX - Health) / 2) <= 1
					&& TrigMath.Abs((TargetY - MaxHealth) / 2) <= 1) {
				Health = TargetX;
                MaxHealth = TargetY;
				return 0;
			}
            if (Health != TargetX) {
                Health += (TargetX - Health) / 2;
			}
            if (MaxHealth != TargetY) {
                MaxHealth += (TargetY - MaxHealth) / 2;
			}
            int distance = TrigMath.Distance(Health, MaxHealth, TargetX, TargetY);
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
            SceneRenderer.Draw(g, Health, MaxHealth);
		}

        public override void Place(short x, short y, int valueA, int valueB)
        {
            this.Health = x;
            this.MaxHealth = y;
        }

		public void AdvanceTick() {
			MoveCount++;
            Health += StepX;
            MaxHealth += StepY;
		}

		public void ApplyVelocity() {
            Health += StepX;
            MaxHealth += StepY;
		}

		/** Run horizontally. */
		public void StepX2() {
			if (TrigMath.Abs(StepX) > 0) {
				if (TrigMath.Abs(Health - TargetX) < TrigMath.Abs(StepX)) {
                    Health = TargetX;
					StepX = 0;
				} else {
					int direction = 1;
                    if (Health > TargetX) {
						direction = -1;
					}
                    Health += StepX * direction;
				}
			} else {
                Health = TargetX;
                StepX = 0;
			}
		}

		/** Run vertically. */
		public void StepY2() {
            if (TrigMath.Abs(StepY) > 0) {
                if (TrigMath.Abs(MaxHealth - TargetY) < TrigMath.Abs(StepY)) {
                    MaxHealth = TargetY;
                    StepY = 0;
				} else {
					int direction = 1;
                    if (MaxHealth > TargetY) {
						direction = -1;
					}
                    MaxHealth += StepY * direction;
				}
			} else {
                MaxHealth = TargetY;
                StepY = 0;
			}
		}
	}
}
