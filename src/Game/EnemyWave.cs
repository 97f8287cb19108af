/*
 * Runs a particle layer of one of five kinds: falling drops with splashes, drifting sprites,
 * animated particles, settling tiles and wandering sprites. The constructor sizes and scatters the
 * particles and loads the sheet for its kind. Each Update first advances the wind shared by all
 * waves, then moves the particles by kind, and Draw paints only those inside the camera view.
 * Positions are kept in tenths of a pixel and divided by 10 for tests and drawing. After
 * RequestStop, particles that would be recycled are removed instead, and the wave unregisters
 * itself once none remain.
 */
namespace Game
{
	public class EnemyWave : Core.Widget
	{
		/// <summary>
		/// These sheets are static. Building a wave of kind 1, 3 or 4 replaces ShooterSprites for
		/// every wave and for SpawnTimer, while DropSprites is loaded only by the first kind 0
		/// wave.
		/// </summary>
		public static Core.TileSheet ShooterSprites;
		public static Core.TileSheet SpriteSetB;
		public static Core.TileSheet SpriteSetC;
		public static Core.TileSheet ActiveSprites;
		public static Core.TileSheet DropSprites;
		private const sbyte KindFalling = 0;
		private const sbyte KindDrifting = 1;
		private const sbyte KindAnimated = 2;
		private const sbyte KindSettling = 3;
		private const sbyte KindWandering = 4;
		private sbyte particleKind;
		public int count;
		public int secondsElapsed;
		public int startSecond;
		private static int gustTimer;
		public override void Unregister()
		{
			base.Unregister();
		}
		/// <summary>
		/// Sets IsActive, which makes Respawn remove a particle instead of moving it back, so the
		/// wave empties as its particles run out.
		/// </summary>
		public void RequestStop()
		{
			IsActive = true;
		}
		private Core.ObjectList particles = new Core.ObjectList();
		public EnemyWave(sbyte kind, bool enabled, int density)
		{
			particleKind = kind;
			// Kinds 0, 1, 3 and 4 overwrite this below, so only other kinds such as 2 keep the
			// density-based size. For example, density 4 gives 40, or 20 at difficulty 1.
			count = density * 10;
			if (Core.Controller.Difficulty == 1)
			{
				count = density * 5;
			}
			startSecond = (int)(Core.GameScreen.GetTicks() / 1000L);
			switch (kind)
			{
			case 0:
				// Scales with screen area: an 800 by 480 screen gives 384000 / 1000 + 50 = 434
				// drops.
				count = Core.GameScreen.ScreenWidth * Core.GameScreen.ScreenHeight / 1000 + 50;
				if (DropSprites == null)
				{
					DropSprites = new Core.TileSheet(Core.TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.ozl()), 12, 7);
				}
				break;
			case 1:
				count = 30;
				ShooterSprites = new Core.TileSheet(Core.TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.ozm()), 16, 10);
				break;
			case 3:
				count = Core.GameScreen.ScreenWidth * Core.GameScreen.ScreenHeight / 1000;
				ShooterSprites = new Core.TileSheet(Core.TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.ozn()), 5, 5);
				ActiveSprites = ShooterSprites;
				break;
			case 4:
				count = Core.TrigMath.RandomBelow(100);
				ShooterSprites = new Core.TileSheet(Core.TextureImage.LoadResource(Network.StringTable.GetDefaultLabel() + App.Localization.StringResources.ozo()), 22, 22);
				ActiveSprites = ShooterSprites;
				break;
			}
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = null;
				particle = new MoveAgent((int)((Network.CameraViewport.GetShared().ViewX - Core.GameScreen.CenterX + Core.TrigMath.RandomUpTo(Core.GameScreen.ScreenWidth * 2)) * 10f), (int)((Network.CameraViewport.GetShared().ViewY - Core.GameScreen.ScreenHeight * 2 + Core.TrigMath.RandomUpTo(Core.GameScreen.ScreenHeight * 2)) * 10f));
				// X spans the map width plus half a screen on each side. The Y set in the
				// constructor places the particle within two screen heights above the top of the
				// view.
				particle.X = (-Core.GameScreen.ScreenWidth / 2 + Core.TrigMath.RandomUpTo(Network.GameState.MapColumns * Network.GameState.TileSize + Core.GameScreen.ScreenWidth)) * 10;
				if (kind == 4)
				{
					particle.Y = Core.TrigMath.RandomUpTo(Core.GameScreen.ScreenHeight * 2) * 10;
				}
				// Ammo acts as a depth layer that sets speed, landing height, draw order and tile.
				// Kinds 2 and 3 draw it from RandomUpTo(3); the others draw it from RandomUpTo(4).
				if (kind == 3 || particleKind == 2)
				{
					particle.Ammo = Core.TrigMath.RandomUpTo(3);
				}
				else
				{
					particle.Ammo = Core.TrigMath.RandomUpTo(4);
				}
				// Bonus is 16 plus a multiple of 4, and Coins cycles below it as an animation
				// counter. Rank is a -1 or 1 drift direction, and Health2 and Combo start at 1 as
				// direction or frame values.
				particle.Bonus = 16 + Core.TrigMath.RandomUpTo(3) * 4;
				particle.Rank = Core.TrigMath.RandomPick(-1, 1);
				particle.Coins = Core.TrigMath.RandomUpTo(particle.Bonus);
				particle.Rounds = (sbyte)Core.TrigMath.RandomUpTo(20);
				particle.Lives = Core.TrigMath.RandomBelow(50);
				particle.Health2 = 1;
				particle.Combo = 1;
				particles.Add((object)particle);
			}
			// Exchange sort by ascending Ammo. Particles are drawn in list order, so the
			// higher-Ammo ones are drawn last, on top.
			if (kind == 2 || kind == 4)
			{
				for (int k = 0; k < particles.GetCount() - 1; k++)
				{
					MoveAgent current = (MoveAgent)particles.GetAt(k);
					for (int s = k + 1; s < particles.GetCount(); s++)
					{
						MoveAgent other = (MoveAgent)particles.GetAt(s);
						if (current.Ammo > other.Ammo)
						{
							particles.SetAt((object)current, s);
							particles.SetAt((object)other, k);
							current = other;
						}
					}
				}
			}
		}
		public override void Draw(Core.GuiPainter painter)
		{
			Core.GameScreen.BeginCameraTransform(painter);
			painter.Translate(-Network.CameraViewport.GetShared().ViewX, -Network.CameraViewport.GetShared().ViewY);
			sbyte kind = particleKind;
			switch (kind)
			{
			default:
				return;
			case 0:
				this.DrawDrops(painter);
				return;
			case 1:
			case 4:
				DrawSprites(painter);
				return;
			case 2:
				if (ZOrder == -1)
				{
					return;
				}
				Core.SpriteAnimation animation = Network.ItemCatalog.gdf(ZOrder);
				for (int i = 0; i < count; i++)
				{
					MoveAgent particle = (MoveAgent)particles.GetAt(i);
					// Combo advances on every call, visible or not. It is wrapped to 0 only when
					// the particle is on screen and the animation exists.
					particle.Combo++;
					if (particle.X / 10 > Network.CameraViewport.GetShared().ViewX && particle.X / 10 < Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth && particle.Y / 10 > Network.CameraViewport.GetShared().ViewY && particle.Y / 10 < Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight)
					{
						if (animation != null)
						{
							if (particle.Combo >= animation.FrameIndices.Length)
							{
								particle.Combo = 0;
							}
							animation.DrawParts(painter, particle.X / 10, particle.Y / 10, particle.Combo);
						}
						particle.Rounds++;
						if (particle.Rounds >= 20)
						{
							particle.Rounds = 0;
						}
					}
				}
				return;
			case 3:
				for (int k = 0; k < count; k++)
				{
					MoveAgent current = (MoveAgent)particles.GetAt(k);
					if (current.X / 10 > Network.CameraViewport.GetShared().ViewX && current.X / 10 < Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth && current.Y / 10 > Network.CameraViewport.GetShared().ViewY && current.Y / 10 < Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight)
					{
						// Tile 2 - Ammo: Ammo 0 draws tile 2 and Ammo 2 draws tile 0.
						ActiveSprites.DrawTile(2 - current.Ammo, current.X / 10, current.Y / 10, 0, painter);
					}
				}
				return;
			}
		}
		public override void DrawOverlay(Core.GuiPainter painter)
		{
		}
		private void DrawSprites(Core.GuiPainter painter)
		{
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				if (particle.X / 10 > Network.CameraViewport.GetShared().ViewX && particle.X / 10 < Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth && particle.Y / 10 > Network.CameraViewport.GetShared().ViewY && particle.Y / 10 < Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight)
				{
					// The frame is Coins divided by a quarter of Bonus. With Bonus 20, Coins
					// values 0 to 19 give tiles 0 to 3.
					ShooterSprites.DrawTileScaled(particle.Coins / (particle.Bonus / 4), (float)(particle.X / 10), (float)(particle.Y / 10), 0, 3, painter);
				}
			}
		}
		private void DrawDrops(Core.GuiPainter painter)
		{
			painter.SetColor(14540253);
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				// For this kind IsVisible marks a drop that has landed. Falling drops are thin
				// streaks whose height grows with Ammo; landed drops are splash tiles numbered by
				// Health2.
				if (!particle.IsVisible)
				{
					if (particle.X / 10 > Network.CameraViewport.GetShared().ViewX && particle.X / 10 < Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth && particle.Y / 10 > Network.CameraViewport.GetShared().ViewY && particle.Y / 10 < Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight)
					{
						painter.DrawSolidRect((float)(particle.X / 10), (float)(particle.Y / 10), 0.5f, particle.Ammo + 5.5f);
					}
				}
				else
				{
					DropSprites.DrawTile(particle.Health2, particle.X / 10, particle.Y / 10, 0, painter);
				}
			}
		}
		public override void Update()
		{
			UpdateLevel();
			switch (particleKind)
			{
			case 0:
				UpdateFalling();
				break;
			case 1:
				UpdateDrifting();
				break;
			case 2:
				UpdateFading();
				break;
			case 3:
				UpdateSettling();
				break;
			case 4:
				UpdateWandering();
				break;
			}
		}
		/// <summary>
		/// On every sixth frame, a random roll of 0 starts a gust if the wind is at its base of 5.
		/// The gust raises the wind to 5 plus up to 20 and sets a timer of 50 plus up to 100 calls.
		/// Once the timer is spent, the wind drops by 1 every fourth frame back to 5. Because this
		/// is static and called from each wave's Update, it runs once per wave per frame.
		/// </summary>
		public static void UpdateLevel()
		{
			int roll = 1;
			if (Core.GameScreen.FrameCounter % 6 == 3)
			{
				roll = Core.TrigMath.RandomUpTo(15);
			}
			if (roll == 0 && windStrength == 5)
			{
				windStrength = 5 + Core.TrigMath.RandomUpTo(20);
				gustTimer = 50 + Core.TrigMath.RandomUpTo(100);
			}
			if (gustTimer > 0)
			{
				gustTimer--;
			}
			if (gustTimer == 0 && windStrength > 5 && Core.GameScreen.FrameCounter % 4 == 2)
			{
				windStrength--;
			}
		}
		private void UpdateFalling()
		{
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				particle.Lives++;
				if (!particle.IsVisible)
				{
					// The two terms sum to 60 for any Ammo (Ammo 0 gives 15 + 45, Ammo 2 gives 45
					// + 15), so every drop falls 6 pixels per update. Only the sideways drift
					// grows with Ammo.
					particle.Y += (particle.Ammo + 1) * 15 + (3 - particle.Ammo) * 15;
					particle.X += (particle.Ammo + 1) * 4;
					// Lower Ammo lands higher: Ammo 0 lands 120 pixels above the bottom of the
					// view, Ammo 3 lands 30 pixels above it.
					if (particle.Y / 10 > Network.CameraViewport.GetShared().ViewY + Core.GameScreen.ScreenHeight - (4 - particle.Ammo) * 30)
					{
						particle.IsVisible = true;
						particle.Health2 = Core.TrigMath.RandomRange(1, 4);
					}
				}
				else if (particle.Lives / 2 % 2 == 0)
				{
					// A splash stays until Lives, which counts up every update, has Lives / 2
					// even, that is Lives mod 4 is 0 or 1. So a splash lasts only a few updates
					// before the drop respawns with Lives reset.
					particle.IsVisible = false;
					Respawn(particle);
					particle.Lives = 0;
				}
			}
		}
		private void WrapAround(MoveAgent particle)
		{
			int parallax = (int)(Network.CameraViewport.GetShared().ViewX * ((2 - particle.Ammo) * 20) / 120f);
			if (particle.X / 10 + parallax < Network.CameraViewport.GetShared().ViewX - 10f)
			{
				particle.X += (Core.GameScreen.ScreenWidth + 20) * 10;
			}
			if (particle.X / 10 + parallax > Network.CameraViewport.GetShared().ViewX + Core.GameScreen.ScreenWidth + 10f)
			{
				particle.X -= (Core.GameScreen.ScreenWidth + 20) * 10;
			}
		}
		private void UpdateFading()
		{
			// Each second that passes after startSecond drops up to five particles from the head
			// of the list. If several seconds have passed, only one of them is handled per update.
			// An empty list unregisters the wave.
			if (Core.GameScreen.GetTicks() / 1000L - startSecond > secondsElapsed)
			{
				secondsElapsed++;
				for (int i = 0; i < 5; i++)
				{
					if (particles.GetCount() != 0)
					{
						particles.RemoveAt(0);
					}
					count = particles.GetCount();
					if (count == 0)
					{
						Unregister();
						return;
					}
				}
			}
			for (int k = 0; k < count; k++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(k);
				particle.Y += (particle.Ammo + 2) * 5;
				particle.X += (particle.Ammo + 1) * 2 + windStrength * windDirection;
				// Particles recycle once they pass the map bottom minus (4 - Ammo) * 20 pixels.
				// Kinds 1, 3 and 4 use the same limit.
				if (particle.Y / 10 > Network.GameState.MapRows * Network.GameState.TileSize - (4 - particle.Ammo) * 20)
				{
					Respawn(particle);
				}
			}
		}
		private void UpdateSettling()
		{
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				particle.Y += (particle.Ammo + 4) * 3;
				particle.X += (particle.Ammo + 1) * 2 + windStrength * windDirection;
				if (particle.Y / 10 > Network.GameState.MapRows * Network.GameState.TileSize - (4 - particle.Ammo) * 20)
				{
					Respawn(particle);
				}
			}
		}
		private void UpdateDrifting()
		{
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				particle.Y += 10;
				particle.X += particle.Rank * 10 + windStrength * windDirection;
				particle.Coins++;
				if (particle.Coins >= particle.Bonus)
				{
					particle.Coins = 0;
				}
				if (particle.Y / 10 > Network.GameState.MapRows * Network.GameState.TileSize - (4 - particle.Ammo) * 20)
				{
					Respawn(particle);
				}
			}
		}
		private void UpdateWandering()
		{
			for (int i = 0; i < count; i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				// Health2 and Combo stay at 1 or -1 and flip when the Lives and Rounds timers run
				// out. Each sprite therefore reverses vertically and horizontally at random
				// intervals, at a horizontal speed of Rank + 4, which is 3 or 5.
				particle.Y += (particle.Ammo + 4) * particle.Health2;
				particle.X += (particle.Rank + 4) * particle.Combo;
				particle.Coins++;
				if (particle.Coins >= particle.Bonus)
				{
					particle.Coins = 0;
				}
				if (particle.Y / 10 > Network.GameState.MapRows * Network.GameState.TileSize - (4 - particle.Ammo) * 20)
				{
					Respawn(particle);
				}
				particle.Lives--;
				if (particle.Lives <= 0)
				{
					particle.Health2 *= -1;
					particle.Lives = Core.TrigMath.RandomBelow(100);
				}
				particle.Rounds--;
				if (particle.Rounds <= 0)
				{
					particle.Combo *= -1;
					particle.Rounds = (sbyte)Core.TrigMath.RandomBelow(100);
				}
			}
		}
		private void SpawnEffect(int x, int y)
		{
			MoveAgent effect = new MoveAgent(x, y);
			effect.Bonus = 200;
			effect.Lives = Core.TrigMath.RandomUpTo(4);
			effect.SceneRenderer = new EnemyWave.SpawnTimer(this, effect, x, y);
			Network.GameState.ina.Add((object)effect);
		}
		private void Respawn(MoveAgent particle)
		{
			// While stopping, the particle is removed, count shrinks to match, and the last
			// removal unregisters the wave. Otherwise the particle moves to a random spot across
			// the map width, starting CenterY above the top of the view and spanning two screen
			// heights.
			if (IsActive)
			{
				particles.Remove((object)particle);
				count = particles.GetCount();
				if (particles.GetCount() == 0)
				{
					Unregister();
					return;
				}
			}
			else
			{
				particle.Y = (int)(Network.CameraViewport.GetShared().ViewY - Core.GameScreen.CenterY + Core.TrigMath.RandomUpTo(Core.GameScreen.ScreenHeight * 2)) * 10;
				particle.X = (-Core.GameScreen.ScreenWidth / 2 + Core.TrigMath.RandomUpTo(Network.GameState.MapColumns * Network.GameState.TileSize + Core.GameScreen.ScreenWidth)) * 10;
			}
		}
		/// <summary>
		/// Shared by every wave. Strength 5 is the calm base that UpdateLevel gusts above, and the
		/// direction is fixed at 1 or -1 when the class loads.
		/// </summary>
		private static int windStrength = 5;
		private static int windDirection = Core.TrigMath.RandomPick(1, -1);
		/// <summary>
		/// Draws an effect at a fixed point using ShooterSprites tile effect.Lives. It removes the
		/// effect from Network.GameState.ina once Bonus, decremented each Update, reaches 0, which
		/// takes 200 updates for effects made by SpawnEffect.
		/// </summary>
		private class SpawnTimer : Core.RenderableBase
		{
			private EnemyWave owner;
			private readonly MoveAgent effect;
			private readonly int x;
			private readonly int y;
			public SpawnTimer(EnemyWave owner, MoveAgent effect, int x, int y)
			{
				this.owner = owner;
				this.effect = effect;
				this.x = x;
				this.y = y;
			}
			public override void Draw(Core.GuiPainter painter, int offsetX, int offsetY)
			{
				EnemyWave.ShooterSprites.DrawTileScaled(effect.Lives, (float)x, (float)y, 0, 3, painter);
			}
			public override void Update()
			{
				effect.Bonus--;
				if (effect.Bonus <= 0)
				{
					Network.GameState.ina.Remove((object)effect);
				}
			}
		}
	}
}
