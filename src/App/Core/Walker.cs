/*
 * Keeps a walking entity's position, step values and a queue of speech bubbles. Bubbles wait in
 * Children until EnsureProjectile promotes the first one to Projectile2 and pins it 45 units above
 * the entity. Update re-pins the bubble on each call and swaps in the next one once ghr() returns
 * true. TryMove and TryTurn change no coordinates themselves. They write StepX and StepY from
 * State, Direction and the GameState.iqr and GameState.iqs tile checks.
 */
using Core;
using Network;
using App.Dialogs;
using App.Localization;
namespace App.Core
{
	public class Walker : EntityBase
	{
		public const sbyte StateNone = -1;
		public const sbyte StateIdle2 = 0;
		public const sbyte StateMoving2 = 1;
		public const sbyte StateWaiting = 2;
		public const sbyte StateBlocked = 10;
		public const sbyte StateDone = 11;
		public const sbyte StateHidden = 14;
		public int Team;
		public string Label = StringResources.GetString5();
		public int Timer;
		public sbyte Depth = 7;
		public sbyte Facing;
		public sbyte Speed;
		public int StartX;
		public int StartY;
		public int StepX;
		public int StepY;
		/// <summary>
		/// TryMove and TryTurn compare this against raw numbers. Movement and turning proceed only
		/// in 0 and 1, and 4 is held like 2 and 10.
		/// </summary>
		public short State;
		public Bubble Projectile2;
		public ObjectList Children = new ObjectList();
		public bool IsPaused;
		public bool IsDead;
		/// <summary>
		/// Promotes the oldest queued bubble only while none is showing, so bubbles appear one at a
		/// time in the order they were queued.
		/// </summary>
		protected void EnsureProjectile()
		{
			if (Projectile2 == null && Children.GetCount() > 0)
			{
				Projectile2 = (Bubble)Children.GetAt(0);
				Projectile2.ghq(X, Y - 45);
				Children.RemoveAt(0);
			}
		}
		public void AddProjectile(int kind, string text, sbyte style)
		{
			// The new bubble shows at once if no other bubble is active; otherwise it waits behind
			// the earlier ones.
			Children.Add(new Bubble(kind, text, style, -1));
			EnsureProjectile();
		}
		public void Render(GuiPainter painter)
		{
			// Bubbles are not drawn while the formation editor is the current scene, but Update
			// still advances them.
			if (Projectile2 != null && GameScreen.CurrentScene != FormationEditor.instance)
			{
				Projectile2.ghq(painter);
			}
		}
		public override void Paint(GuiPainter painter)
		{
			Render(painter);
		}
		public override void Activate()
		{
			Update();
		}
		public override void Place(short x, short y, int valueA, int valueB)
		{
		}
		/// <summary>
		/// Sets the live position and also the Start anchor that TryMove probes from when Direction
		/// is 2.
		/// </summary>
		public void SetPosition(int x, int y)
		{
			X = StartX = x;
			Y = StartY = y;
		}
		public void Update()
		{
			if (Projectile2 != null)
			{
				Projectile2.ghq(X, Y - 45);
				// When ghr() returns true, the bubble is dropped and the next queued one, if any,
				// is attached in the same call.
				if (Projectile2.ghr())
				{
					Projectile2 = null;
					EnsureProjectile();
				}
			}
		}
		/// <summary>
		/// Returns true with both steps zeroed when nothing should move, and false once a step
		/// toward (dx, dy) has been set.
		/// </summary>
		public virtual bool TryMove(int dx, int dy)
		{
			if (State == -1 || State == 14)
			{
				StepX = 0;
				StepY = 0;
				return true;
			}
			// Every state other than 10, 2 and 4 is reset to 0 here, so those three are the only
			// ones that reach the next check and stop the move.
			if (State != 10 && State != 2 && State != 4)
			{
				State = 0;
			}
			if (State != 0 && State != 1)
			{
				StepX = 0;
				StepY = 0;
				return true;
			}
			State = 1;
			int fromX = X;
			int fromY = Y;
			if (Direction == 2)
			{
				fromX = StartX;
				fromY = StartY;
			}
			// Only the sign of each delta matters. For example, dx = -9 and dy = 0 with Step 4
			// give StepX = -4 and leave StepY untouched.
			if (!GameState.iqr(fromX + dx, fromY + dy))
			{
				if (dx != 0)
				{
					if (dx > 0)
					{
						StepX = Step;
					}
					else
					{
						StepX = -Step;
					}
				}
				if (dy != 0)
				{
					if (dy > 0)
					{
						StepY = Step;
					}
					else
					{
						StepY = -Step;
					}
				}
				return false;
			}
			StepX = 0;
			StepY = 0;
			return true;
		}
		public int Step = 4;
		/// <summary>
		/// Looks for a sideways opening. Horizontal input checks 24 units above and then below, and
		/// vertical input checks 24 units left and then right. Both the current tile and the tile
		/// one delta ahead must give 80. On success it sets the perpendicular step, stores the
		/// anchor, refreshes the cursor and returns true.
		/// </summary>
		public bool TryTurn(int dx, int dy)
		{
			if (State != 0 && State != 1)
			{
				return false;
			}
			int probeX = X;
			if (Direction == 0)
			{
				// Direction 0 shifts the probe 7 units toward the input side. For example, X = 100
				// and dx = -4 probe from 93.
				probeX += dx < 0 ? -7 : 7;
			}
			if (dx != 0)
			{
				int aheadTop = GameState.iqs(probeX + dx, Y - 24);
				int hereTop = GameState.iqs(probeX, Y - 24);
				if (aheadTop == 80 && hereTop == 80)
				{
					StepY = -Step;
					StartX = probeX;
					MainScene.jaw().RefreshCursor();
					return true;
				}
				int aheadBottom = GameState.iqs(probeX + dx, Y + 24);
				int hereBottom = GameState.iqs(probeX, Y + 24);
				if (aheadBottom == 80 && hereBottom == 80)
				{
					StepY = Step;
					StartX = probeX;
					MainScene.jaw().RefreshCursor();
					return true;
				}
			}
			else if (dy != 0)
			{
				int aheadLeft = GameState.iqs(probeX - 24, Y + dy);
				int hereLeft = GameState.iqs(probeX - 24, Y);
				if (aheadLeft == 80 && hereLeft == 80)
				{
					StepX = -Step;
					StartY = Y;
					MainScene.jaw().RefreshCursor();
					return true;
				}
				int aheadRight = GameState.iqs(probeX + 24, Y + dy);
				int hereRight = GameState.iqs(probeX + 24, Y);
				if (aheadRight == 80 && hereRight == 80)
				{
					StepX = Step;
					StartY = Y;
					MainScene.jaw().RefreshCursor();
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// BaseLayer is static and is initialized before any instance exists, so a new Walker
		/// starts on layer 2 unless BaseLayer was changed first.
		/// </summary>
		public sbyte Layer = BaseLayer;
		public static sbyte DefaultLayer = 0;
		public static sbyte BaseLayer = 2;
		public virtual void DrawOverlay(GuiPainter painter, int x, int y, bool flag)
		{
		}
	}
}
