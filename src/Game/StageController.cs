/*
 * Runs one short-lived visual effect attached to an Actor, selected by an integer type code. Init,
 * Update and Draw each switch on that code to a matching per-effect method, so a new type needs a
 * case in all three. Update increments a shared frame counter before dispatch. Finish empties the
 * agent lists and sets finished and frame to -1, which halts both Update and Draw. Particles live
 * as MoveAgent entries in the ObjectList fields, while fields such as counter, posX/posY, targetY,
 * duration and sheet are reused with a different meaning by each effect type.
 */
using System;
using App.Localization;
using Core;
using Network;
using Gameplay;
using Random = System.Random;
namespace Game
{
	public partial class StageController : Widget
	{
		/// <summary>
		/// Tries the bundled resource path first: default label, then folder, then prefix plus
		/// index. Only when that load returns null does it fall back to a sprite id offset by
		/// SpriteIdOffset, so index 3 becomes sprite 10003. A negative index returns null without
		/// loading anything.
		/// </summary>
		public static TextureImage LoadEffectImage(int index)
		{
			if (index < 0)
			{
				return null;
			}
			string fileName = StringResources.EffectImagePrefix() + index;
			string folder = StringResources.EffectImageFolder();
			TextureImage image = null;
			image = TextureImage.LoadResource(StringTable.GetDefaultLabel() + folder + fileName);
			if (image == null)
			{
				image = PathWalker.LoadSprite((short)(index + SpriteIdOffset)).Image;
			}
			return image;
		}

		/// <summary>
		/// frame is set to -1 as well as finished, because Draw checks both while Update checks
		/// only finished. spareAgents is not cleared here.
		/// </summary>
		public void Finish()
		{
			if (mainAgents.GetCount() > 0)
			{
				mainAgents.Clear();
			}
			if (burstAgents.GetCount() > 0)
			{
				burstAgents.Clear();
			}
			if (trailAgents.GetCount() > 0)
			{
				trailAgents.Clear();
			}
			finished = true;
			frame = -1;
		}

		/// <summary>
		/// Every list is allocated before the try block, so other methods can call GetCount safely
		/// even with a null actor. In that case effectType stays 0, Init never runs, and Update and
		/// Draw match no case.
		/// </summary>
		public StageController(short type, short kind, Actor actor, int param, int dir)
		{
			mainAgents = new ObjectList();
			burstAgents = new ObjectList();
			trailAgents = new ObjectList();
			spareAgents = new ObjectList();
			wanderSpeed = 3;
			// Twenty-four x, y offsets tracing a closed loop around the owner, with x in -5..5 and
			// y in -4..4; UpdateOrbit walks them in order.
			orbitOffsets = new int[][] { new int[] { -5, 0 }, new int[] { -5, 1 }, new int[] { -4, 2 }, new int[] { -3, 3 }, new int[] { -2, 4 }, new int[] { -1, 4 }, new int[] { 0, 4 }, new int[] { 1, 4 }, new int[] { 2, 4 }, new int[] { 3, 3 }, new int[] { 4, 2 }, new int[] { 5, 1 }, new int[] { 5, 0 }, new int[] { 5, -1 }, new int[] { 4, -2 }, new int[] { 3, -3 }, new int[] { 2, -4 }, new int[] { 1, -4 }, new int[] { 0, -4 }, new int[] { -1, -4 }, new int[] { -2, -4 }, new int[] { -3, -3 }, new int[] { -4, -2 }, new int[] { -5, -1 } };
			try
			{
				frame = 0;
				finished = false;
				if (actor == null)
				{
					return;
				}
				effectType = type;
				variant = kind;
				owner = actor;
				extraParam = param;
				direction = dir;
				Init();
			}
			catch (Exception exception)
			{
			}
		}

		/// <summary>
		/// Codes 1, 2, 3, 4, 5 and 1001 have setup methods. Any other code leaves the controller
		/// with empty lists and no sheet.
		/// </summary>
		public void Init()
		{
			switch (effectType)
			{
			case 3:
				InitFloater();
				return;
			case 1:
				InitBubble();
				return;
			case 2:
				InitSparks();
				return;
			case 1001:
				InitRising();
				return;
			case 4:
				InitSpawner();
				return;
			case 5:
				InitOrbit();
				return;
			}
		}

		public override void Draw(GuiPainter painter)
		{
			if (finished || frame < 0)
			{
				return;
			}
			// Agent positions are world coordinates, so the painter is shifted by minus the camera
			// view before dispatch. Type 4 draws nothing.
			GameScreen.BeginCameraTransform(painter);
			painter.Translate(-CameraViewport.GetShared().ViewX, -CameraViewport.GetShared().ViewY);
			switch (effectType)
			{
			case 3:
				DrawFloater(painter);
				return;
			case 1:
				{
					DrawBubble(painter);
					return;
				}
			case 2:
				{
					DrawSparks(painter);
					return;
				}
			case 1001:
				{
					DrawRising(painter);
					return;
				}
			case 5:
				{
					DrawOrbit(painter);
					break;
				}
			case 4:
				{
					break;
				}
			default:
				{
					return;
				}
			}
		}

		public override void Update()
		{
			if (finished)
			{
				return;
			}
			// Incremented before dispatch, so the first Update after construction already sees
			// frame 1.
			frame++;
			switch (effectType)
			{
			case 3:
				UpdateFloater();
				return;
			case 1:
				UpdateBubble();
				return;
			case 2:
				UpdateSparks();
				return;
			case 1001:
				UpdateRising();
				return;
			case 4:
				UpdateSpawner();
				return;
			case 5:
				UpdateOrbit();
				return;
			}
		}

		private void InitBubble()
		{
			sheet = new TileSheet(1);
			headSheet = new TileSheet(2);
			MoveAgent agent = CreateBubble();
			mainAgents = new ObjectList();
			mainAgents.Add(agent);
		}

		private MoveAgent CreateBubble()
		{
			// Starts within 15 units either side of the owner and 30 above it, then rises toward a
			// TargetY a further 25 to 35 higher.
			MoveAgent agent = new MoveAgent {
				X = owner.X + TrigMath.RandomRange(-15, 15),
				StepX = TrigMath.RandomRange(-2, 2),
				Y = owner.Y - 30
			};
			agent.TargetY = agent.Y - TrigMath.RandomRange(25, 35);
			agent.StepY = 1;
			agent.IsMoving = false;
			agent.Stage = 0;
			return agent;
		}

		private void SpawnBurst(int x, int y)
		{
			// Replaces burstAgents outright. Each particle gets a step of 1 or -1 on both axes, a
			// Stage of 2 to 4, and a Tick delay of 0 to 6 before it starts moving.
			burstAgents = new ObjectList();
			for (int count = TrigMath.RandomRange(5, 8), n = 0; n < count; n++)
			{
				MoveAgent agent = new MoveAgent();
				agent.X = x + TrigMath.RandomRange(-2, 2);
				agent.StepX = ((TrigMath.RandomBelow(4) % 2 == 0) ? 1 : -1);
				agent.Y = y + TrigMath.RandomRange(-2, 2);
				agent.StepY = ((TrigMath.RandomBelow(4) % 2 == 0) ? 1 : -1);
				agent.Stage = TrigMath.RandomRange(2, 4);
				agent.Tick = TrigMath.RandomRange(0, 6);
				burstAgents.Add(agent);
			}
		}

		private void UpdateBubble()
		{
			if (owner != null)
			{
				if (mainAgents.GetCount() > 0)
				{
					MoveAgent agent = (MoveAgent)mainAgents.GetAt(0);
					if (agent != null)
					{
						// Rise phase. Stage is 0 when frame%10 is 5 to 9 and 1 otherwise. Drift is
						// re-rolled to ±1 every 10 frames and applied only on even MoveCount.
						// Reaching TargetY exactly stops the drift and switches to the hold phase.
						if (!agent.IsMoving)
						{
							if (frame % 10 > 4)
							{
								agent.Stage = 0;
							}
							else
							{
								agent.Stage = 1;
							}
							if (frame % 10 == 0)
							{
								agent.StepX = ((TrigMath.RandomBelow(4) % 2 == 0) ? 1 : -1);
							}
							agent.StepY2();
							if (agent.MoveCount % 2 == 0)
							{
								agent.X += agent.StepX;
							}
							if (agent.Y == agent.TargetY)
							{
								agent.StepX = 0;
								agent.IsMoving = true;
							}
						}
						else
						{
							// Hold phase: Stage is 1 for two of every five counts. Once MoveCount
							// passes 10, the bubble is replaced by a burst at its position.
							agent.MoveCount++;
							if (agent.MoveCount % 5 < 2)
							{
								agent.Stage = 1;
							}
							else
							{
								agent.Stage = 0;
							}
							if (agent.MoveCount > 10)
							{
								SpawnBurst(agent.X, agent.Y);
								mainAgents.Clear();
							}
						}
					}
				}
				if (burstAgents.GetCount() > 0)
				{
					int n = 0;
					while (n < burstAgents.GetCount())
					{
						MoveAgent particle = (MoveAgent)burstAgents.GetAt(n);
						if (particle != null)
						{
							particle.MoveCount++;
							// A particle with Tick 4 first moves on its fifth update and is
							// removed on its eleventh. The n-- keeps the loop from skipping the
							// entry that shifts into the freed slot.
							if (particle.MoveCount > particle.Tick)
							{
								particle.ApplyVelocity();
							}
							if (particle.MoveCount > 10)
							{
								burstAgents.Remove(particle);
								n--;
							}
						}
						n++;
					}
				}
				// While owner.State is 1, Place is called with code 2 every other frame and no new
				// bubble is scheduled. The last argument is 1 when owner.Layer is 2, otherwise -1.
				if (owner.State == 1)
				{
					if (frame % 2 == 0)
					{
						owner.Place(2, 0, 1, (owner.Layer == 2) ? 1 : -1);
					}
				}
				else if (mainAgents.GetCount() == 0 && burstAgents.GetCount() == 0)
				{
					// counter only grows once both bubble and burst are gone; on the 21st such
					// update a fresh bubble appears.
					counter++;
					if (counter > 20)
					{
						MoveAgent bubble = CreateBubble();
						mainAgents.Add(bubble);
						counter = 0;
					}
				}
			}
		}

		private void DrawBubble(GuiPainter painter)
		{
			if (sheet != null && owner != null)
			{
				if (mainAgents.GetCount() > 0)
				{
					MoveAgent agent = (MoveAgent)mainAgents.GetAt(0);
					if (agent != null)
					{
						try
						{
							headSheet.DrawSheetRangeChecked(agent.Stage, agent.X, agent.Y, 0, 33, painter);
						}
						catch (Exception e)
						{
							// If drawing the head throws, headSheet is rebuilt for the next frame.
							headSheet = new TileSheet(2);
						}
					}
				}
				if (burstAgents.GetCount() > 0)
				{
					for (int n = 0; n < burstAgents.GetCount(); n++)
					{
						MoveAgent particle = (MoveAgent)burstAgents.GetAt(n);
						// A particle stays hidden until MoveCount exceeds Tick, the same test that
						// starts its motion.
						if (particle != null && particle.MoveCount > particle.Tick)
						{
							sheet.DrawSheetRangeChecked(particle.Stage, particle.X, particle.Y, 0, 33, painter);
						}
					}
				}
			}
		}

		private void InitSparks()
		{
			sheet = new TileSheet(1);
			for (int n = 0; n < 4; n++)
			{
				MoveAgent agent = new MoveAgent();
				agent.X = owner.X + TrigMath.RandomRange(-4, 4);
				agent.Y = owner.Y - TrigMath.RandomRange(0, 20);
				// direction acts as a sign here. Rounds is set from it to 0 or 2, the same values
				// DrawFloater passes from direction in that draw argument, and X is pre-advanced
				// four steps.
				agent.StepX = (2 + TrigMath.RandomBelow(2)) * direction;
				agent.Rounds = 0;
				if (direction < 0)
				{
					agent.Rounds = 2;
				}
				agent.X += agent.StepX * 4;
				// One spark in four takes any Stage 0 to 3; the rest take 2 or 3.
				if (TrigMath.RandomBelow(4) == 0)
				{
					agent.Stage = TrigMath.RandomBelow(4);
				}
				else
				{
					agent.Stage = 2 + TrigMath.RandomBelow(2);
				}
				agent.StepY = -1;
				agent.IsPaused = false;
				mainAgents.Add(agent);
			}
			duration = 14;
			if (TrigMath.RandomBelow(5) != 0)
			{
				extraParam = 0;
			}
		}

		private void UpdateSparks()
		{
			for (int n = 0; n < mainAgents.GetCount(); n++)
			{
				MoveAgent agent = (MoveAgent)mainAgents.GetAt(n);
				agent.X += agent.StepX;
				agent.Y += agent.StepY;
				// The vertical step is -1 before frame 5 and after frame 10, and +1 from 5 to 10,
				// so the sparks rise, dip, then rise again.
				if (frame < 5 || frame > 10)
				{
					agent.StepY = -1;
				}
				else
				{
					agent.StepY = 1;
				}
				// After frame 8 the first and last sparks are paused, which DrawSparks skips; the
				// others keep re-rolling Stage to 2 or 3.
				if (frame > 8)
				{
					if (n == 0 || n == mainAgents.GetCount() - 1)
					{
						agent.IsPaused = true;
					}
					else
					{
						agent.Stage = 2 + TrigMath.RandomBelow(2);
					}
				}
				else if (frame > 11 && n == 1)
				{
					agent.IsPaused = true;
				}
			}
			// With duration 14, the update that brings frame to 14 finishes the effect.
			if (frame >= duration)
			{
				Finish();
			}
		}

		private void DrawSparks(GuiPainter painter)
		{
			if (mainAgents.GetCount() > 0)
			{
				for (int n = 0; n < mainAgents.GetCount(); n++)
				{
					MoveAgent agent = (MoveAgent)mainAgents.GetAt(n);
					if (agent != null && !agent.IsPaused)
					{
						sheet.DrawSheetRangeChecked(agent.Stage, agent.X, agent.Y, agent.Rounds, 33, painter);
					}
				}
			}
		}

		private void InitFloater()
		{
			sheet = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.FloaterImageName()), 34, 20);
			nextWanderTime = GameScreen.GetTicks() + TrigMath.RandomRange(500, 2000);
			wanderSpeed = 3;
			posX = owner.X;
			posY = owner.Y - 20;
			// Stores the connection's FormId on the owner before switching it to form 9;
			// UpdateFloater repeats this every 50 frames.
			owner.SavedForm = GameBootstrap.Connection.FormId;
			owner.SetForm(9);
			owner.FlashCounter = 0;
		}

		private void UpdateFloater()
		{
			if (owner != null)
			{
				// Wanders within 20 units of a point 20 above the owner, so the floater follows
				// the owner as it moves.
				Wander(owner.X, owner.Y - 20, 20);
				posX += velocityX;
				posY += velocityY;
				if (frame % 50 == 0)
				{
					owner.SavedForm = GameBootstrap.Connection.FormId;
					owner.SetForm(9);
					owner.FlashCounter = 0;
				}
			}
		}

		private void DrawFloater(GuiPainter painter)
		{
			if (sheet != null)
			{
				// Each tile is held for 4 frames, and direction (0 or 2, set by Wander) is passed
				// as the fourth draw argument.
				sheet.DrawSheetRangeChecked(frame / 4 % sheet.TileCount, posX, posY, direction, 33, painter);
			}
		}

		/// <summary>
		/// Has two states. When idle, it waits until GetTicks passes nextWanderTime, then picks a
		/// random target in a square of half-width range and faces it (0 if the target lies left of
		/// posX, else 2). When moving, it recomputes velocity every call, and once both axes match
		/// it goes idle and schedules the next wander 500 to 2000 ticks later. A range of 0 or less
		/// is treated as 1.
		/// </summary>
		public void Wander(int x, int y, int range)
		{
			if (range <= 0)
			{
				range = 1;
			}
			if (!wandering)
			{
				if (GameScreen.GetTicks() - nextWanderTime > 0)
				{
					targetX = TrigMath.RandomRange(x - range, x + range);
					targetY = TrigMath.RandomRange(y - range, y + range);
					wandering = true;
					if (posX > targetX)
					{
						direction = 0;
					}
					else
					{
						direction = 2;
					}
				}
			}
			else if (wandering)
			{
				int dx = targetX - posX;
				int dy = targetY - posY;
				ComputeVelocity(dx, dy, wanderSpeed);
				// ComputeVelocity replaces a zero delta with 1, so an axis that has already
				// arrived could still get a step of 1; these checks zero it.
				if (posX == targetX)
				{
					velocityX = 0;
				}
				if (posY == targetY)
				{
					velocityY = 0;
				}
				if (posX == targetX && posY == targetY)
				{
					counter = 0;
					wandering = false;
					nextWanderTime = GameScreen.GetTicks() + TrigMath.RandomRange(500, 2000);
				}
			}
		}

		/// <summary>
		/// Splits the distance into Hypot(dx, dy) / speed whole steps, with a minimum of 1, and
		/// divides each delta by that using integer truncation. If Hypot gives 50 for (30, 40) and
		/// speed is 3, steps is 16 and the velocity is (1, 2). Zero deltas are replaced by 1 first.
		/// </summary>
		public void ComputeVelocity(int dx, int dy, int speed)
		{
			if (dx == 0)
			{
				dx = 1;
			}
			if (dy == 0)
			{
				dy = 1;
			}
			int steps = TrigMath.Hypot(dx, dy) / speed;
			if (steps == 0)
			{
				steps = 1;
			}
			velocityX = dx / steps;
			velocityY = dy / steps;
			if (TrigMath.Abs(velocityX) > TrigMath.Abs(dx))
			{
				velocityX = dx;
			}
			if (TrigMath.Abs(velocityY) > TrigMath.Abs(dy))
			{
				velocityY = dy;
			}
		}

		private void InitRising()
		{
			sheet = new TileSheet(3);
			duration = TrigMath.RandomRange(23, 27);
			int count = TrigMath.RandomRange(1, 2);
			// One cutoff shared by all agents: each is removed once it rises above it, and the
			// effect finishes after duration frames whatever remains.
			targetY = owner.Y - TrigMath.RandomRange(35, 45);
			for (int n = 0; n < count; n++)
			{
				MoveAgent agent = new MoveAgent();
				agent.X = owner.X + TrigMath.RandomSigned(15);
				agent.Y = owner.Y + TrigMath.RandomSigned(5);
				// variant picks the Stage range: 0 gives 0 to TileCount - 2, 1 gives 2 to
				// TileCount, and any other value gives the full range.
				if (variant == 0)
				{
					agent.Stage = TrigMath.RandomRange(0, sheet.TileCount - 2);
				}
				else if (variant == 1)
				{
					agent.Stage = TrigMath.RandomRange(2, sheet.TileCount);
				}
				else
				{
					agent.Stage = TrigMath.RandomRange(0, sheet.TileCount);
				}
				agent.Rounds = TrigMath.RandomBelow(2);
				// Stages 0 and 2 rise more slowly, 1 to 2 units per step rather than 2 to 3.
				if (agent.Stage == 0 || agent.Stage == 2)
				{
					agent.StepY = -TrigMath.RandomRange(1, 2);
				}
				else
				{
					agent.StepY = -TrigMath.RandomRange(2, 3);
				}
				mainAgents.Add(agent);
			}
		}

		private void UpdateRising()
		{
			for (int n = 0; n < mainAgents.GetCount(); n++)
			{
				MoveAgent agent = (MoveAgent)mainAgents.GetAt(n);
				agent.AdvanceTick();
				if (agent.Y < targetY)
				{
					// RemoveAt followed by n-- ensures the agent shifted into slot n is not
					// skipped.
					mainAgents.RemoveAt(n);
					n--;
				}
			}
			if (frame >= duration)
			{
				Finish();
			}
		}

		private void DrawRising(GuiPainter painter)
		{
			for (int n = 0; n < mainAgents.GetCount(); n++)
			{
				MoveAgent agent = (MoveAgent)mainAgents.GetAt(n);
				if (sheet != null)
				{
					sheet.DrawSheetRangeChecked(agent.Stage, agent.X, agent.Y, 0, 33, painter);
				}
			}
		}

		private void InitSpawner()
		{
			duration = TrigMath.RandomRange(10, 20);
			int choice;
			// flip is 0 when RandomBelow(10) is odd and 1 when it is even.
			if (TrigMath.RandomBelow(10) % 2 != 0)
			{
				choice = 0;
			}
			else
			{
				choice = 1;
			}
			int flip = choice;
			// Passes 1001, the code Init maps to the rising effect, with a kind of 0 to 2.
			owner.Place(1001, (short)TrigMath.RandomRange(0, 2), flip, 0);
		}

		private void UpdateSpawner()
		{
			// Never finishes on its own. Each time frame passes duration, it resets frame to 0,
			// draws a new duration of 10 to 20 and places again.
			if (frame > duration)
			{
				frame = 0;
				duration = TrigMath.RandomRange(10, 20);
				int choice;
				if (TrigMath.RandomBelow(10) % 2 != 0)
				{
					choice = 0;
				}
				else
				{
					choice = 1;
				}
				int flip = choice;
				owner.Place(1001, (short)TrigMath.RandomRange(0, 2), flip, 0);
			}
		}

		private void InitOrbit()
		{
			sheet = new TileSheet(4);
			counter = 0;
		}

		private void UpdateOrbit()
		{
			// counter advances every 4 frames and wraps after 24 entries, so a full lap takes 96
			// updates; the position still follows the owner on every update.
			if (frame % 4 == 0)
			{
				counter++;
				if (counter >= orbitOffsets.Length)
				{
					counter = 0;
				}
			}
			posX = owner.X + orbitOffsets[counter][0];
			posY = owner.Y + orbitOffsets[counter][1];
		}

		private void DrawOrbit(GuiPainter painter)
		{
			if (sheet != null)
			{
				sheet.DrawSheetRangeChecked(frame / 3 % sheet.TileCount, posX, posY, 0, 33, painter);
			}
		}

		static StageController()
		{
			// Added to the effect index to form the fallback sprite id in LoadEffectImage.
			SpriteIdOffset = 10000;
			// Five rows indexed 0 to 4: row 0 is empty and rows 1 to 4 hold three values each.
			EffectParams = new short[][]
			{
				new short[0],
				new short[] { 8, 28, 4 },
				new short[] { 11, 22, 2 },
				new short[] { 10, 40, 4 },
				new short[] { 8, 28, 4 }
			};
		}
	}
}
