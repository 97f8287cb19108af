/*
 * Runs an 8x8 gem-swapping board for a two-player, turn-based match inside the lobby. It lays out
 * the board and both players, turns touch drags into swaps of neighbouring gems, animates swaps,
 * falls and particles, and draws the board, the players' bars and the turn countdown. Server
 * messages drive the turn: BeginMatch and StartLevel fill the board, OnSwapRequested confirms or
 * replays a swap, ApplyMatches removes matched gems and drops the rest, and BeginTurn hands
 * control to the next player. Update2 advances every animation and, once all gems have landed,
 * either re-checks for chain matches or enables the turn buttons. The shared flags swapping and
 * settling block input while anything is still moving.
 */
using App.Localization;
using Core;
using Network;
using Game;
using App.Core;
using Gameplay;
using App.Lobby;

namespace Game.Screens
{
	public class GemBoardScreen : LobbyScreen
	{
		/// <summary>
		/// Single shared instance, created on first use by GetInstance.
		/// </summary>
		public static GemBoardScreen Instance2;

		/// <summary>
		/// Board cells in row-major order: cell index n maps to cells[n / 8][n % 8], so index 19 is
		/// row 2, column 3. In each agent, Speed is the gem kind (-1 empty, -2 not yet assigned), X
		/// and Y are the board-relative pixel position, Coins is the Y the gem falls toward, Ammo
		/// is its vertical speed and Lives is its horizontal speed.
		/// </summary>
		private MoveAgent[][] cells = new MoveAgent[8][];

		/// <summary>
		/// Board origin on screen. DrawBoard translates by boardX and boardY, so cell coordinates
		/// stay board-relative.
		/// </summary>
		private int boardX;

		private int boardY;

		/// <summary>
		/// Pixel size of one cell. InitLayout sets it, and in the Difficulty 2 tall-screen mode
		/// Update2 recomputes it.
		/// </summary>
		private int cellSize = 0;

		/// <summary>
		/// Index of the other cell in a swap, or -1 when no swap is pending. Tick only starts a new
		/// touch selection while it is -1.
		/// </summary>
		private int swapSource;

		/// <summary>
		/// -1 when idle. Otherwise Update2 adds 2 per update and clears a growing square around the
		/// board centre every 10 steps.
		/// </summary>
		private int blastStep = -1;

		/// <summary>
		/// Reference X for the local player's bars and actor, set by ApplyLayout. opponentBarX is
		/// the matching value for the opponent, placed to the left of the board.
		/// </summary>
		private int playerBarX;

		private int opponentBarX;

		/// <summary>
		/// True while a swap started by SwapSelected is animating and its result still has to be
		/// judged in Update2.
		/// </summary>
		private bool swapping;

		/// <summary>
		/// True while gems fall after FillBoard or DropColumn. It blocks swaps, and Update2 clears
		/// it once every cell has landed.
		/// </summary>
		private bool settling = false;

		private DrawCommand cancelSwapCommand;

		private DrawCommand endTurnCommand;

		/// <summary>
		/// Holds cancelSwapCommand only while the local player may swap; Tick, CancelSwap and the
		/// timeout in Update2 test for that value.
		/// </summary>
		private DrawCommand activeCommand;

		private TileSheet sparkSheet;

		/// <summary>
		/// Height of one tile in the gem sprite strip, normally equal to cellSize.
		/// </summary>
		private sbyte gemSize = 0;

		/// <summary>
		/// Index (row * 8 + col) of the highlighted cell.
		/// </summary>
		public int selectedCell;

		/// <summary>
		/// -1 when idle. While both actors are paused for an attack it counts down from 20 (30 with
		/// bonusReady), and it is -2 while the attacker walks back to its bar.
		/// </summary>
		private sbyte duelTimer = -1;

		/// <summary>
		/// Flashes, falling sparkles and homing sparks. Update2 advances them and DrawParticles
		/// draws them.
		/// </summary>
		private ObjectList particles = new ObjectList();

		/// <summary>
		/// Set by ExitBoard so that OnSwapRequested and BeginTurn ignore later messages; BeginMatch
		/// and Refresh clear it.
		/// </summary>
		private bool closed = false;

		public int playerSide = -1;

		public bool bonusReady = false;

		/// <summary>
		/// Read with rowPatterns at the same index. Each entry gives the offsets of two cells that,
		/// together with the tested cell, leave a line of three one swap away.
		/// </summary>
		private int[][] colPatterns = new int[16][];

		private int[][] rowPatterns = new int[16][];

		/// <summary>
		/// Read with swapRowOffsets at the same index. The six entries are the ways a cell can sit
		/// in a line of three: two cells to the left, two above, two to the right, two below, one
		/// on each side in the row, and one on each side in the column.
		/// </summary>
		private int[][] swapColOffsets = new int[6][];

		private int[][] swapRowOffsets = new int[6][];

		/// <summary>
		/// When true, the next settle tests HasPossibleMove to enable the local player's buttons;
		/// when false, that settle may run MarkMatches instead.
		/// </summary>
		public bool playerMoved = false;

		public bool paused = false;

		/// <summary>
		/// Kept so that Update2 can rebuild the board after rescaling the sprites.
		/// </summary>
		private sbyte[][] initialGrid;

		/// <summary>
		/// Guards the one-time texture resize in Update2 and stops InitLayout from overwriting the
		/// resized cell size.
		/// </summary>
		private bool scaledSprites = false;

		/// <summary>
		/// Rescaled cursor and gem frames. DrawBoard uses them only in the Difficulty 2 tall-screen
		/// mode, and they stay null until the resize has happened.
		/// </summary>
		private SpriteFrame cursorFrame;

		private SpriteFrame gemFrame;

		/// <summary>
		/// Set when a touch lands on the board. It is cleared after one swap or when dragging ends,
		/// so each touch gives at most one swap.
		/// </summary>
		private bool dragArmed = false;

		private int barWidth = 0;

		/// <summary>
		/// Cycles from 0 to 19 on the local player's turn. DrawBoard uses cursorTick / 10 to
		/// alternate between two cursor frames.
		/// </summary>
		private int cursorTick = 0;

		/// <summary>
		/// Per-kind tally of collected gems, shown under the board. Speed is the kind, Rounds the
		/// count, Coins the owner's team and Bonus the remaining lifetime in updates.
		/// </summary>
		private ObjectList collectedGems = new ObjectList();

		/// <summary>
		/// Set when the server echoes the local player's own swap. MarkMatches ends the turn once a
		/// pass finds no further runs.
		/// </summary>
		private bool endTurnPending = false;

		/// <summary>
		/// Lets the settle step in Update2 re-run MarkMatches after each cascade on the local turn.
		/// BeginTurn clears it.
		/// </summary>
		private bool awaitingResolve = false;

		/// <summary>
		/// Creates the instance on the first call and returns that same instance on every later
		/// call.
		/// </summary>
		public static GemBoardScreen GetInstance()
		{
			if (Instance2 != null)
			{
				return Instance2;
			}
			return Instance2 = new GemBoardScreen();
		}

		public GemBoardScreen()
		{
			// Offset tables for FormsMatch. An entry written as new int[2] with no values is {0,
			// 0}, so entry 0 reads as the cells one and two columns to the left on the same row.
			swapColOffsets[0] = new int[2] { -1, -2 };
			swapColOffsets[1] = new int[2];
			swapColOffsets[2] = new int[2] { 1, 2 };
			swapColOffsets[3] = new int[2];
			swapColOffsets[4] = new int[2] { -1, 1 };
			swapColOffsets[5] = new int[2];
			swapRowOffsets[0] = new int[2];
			swapRowOffsets[1] = new int[2] { -1, -2 };
			swapRowOffsets[2] = new int[2];
			swapRowOffsets[3] = new int[2] { 1, 2 };
			swapRowOffsets[4] = new int[2];
			swapRowOffsets[5] = new int[2] { -1, 1 };
			// Pattern tables for HasPossibleMove, read as (row, col) pairs by index. Entry 6 is
			// rows {1, 3} with cols {0, 0}: the gems one and three rows below match, so swapping
			// the gem three rows below with the one above it lines up three in a column. Entry 12
			// is rows {-1, -1} with cols {-1, 1}: the gems above-left and above-right match, so
			// moving the tested gem up one row makes a row of three.
			rowPatterns[0] = new int[2];
			rowPatterns[1] = new int[2] { 0, -1 };
			rowPatterns[2] = new int[2] { 0, 1 };
			rowPatterns[3] = new int[2];
			rowPatterns[4] = new int[2] { 0, -1 };
			rowPatterns[5] = new int[2] { 0, 1 };
			rowPatterns[6] = new int[2] { 1, 3 };
			rowPatterns[7] = new int[2] { 1, 2 };
			rowPatterns[8] = new int[2] { 1, 2 };
			rowPatterns[9] = new int[2] { 1, -2 };
			rowPatterns[10] = new int[2] { 1, -1 };
			rowPatterns[11] = new int[2] { 1, -1 };
			rowPatterns[12] = new int[2] { -1, -1 };
			rowPatterns[13] = new int[2] { 1, 1 };
			rowPatterns[14] = new int[2] { -1, 1 };
			rowPatterns[15] = new int[2] { -1, 1 };
			colPatterns[0] = new int[2] { 1, -2 };
			colPatterns[1] = new int[2] { 1, -1 };
			colPatterns[2] = new int[2] { 1, -1 };
			colPatterns[3] = new int[2] { 1, 3 };
			colPatterns[4] = new int[2] { 1, 2 };
			colPatterns[5] = new int[2] { 1, 2 };
			colPatterns[6] = new int[2];
			colPatterns[7] = new int[2] { 0, -1 };
			colPatterns[8] = new int[2] { 0, 1 };
			colPatterns[9] = new int[2];
			colPatterns[10] = new int[2] { 0, -1 };
			colPatterns[11] = new int[2] { 0, 1 };
			colPatterns[12] = new int[2] { -1, 1 };
			colPatterns[13] = new int[2] { -1, 1 };
			colPatterns[14] = new int[2] { -1, -1 };
			colPatterns[15] = new int[2] { 1, 1 };
			// All row arrays are created here. FillBoard replaces the agents but keeps the row
			// arrays.
			for (int i = 0; i < 8; i++)
			{
				cells[i] = new MoveAgent[8];
			}
			// The ids 20 and 21 are the values OnCommand dispatches on.
			cancelSwapCommand = new DrawCommand(StringTable.CancelSwapText, 20);
			endTurnCommand = new DrawCommand(StringTable.EndTurnText, 21);
			sparkSheet = new TileSheet(TextureImage.FromAsset(StringTable.GetDefaultLabel() + StringResources.GetString210()), 11, 11);
		}

		public override void OnCommand(int command)
		{
			switch (command)
			{
			case 20:
				CancelSwap();
				break;
			case 21:
				EndTurn();
				break;
			default:
				base.OnCommand(command);
				break;
			}
		}

		/// <summary>
		/// Gives up the turn. It notifies the server, clears the turn owner so every local-turn
		/// check fails, and sets the buttons to idle.
		/// </summary>
		public void EndTurn()
		{
			PacketSender2.GetInstance().SendIdentityQuery();
			HighlightedId = -1;
			activeCommand = LobbyScreen.IdleButton;
			ItemLeft = null;
		}

		/// <summary>
		/// Toggles a pending swap source. With no source set, on the local turn with active buttons
		/// and a still board, the highlighted cell becomes the source. Any other call clears the
		/// source, and nothing changes while a swap is animating.
		/// </summary>
		protected void CancelSwap()
		{
			if (swapping)
			{
				return;
			}
			if (swapSource == -1 && activeCommand == cancelSwapCommand && HighlightedId == GameBootstrap.Connection.Team && !settling)
			{
				swapSource = selectedCell;
			}
			else
			{
				swapSource = -1;
			}
		}

		/// <summary>
		/// Picks the cell size from the viewport, then centres the board vertically and
		/// right-aligns it with a right margin equal to the top margin. Example: ViewHeight 320,
		/// reserveB 40 and cellSize 24 give boardY = (320 - 40 - 192) / 2 = 44 and boardX =
		/// ScreenWidth - 192 - 44.
		/// </summary>
		public override void InitLayout()
		{
			base.InitLayout();
			// Skipped once Update2 has rescaled the sprites, so the rescaled size is kept.
			if (!scaledSprites)
			{
				if (GameScreen.ViewHeight > 250)
				{
					cellSize = 24;
					gemSize = 24;
				}
				else
				{
					cellSize = 16;
					gemSize = 16;
				}
				if (Controller.Difficulty == 2 && GameScreen.ScreenHeight > 480)
				{
					// In this mode Update2 later recomputes cellSize from the screen height.
					sbyte size = (gemSize = 72);
					cellSize = size;
				}
			}
			barWidth = 40;
			boardY = (GameScreen.ViewHeight - ListMenu.reserveB - (int)(cellSize * 8)) / 2;
			// While a duel sequence runs during play, boardX keeps its current value, and the bar
			// positions derived from it keep theirs.
			if (duelTimer != -1 && LobbyScreen.IsPlaying)
			{
				return;
			}
			// When the board is taller than the space, the right margin falls back to half a cell.
			if (boardY < 0)
			{
				boardX = GameScreen.ScreenWidth - cellSize * 8 - cellSize / 2;
			}
			else
			{
				boardX = GameScreen.ScreenWidth - cellSize * 8 - boardY;
			}
		}

		/// <summary>
		/// Starts a match from the server. turnSeconds becomes the turn length and the deadline is
		/// set that many seconds ahead. ApplyLayout must come after IsPlaying is set, because it
		/// branches on that flag, and after InitLayout, whose boardX it reads. FillBoard then drops
		/// the gems in, with settling set until they land.
		/// </summary>
		public void BeginMatch(int playerId, int turnSeconds, sbyte[][] grid)
		{
			Reset2();
			base.OnSlotChanged(playerId, turnSeconds);
			closed = false;
			initialGrid = grid;
			HighlightedId = playerId;
			LobbyScreen.RetryCount = turnSeconds;
			activeCommand = (ItemDown = null);
			ItemLeft = null;
			playerSide = -1;
			LobbyScreen.TimerDeadline = GameScreen.GetTicks() + LobbyScreen.RetryCount * 1000;
			if (HighlightedId == GameBootstrap.Connection.Team)
			{
				// When the local player starts, the first settle after the fill checks for moves
				// and enables the buttons.
				playerMoved = true;
			}
			InitLayout();
			LobbyScreen.IsPlaying = true;
			ApplyLayout();
			swapSource = -1;
			FillBoard(grid);
			GameScreen.CloseOverlays();
		}

		/// <summary>
		/// During a match, places each seated actor on one baseline above the bottom of the view:
		/// the local player on the left by its bars, the opponent just left of the board. Outside a
		/// match, actors are centred horizontally, with the local one at the bottom and the others
		/// near the top.
		/// </summary>
		public override void ApplyLayout()
		{
			CameraViewport.GetShared().JumpTo(0, 0);
			if (LobbyScreen.IsPlaying)
			{
				int halfCell = cellSize / 2;
				int margin = 0;
				// Difficulty 1 moves both bars 30 pixels toward each other.
				if (Controller.Difficulty == 1)
				{
					margin = 30;
				}
				for (int i = 0; i < LobbyScreen.SlotCount; i++)
				{
					Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
					// Slots with team -1 are not placed.
					if (actor.Team == -1)
					{
						continue;
					}
					if (actor.Team != GameBootstrap.Connection.Team)
					{
						GameState.LoadOpponent(actor);
					}
					actor.StartY = (actor.Y = GameScreen.ViewHeight - GameScreen.HeaderOffset - Controller.Combo - Controller.LineHeight / 2 - 50);
					if (actor.Team == GameBootstrap.Connection.Team)
					{
						// Example: cellSize 24, barWidth 40 and margin 0 give playerBarX = 12 + 16
						// + 40 = 68, with the actor half a bar left of it at 48.
						playerBarX = halfCell + 16 + barWidth + margin;
						actor.X = (actor.StartX = playerBarX - barWidth / 2);
						actor.Layer = (actor.SavedFacing = Walker.DefaultLayer);
					}
					else
					{
						// Example: boardX 200, cellSize 24, barWidth 40 and margin 0 give
						// opponentBarX = 200 - 24 - 16 - 40 = 120, with the actor at 140.
						opponentBarX = boardX - cellSize - 16 - barWidth - margin;
						actor.X = (actor.StartX = opponentBarX + barWidth / 2);
						actor.Layer = (actor.SavedFacing = Walker.BaseLayer);
					}
					actor.VerticalOffset = 0;
					actor.SetAction(0);
					actor.SetAnimFrame(actor.State);
				}
				return;
			}
			for (int j = 0; j < LobbyScreen.Slots2.GetCount(); j++)
			{
				Actor slotActor = (Actor)LobbyScreen.Slots2.GetAt(j);
				slotActor.X = (slotActor.StartX = GameScreen.CenterX);
				if (slotActor.Team == GameBootstrap.Connection.Team)
				{
					slotActor.Y = (slotActor.StartY = GameScreen.ScreenHeight - 15);
				}
				else
				{
					slotActor.Y = (slotActor.StartY = 70);
				}
			}
		}

		/// <summary>
		/// Creates a fresh agent per cell at its final position, keeps that Y in Coins as the
		/// landing line, and lifts the agent above the board so Update2 drops it in. In each row
		/// the starting speed runs from -20 in column 7 to -13 in column 0, and higher columns
		/// start further up, so the columns arrive staggered. Update2 adds Ammo to Y and 2 to Ammo
		/// per update, so a speed of -20 first rises for ten updates.
		/// </summary>
		private void FillBoard(sbyte[][] grid)
		{
			int delay = 4;
			settling = true;
			for (sbyte row = 7; row >= 0; row--)
			{
				delay = 20;
				for (sbyte col = 7; col >= 0; col--)
				{
					cells[row][col] = new MoveAgent(col * cellSize, row * cellSize, grid[row][col]);
					cells[row][col].Coins = cells[row][col].Y;
					cells[row][col].Ammo = -delay;
					delay--;
					cells[row][col].IsMoving = true;
					cells[row][col].Y = -(int)(col * cellSize + 24);
				}
			}
		}

		/// <summary>
		/// Empties a centred square with side 2 * (blastStep / 10): at 10 that is rows and columns
		/// 3 to 4, and at 40 the whole board. Each gem's effect is spawned before its kind becomes
		/// -1, because SpawnGemEffect chooses the effect by kind.
		/// </summary>
		private void ClearBlast()
		{
			int row = 4 - blastStep / 10;
			while (row < 4 + blastStep / 10)
			{
				for (int col = 4 - blastStep / 10; col < 4 + blastStep / 10; col++)
				{
					SpawnGemEffect(cells[row][col].X + 12, cells[row][col].Y + 12, cells[row][col].Speed);
					cells[row][col].Speed = -1;
				}
				row++;
			}
		}

		/// <summary>
		/// Order within one update: sprite rescale, turn timer, cursor blink, swap animation and
		/// its verdict, gem falls and the settle check, blast, particles, the two actors' duel
		/// sequence and bar changes, then the collected-gem tally. Falls advance only while no
		/// swapped gem is moving.
		/// </summary>
		public override void Update2()
		{
			base.Update2();
			// Outside a match only the lobby timer runs.
			if (!LobbyScreen.IsPlaying && !LobbyScreen.IsPaused3)
			{
				ItemLeft = null;
				UpdateTimer();
				return;
			}
			if (Controller.Difficulty == 2 && GameScreen.ScreenHeight > 480)
			{
				// Fits eight rows into the screen height minus the reserved strip and 60 pixels.
				// Example: ScreenHeight 600 and reserveB 60 give (600 - 60 - 60) / 8 = 60.
				cellSize = (sbyte)((GameScreen.ScreenHeight - ListMenu.reserveB - 60) / 8);
				SpriteFrame cursor = ItemCatalog.GetFrame(1028);
				SpriteFrame gems = ItemCatalog.GetFrame(1027);
				// The textures are resized once, and only after both frames have loaded with
				// images. Until then DrawBoard has no gem frame in this mode and draws no gems.
				if (cursor.Id != -1 && gems.Id != -1 && cursor.Image != null && gems.Image != null && !scaledSprites)
				{
					scaledSprites = true;
					// The tile count is the strip height over its width, so tiles stay square when
					// the strip is resized to cellSize wide.
					int cursorTiles = cursor.Image.TileHeight() / cursor.Image.TileWidth();
					int gemTiles = gems.Image.TileHeight() / gems.Image.TileWidth();
					gemSize = (sbyte)cellSize;
					barWidth = 40;
					cursor.Image.Texture = TrigMath.ResizeTexture(cursor.Image.Texture, cellSize, cursorTiles * cellSize);
					gems.Image.Texture = TrigMath.ResizeTexture(gems.Image.Texture, cellSize, gemTiles * cellSize);
					cursor.Image.Width = cellSize;
					cursor.Image.Height = cellSize;
					cursor.FrameWidth = (cursor.FrameHeight = (short)cellSize);
					gems.FrameWidth = (gems.FrameHeight = (short)cellSize);
					boardY = (GameScreen.ScreenHeight - ListMenu.reserveB - (int)(cellSize * 8)) / 2;
					if (duelTimer == -1 || !LobbyScreen.IsPlaying)
					{
						if (boardY < 0)
						{
							boardX = GameScreen.ScreenWidth - cellSize * 8;
						}
						else
						{
							boardX = GameScreen.ScreenWidth - cellSize * 8 - boardY;
						}
					}
					cursorFrame = cursor;
					gemFrame = gems;
					// The board is rebuilt from the saved grid so every cell takes the new size,
					// and the actors are placed again against the new board position.
					FillBoard(initialGrid);
					ApplyLayout();
				}
			}
			// A TimerDeadline of 0 means no running timer. When it passes, it is cleared, and the
			// turn ends by itself only if the local player still held the buttons.
			if (LobbyScreen.TimerDeadline != 0)
			{
				LobbyScreen.CurrentTicks = GameScreen.GetTicks();
				if (LobbyScreen.CurrentTicks > LobbyScreen.TimerDeadline)
				{
					LobbyScreen.TimerDeadline = 0L;
					if (HighlightedId == GameBootstrap.Connection.Team && activeCommand == cancelSwapCommand)
					{
						EndTurn();
					}
				}
			}
			if (HighlightedId == GameBootstrap.Connection.Team)
			{
				cursorTick++;
				if (cursorTick >= 20)
				{
					cursorTick = 0;
				}
			}
			else
			{
				cursorTick = 0;
			}
			// swapMoving holds back the fall pass while any swapped gem is still travelling.
			// swapFinished records that a swapped gem arrived in this update.
			int swapMoving = 0;
			int swapFinished = 0;
			for (int cell = 63; cell >= 0; cell--)
			{
				if (cells[cell / 8][cell % 8] != null && cells[cell / 8][cell % 8].Direction == 1)
				{
					// AdvanceStep returns -1 once the swap move is complete.
					if (cells[cell / 8][cell % 8].AdvanceStep() == -1)
					{
						cells[cell / 8][cell % 8].Direction = 0;
						swapFinished = 1;
					}
					else
					{
						swapMoving = 1;
					}
				}
			}
			if (swapFinished == 1 && swapping)
			{
				// A swap that makes no line at either end is played back: the two indices are
				// exchanged and the gems are swapped again. swapping is cleared just after, so
				// this block does not run again when the return move ends.
				if (!FormsMatch(selectedCell) && !FormsMatch(swapSource))
				{
					int previous = selectedCell;
					selectedCell = swapSource;
					swapSource = previous;
					SwapSelected();
					activeCommand = cancelSwapCommand;
					ItemLeft = endTurnCommand;
				}
				else if (HighlightedId == GameBootstrap.Connection.Team)
				{
					// A valid local swap is sent to the server, and the result comes back through
					// OnSwapRequested.
					PacketSender2.GetInstance().SendIntPair(swapSource, selectedCell);
				}
				swapping = false;
				swapSource = -1;
			}
			if (swapMoving == 0)
			{
				int falling = 0;
				for (int cell = 63; cell >= 0; cell--)
				{
					if (cells[cell / 8][cell % 8] == null || !cells[cell / 8][cell % 8].IsMoving)
					{
						continue;
					}
					// Horizontal speed drops by one per update toward 1 or -1 and then stays
					// there. Vertical speed grows by 2 per update as gravity, and the gem stops
					// when it reaches its landing Y in Coins.
					cells[cell / 8][cell % 8].X += cells[cell / 8][cell % 8].Lives;
					if (cells[cell / 8][cell % 8].Lives > 1 || cells[cell / 8][cell % 8].Lives < -1)
					{
						cells[cell / 8][cell % 8].Lives -= cells[cell / 8][cell % 8].Lives / TrigMath.Abs(cells[cell / 8][cell % 8].Lives);
					}
					cells[cell / 8][cell % 8].Y += cells[cell / 8][cell % 8].Ammo;
					cells[cell / 8][cell % 8].Ammo += 2;
					if (cells[cell / 8][cell % 8].Y >= cells[cell / 8][cell % 8].Coins)
					{
						cells[cell / 8][cell % 8].Y = cells[cell / 8][cell % 8].Coins;
						cells[cell / 8][cell % 8].IsMoving = false;
					}
					else
					{
						falling = 1;
					}
				}
				// Runs once, when the last gem lands. On the local turn after a fill or level
				// start (playerMoved), the buttons are enabled if a move exists, and otherwise the
				// server is polled. After a cascade with awaitingResolve set, MarkMatches looks
				// for new runs. playerMoved is cleared either way.
				if (falling == 0 && settling)
				{
					if (HighlightedId == GameBootstrap.Connection.Team)
					{
						if (!playerMoved)
						{
							if (awaitingResolve)
							{
								MarkMatches();
							}
						}
						else if (HasPossibleMove())
						{
							activeCommand = cancelSwapCommand;
							ItemLeft = endTurnCommand;
						}
						else
						{
							PacketSender2.GetInstance().SendIdentityPoll();
						}
						playerMoved = false;
					}
					settling = false;
				}
			}
			// Starting from 0 and stepping by 2, ClearBlast runs at 0, 10, 20, 30 and 40. At 50
			// the emptied cells are refilled and the blast ends.
			if (blastStep != -1)
			{
				if (blastStep % 10 == 0)
				{
					ClearBlast();
				}
				blastStep += 2;
				if (blastStep >= 50)
				{
					RefillEmpty();
					blastStep = -1;
				}
			}
			for (int i = 0; i < particles.GetCount(); i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				// Flashes start at Bonus 1 and are removed once Bonus reaches 3, on the second
				// update after they spawn.
				if (particle.Bonus >= 1)
				{
					particle.Bonus++;
					if (particle.Bonus == 3)
					{
						particles.Remove(particle);
						continue;
					}
				}
				// Falling sparkles use the same decaying horizontal speed as gems and a gravity of
				// 1 per update. Their animation counter in Coins stops at 19, since DrawParticles
				// shows tile Coins / 5, and they are removed once below the screen.
				if (particle.IsMoving)
				{
					particle.X += particle.Lives;
					if (particle.Lives > 1 || particle.Lives < -1)
					{
						particle.Lives -= particle.Lives / TrigMath.Abs(particle.Lives);
					}
					particle.Y += particle.Ammo;
					particle.Ammo++;
					if (particle.Direction == 1 && particle.Coins < 19)
					{
						particle.Coins++;
					}
					if (particle.Y + boardY > GameScreen.ScreenHeight)
					{
						particles.Remove(particle);
					}
					continue;
				}
				// Homing sparks: the heading in Ammo turns by PosX degrees per update, in the
				// Direction sense, until it is within 10 degrees of the bearing to the target. It
				// then snaps to that bearing, and the speed in Rounds grows by 2 per update.
				int targetAngle = TrigMath.Atan2Degrees(particle.TargetX - particle.X, -(particle.TargetY - particle.Y));
				if (TrigMath.Abs(targetAngle - particle.Ammo) > 10)
				{
					particle.Ammo -= particle.PosX * particle.Direction;
					particle.Ammo = TrigMath.WrapAngle(particle.Ammo);
				}
				else
				{
					particle.Ammo = targetAngle;
					particle.Rounds += 2;
				}
				// Coins cycles through 1 to 4, giving DrawParticles tiles 1 to 3 through Coins / 2
				// + 1.
				if (particle.Coins >= 4)
				{
					particle.Coins = 0;
				}
				particle.Coins++;
				// The >> 10 divides by 1024, so the sine and cosine helpers are used as
				// fixed-point values with 1024 as one.
				int stepX = particle.Rounds * TrigMath.CosDegrees(particle.Ammo) >> 10;
				int stepY = -(particle.Rounds * TrigMath.SinDegrees(particle.Ammo)) >> 10;
				// The spark is removed once it is closer to its target than one step.
				if (TrigMath.Distance(particle.X, particle.Y, particle.TargetX, particle.TargetY) >= particle.Rounds)
				{
					particle.X += stepX;
					particle.Y += stepY;
				}
				else
				{
					particles.Remove(particle);
				}
			}
			// Runs the attack sequence for the two slots. An actor with State2 -1 within 10 pixels
			// of StartX moves duelTimer from -1 to 20 (30 with bonusReady) and pauses both actors.
			// The count runs down to -1, which becomes -2 and sends the actor back to its bar;
			// arriving there with -2 resets duelTimer to -1, unpauses both and sets forms by
			// playerSide.
			for (int i = 0; i < 2; i++)
			{
				Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
				if (actor.State2 == -1 && TrigMath.Abs(actor.StartX - actor.X) < 10)
				{
					if (duelTimer == -2)
					{
						duelTimer = -1;
						actor.State2 = 0;
						for (int j = 0; j < 2; j++)
						{
							((Actor)LobbyScreen.Slots2.GetAt(j)).IsPaused = false;
						}
						if (actor.Team == playerSide)
						{
							actor.SetMode(10);
							actor.SetForm(10);
						}
						else
						{
							actor.State = 0;
							if (playerSide != -1)
							{
								actor.SetForm(9);
							}
						}
						bonusReady = false;
						if (actor.Team == GameBootstrap.Connection.Team)
						{
							actor.Layer = Walker.DefaultLayer;
						}
					}
					else if (actor.State2 == -1)
					{
						// An empowered actor throws sparkles from above itself on one update in
						// every six.
						if (actor.IsEmpowered && GameScreen.FrameCounter % 6 == 3)
						{
							SpawnSparkles(actor.X, actor.Y - actor.PosX, 0);
						}
						if (duelTimer == -1)
						{
							for (int j = 0; j < 2; j++)
							{
								Actor other = (Actor)LobbyScreen.Slots2.GetAt(j);
								if (other.Team != actor.Team)
								{
									other.SetForm(20);
									other.State = 4;
									other.IsPaused = true;
									actor.IsPaused = true;
								}
							}
							duelTimer = 20;
							if (bonusReady)
							{
								duelTimer = 30;
							}
						}
						else if (duelTimer >= 0)
						{
							duelTimer--;
							if (duelTimer == -1)
							{
								duelTimer = -2;
								if (actor.Team == GameBootstrap.Connection.Team)
								{
									actor.StartX = playerBarX - barWidth / 2;
								}
								else
								{
									actor.StartX = opponentBarX + barWidth / 2;
								}
							}
						}
					}
				}
				// Pending amounts in Width and Height move into ScoreBase and TimeLimit at
				// ViewRange / 100 + 1 per update, without overshooting. Example: ViewRange 250
				// gives a step of 3, so a Width of 7 drains as 3, 3 and then 1.
				if (actor.Width > 0)
				{
					int step = actor.ViewRange / 100 + 1;
					if (actor.Width - step < 0)
					{
						step = actor.Width;
					}
					actor.Width = (short)(actor.Width - step);
					actor.ScoreBase = (short)(actor.ScoreBase + step);
				}
				else if (actor.Width < 0)
				{
					int step = actor.ViewRange / 100 + 1;
					if (actor.Width + step > 0)
					{
						step = -actor.Width;
					}
					actor.ScoreBase = (short)(actor.ScoreBase - step);
					actor.Width = (short)(actor.Width + step);
				}
				if (actor.Height > 0)
				{
					int step = actor.ViewRange / 100 + 1;
					if (actor.Height - step < 0)
					{
						step = actor.Height;
					}
					actor.Height = (short)(actor.Height - step);
					actor.TimeLimit = (short)(actor.TimeLimit + step);
				}
				else if (actor.Height < 0)
				{
					int step = actor.ViewRange / 100 + 1;
					if (actor.Height + step > 0)
					{
						step = -actor.Height;
					}
					actor.TimeLimit = (short)(actor.TimeLimit - step);
					actor.Height = (short)(actor.Height + step);
				}
			}
			// Each tally entry lives for Bonus updates and is then removed.
			for (int i = 0; i < collectedGems.GetCount(); i++)
			{
				MoveAgent gem = (MoveAgent)collectedGems.GetAt(i);
				gem.Bonus--;
				if (gem.Bonus <= 0)
				{
					collectedGems.Remove(gem);
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any cell and pattern find two in-board cells of the tested
		/// cell's kind. Patterns that reach off the board are skipped. Every cell must exist, so
		/// this only works after FillBoard.
		/// </summary>
		private bool HasPossibleMove()
		{
			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					for (int k = 0; k < colPatterns.Length; k++)
					{
						if (i + rowPatterns[k][0] >= 0 && i + rowPatterns[k][0] < 8 && i + rowPatterns[k][1] >= 0 && i + rowPatterns[k][1] < 8 && j + colPatterns[k][0] >= 0 && j + colPatterns[k][0] < 8 && j + colPatterns[k][1] >= 0 && j + colPatterns[k][1] < 8 && cells[i][j].Speed == cells[i + rowPatterns[k][0]][j + colPatterns[k][0]].Speed && cells[i][j].Speed == cells[i + rowPatterns[k][1]][j + colPatterns[k][1]].Speed)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Starts the effect for a removed gem at board-relative x, y, chosen by its kind. Kinds 0
		/// and 4 burst sparkles in place; kinds 1 to 3 send homing sparks toward the turn owner's
		/// actor, the end of its upper bar fill, or the end of its lower bar fill; kinds 5 and -1
		/// do nothing. Without a turn-owner actor nothing is spawned.
		/// </summary>
		private void SpawnGemEffect(int x, int y, int kind)
		{
			if (kind == -1)
			{
				return;
			}
			Actor actor = LobbyScreen.FindPlayer(HighlightedId);
			if (actor == null)
			{
				return;
			}
			int targetX = 0;
			int targetY = 0;
			switch (kind)
			{
			case 0:
				SpawnSparkles(x + boardX, y + boardY, 0);
				return;
			case 1:
				targetX = actor.X;
				targetY = actor.Y - actor.PosX / 2;
				// With Depth2 above zero, the spark aims beside the bar instead of at the actor.
				if (actor.Depth2 > 0)
				{
					if (actor.Team == GameBootstrap.Connection.Team)
					{
						targetX = playerBarX - 20 - 7;
					}
					else
					{
						targetX = opponentBarX + 7 + 20;
					}
					targetY = actor.Y - 22;
				}
				break;
			case 2:
				if (actor.Team == GameBootstrap.Connection.Team)
				{
					// The target is offset from playerBarX - 20 - barWidth by the filled width.
					// Example: barWidth 40, ScoreBase 60 and ViewRange 120 add 20. ViewRange and
					// WidthLimit are divisors here and must be nonzero.
					targetX = playerBarX - 20 - barWidth + actor.ScoreBase * barWidth / actor.ViewRange;
				}
				else
				{
					targetX = opponentBarX + (barWidth - actor.ScoreBase * barWidth / actor.ViewRange) + 20 - actor.ScoreBase * barWidth / actor.ViewRange;
				}
				targetY = actor.Y - 2 - 10;
				break;
			case 3:
				if (actor.Team == GameBootstrap.Connection.Team)
				{
					targetX = playerBarX - 20 - barWidth + actor.TimeLimit * barWidth / actor.WidthLimit;
				}
				else
				{
					targetX = opponentBarX + (barWidth - actor.TimeLimit * barWidth / actor.WidthLimit) + 20 - actor.ScoreBase * barWidth / actor.ViewRange;
				}
				targetY = actor.Y - 5;
				break;
			case 4:
				SpawnSparkles(x + boardX, y + boardY, 4);
				return;
			case 5:
				return;
			}
			// A flash marks the spot, followed by one spark for kind 1 or three sparks for kinds 2
			// and 3.
			MoveAgent flash = new MoveAgent(x + boardX, y + boardY);
			flash.Bonus = 1;
			particles.Add(flash);
			for (int i = 0; i < ((kind != 1) ? 3 : 1); i++)
			{
				MoveAgent spark = new MoveAgent(x + boardX, y + boardY);
				spark.StartDistance = (short)kind;
				spark.Coins = TrigMath.RandomUpTo(3);
				// Each spark starts out heading 90 degrees to a random side of the bearing to its
				// target, 10 pixels out along that heading, with a random turn rate and starting
				// speed. The homing branch in Update2 then curves it in.
				spark.Lives = TrigMath.Atan2Degrees(targetX - x, -(targetY - y));
				spark.Direction = (sbyte)TrigMath.RandomPick(-1, 1);
				spark.Ammo = TrigMath.WrapAngle(spark.Lives + spark.Direction * 90);
				int offsetX = 10 * TrigMath.CosDegrees(spark.Ammo) >> 10;
				int offsetY = -(10 * TrigMath.SinDegrees(spark.Ammo)) >> 10;
				spark.TargetX = (short)targetX;
				spark.TargetY = (short)targetY;
				spark.X += offsetX;
				spark.Y += offsetY;
				spark.Coins = 0;
				spark.Rounds = (sbyte)(TrigMath.RandomUpTo(4) + 4);
				spark.PosX = (short)(10 + TrigMath.RandomUpTo(5));
				particles.Add(spark);
			}
		}

		/// <summary>
		/// Adds a flash plus three falling sparkles at screen position x, y. Each sparkle gets a
		/// random sideways speed of either sign and an upward or zero starting speed, which gravity
		/// in Update2 then pulls down.
		/// </summary>
		private void SpawnSparkles(int x, int y, int kind)
		{
			if (kind == -1)
			{
				return;
			}
			MoveAgent flash = new MoveAgent(x, y);
			flash.Bonus = 1;
			particles.Add(flash);
			for (int i = 0; i < 3; i++)
			{
				int side = TrigMath.RandomPick(-1, 1);
				MoveAgent spark = new MoveAgent(x, y);
				spark.IsMoving = true;
				spark.Coins = TrigMath.RandomUpTo(3);
				spark.Lives = side * (TrigMath.RandomUpTo(100) / 10);
				spark.Ammo = -TrigMath.RandomUpTo(100) / 10;
				spark.Rounds = (sbyte)kind;
				spark.Direction = 1;
				spark.Bonus = 0;
				particles.Add(spark);
			}
		}

		/// <summary>
		/// After a swap, reports whether the gem now at cell completes any of the six lines of
		/// three. Example: cell 19 with its kind at 17 and 18 matches entry 0. It returns false
		/// when there is no swap source or while gems are settling.
		/// </summary>
		private bool FormsMatch(int cell)
		{
			if (swapSource == -1 || settling)
			{
				return false;
			}
			for (int i = 0; i < swapColOffsets.Length; i++)
			{
				if (cell / 8 + swapRowOffsets[i][0] >= 0 && cell / 8 + swapRowOffsets[i][0] < 8 && cell / 8 + swapRowOffsets[i][1] >= 0 && cell / 8 + swapRowOffsets[i][1] < 8 && cell % 8 + swapColOffsets[i][0] >= 0 && cell % 8 + swapColOffsets[i][0] < 8 && cell % 8 + swapColOffsets[i][1] >= 0 && cell % 8 + swapColOffsets[i][1] < 8 && cells[cell / 8][cell % 8].Speed == cells[cell / 8 + swapRowOffsets[i][0]][cell % 8 + swapColOffsets[i][0]].Speed && cells[cell / 8][cell % 8].Speed == cells[cell / 8 + swapRowOffsets[i][1]][cell % 8 + swapColOffsets[i][1]].Speed)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A touch that starts inside the board with no pending swap selects the cell under it and
		/// arms a drag. A drag of more than half a cell then swaps the selection with the neighbour
		/// in that direction, once per touch.
		/// </summary>
		public override void Tick()
		{
			base.Tick();
			// TopOffset shifts the hit box and the row calculation by the same amount.
			if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt(boardX, boardY + GameScreen.TopOffset, cellSize * 8, cellSize * 8) && swapSource == -1)
			{
				GameScreen.IsTouchBegan = false;
				dragArmed = true;
				int col = (GameScreen.PointerX - boardX) / cellSize;
				int row = (GameScreen.PointerY - boardY - GameScreen.TopOffset) / cellSize;
				selectedCell = row * 8 + col;
			}
			// Drags are ignored in the first second of a turn: the deadline is RetryCount seconds
			// after the start, so the threshold falls one second after it. Example: RetryCount 30
			// with the deadline at 40000 gives 11000. Drags are also ignored while gems move or
			// the buttons are inactive.
			if (GameScreen.GetTicks() <= LobbyScreen.TimerDeadline - (LobbyScreen.RetryCount - 1) * 1000 || swapping || settling || activeCommand != cancelSwapCommand || activeCommand == LobbyScreen.IdleButton || !dragArmed)
			{
				return;
			}
			if (GameScreen.IsTouchActive)
			{
				int dragX = GameScreen.GetDragDeltaX();
				int dragY = GameScreen.GetDragDeltaY();
				// A negative horizontal delta pairs the cell with its right neighbour and a
				// positive one with its left. A negative vertical delta pairs it with the cell
				// below and a positive one with the cell above. The edge checks keep the neighbour
				// on the board.
				if (dragX < -cellSize / 2)
				{
					if (selectedCell % 8 < 7)
					{
						swapSource = selectedCell;
						selectedCell++;
						dragArmed = false;
						SwapSelected();
					}
				}
				else if (dragX > cellSize / 2)
				{
					if (selectedCell % 8 > 0)
					{
						swapSource = selectedCell;
						selectedCell--;
						dragArmed = false;
						SwapSelected();
					}
				}
				else if (dragY < -cellSize / 2)
				{
					if (selectedCell / 8 < 7)
					{
						swapSource = selectedCell;
						selectedCell += 8;
						dragArmed = false;
						SwapSelected();
					}
				}
				else if (dragY > cellSize / 2 && selectedCell >= 8)
				{
					swapSource = selectedCell;
					selectedCell -= 8;
					dragArmed = false;
					SwapSelected();
				}
			}
			// When GameScreen reports IsDragging, the flag is consumed and the drag disarmed, so
			// the next swap needs a new touch.
			if (GameScreen.IsDragging)
			{
				GameScreen.IsDragging = false;
				dragArmed = false;
			}
		}

		/// <summary>
		/// Exchanges X, Y and kind between the agents at selectedCell and swapSource while the
		/// agents stay in their array slots. Setting Direction to 1 hands both agents to the swap
		/// pass in Update2, and the buttons stay disabled until the verdict.
		/// </summary>
		private void SwapSelected()
		{
			if (swapSource != -1 && !settling)
			{
				activeCommand = LobbyScreen.IdleButton;
				ItemLeft = null;
				swapping = true;
				dragArmed = false;
				MoveAgent first = cells[selectedCell / 8][selectedCell % 8];
				MoveAgent second = cells[swapSource / 8][swapSource % 8];
				int firstX = first.X;
				int firstY = first.Y;
				short firstKind = first.Speed;
				first.X = second.X;
				first.Y = second.Y;
				first.Speed = second.Speed;
				second.X = firstX;
				second.Y = firstY;
				second.Speed = firstKind;
				second.Direction = 1;
				first.Direction = 1;
			}
		}

		/// <summary>
		/// Flags every run of three or more equal kinds, scanning right and down from each cell, by
		/// setting IsPaused; cells of kind -2 start no run. Example: a row of 3, 3, 3, 1 gives run
		/// 2 at the first cell and flags all three 3s. If anything is flagged, the cell flags go to
		/// the server; otherwise a pending end of turn is carried out.
		/// </summary>
		private void MarkMatches()
		{
			bool found = false;
			for (int i = 0; i < 64; i++)
			{
				if (cells[i / 8][i % 8].Speed == -2)
				{
					continue;
				}
				int run = 0;
				int next = i + 1;
				// The scan stops at the end of the row, so a run never wraps onto the next row.
				while (next % 8 < 8 && next < 64 && next / 8 == i / 8)
				{
					if (cells[i / 8][i % 8].Speed != cells[next / 8][next % 8].Speed)
					{
						break;
					}
					run++;
					next++;
				}
				if (run > 1)
				{
					for (int j = i; j < i + run + 1; j++)
					{
						cells[j / 8][j % 8].IsPaused = true;
						found = true;
					}
				}
				run = 0;
				// The column scan steps by 8 and stops at the bottom row.
				for (next = i + 8; next < 64 && next % 8 == i % 8; next += 8)
				{
					if (cells[i / 8][i % 8].Speed != cells[next / 8][next % 8].Speed)
					{
						break;
					}
					run++;
				}
				if (run <= 1)
				{
					continue;
				}
				for (int k = i; k < i + (run + 1) * 8; k += 8)
				{
					cells[k / 8][k % 8].IsPaused = true;
					found = true;
				}
			}
			if (found)
			{
				PacketSender2.GetInstance().SendCellFlags(cells);
			}
			else if (endTurnPending)
			{
				endTurnPending = false;
				EndTurn();
			}
		}

		/// <summary>
		/// Closes gaps column by column, from the bottom up. Each empty cell makes DropColumn shift
		/// the cells above it down one row and put kind -2 in the top row, and row++ re-checks the
		/// same row, which now holds the gem from above. Example: with rows 5 and 4 empty, row 5 is
		/// dropped twice before the scan moves up. The loop ends because -2 is not -1.
		/// </summary>
		private void RefillEmpty()
		{
			int delay = 4;
			for (int i = 0; i < 8; i++)
			{
				delay = 4;
				for (int row = 7; row >= 0; row--)
				{
					if (cells[(row * 8 + i) / 8][(row * 8 + i) % 8].Speed == -1)
					{
						DropColumn(row * 8 + i, delay, -2);
						row++;
					}
				}
			}
		}

		public override void Draw(GuiPainter painter)
		{
			DrawContent(painter);
			base.Draw(painter);
		}

		/// <summary>
		/// During a match, draws the board, actors, bars, the countdown left of the board and the
		/// particles; outside a match it draws only the names. The board test is false only when
		/// sprites are unscaled, Difficulty is not 1, ScreenHeight is at least 480, and the
		/// Difficulty 2 tall-screen case does not apply.
		/// </summary>
		public override void DrawContent(GuiPainter painter)
		{
			base.DrawContent(painter);
			if (LobbyScreen.IsPlaying)
			{
				GameScreen.BeginFixedTransform(painter);
				if (Controller.Difficulty == 2 && GameScreen.ScreenHeight > 480 && !scaledSprites || (scaledSprites || Controller.Difficulty == 1 || GameScreen.ScreenHeight < 480))
				{
					DrawBoard(painter);
				}
				GameScreen.BeginFixedTransform(painter);
				base.DrawPlayers(painter);
				DrawPlayerBars(painter);
				GameScreen.BeginFixedTransform(painter);
				string text = StringResources.GetString5();
				if (LobbyScreen.TimerDeadline != 0)
				{
					// Remaining whole seconds: 12500 ms before the deadline gives -12500 / 1000 =
					// -12, which is negated to 12.
					long seconds = (LobbyScreen.CurrentTicks - LobbyScreen.TimerDeadline) / 1000;
					text += -seconds;
				}
				Fonts.LargeFont.DrawText(painter, text ?? StringResources.GetString5(), boardX - cellSize / 2 - 5, boardY + cellSize * 8 / 2 - Fonts.LargeFont.GetHeight() / 2, 1);
				DrawParticles(painter);
			}
			else
			{
				DrawPlayerNames(painter);
			}
			DrawSlotLabels(painter);
		}

		/// <summary>
		/// Paints a 10 by 10 checkerboard reaching one cell beyond the board on every side, clipped
		/// to a half-cell border, then two nested outlines. It uses the same size test as
		/// DrawContent.
		/// </summary>
		public void DrawPlayers(GuiPainter painter)
		{
			if (Controller.Difficulty == 2 && GameScreen.ScreenHeight > 480 && !scaledSprites || (scaledSprites || Controller.Difficulty == 1 || GameScreen.ScreenHeight < 480))
			{
				GameScreen.BeginFixedTransform(painter);
				painter.SetClip(boardX - cellSize / 2, boardY - cellSize / 2, cellSize * 8 + cellSize + 1, cellSize * 8 + cellSize + 1);
				for (int i = 0; i < 10; i++)
				{
					for (int j = 0; j < 10; j++)
					{
						if (j % 2 == i % 2)
						{
							painter.SetColor(5197647);
						}
						else
						{
							painter.SetColor(2697513);
						}
						painter.DrawSolidRect(boardX - cellSize + i * cellSize, boardY + j * cellSize - cellSize, cellSize, cellSize);
					}
				}
				painter.SetColor(0);
				painter.DrawOutline(boardX - cellSize / 2, boardY - cellSize / 2, cellSize * 8 + cellSize, cellSize * 8 + cellSize);
				painter.DrawOutline(boardX - cellSize / 2 + 1, boardY - cellSize / 2 + 1, cellSize * 8 + cellSize - 2, cellSize * 8 + cellSize - 2);
			}
		}

		/// <summary>
		/// For each slot draws two bars: the upper one shows ScoreBase out of ViewRange and the
		/// lower one TimeLimit out of WidthLimit. Pending Width and Height appear behind the fills,
		/// and the bars blink while those amounts are nonzero. The local player's bars fill from
		/// the left with right-aligned text; the opponent's fill from the right.
		/// </summary>
		private void DrawPlayerBars(GuiPainter painter)
		{
			GameScreen.BeginFixedTransform(painter);
			int barX = 0;
			int healthOffset = 0;
			int manaOffset = 0;
			int iconOffset = 0;
			int badgeTextOffset = 0;
			int align = 0;
			int textOffset = 0;
			int manaGainOffset = 0;
			int healthGainOffset = 0;
			for (int i = 0; i < 2; i++)
			{
				Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
				int baseY = actor.Y + 50;
				if (duelTimer != -1 && actor.State2 == -1 && actor.State == 0)
				{
					SpriteFrame frame = ItemCatalog.GetFrame((short)(bonusReady ? 882 : 881));
					if (frame.Id != -1)
					{
						painter.DrawImageAligned(frame.Image, 0, 48 * ((GameScreen.FrameCounter % 6 < 3) ? 0 : 1), 48, 48, 0, actor.X, actor.Y - actor.PosX / 2, 3);
					}
				}
				if (actor.Team == GameBootstrap.Connection.Team)
				{
					barX = playerBarX + barWidth / 2;
					barX -= 20 + barWidth;
					healthOffset = 0;
					manaGainOffset = (healthGainOffset = (badgeTextOffset = (manaOffset = 0)));
					textOffset = -2;
					align = 1;
					iconOffset = barWidth - 7;
					badgeTextOffset = barWidth - 16;
					Fonts.FontRenderer.DrawText(painter, actor.GetTotalScore() + StringResources.GetString78() + StringTable.GetDefaultName(), barX + barWidth, baseY, 1);
				}
				else
				{
					barX = opponentBarX - barWidth / 2;
					barX += 20;
					// The opponent's fill starts at barWidth minus its own width, so it grows from
					// the right edge. Example: barWidth 40, ScoreBase 30 and ViewRange 120 give a
					// 10-pixel fill starting 30 pixels in.
					healthOffset += barWidth - actor.ScoreBase * barWidth / actor.ViewRange;
					manaOffset += barWidth - actor.TimeLimit * barWidth / actor.WidthLimit;
					healthGainOffset = barWidth - (actor.ScoreBase + actor.Width) * barWidth / actor.ViewRange;
					manaGainOffset = barWidth - (actor.TimeLimit + actor.Height) * barWidth / actor.WidthLimit;
					textOffset = barWidth + 2;
					iconOffset = 8;
					align = 0;
					badgeTextOffset = 16;
					Fonts.FontRenderer.DrawText(painter, actor.GetTotalScore() + StringResources.GetString78() + StringTable.GetDefaultName(), barX, baseY, 0);
				}
				Fonts.FontRenderer.DrawText(painter, actor.ScoreBase.ToString(), barX + textOffset, baseY - Controller.LineHeight * 2 + 3 - Controller.LineHeight / 2, align);
				Fonts.FontRenderer.DrawText(painter, actor.TimeLimit.ToString(), barX + textOffset, baseY - Controller.LineHeight + 3 - Controller.LineHeight / 2, align);
				// Badge makes the icon blink, and it only counts down on the half of each
				// six-frame cycle when the icon is shown.
				if ((actor.Depth2 > 0 && actor.Badge <= 0) || (actor.Badge > 0 && GameScreen.FrameCounter % 6 < 3))
				{
					ItemCatalog.DrawFrame(painter, 880, barX + iconOffset, baseY - Controller.LineHeight * 3, 3);
					Fonts.FontRenderer.DrawText(painter, actor.Depth2.ToString(), barX + badgeTextOffset, baseY - Controller.LineHeight * 3 - Controller.LineHeight / 2, align);
					if (actor.Badge > 0)
					{
						actor.Badge--;
					}
				}
				// FrameCounter % 6 >= 3 is the blink: three frames in one colour, three in the
				// other.
				if (actor.Width != 0 && GameScreen.FrameCounter % 6 >= 3)
				{
					painter.SetColor(1908254);
				}
				else
				{
					painter.SetColor(0);
				}
				painter.DrawSolidRect(barX, baseY - Controller.LineHeight * 2, barWidth, 6f);
				painter.DrawSolidRect(barX, baseY - Controller.LineHeight, barWidth, 6f);
				if (actor.Width > 0)
				{
					painter.SetColor(16583178);
					painter.DrawSolidRect(barX + healthGainOffset, baseY - 4 - 10, (actor.ScoreBase + actor.Width) * barWidth / actor.ViewRange, 6f);
				}
				if (actor.Width != 0 && GameScreen.FrameCounter % 6 >= 3)
				{
					painter.SetColor(16734553);
				}
				else
				{
					painter.SetColor(16711680);
				}
				painter.DrawSolidRect(barX + healthOffset, baseY - Controller.LineHeight * 2, actor.ScoreBase * barWidth / actor.ViewRange, 6f);
				painter.SetColor(14137273);
				painter.DrawOutline(barX, baseY - Controller.LineHeight * 2, barWidth, 6f);
				painter.DrawOutline(barX, baseY - Controller.LineHeight, barWidth, 6f);
				if (actor.Height > 0)
				{
					painter.SetColor(3771903);
					painter.DrawSolidRect(barX + manaGainOffset, baseY - Controller.LineHeight + 1, (actor.TimeLimit + actor.Height) * barWidth / actor.WidthLimit, 5f);
				}
				if (actor.Height != 0 || actor.IsEmpowered)
				{
					if (GameScreen.FrameCounter % 6 >= 3)
					{
						painter.SetColor(6799871);
					}
					else
					{
						painter.SetColor(299247);
					}
				}
				else
				{
					painter.SetColor(299247);
				}
				painter.DrawSolidRect(barX + manaOffset, baseY - Controller.LineHeight + 1, actor.TimeLimit * barWidth / actor.WidthLimit, 5f);
			}
		}

		/// <summary>
		/// Draws after translating to the board origin: the collected-gem tally under the board,
		/// then the clip, the cursor on the selected cell, and every gem whose kind is 0 or more,
		/// so cells of -1 and -2 stay blank.
		/// </summary>
		private void DrawBoard(GuiPainter painter)
		{
			GameScreen.BeginFixedTransform(painter);
			painter.Translate(boardX, boardY);
			if (ItemCatalog.GetFrame(876).Id != -1)
			{
				int iconX = 0;
				for (int i = 0; i < collectedGems.GetCount(); i++)
				{
					MoveAgent gem = (MoveAgent)collectedGems.GetAt(i);
					// The local player's tally runs left to right from the left edge at 17-pixel
					// spacing; the opponent's runs right to left from the right edge.
					iconX = i * 17 - cellSize / 2 + 8;
					if (gem.Coins != GameBootstrap.Connection.Team)
					{
						iconX = cellSize * 8 - i * 17 + cellSize / 2 - 8;
					}
					painter.DrawImageAligned(ItemCatalog.GetFrame(876).Image, 0, gem.Speed * 16, 16, 16, 0, iconX, cellSize * 8 + cellSize, 3);
					Fonts.FontRenderer.DrawText(painter, gem.Rounds.ToString(), iconX, cellSize * 8 + cellSize - Controller.LineHeight / 2, 2);
				}
			}
			painter.SetClip(-cellSize / 2, -cellSize / 2, cellSize * 8 + cellSize, cellSize * 8 + cellSize);
			if (selectedCell >= 0 && cells[selectedCell / 8][selectedCell % 8] != null)
			{
				SpriteFrame cursor = null;
				// Outside the tall-screen mode the cursor frame is chosen by view height. In that
				// mode the rescaled frame from Update2 is used, which is null before the resize.
				cursor = ((Controller.Difficulty != 2 || GameScreen.ScreenHeight <= 480) ? ItemCatalog.GetFrame((short)((GameScreen.ViewHeight <= 250) ? 879 : 878)) : cursorFrame);
				if (cursor != null && cursor.Id != -1)
				{
					// The source row is cursorTick / 10 cells down, alternating between two cursor
					// frames.
					painter.DrawImageAligned(cursor.Image, 0, cursorTick / 10 * cellSize, cellSize, cellSize, 0, cells[selectedCell / 8][selectedCell % 8].X, cells[selectedCell / 8][selectedCell % 8].Y, 0);
				}
			}
			SpriteFrame gems = null;
			gems = ((Controller.Difficulty != 2 || GameScreen.ScreenHeight <= 480) ? ItemCatalog.GetFrame((short)((GameScreen.ViewHeight <= 250) ? 876 : 875)) : gemFrame);
			if (gems == null || gems.Id == -1)
			{
				return;
			}
			for (int j = 0; j < 8; j++)
			{
				for (int k = 0; k < 8; k++)
				{
					if (cells[j][k] != null && cells[j][k].Speed >= 0)
					{
						// The gem sprites form a vertical strip with one gemSize-high tile per
						// kind.
						painter.DrawImageAligned(gems.Image, 0, cells[j][k].Speed * gemSize, gemSize, gemSize, 0, cells[j][k].X, cells[j][k].Y, 0);
					}
				}
			}
		}

		/// <summary>
		/// Flashes use a fixed catalog frame, falling sparkles use tiles Coins / 5, and homing
		/// sparks use tiles Coins / 2 + 1.
		/// </summary>
		private void DrawParticles(GuiPainter painter)
		{
			for (int i = 0; i < particles.GetCount(); i++)
			{
				MoveAgent particle = (MoveAgent)particles.GetAt(i);
				if (particle.Bonus > 0)
				{
					ItemCatalog.DrawFrame(painter, 877, particle.X, particle.Y, 3);
				}
				else if (particle.IsMoving)
				{
					sparkSheet.DrawTileScaled(particle.Coins / 5, particle.X, particle.Y, 0, 3, painter);
				}
				else if (particle.Rounds >= 0)
				{
					sparkSheet.DrawTileScaled(particle.Coins / 2 + 1, particle.X, particle.Y, 0, 3, painter);
				}
			}
		}

		/// <summary>
		/// Applies the server's result for a swap. It flags the matched cells, updates the tally,
		/// removes and drops the cells, writes the new kinds, shows combo and message text, and
		/// starts the turn owner's attack.
		/// </summary>
		public void ApplyMatches(sbyte[] matchedCells, GridPoint[] newGems, sbyte combo, ObjectList messages)
		{
			int found = 0;
			for (int i = 0; i < matchedCells.Length; i++)
			{
				cells[matchedCells[i] / 8][matchedCells[i] % 8].IsPaused = true;
				// On screens 300 pixels tall or less the tally is skipped.
				if (GameScreen.ScreenHeight <= 300)
				{
					continue;
				}
				found = 0;
				// A kind already in the tally gains 20 updates of lifetime and one count. A new
				// kind starts with lifetime 40 and count 1, owned by the turn owner.
				for (int j = 0; j < collectedGems.GetCount(); j++)
				{
					MoveAgent gem = (MoveAgent)collectedGems.GetAt(j);
					if (gem.Speed == cells[matchedCells[i] / 8][matchedCells[i] % 8].Speed)
					{
						gem.Bonus += 20;
						found = 1;
						gem.Rounds++;
						break;
					}
				}
				if (found == 0)
				{
					MoveAgent newGem = new MoveAgent();
					newGem.Speed = cells[matchedCells[i] / 8][matchedCells[i] % 8].Speed;
					newGem.Bonus = 40;
					newGem.Rounds = 1;
					newGem.Coins = HighlightedId;
					collectedGems.Add(newGem);
				}
			}
			RemoveMarked();
			// New kinds are written after RemoveMarked has shifted the columns, so the drop does
			// not move them; they go onto the cells named by Z.
			for (int k = 0; k < newGems.Length; k++)
			{
				int cell = newGems[k].Z;
				cells[cell / 8][cell % 8].Speed = newGems[k].Kind;
			}
			if (combo > 1)
			{
				GameScreen.AddTextEffect(StringResources.GetComboText() + combo, GameScreen.CenterX, GameScreen.CenterY, -1, 1, 20);
			}
			if (messages.GetCount() > 0)
			{
				for (int m = 0; m < messages.GetCount(); m++)
				{
					// The last argument grows by 30 per message: 0, 30, 60 and so on.
					GameScreen.AddTextEffect((string)messages.GetAt(m), GameScreen.CenterX, GameScreen.CenterY + 40, -1, 1, m * 30);
				}
			}
			for (int l = 0; l < 2; l++)
			{
				Actor actor = (Actor)LobbyScreen.Slots2.GetAt(l);
				actor.SetForm(4);
				// If the other actor's Pose is above zero, the turn owner gets a target and State2
				// -1, which starts the duel sequence in Update2. Badge 20 makes the other actor's
				// badge icon blink.
				if (actor.Team != HighlightedId && actor.Pose > 0)
				{
					Actor attacker = LobbyScreen.FindPlayer(HighlightedId);
					if (attacker.State2 != -1)
					{
						attacker.SetTarget(actor.X, actor.Y);
					}
					attacker.State2 = -1;
					if (actor.Depth2 > 0)
					{
						actor.Badge = 20;
					}
				}
			}
			GameScreen.CloseOverlays();
		}

		/// <summary>
		/// Clears every flagged cell. Its effect is spawned 12 pixels into the cell, the centre of
		/// a 24-pixel cell, and its kind becomes -1; RefillEmpty then closes the gaps.
		/// </summary>
		private void RemoveMarked()
		{
			for (int row = 0; row < 8; row++)
			{
				for (int i = 0; i < 8; i++)
				{
					if (cells[row][i].IsPaused)
					{
						cells[row][i].IsPaused = false;
						SpawnGemEffect(cells[row][i].X + 12, cells[row][i].Y + 12, cells[row][i].Speed);
						cells[row][i].Speed = -1;
					}
				}
			}
			RefillEmpty();
		}

		/// <summary>
		/// Shifts the column above cell down one row. Each cell copies kind and current Y from the
		/// cell above and gets its own row as landing line, so it falls from where the upper gem
		/// was drawn. Cells not yet moving start with speed -delay, and delay grows by one per
		/// started cell. The top cell gets newKind and starts 24 pixels above its previous Y.
		/// Returns the updated delay.
		/// </summary>
		private int DropColumn(int cell, int delay, short newKind)
		{
			// settling stays set until Update2 sees every cell landed.
			settling = true;
			for (int current = cell; current / 8 > 0; current -= 8)
			{
				cells[current / 8][current % 8].Speed = cells[(current - 8) / 8][(current - 8) % 8].Speed;
				cells[current / 8][current % 8].Coins = current / 8 * cellSize;
				if (!cells[current / 8][current % 8].IsMoving)
				{
					cells[current / 8][current % 8].Ammo = -delay;
					delay++;
					cells[current / 8][current % 8].IsMoving = true;
				}
				cells[current / 8][current % 8].Y = cells[(current - 8) / 8][(current - 8) % 8].Y;
			}
			cells[0][cell % 8].Speed = newKind;
			cells[0][cell % 8].Coins = 0;
			if (!cells[0][cell % 8].IsMoving)
			{
				cells[0][cell % 8].Ammo = -delay;
				delay++;
				cells[0][cell % 8].IsMoving = true;
				cells[0][cell % 8].Y = 0;
			}
			cells[0][cell % 8].Y -= 24;
			return delay;
		}

		/// <summary>
		/// Handles a swap reported by the server. For the local player's own swap it runs
		/// MarkMatches at once, which sends flags or ends the turn through endTurnPending, and sets
		/// awaitingResolve so later settles keep checking. Any other swap is replayed with
		/// SwapSelected; for playerId -1, swapping and swapSource are cleared at once, so the
		/// animation plays but Update2 neither reverts nor reports it.
		/// </summary>
		public void OnSwapRequested(int playerId, int fromCell, int toCell)
		{
			if (!closed)
			{
				Actor actor = LobbyScreen.FindPlayer(playerId);
				// An actor left in State 4 by the duel sequence is released.
				if (actor != null && actor.State == 4)
				{
					actor.State = 0;
				}
				if (playerId == GameBootstrap.Connection.Team)
				{
					endTurnPending = true;
					MarkMatches();
					awaitingResolve = true;
					return;
				}
				activeCommand = LobbyScreen.IdleButton;
				ItemLeft = null;
				swapSource = fromCell;
				selectedCell = toCell;
				SwapSelected();
				if (playerId == -1)
				{
					swapping = false;
					swapSource = -1;
				}
			}
		}

		/// <summary>
		/// Starts a turn by resetting the timer to RetryCount seconds and setting the turn owner.
		/// The local player gets the buttons if HasPossibleMove finds a move, and otherwise the
		/// server is polled. For the opponent, the buttons are cleared and any pending end of turn
		/// is dropped.
		/// </summary>
		public void BeginTurn(int playerId)
		{
			if (closed)
			{
				return;
			}
			swapSource = -1;
			LobbyScreen.TimerDeadline = GameScreen.GetTicks() + LobbyScreen.RetryCount * 1000;
			HighlightedId = playerId;
			awaitingResolve = false;
			if (playerId == GameBootstrap.Connection.Team)
			{
				if (HasPossibleMove())
				{
					activeCommand = cancelSwapCommand;
					ItemLeft = endTurnCommand;
				}
				else
				{
					PacketSender2.GetInstance().SendIdentityPoll();
				}
				return;
			}
			endTurnPending = false;
			activeCommand = null;
			ItemLeft = null;
		}

		/// <summary>
		/// Refills the board from a new grid. For a local turn owner, playerMoved makes the settle
		/// after the fill check for moves and enable the buttons.
		/// </summary>
		public void StartLevel(int playerId, sbyte[][] grid)
		{
			HighlightedId = playerId;
			if (HighlightedId == GameBootstrap.Connection.Team)
			{
				playerMoved = true;
			}
			FillBoard(grid);
		}

		public void ReturnToLobby()
		{
			ItemLeft = LobbyScreen.LeaveButton;
			HighlightedId = -1;
			ClearAllReady();
		}

		/// <summary>
		/// IsPlaying is cleared before ApplyLayout, so the lobby placement is used, and each
		/// actor's motion is reset.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			LobbyScreen.IsPlaying = false;
			ApplyLayout();
			closed = false;
			playerSide = -1;
			for (int i = 0; i < LobbyScreen.Slots2.GetCount(); i++)
			{
				Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
				actor.ResetMotion();
				actor.SetForm(4);
			}
		}

		/// <summary>
		/// closed turns later OnSwapRequested and BeginTurn calls into no-ops until BeginMatch or
		/// Refresh runs.
		/// </summary>
		public void ExitBoard(ObjectList results)
		{
			ReturnToLobby();
			ItemUp = null;
			closed = true;
		}

		/// <summary>
		/// Overwrites the kinds in place, without animation or new agents. The cells must already
		/// exist from FillBoard.
		/// </summary>
		public void LoadGrid(sbyte[][] grid)
		{
			for (sbyte row = 7; row >= 0; row--)
			{
				for (sbyte col = 7; col >= 0; col--)
				{
					cells[row][col].Speed = grid[row][col];
				}
			}
		}
	}
}
