/*
 * Screen that lays out a column of rows, each with seven slots, and a bench of five slots below
 * the footer, then moves actors between them. Start loads images through Show, replaces the actor
 * list with the given one plus the local player, positions the camera, builds slots and puts each
 * actor on slot 0. Each Update2 clamps the player's X and follows it with the camera. It then runs
 * slot images and timers, drag input, arrival checks, launch marking and the timed next-slot
 * choice, in that order. Actors and slots share state through SelectedSlot, where -1 means none
 * and -2 means launched.
 */
using UnityEngine;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;

namespace Game.Screens
{
	public class TrainingScreen : App.Dialogs.ScreenBase
	{
		/// <summary>
		/// SelectedSlot markers: -1 means no slot is chosen, and -2 is set by Launch.
		/// </summary>
		public const int NoTarget = -1;
		public const int Finished = -2;
		/// <summary>
		/// Update2 uses the same bounds as literals when clamping the player's X.
		/// </summary>
		public const int MinX = 90;
		public const int MaxX = 430;

		/// <summary>
		/// Per-row Y and left and right end-cap X, filled by BuildSlots for rowCount rows.
		/// </summary>
		public int[] RowYs;
		public int[] LeftXs;
		public int[] RightXs;

		public static TrainingScreen Instance()
		{
			if (TrainingScreen.current != null)
			{
				return TrainingScreen.current;
			}
			return TrainingScreen.current = new TrainingScreen();
		}

		/// <summary>
		/// Markers use part numbers j / 2 + 1, giving 1, 1, 2, 2, with the alternate suffix on odd
		/// j. Tokens come in the plain and alternate variants.
		/// </summary>
		public void LoadImages2()
		{
			this.backgroundImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TrainingBackground());
			this.rowEndImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TrainingRowEnd());
			this.indicator = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TrainingIndicator()), 34, 20);
			this.flagImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TrainingFlag());
			this.laneImages = new TextureImage[3];
			this.markerImages = new TextureImage[4];
			this.tokenImages = new TextureImage[2];
			for (int i = 0; i < this.laneImages.Length; i++)
			{
				this.laneImages[i] = TextureImage.LoadResource(string.Concat(new object[]
				{
					StringTable.GetDefaultLabel(),
					StringResources.TrainingPartPrefix(),
					i + 1,
					StringResources.TrainingLaneSuffix()
				}));
			}
			for (int j = 0; j < this.markerImages.Length; j++)
			{
				this.markerImages[j] = TextureImage.LoadResource(string.Concat(new object[]
				{
					StringTable.GetDefaultLabel(),
					StringResources.TrainingPartPrefix(),
					j / 2 + 1,
					StringResources.TrainingMarkerInfix(),
					(j % 2 != 0) ? StringResources.AlternateSuffix() : StringResources.GetString5()
				}));
			}
			for (int k = 0; k < this.tokenImages.Length; k++)
			{
				this.tokenImages[k] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TrainingTokenPrefix() + ((k % 2 != 0) ? StringResources.AlternateSuffix() : StringResources.GetString5()));
			}
		}

		/// <summary>
		/// Show must run first because PositionCamera and BuildSlots read image sizes, and rowCount
		/// must be set before both. The old actor list is cleared before a replaces it and the
		/// local player is appended. AssignSlot finds each actor by team, puts it on slot 0 and
		/// marks that slot busy without launching it.
		/// </summary>
		public void Start(ObjectList a, int b)
		{
			Show();
			this.rowCount = b;
			GameState.OtherActors.Clear();
			GameState.Actors.Clear();
			GameState.Actors = a;
			GameState.Actors.Add(GameBootstrap.Connection);
			this.PositionCamera();
			this.BuildSlots();
			for (int i = 0; i < GameState.Actors.GetCount(); i++)
			{
				Actor dp = (Actor)GameState.Actors.GetAt(i);
				if (dp != null)
				{
					dp.ShowTag = false;
					this.AssignSlot(dp.Team, 0, false);
				}
			}
		}

		/// <summary>
		/// Images load before base.Show, which also runs the base LoadImages.
		/// </summary>
		public override void Show()
		{
			this.LoadImages2();
			base.Show();
		}

		/// <summary>
		/// After filling the screen, draws in world coordinates shifted by the camera: background,
		/// header lane with three flags, one lane per row with end caps, then the footer lane. The
		/// side flags sit 40 px plus a flag width in from the lane edges. Slots are drawn in two
		/// passes around ScreenLimits so active, unpaused slots also show above it.
		/// </summary>
		public override void Draw(GuiPainter a)
		{
			a.SetColor(5122950);
			a.DrawSolidRect(0f, 0f, (float)GameScreen.ScreenWidth, (float)GameScreen.ScreenHeight);
			GameScreen.BeginCameraTransform(a);
			a.Translate(-CameraViewport.GetShared().ViewX, -CameraViewport.GetShared().ViewY);
			a.DrawImageAt(this.backgroundImage, (float)this.centerX, (float)this.backgroundY, 33);
			a.DrawImageAt(this.laneImages[2], (float)this.centerX, (float)this.headerY, 33);
			a.DrawImageAt(this.flagImage, (float)(this.centerX - this.laneImages[2].TileWidth() / 2 + this.flagImage.TileWidth() + 40), (float)(this.headerY - 3), 33);
			a.DrawImageAt(this.flagImage, (float)this.centerX, (float)(this.headerY - 3), 33);
			a.DrawImageAt(this.flagImage, (float)(this.centerX + this.laneImages[2].TileWidth() / 2 - this.flagImage.TileWidth() - 40), (float)(this.headerY - 3), 33);
			for (int i = 0; i < this.rowCount; i++)
			{
				a.DrawImageAt(this.laneImages[1], (float)this.centerX, (float)this.RowYs[i], 33);
				a.DrawImageAt(this.rowEndImage, (float)this.LeftXs[i], (float)this.RowYs[i], 33);
				a.DrawImageAt(this.rowEndImage, (float)this.RightXs[i], (float)this.RowYs[i], 33);
			}
			a.DrawImageAt(this.laneImages[0], (float)this.centerX, (float)this.footerY, 33);
			this.DrawSlots(a, false);
			GameScreen.ScreenLimits.Draw(a);
			this.DrawSlots(a, true);
		}

		/// <summary>
		/// Content height is both margins plus the header lane, rowCount row lanes and the footer
		/// lane, with lanes overlapping by 1 px. SetBounds gets 0, that height minus the screen
		/// height, and the player's offset from screen center, and the view is then clamped to that
		/// offset.
		/// </summary>
		public void PositionCamera()
		{
			int num = 0;
			int num2 = this.topMargin + this.bottomMargin + this.laneImages[2].TileHeight() + this.rowCount * (this.laneImages[1].TileHeight() - 1) + (this.laneImages[0].TileHeight() - 1) - GameScreen.ScreenHeight;

			CameraViewport.GetShared().SetBounds(num, num2, GameBootstrap.Connection.X - GameScreen.CenterX, GameBootstrap.Connection.Y - GameScreen.CenterY);
			CameraViewport.GetShared().SetClampedPosition(GameBootstrap.Connection.X - GameScreen.CenterX, GameBootstrap.Connection.Y - GameScreen.CenterY);
		}

		/// <summary>
		/// Clamping comes before the camera target so the view never follows past MinX or MaxX.
		/// MarkDone runs before UpdateTargetChoice, so a launched player already has CanDraw set
		/// again when the reset timer is checked.
		/// </summary>
		public override void Update2()
		{
			base.Update2();
			GameScreen.ScreenLimits.Update();
			if (GameBootstrap.Connection.X < 90)
			{
				GameBootstrap.Connection.X = 90;
			}
			if (GameBootstrap.Connection.X > 430)
			{
				GameBootstrap.Connection.X = 430;
			}
			CameraViewport.GetShared().SetTarget(GameBootstrap.Connection.X - GameScreen.CenterX, GameBootstrap.Connection.Y - GameScreen.CenterY);
			CameraViewport.GetShared().AnimateView();
			this.UpdateSlots();
			this.HandleInput();
			this.SyncTargets();
			this.MarkDone();
			this.UpdateTargetChoice();
		}

		/// <summary>
		/// Base Tick is skipped while a tutorial page is visible. Limits still tick and the
		/// player's idle timer resets on every call.
		/// </summary>
		public override void Tick()
		{
			if (GameScreen.Tutorial == null || !IntroScreen.PageVisible)
			{
				base.Tick();
			}
			GameScreen.ScreenLimits.Tick();
			GameBootstrap.Connection.ResetIdle();
		}

		/// <summary>
		/// Row i sits (i + 1) lane heights, each minus 1 px, below the header. Row slots start 70
		/// px right of the lane's left edge, spaced token width + 15 apart, and begin inactive and
		/// unpaused. Bench slots sit 5 px above the footer, 80 px in, spaced 5 + marker width +
		/// token width, and begin active, paused and visible. Bench slot 2 is the start slot:
		/// unpaused and hidden, with its position saved and its list index kept. With one row that
		/// index is 7 + 2 = 9.
		/// </summary>
		private void BuildSlots()
		{
			this.centerX = this.backgroundImage.TileWidth() / 2;
			this.headerY = this.topMargin + this.laneImages[2].TileHeight();
			this.RowYs = new int[this.rowCount];
			this.LeftXs = new int[this.rowCount];
			this.RightXs = new int[this.rowCount];
			for (int i = 0; i < this.rowCount; i++)
			{
				this.RowYs[i] = this.headerY + (i + 1) * (this.laneImages[1].TileHeight() - 1);
				this.LeftXs[i] = this.centerX - this.laneImages[1].TileWidth() / 2 + this.rowEndImage.TileWidth() / 2;
				this.RightXs[i] = this.centerX + this.laneImages[1].TileWidth() / 2 - this.rowEndImage.TileWidth() / 2;
			}
			this.footerY = this.headerY + this.rowCount * (this.laneImages[1].TileHeight() - 1) + this.laneImages[0].TileHeight() - 1;
			this.backgroundY = this.footerY + this.bottomMargin;
			this.slots = new ObjectList();
			this.slotWidth = this.markerImages[2].TileWidth();
			this.slotHeight = this.markerImages[2].TileHeight();
			int num = 70 + this.centerX - this.laneImages[1].TileWidth() / 2;
			for (int j = 0; j < this.rowCount; j++)
			{
				int num2 = this.RowYs[j];
				for (int k = 0; k < this.slotsPerRow; k++)
				{
					MoveAgent q = new MoveAgent();
					q.IsPaused = false;
					q.IsActive = false;
					q.X = num + (15 + this.tokenImages[0].TileWidth()) * k;
					q.Y = num2;
					this.slots.Add(q);
				}
			}
			int num3 = 80 + this.centerX - this.laneImages[1].TileWidth() / 2;
			for (int l = 0; l < this.benchSlotCount; l++)
			{
				MoveAgent q2 = new MoveAgent();
				q2.IsPaused = true;
				q2.IsActive = true;
				q2.IsVisible = true;
				int num4;
				q2.X = (num4 = num3 + (5 + this.markerImages[0].TileWidth() + this.tokenImages[0].TileWidth()) * l);
				q2.TargetX = num4;
				q2.Y = this.footerY - 5;
				if (l == 2)
				{
					q2.IsPaused = false;
					q2.IsVisible = false;
					this.startX = q2.X;
					this.startY = q2.Y;
					this.lastSlotIndex = this.slots.GetCount();
				}
				this.slots.Add(q2);
			}
		}

		private void DrawSlots(GuiPainter a, bool b)
		{
			// Pass false draws the start marker, then every slot image with its index label. Pass
			// true redraws only active, unpaused slots.
			for (int i = 0; i < this.slots.GetCount(); i++)
			{
				if (!b)
				{
					a.DrawImageAt(this.markerImages[1], (float)this.startX, (float)this.startY, 33);
				}
				MoveAgent q = (MoveAgent)this.slots.GetAt(i);
				if (q != null)
				{
					if (q.FrontImage != null)
					{
						if (!b)
						{
							a.DrawImageAt(q.FrontImage, (float)q.X, (float)q.Y, 33);
							Fonts.Small.DrawString(a, i + StringResources.SlotLabelSuffix(), (float)(q.X - 10), (float)(q.Y - 10), 2);
						}
						else if (q.IsActive && !q.IsPaused)
						{
							a.DrawImageAt(q.FrontImage, (float)q.X, (float)q.Y, 33);
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks each slot's image from its flags. Active and visible is a bench token. Active and
		/// hidden is the start slot: while a start actor exists it moves 2 px right until it is at
		/// least marker width - 5 from TargetX, then lets that actor draw and pauses. Inactive and
		/// paused shows the busy marker until its timestamp passes. Anything else shows the free
		/// marker.
		/// </summary>
		private void UpdateSlots()
		{
			for (int i = 0; i < this.slots.GetCount(); i++)
			{
				MoveAgent q = (MoveAgent)this.slots.GetAt(i);
				if (q != null)
				{
					if (q.IsActive)
					{
						if (q.IsVisible)
						{
							q.FrontImage = this.tokenImages[0];
						}
						else
						{
							q.FrontImage = this.markerImages[0];
							if (this.startActorId != -1)
							{
								if (TrigMath.Abs(q.X - q.TargetX) < this.markerImages[0].TileWidth() - 5)
								{
									q.X += 2;
								}
								else
								{
									Actor dp = GameState.FindActor(this.startActorId);
									if (dp != null)
									{
										dp.CanDraw = true;
										q.IsPaused = true;
									}
								}
							}
						}
					}
					else if (q.IsPaused)
					{
						q.FrontImage = this.markerImages[3];
						if (GameScreen.GetTicks() - q.Timestamp > 0L)
						{
							q.IsPaused = false;
						}
					}
					else
					{
						q.FrontImage = this.markerImages[2];
					}
				}
			}
		}

		/// <summary>
		/// Ignored once the player is launched, and while CanDraw is false, which SyncTargets sets
		/// on arrival. Only free row slots are checked, using a slotWidth by slotHeight rectangle
		/// centered on X that ends at the slot's Y, in screen space. lastClickTime allows at most
		/// one pick per tick value.
		/// </summary>
		private void HandleInput()
		{
			if (GameBootstrap.Connection.SelectedSlot == -2)
			{
				return;
			}
			if (GameBootstrap.Connection.CanDraw)
			{
				for (int i = 0; i < this.slots.GetCount(); i++)
				{
					if (i < this.slots.GetCount() - this.benchSlotCount)
					{
						MoveAgent q = (MoveAgent)this.slots.GetAt(i);
						if (q != null)
						{
							if (!q.IsPaused)
							{
								if (GameScreen.IsPointInRectFloat((float)(q.X - this.slotWidth / 2 - CameraViewport.GetShared().ViewX), (float)(q.Y - this.slotHeight - CameraViewport.GetShared().ViewY), (float)this.slotWidth, (float)this.slotHeight))
								{
									if (GameScreen.IsDragging)
									{
										if (GameScreen.GetTicks() - this.lastClickTime > 0L)
										{
											this.lastClickTime = GameScreen.GetTicks();
											int num = this.FindNearestSlot(q.X, GameBootstrap.Connection.Y);
											this.FireAt(num);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Among row slots within slotHeight + 10 of Y b, returns the one closest in X to a. The
		/// first slot wins ties, and 0 is returned if none is in range or closer than 2000. For X
		/// 100, 140, 180 and a = 150 the distances are 50, 10 and 30, so the slot at 140 is picked.
		/// </summary>
		public int FindNearestSlot(int a, int b)
		{
			int result = 0;
			int num = 2000;
			for (int i = 0; i < this.slots.GetCount(); i++)
			{
				if (i < this.slots.GetCount() - this.benchSlotCount)
				{
					MoveAgent q = (MoveAgent)this.slots.GetAt(i);
					if (q != null)
					{
						if (TrigMath.Abs(b - q.Y) < this.slotHeight + 10)
						{
							if (TrigMath.Abs(a - q.X) < num)
							{
								num = TrigMath.Abs(a - q.X);
								result = i;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Steers the player toward the X of the nearest row slot, keeping its Y.
		/// </summary>
		public void AimAt(int a)
		{
			if (GameBootstrap.Connection.SelectedSlot == -2)
			{
				return;
			}
			if (GameBootstrap.Connection.CanDraw)
			{
				int index = this.FindNearestSlot(a, GameBootstrap.Connection.Y);
				int targetX = ((MoveAgent)this.slots.GetAt(index)).X;
				GameBootstrap.Connection.SetTarget(targetX, GameBootstrap.Connection.Y);
			}
		}

		public void FireAt(int a)
		{
			this.AssignTarget(GameBootstrap.Connection.Team, a);
		}

		/// <summary>
		/// Starts two deadlines: the next-slot choice 4000 ticks on and the reset 6000 ticks on.
		/// followPlayer is true when RandomBelow(10) is even.
		/// </summary>
		public void AssignTarget(int a, int b)
		{
			Actor dp = GameState.FindActor(a);
			if (dp != null)
			{
				dp.SelectedSlot = b;
				this.nextMoveTime = GameScreen.GetTicks() + 4000L;
				this.resetTime = GameScreen.GetTicks() + 6000L;
				this.followPlayer = (TrigMath.RandomBelow(10) % 2 == 0);
			}
		}

		/// <summary>
		/// Within 15 px the chosen slot is marked busy again each frame, renewing its timeout.
		/// Within 2 px the actor snaps onto it and CanDraw is cleared, which HandleInput and
		/// UpdateTargetChoice read as arrival.
		/// </summary>
		public void SyncTargets()
		{
			for (int i = 0; i < GameState.Actors.GetCount(); i++)
			{
				Actor dp = (Actor)GameState.Actors.GetAt(i);
				if (dp != null)
				{
					if (dp.SelectedSlot > -1)
					{
						MoveAgent q = (MoveAgent)this.slots.GetAt(dp.SelectedSlot);
						if (q != null)
						{
							if (TrigMath.Abs(dp.X - q.X) < 15)
							{
								this.MarkSlotBusy(q);
							}
							if (TrigMath.Abs(dp.X - q.X) < 2)
							{
								dp.X = q.X;
								dp.CanDraw = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// An index equal to lastSlotIndex parks the actor 5 px below the start slot, hidden, with
		/// its tag shown, and makes it the start actor that UpdateSlots later releases. Any other
		/// index puts the actor on that slot, lets it draw, clears its selection, marks the slot
		/// busy and launches it when g is set.
		/// </summary>
		public void AssignSlot(int a, int b, bool g)
		{
			Actor dp = GameState.FindActor(a);
			if (dp != null)
			{
				if (b == this.lastSlotIndex)
				{
					dp.X = this.startX;
					dp.Y = this.startY + 5;
					dp.CanDraw = false;
					dp.ShowTag = true;
					dp.SelectedSlot = -1;
					this.startActorId = a;
				}
				else
				{
					MoveAgent q = (MoveAgent)this.slots.GetAt(b);
					if (q != null)
					{
						dp.X = q.X;
						dp.Y = q.Y;
						dp.CanDraw = true;
						dp.SelectedSlot = -1;
						this.MarkSlotBusy(q);
						if (g)
						{
							this.Launch(dp, q);
						}
					}
				}
			}
		}

		/// <summary>
		/// Busy for 1000 ticks, after which UpdateSlots frees an inactive slot.
		/// </summary>
		private void MarkSlotBusy(MoveAgent a)
		{
			if (a != null)
			{
				a.IsPaused = true;
				a.Timestamp = GameScreen.GetTicks() + 1000L;
			}
		}

		/// <summary>
		/// Once the arrived player has a selected slot and nextMoveTime has passed, a new deadline
		/// is set. The player is moved to RandomBelow(count - 5), a range that leaves out the five
		/// bench slots. With followPlayer it instead stays on its own slot and is launched. Because
		/// AssignSlot clears the selection, this happens once per FireAt. A launched player is
		/// reset once resetTime has passed.
		/// </summary>
		public void UpdateTargetChoice()
		{
			if (!GameBootstrap.Connection.CanDraw)
			{
				if (GameBootstrap.Connection.SelectedSlot > -1)
				{
					if (GameScreen.GetTicks() - this.nextMoveTime > 0L)
					{
						this.nextMoveTime = GameScreen.GetTicks() + 4000L;
						int num = TrigMath.RandomBelow(this.slots.GetCount() - 5);
						if (this.followPlayer)
						{
							num = GameBootstrap.Connection.SelectedSlot;
						}
						this.AssignSlot(GameBootstrap.Connection.Team, num, this.followPlayer);
					}
				}
			}
			else if (GameBootstrap.Connection.SelectedSlot == -2)
			{
				if (GameScreen.GetTicks() - this.resetTime > 0L)
				{
					this.ResetTarget(GameBootstrap.Connection.Team);
				}
			}
		}

		/// <summary>
		/// Flags the slot as moving, marks the actor launched and calls RemoveMatching(3). MarkDone
		/// then sets the actor's CanDraw and State 4.
		/// </summary>
		public void Launch(Actor a, MoveAgent b)
		{
			b.IsMoving = true;
			a.SelectedSlot = -2;
			a.RemoveMatching(3);
		}

		/// <summary>
		/// Acts only on a launched actor: it clears the selection, sets State 0 and calls
		/// RemoveMatching(3).
		/// </summary>
		public void ResetTarget(int a)
		{
			Actor dp = GameState.FindActor(a);
			if (dp != null && dp.SelectedSlot == -2)
			{
				dp.SelectedSlot = -1;
				dp.State = 0;
				dp.RemoveMatching(3);
			}
		}

		/// <summary>
		/// Runs every frame, so a launched actor keeps CanDraw true and State 4 until ResetTarget
		/// clears the -2.
		/// </summary>
		public void MarkDone()
		{
			for (int i = 0; i < GameState.Actors.GetCount(); i++)
			{
				Actor dp = (Actor)GameState.Actors.GetAt(i);
				if (dp != null)
				{
					if (dp.SelectedSlot == -2)
					{
						dp.CanDraw = true;
						dp.State = 4;
					}
				}
			}
		}
		/// <summary>
		/// List index of the start slot, -1 until BuildSlots runs.
		/// </summary>
		public int lastSlotIndex = -1;
		private ObjectList slots = new ObjectList();
		private int rowCount = 1;
		private int topMargin = 50;
		private int bottomMargin = 34;
		/// <summary>
		/// Stays -1 until an actor is parked at the start slot, and UpdateSlots moves that slot
		/// only once it is set.
		/// </summary>
		private int startActorId = -1;
		private int slotsPerRow = 7;
		/// <summary>
		/// The bench is always the last five list entries, which HandleInput, FindNearestSlot and
		/// UpdateTargetChoice rely on.
		/// </summary>
		private int benchSlotCount = 5;
		private long nextMoveTime = -1L;
		private long resetTime = -1L;
		private static TrainingScreen current;
		private TextureImage rowEndImage;
		private TextureImage flagImage;
		private TextureImage[] laneImages;
		private TextureImage[] markerImages;
		private TextureImage[] tokenImages;
		public TileSheet indicator;
		private int centerX;
		private int headerY;
		private int footerY;
		private int backgroundY;
		private int startY;
		private int startX;
		private int slotWidth;
		private int slotHeight;
		private long lastClickTime;
		private bool followPlayer;
	}
}
