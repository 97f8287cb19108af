/*
 * Drives a creature that follows an actor (Target3). It spawns near the actor, queues a waypoint
 * whenever the actor has moved more than 40 pixels from the last one, and otherwise wanders and
 * idles. Activate is the per-frame update: it advances the 12-step animation Timer, switches
 * between pausing and walking through State and PauseTicks, and moves through MoveTowardTarget,
 * which calls ResetMovement when a leg ends. Paint and DrawStatusBar use the same State and Timer,
 * through frameSequences, to pick a tile from the actor's item renderer. Every 250 updates it may
 * also show a message bubble above itself.
 */
using System;
using UnityEngine;
using App.Core;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;

namespace App.Dialogs
{
	public class Enemy : CreatureUnit
	{
        static Enemy()
        {
            // There is one row per State (0 idle, 1 walking, 2 the alternate pose), each 12
            // entries long to match the Timer range 0..11. Each entry indexes renderer.TileIds and
            // the TileOffsets arrays.
            Enemy.frameSequences = new sbyte[][]
            {
                new sbyte[]
                {
                    3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3
                },
                new sbyte[]
                {
                    0, 0, 0, 1, 1, 1, 0, 0, 0, 1, 1, 1
                },
                new sbyte[]
                {
                    2, 2, 2, 3, 3, 3, 2, 2, 2, 3, 3, 3
                }
            };
        }

        public Enemy(Actor a)
		{
			this.Direction = 4;
			this.Target3 = a;
			this.Target2 = new GridPoint();
			// The spawn point is within about 40 pixels left or right and 20 up or down of the
			// actor, and it also becomes the first target and the movement origin.
			this.Target2.X = this.Target3.X - 40 + TrigMath.RandomUpTo(80);
			this.Target2.Y = this.Target3.Y - 20 + TrigMath.RandomUpTo(40);
			this.StartX = this.X = this.Target2.X;
			this.StartY = this.Y = this.Target2.Y;
			TileRenderer renderer = (TileRenderer)ItemCatalog.GetRenderer(this.Target3.TargetItem);
			this.speedLevel = renderer.BaseOffsetX;
		}

		public override void PickRandomTarget()
		{
			// Queued waypoints from TrackTarget take priority. Without any, the creature drifts
			// horizontally by a random step of roughly -10..+10 on its current row.
			if (this.waypoints.GetCount() > 0)
			{
				GridPoint point = (GridPoint)this.waypoints.GetAt(0);
				this.Target2.X = point.X;
				this.Target2.Y = point.Y;
				this.waypoints.RemoveAt(0);
			}
			else
			{
				int num = TrigMath.RandomUpTo(20) - 10;
				// The step is dropped when it would put the target 35 or more pixels from
				// GameBootstrap.Connection.X, which keeps the drift close to that point.
				if (TrigMath.Abs(this.Target2.X + num - GameBootstrap.Connection.X) >= 35)
				{
					num = 0;
				}
				this.Target2.X += num;
				this.Target2.Y = this.Y;
			}
			// Tiles are 24 pixels, so the map spans MapColumns*24 by MapRows*24. Each branch
			// returns, so only the first out-of-range coordinate is pulled back inside on a given
			// call.
			if (this.Target2.X < 0)
			{
				this.Target2.X = 5;
				return;
			}
			if (this.Target2.X > GameState.MapColumns * 24)
			{
				this.Target2.X = GameState.MapColumns * 24 - 5;
				return;
			}
			if (this.Target2.Y < 0)
			{
				this.Target2.Y = 5;
				return;
			}
			if (this.Target2.Y > GameState.MapRows * 24 - 24)
			{
				this.Target2.Y = GameState.MapRows * 24 - 30;
			}
		}

        public override void ChooseTarget()
		{
			this.PickRandomTarget();
		}

		public override void Activate()
		{
			// The animation clock runs faster with speedLevel: at 0 it ticks every third frame,
			// and at 2 it ticks every frame.
			if (GameScreen.FrameCounter % (3 - this.speedLevel) == 0)
			{
				this.Timer++;
			}
			// Bobbing applies only to an airborne walker at its starting height. The offset swings
			// between -4 and +4, because it reverses once it passes 3 or -3.
			if (GameScreen.FrameCounter % 1 == 0 && this.State == 1 && this.Y == this.StartY && this.airborne)
			{
				if (this.bobDirection == 1)
				{
					this.bobOffset++;
					if (this.bobOffset > 3)
					{
						this.bobDirection = -1;
					}
				}
				else
				{
					this.bobOffset--;
					if (this.bobOffset < -3)
					{
						this.bobDirection = 1;
					}
				}
			}
			if (this.Timer >= 12)
			{
				this.Timer = 0;
			}
			this.TrackTarget();
			if (this.State != 1)
			{
				// During a pause, each wrap of Timer to 0 rerolls the pose. Any roll other than 2
				// means idle, and a roll of 2 also turns to a random facing. Airborne creatures
				// always use pose 2.
				if (this.PauseTicks > 0)
				{
					if (this.Timer == 0)
					{
						this.State = (sbyte)TrigMath.RandomUpTo(3 + this.speedLevel * 2);
						if (this.State != 2)
						{
							this.State = 0;
						}
						else
						{
							this.Layer = (sbyte)TrigMath.RandomPick((int)Walker.DefaultLayer, (int)Walker.BaseLayer);
						}
						if (this.airborne)
						{
							this.State = 2;
						}
					}
					this.PauseTicks--;
					// If the actor gets more than 35 pixels away, the pause is cut short. Because
					// base.ResetMovement is called here, the pause length set by this class's
					// override is not applied.
					if (TrigMath.Distance(this.X, this.Y, this.Target3.X, this.Target3.Y) > 35)
					{
						base.ResetMovement();
						this.PauseTicks = 0;
						this.Step = 4;
					}
					return;
				}
				// With the pause over, a new target is chosen. Layer doubles as the horizontal
				// facing, and Paint mirrors the sprite when it is BaseLayer.
				this.ChooseTarget();
				if (this.Target2.X > this.X)
				{
					this.Layer = Walker.DefaultLayer;
				}
				else
				{
					this.Layer = Walker.BaseLayer;
				}
				this.RecalculateTarget();
				this.State = 1;
			}
			else
			{
                this.MoveTowardTarget();
			}
			// With bubbleTicks counting every update, a bubble appears only every 250 updates, and
			// only while the actor's Spacing is 50 or less.
			this.bubbleTicks++;
			if (this.bubbleTicks >= 250)
			{
				this.bubbleTicks = 0;
				if (this.Target3.Spacing <= 50)
				{
					this.Projectile2 = new Bubble(25, StringTable.MessagePrefix + StringResources.GetString78() + StringTable.MessageSuffix, (sbyte)0, -1);
					this.Projectile2.MoveTo(this.X, this.Y - 45);
				}
			}
			if (this.Projectile2 != null)
			{
				this.Projectile2.MoveTo(this.X, this.Y - 45);
				// A finished bubble is released, and EnsureProjectile is then called.
				if (this.Projectile2.IsFinished())
				{
					this.Projectile2 = null;
					this.EnsureProjectile();
				}
			}
		}

        private void TrackTarget()
        {
            // A waypoint is queued only when the actor has moved more than 40 pixels from the last
            // recorded point. This stops small movements from flooding the queue.
            if (this.lastTargetX == this.Target3.X && this.lastTargetY == this.Target3.Y)
            {
                return;
            }
            if (TrigMath.Distance(this.lastTargetX, this.lastTargetY, this.Target3.X, this.Target3.Y) <= 40)
            {
                return;
            }
            // The waypoint is set 10 to about 30 pixels beside the actor, on the left when the
            // actor's Layer is DefaultLayer. The offset is dropped unless the tile there has type
            // 80.
            int num = 10 + TrigMath.RandomUpTo(20);
            if (this.Target3.Layer == Walker.DefaultLayer)
            {
                num = -(10 + TrigMath.RandomUpTo(20));
            }
            if (GameState.GetTileType(this.Target3.X + num, this.Target3.Y) != 80)
            {
                num = 0;
            }
            this.waypoints.Add(new GridPoint(this.Target3.X + num, this.Target3.Y));
            this.lastTargetX = this.Target3.X + num;
            this.lastTargetY = this.Target3.Y;
        }

        public override void ResetMovement()
		{
			base.ResetMovement();
			// By default a leg ends in a pause of 50 to roughly 150 updates.
			this.PauseTicks = 50 + TrigMath.RandomUpTo(100);
			// If waypoints are queued, the pause is skipped and the next leg starts at once. Its
			// Step of 2 + speedLevel makes it faster than a wander leg, whose Step is 1 plus a
			// random amount up to speedLevel.
			if (this.waypoints.GetCount() > 0)
			{
				this.ChooseTarget();
				if (this.Target2.X > this.X)
				{
					this.Layer = Walker.DefaultLayer;
				}
				else
				{
					this.Layer = Walker.BaseLayer;
				}
				this.RecalculateTarget();
				this.State = 1;
				this.PauseTicks = 0;
				this.MoveTicks = 1;
				this.Step = 2 + this.speedLevel;
				return;
			}
			this.Step = 1 + TrigMath.RandomUpTo(this.speedLevel);
		}

        public override void Paint(GuiPainter a)
		{
			// Drawing is skipped when the creature is more than 15 pixels outside the horizontal
			// view, when the actor is paused, or when a hint is showing in the formation editor.
			if (this.X + 15 < CameraViewport.GetShared().ViewX || this.X - 15 > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth || this.Target3.IsPaused || GameScreen.HintLevel > 0 && (object)GameScreen.CurrentScene == (object)FormationEditor.GetInstance())
			{
				return;
			}
			TileRenderer renderer = (TileRenderer)ItemCatalog.GetRenderer(this.Target3.TargetItem);
			if (renderer != null && renderer.spriteId != -1)
			{
				// Sprite ids from 2000 up use standalone SpriteFrame textures. Lower ids use an
				// atlas region (CardInfo) whose image is decoded on first use and then cached in
				// frameData.Image.
				if (renderer.spriteId >= 2000)
				{
					SpriteFrame frame = ItemCatalog.GetSpriteFrame(renderer.TileIds[Enemy.frameSequences[this.State][this.Timer]]);
					// If the first tile's Y offset plus the frame height is below -10, the sprite
					// sits entirely above the ground point, so the creature is treated as
					// airborne. This flag is only ever set, never cleared, and it selects shadow
					// Materials[0] instead of [1].
					if (!this.airborne && renderer.TileOffsetsY[0] + frame.Height < -10 && frame.Height > 0)
					{
						this.airborne = true;
						this.bobDirection = 1;
					}
					if (frame.Index != -1)
					{
						a.DrawImageAt(Enemy.Materials[this.airborne ? 0 : 1], (float)this.X, (float)(this.Y - 1), 3);
						a.DrawImageAligned(frame.Texture, 0, 0, frame.Texture.TileWidth(), frame.Texture.TileHeight(), (int)this.Layer, this.X - frame.Texture.TileWidth() / 2, this.Y - this.bobOffset + renderer.TileOffsetsY[Enemy.frameSequences[this.State][this.Timer]], 0);
					}
				}
				else
				{
					CardInfo card = ItemCatalog.SpriteFrames[(int)renderer.TileIds[Enemy.frameSequences[this.State][this.Timer]]];
					if (!this.airborne && renderer.TileOffsetsY[0] + card.Height < -10 && card.Height > 0)
					{
						this.airborne = true;
						this.bobDirection = 1;
					}
					a.DrawImageAt(Enemy.Materials[this.airborne ? 0 : 1], (float)this.X, (float)(this.Y - 1), 3);
					FrameData frameData = ItemCatalog.GetFrameData((int)card.ImageId);
					if (frameData != null)
					{
						if (frameData.Image == null)
						{
							frameData.Image = TrigMath.ToAd(ByteConverter.ToBytes(frameData.Data));
						}
						// With BaseLayer the X offset is mirrored around X. For example, with an
						// offset of 5 and a width of 20 the image spans X-25..X-5 instead of
						// X+5..X+25.
						a.DrawImageAligned(frameData.Image, (int)card.SourceX, (int)card.SourceY, (int)card.Width, (int)card.Height, (int)this.Layer, this.X + renderer.TileOffsetsX[Enemy.frameSequences[this.State][this.Timer]] - ((this.Layer == Walker.BaseLayer) ? (renderer.TileOffsetsX[Enemy.frameSequences[this.State][this.Timer]] * 2 + card.Width) : 0), this.Y + this.bobOffset + renderer.TileOffsetsY[Enemy.frameSequences[this.State][this.Timer]], 0);
					}
				}
			}
			if (this.Projectile2 != null)
			{
				this.Projectile2.Draw(a);
			}
		}

        public void DrawStatusBar(GuiPainter gl, int x, int y, int per)
        {
            TileRenderer renderer = (TileRenderer)ItemCatalog.GetRenderer(this.Target3.TargetItem);
            if (renderer == null || renderer.spriteId == -1)
            {
                return;
            }
            int num = y + renderer.TileOffsetsY[Enemy.frameSequences[this.State][this.Timer]];
            ListMenu.DrawRect(x - 10, num - 10, 20, 3, 11381824, gl);
            gl.SetColor(11072024);
            gl.DrawOutline((float)(x - 10), (float)(num - 10), 20f, 3f);
            // The bar is 20 pixels wide and fills in proportion to per, so per 50 gives 10 pixels.
            ListMenu.DrawRect(x - 9, num - 9, per * 20 / 100, 2, 16644608, gl);
            if (renderer.spriteId >= 2000)
            {
                SpriteFrame frame = ItemCatalog.GetSpriteFrame(renderer.TileIds[Enemy.frameSequences[this.State][this.Timer]]);
                if (frame.Index != -1)
                {
                    gl.DrawImageAt(Enemy.Materials[this.airborne ? 0 : 1], (float)x, (float)(y - 1), 3);
                    gl.DrawImageAligned(frame.Texture, 0, 0, frame.Texture.TileWidth(), frame.Texture.TileHeight(), (int)this.Layer, x + renderer.TileOffsetsX[Enemy.frameSequences[this.State][this.Timer]] - ((this.Layer == Walker.BaseLayer) ? (renderer.TileOffsetsX[Enemy.frameSequences[this.State][this.Timer]] * 2 + frame.Texture.TileWidth()) : 0), num + this.bobOffset, 0);
                    return;
                }
            }
            else
            {
                CardInfo card = ItemCatalog.SpriteFrames[(int)renderer.TileIds[Enemy.frameSequences[this.State][this.Timer]]];
                gl.DrawImageAt(Enemy.Materials[this.airborne ? 0 : 1], (float)x, (float)(y - 1), 3);
                FrameData frameData = ItemCatalog.GetFrameData((int)card.ImageId);
                if (frameData == null)
                {
                    return;
                }
                if (frameData.Image == null)
                {
                    frameData.Image = TrigMath.ToAd(ByteConverter.ToBytes(frameData.Data));
                }
                gl.DrawImageAligned(frameData.Image, (int)card.SourceX, (int)card.SourceY, (int)card.Width, (int)card.Height, (int)this.Layer, x + renderer.TileOffsetsX[Enemy.frameSequences[this.State][this.Timer]] - ((this.Layer == Walker.BaseLayer) ? (renderer.TileOffsetsX[Enemy.frameSequences[this.State][this.Timer]] * 2 + card.Width) : 0), num + this.bobOffset, 0);
            }
        }

		public override void MoveTowardTarget()
		{
			// Speed scales with the actor's Spacing below 70. For example, Step 4 with Spacing 50
			// gives 2, and the speed never drops below 1.
			int num = this.Step * this.Target3.Spacing / 100;
			if (this.Target3.Spacing >= 70)
			{
				num = this.Step;
			}
			if (num < 1)
			{
				num = 1;
			}
			// The position is recomputed from the start point each tick, using sin and cos scaled
			// by 1024 (hence >>10), so rounding does not build up. With speed 2, MoveTicks 10 and
			// heading 0 this gives X = StartX + 20. Y is negated because screen Y grows downward.
			int num2 = num * (this.MoveTicks * TrigMath.CosDegrees(TrigMath.WrapAngle(this.HeadingAngle)) >> 10);
			int num3 = -num * (this.MoveTicks * TrigMath.SinDegrees(TrigMath.WrapAngle(this.HeadingAngle))) >> 10;
			this.X = this.StartX + num2;
			this.Y = this.StartY + num3;
			int num4 = TrigMath.Distance(this.StartX, this.StartY, this.X, this.Y);
			this.MoveTicks++;
			// The leg ends once the distance travelled exceeds TargetDistance.
			if (num4 > this.TargetDistance)
			{
				this.ResetMovement();
			}
		}

		public Actor Target3;

		/// <summary>
		/// Holds the queue of GridPoint positions filled by TrackTarget and read from the front by
		/// PickRandomTarget.
		/// </summary>
		private ObjectList waypoints = new ObjectList();

		private int lastTargetX;

		private int lastTargetY;

		/// <summary>
		/// Set from the renderer's BaseOffsetX. It raises the animation rate, leg speed and pose
		/// roll range.
		/// </summary>
		private int speedLevel;

		private int bobOffset;

		private int bobDirection;

		private bool airborne;

		public static TextureImage[] Materials = new TextureImage[2];

		private static GameObject bodyObject;

		public static Animation IdleAnimation;

		public static Animator BodyAnimator;

		public static AnimatorStateInfo[] StateInfos;

		private static sbyte[][] frameSequences;

		private int bubbleTicks;
	}
}
