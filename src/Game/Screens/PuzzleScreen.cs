/*
 * Runs a round-based puzzle on a board of six slots laid out in two rows of three. Players first
 * tap slots to raise their counters, then drag one token onto another to ask for a swap. Requests
 * go out through PacketSender2, and replies come back through public entry points such as
 * StartLevel, SelectLane, SetActiveLane, RequestSwap, SetRollValues and StartRoll. The shared
 * LobbyScreen flags IsPlaying, IsPaused3 and IsReplay decide whether drawing, per-frame updates
 * and input run at all. The phase field moves the local player from counting (0) to counts sent
 * (1), to lane selected for dragging (2), and finally to round finishing (3). Update2 checks the
 * countdown, eases tokens, animates the roll cells and steers projectiles, while DrawContent
 * renders everything in layers.
 */
using System;
using App.Core;
using App.Localization;
using App.Lobby;
using Core;
using Game;
using Gameplay;
using Network;
using Slot = Network.Slot;

namespace Game.Screens
{
	public class PuzzleScreen : LobbyScreen
	{
        /// <summary>
        /// Single shared instance, created lazily by GetInstance and returned on every later call.
        /// </summary>
        public static PuzzleScreen Instance3;
        /// <summary>
        /// Index 0..5 of the slot whose token is being dragged, or -1 for none; DrawSlots
        /// highlights it and CommitSwap sends it.
        /// </summary>
        public sbyte firstSlot = -1;
        /// <summary>
        /// Index of the slot the drag was released over, or -1; CommitSwap sends it only when it
        /// differs from firstSlot.
        /// </summary>
        public sbyte secondSlot = -1;
        /// <summary>
        /// Left edge of the slot grid, computed in BuildSlots and reused by every draw call that
        /// places a slot by index.
        /// </summary>
        public int boardLeft;
        public int spareCount;
        /// <summary>
        /// Indexed by the seat index from SeatIndexOf; a true entry stops input for that seat in
        /// UpdateInput, PressSlot and OnRefresh.
        /// </summary>
        private bool[] laneDone = new bool[6];
        /// <summary>
        /// Top edge of the slot grid, computed in BuildSlots; the banner text is also placed 40
        /// pixels above it.
        /// </summary>
        public int boardTop;
        /// <summary>
        /// Counter labels, one per slot, appended by UpdateSlotCounters; only entries with a
        /// positive Value are drawn.
        /// </summary>
        private ObjectList damageNumbers = new ObjectList();
        /// <summary>
        /// Tokens built by RefreshLaneCells in slot order, so index i is the token of slot i as
        /// HandleInput and SendPointer assume.
        /// </summary>
        private ObjectList tokens = new ObjectList();
        /// <summary>
        /// Actor positions in Slots2, stored as decimal strings, for every non-host actor; a key's
        /// position in this list selects a sprite row through LaneToFrame.
        /// </summary>
        private ObjectList laneKeys = new ObjectList();
        private DrawCommand confirmCommand;
        private DrawCommand resetCommand;
        /// <summary>
        /// The three roll cells from SpawnRollCells; while any exist, the countdown text and the
        /// pointer overlay are hidden.
        /// </summary>
        private ObjectList cells = new ObjectList();
        private ObjectList slots = new ObjectList();
        /// <summary>
        /// Slot last hit by a tap; PressSlot and OnRefresh raise its Count, and the overlay arrow
        /// is drawn over it.
        /// </summary>
        public sbyte pressedSlot;
        /// <summary>
        /// Token Group that UpdateTokens sends to the target slot while a swap from the server is
        /// pending.
        /// </summary>
        public sbyte pairGroup;
        public sbyte targetSlot;
        public sbyte activeLane;
        /// <summary>
        /// Counts taps; only taps made while it is below 6 raise a slot, so at most six increments
        /// land per round.
        /// </summary>
        public sbyte failCount;
        /// <summary>
        /// Copied into RetryCount by SelectLane as the new countdown length in seconds.
        /// </summary>
        public sbyte timeLimit;
        /// <summary>
        /// Five lanes of six token labels each, indexed [activeLane][slot]; allocated in the
        /// constructor and zeroed by ResetArrays.
        /// </summary>
        public sbyte[][] laneSpecs = new sbyte[5][];
        /// <summary>
        /// Three rolled frames, -1 when unset; SetRollValues replaces the array and Update2 reads
        /// entry i for roll cell i.
        /// </summary>
        public sbyte[] rollValues = new sbyte[3];
        /// <summary>
        /// Token and counter sprite size, set to 12 by the constructor only on screens wider than
        /// 200 pixels.
        /// </summary>
        public static int cellWidth;
        public static int cellHeight;
        public static int frameCount;
        public static int frameSize;
        public static int DefaultFlags = GuiPainter.AlignLeft | GuiPainter.AlignCenterX;
        public static int AltFlags = GuiPainter.AlignBottom | GuiPainter.AlignCenterX;
        /// <summary>
        /// Counts draw calls up to 100 while the banner is on; the text shows only while it is
        /// below 50.
        /// </summary>
        private sbyte bannerTimer;
        /// <summary>
        /// Local progress marker; CheckTimeout moves it only from 0 to 1 and from 2 to 3, so each
        /// timeout step fires once.
        /// </summary>
        private sbyte phase;
        public static LobbyScreen GetInstance()
		{
			if (PuzzleScreen.Instance3 != null)
			{
                return PuzzleScreen.Instance3;
			}
            return PuzzleScreen.Instance3 = new PuzzleScreen();
		}
		/// <summary>
		/// Layout is rebuilt before the base show, so seat positions follow the current screen
		/// size.
		/// </summary>
		public override void OnShow()
		{
			this.InitLayout();
			base.OnShow();
		}
        /// <summary>
        /// Clears the values in place without reallocating, so the inner laneSpecs arrays must
        /// exist before the first call.
        /// </summary>
        public void ResetArrays()
        {
            for (int i = 0; i < this.rollValues.Length; i++)
            {
                this.rollValues[i] = -1;
            }
            for (int j = 0; j < this.laneDone.Length; j++)
            {
                this.laneDone[j] = false;
            }
            for (int k = 0; k < this.laneSpecs.Length; k++)
            {
                for (int k2 = 0; k2 < this.laneSpecs[k].Length; k2++)
                {
                    this.laneSpecs[k][k2] = 0;
                }
            }
        }
        public PuzzleScreen()
		{
			// Frame orders shared by all roll cells; cell i plays sequence i, and each value is a
			// row in the cell sprite strip.
			AnimatedCell.Sequences[0] = new int[]{
				6,
				0,
				7,
				1,
				6,
				2,
				7,
				3
			};
			AnimatedCell.Sequences[1] = new int[]{
				6,
				5,
				7,
				4,
				6,
				3,
				7,
				2
			};
			AnimatedCell.Sequences[2] = new int[]{
				7,
				4,
				6,
				1,
				7,
				3,
				6,
				5
			};
			// The inner arrays have to be allocated before ResetArrays runs, since that method
			// walks every one of them.
			for (int i = 0; i < 5; i++)
			{
				this.laneSpecs[i] = new sbyte[6];
			}
			this.ResetArrays();
			this.scores = null;
			this.InitLayout();
			// The numbers 7, 8 and 9 are the command ids that OnCommand dispatches to FinishRound,
			// Reset8 and OnTimerEnd.
			this.confirmCommand = new DrawCommand(StringTable.ConfirmText, 7);
			this.resetCommand = new DrawCommand(StringTable.ResetText, 8);
			this.timerCommand = new DrawCommand(StringTable.ConfirmText, 9);
			// Only wide screens get these sizes; on narrower ones the four static fields are left
			// as they are.
			if (GameScreen.ScreenWidth > 200)
			{
				PuzzleScreen.cellWidth = (PuzzleScreen.cellHeight = 12);
				PuzzleScreen.slotWidth = (PuzzleScreen.slotHeight = 48);
			}
			// BuildSlots reads slotWidth and slotHeight, so it must run after the size branch
			// above.
			this.BuildSlots();
		}
        /// <summary>
        /// Handles this screen's three command ids, then always passes the id on to the base
        /// handler.
        /// </summary>
        public override void OnCommand(int a)
        {
            switch (a)
            {
                case 7:
                    this.FinishRound();
                    break;
                case 8:
                    this.Reset8();
                    break;
                case 9:
                    this.OnTimerEnd();
                    break;
            }
            base.OnCommand(a);
        }
        public override void InitLayout()
		{
			base.InitLayout();
			// Five seat anchors, indexed by the SlotOrder values in ApplyLayout; they depend on
			// the screen metrics at the time of the call.
			PuzzleScreen.slotLayouts = new GridPoint[]{
				new GridPoint(35, 110, GuiPainter.AlignCenterY | GuiPainter.AlignTop),
				new GridPoint(35, GameScreen.CenterY + 60, GuiPainter.AlignCenterY | GuiPainter.AlignTop),
				new GridPoint(GameScreen.CenterX, GameScreen.ViewHeight - GameScreen.HeaderOffset - 15, GuiPainter.AlignBottom | GuiPainter.AlignCenterX),
				new GridPoint(GameScreen.ScreenWidth - 35, GameScreen.CenterY + 60, GuiPainter.AlignCenterY | GuiPainter.AlignRight),
				new GridPoint(GameScreen.ScreenWidth - 35, 110, GuiPainter.AlignCenterY | GuiPainter.AlignRight)
			};
		}
        /// <summary>
        /// For each of the first five lobby slots with an occupied Team, shows scores[i] as a
        /// message and adds it to that actor's total; scores is indexed by slot position.
        /// </summary>
        private void AwardScores()
        {
            for (int i = 0; i < 5; i++)
            {
                Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
                if (actor.Team != -1)
                {
                    LobbyScreen.ShowPlayerMessage(actor.Team, string.Concat(this.scores[i]));
                    actor.SetScore(actor.GetTotalScore() + this.scores[i]);
                }
            }
            return;
        }
        public void QueueProjectile(sbyte a, sbyte b, int g)
        {
            this.LaunchProjectile(a, b, g);
        }
        /// <summary>
        /// A value of zero launches nothing. Otherwise a MoveAgent is created at the source actor,
        /// and its StartDistance is the number drawn beside it.
        /// </summary>
        public void LaunchProjectile(sbyte a, sbyte b, int g)
        {
            if (g == 0)
            {
                return;
            }
            Actor source = (Actor)LobbyScreen.Slots2.GetAt((int)a);
            Actor target = (Actor)LobbyScreen.Slots2.GetAt((int)b);
            MoveAgent agent = new MoveAgent(source.X, source.Y);
            agent.StartDistance = (short)g;
            agent.Coins = TrigMath.RandomUpTo(3);
            // Bearing from source to target; dy is negated so that an upward screen direction
            // counts as a positive angle.
            int num = TrigMath.Atan2Degrees(target.X - source.X, -(target.Y - source.Y));
            agent.Lives = num;
            agent.Direction = (sbyte)TrigMath.RandomPick(-1, 1);
            // The start heading is perpendicular to that bearing, on a side chosen at random
            // (Direction is -1 or 1), so the path curves toward the target.
            agent.Ammo = TrigMath.WrapAngle(agent.Lives + (int)agent.Direction * 90);
            // The trig result is multiplied by 10 and shifted right by 10, which divides by 1024;
            // this places the agent about 10 units off the source along its heading.
            int num2 = 10 * TrigMath.CosDegrees(agent.Ammo) >> 10;
            int num3 = -(10 * TrigMath.SinDegrees(agent.Ammo)) >> 10;
            agent.TargetX = (short)target.X;
            agent.TargetY = (short)target.Y;
            agent.X += num2;
            agent.Y += num3;
            agent.Coins = 0;
            // Rounds is the step length per frame and PosX the turn per frame in degrees; Update2
            // uses both to home in.
            agent.Rounds = (sbyte)(TrigMath.RandomUpTo(4) + 2);
            agent.PosX = (short)(8 + TrigMath.RandomUpTo(5));
            this.projectiles.Add(agent);
        }
        /// <summary>
        /// Runs the countdown. TimerDeadline is the number of seconds since CurrentTicks, and the
        /// time left is RetryCount minus that. For example, with RetryCount 30 started at second
        /// 100, at second 131 the time left is -1 and the round has timed out.
        /// </summary>
        public void CheckTimeout()
        {
            LobbyScreen.TimerDeadline = (int)(GameScreen.GetSeconds() - LobbyScreen.CurrentTicks);
            // No timeout is handled while no round is active, during a replay, or while the screen
            // is paused waiting for the server.
            if (!LobbyScreen.IsPlaying || LobbyScreen.IsReplay || LobbyScreen.IsPaused3)
            {
                return;
            }
            if ((long)LobbyScreen.RetryCount - (long)LobbyScreen.TimerDeadline < 0L)
            {
                this.isBusy = true;
                // The host is only marked busy. Other players send their counts on the first
                // timeout, or finish the round once a lane has been selected (phase 2).
                if (GameBootstrap.Connection.Team != LobbyScreen.HostId)
                {
                    if (this.phase == 0)
                    {
                        this.phase = 1;
                        this.EnterWaitPhase();
                    }
                    if (this.phase == 2)
                    {
                        this.phase = 3;
                        this.FinishRound();
                    }
                }
            }
        }
        /// <summary>
        /// Returns to the state before a round. Slots are kept but their counts are zeroed, and
        /// laneKeys and projectiles are left untouched.
        /// </summary>
        public void ResetState()
        {
            this.firstSlot = -1;
            this.secondSlot = -1;
            this.pairGroup = 0;
            this.targetSlot = 0;
            this.activeLane = 0;
            this.dragMode = false;
            this.swapPending = false;
            this.showBanner = false;
            this.bannerTimer = 0;
            this.isBusy = false;
            this.damageNumbers.Clear();
            this.tokens.Clear();
            this.cells.Clear();
            this.failCount = 0;
            this.rollFinished = false;
            LobbyScreen.IsPlaying = false;
            // -1 matches no Team, so no score blinks in DrawLanes.
            ScrollOffset = -1;
            this.phase = 0;
            LobbyScreen.IsPaused3 = false;
            this.awaitingResult = false;
            this.ResetArrays();
            for (int i = 0; i < this.slots.GetCount(); i++)
            {
                ((Slot)this.slots.GetAt(i)).Count = 0;
            }
        }
        /// <summary>
        /// Lays out six slots in three columns with gaps of 5 and 4 pixels. For example, with a
        /// width of 320 and slotWidth 48, boardLeft is 160-48-24-5=83 and slot 4 (column 1, row 1)
        /// sits at X=136, Y=boardTop+52.
        /// </summary>
        private void BuildSlots()
        {
            this.slots.Clear();
            this.boardLeft = GameScreen.ScreenWidth / 2 - PuzzleScreen.slotWidth - PuzzleScreen.slotWidth / 2 - 5;
            this.boardTop = GameScreen.ScreenHeight / 2 - PuzzleScreen.slotHeight - 6;
            for (int i = 0; i < 6; i++)
            {
                Slot slot = new Slot();
                // Row is the sprite row the slot image is cut from, so each slot shows its own
                // picture.
                slot.Row = i;
                slot.X = this.boardLeft + i % 3 * (PuzzleScreen.slotWidth + 5);
                slot.Y = this.boardTop + i / 3 * (PuzzleScreen.slotHeight + 4);
                this.slots.Add(slot);
            }
        }
        /// <summary>
        /// Adds the three roll cells only when none exist yet. They sit 64 pixels apart at y 10 on
        /// wide screens, and 49 apart at y 0 otherwise. Cell i plays sequence i and is not fixed,
        /// so it animates until rollFinished.
        /// </summary>
        private void SpawnRollCells()
        {
            int num = 0;
            int num2 = 0;
            num2 = 10;
            if (this.cells.GetCount() <= 0)
            {
                if (GameScreen.ScreenWidth > 200)
                {
                    num = GameScreen.ScreenWidth / 2 - 64;
                    for (int i = 0; i < 3; i++)
                    {
                        this.AddCell(num + i * 64, num2, i, i, false);
                    }
                }
                else
                {
                    num = GameScreen.ScreenWidth / 2 - 49;
                    for (int j = 0; j < 3; j++)
                    {
                        this.AddCell(num + j * 49, 0, j, j, false);
                    }
                }
            }
        }
        /// <summary>
        /// Ignored while a server swap is still pending. Otherwise it sends the level ids and both
        /// slot indices, then blocks input (isBusy) and pauses (IsPaused3) until the server
        /// replies.
        /// </summary>
        public void CommitSwap()
        {
            if (!this.swapPending)
            {
                this.isBusy = true;
                PacketSender2.GetInstance().SendFourBytes(LobbyScreen.LevelMajor, LobbyScreen.LevelMinor, this.firstSlot, this.secondSlot);
                LobbyScreen.IsPaused3 = true;
                ScrollOffset = -1;
                this.awaitingResult = true;
            }
        }
        /// <summary>
        /// Pauses play and sends an identity query; used both for the confirm command and on the
        /// second timeout.
        /// </summary>
        public void FinishRound()
        {
            this.SetDefaultCursor();
            LobbyScreen.IsPaused3 = true;
            PacketSender2.GetInstance().SendIdentityQuery();
        }
        /// <summary>
        /// Clears every round flag, opens a wait box and sends two level requests, then resets the
        /// local state to match.
        /// </summary>
        public void RestartLevel()
        {
            LobbyScreen.IsReplay = false;
            LobbyScreen.IsPlaying = false;
            LobbyScreen.IsPaused3 = false;
            this.awaitingResult = false;
            GameScreen.OpenWaitBox();
            PacketSender2.GetInstance().SendIdentityOnly(LobbyScreen.LevelMajor, LobbyScreen.LevelMinor);
            PacketSender2.GetInstance().SendCommand(LobbyScreen.LevelMajor);
            this.ResetState();
        }
        /// <summary>
        /// Raises the Count of the slot under the last tap, then appends one fresh counter label
        /// per slot.
        /// </summary>
        private void IncrementPressedSlot()
        {
            ((Slot)this.slots.GetAt((int)this.pressedSlot)).Count++;
            this.UpdateSlotCounters();
        }
        /// <summary>
        /// Runs when any token arrives. If a swap is pending, it places a token at the target slot,
        /// labelled with laneSpecs[activeLane][targetSlot], and clears the flag so only one token
        /// is added per swap.
        /// </summary>
        public void ResolvePendingSwap()
        {
            if (this.swapPending)
            {
                Slot slot = (Slot)this.slots.GetAt((int)this.targetSlot);
                // If activeLane is not in laneKeys, IndexOfLane returns -1 and LaneToFrame then
                // gives -1 as the sprite row.
                int num = this.IndexOfLane(this.laneKeys, (int)this.activeLane);
                this.AddToken(slot.X, slot.Y, slot.X, slot.Y, (int)this.laneSpecs[(int)this.activeLane][(int)this.targetSlot], this.LaneToFrame(num), (int)this.targetSlot, (int)this.targetSlot, false);
                this.swapPending = false;
            }
        }
        /// <summary>
        /// Rebuilds all six tokens from the active lane's labels, each resting in its own slot with
        /// Group and Column equal to the slot index.
        /// </summary>
        public void RefreshLaneCells()
        {
            this.tokens.Clear();
            for (int i = 0; i < 6; i++)
            {
                Slot slot = (Slot)this.slots.GetAt(i);
                int num = this.IndexOfLane(this.laneKeys, (int)this.activeLane);
                this.AddToken(slot.X, slot.Y, slot.X, slot.Y, (int)this.laneSpecs[(int)this.activeLane][i], this.LaneToFrame(num), i, i, false);
            }
        }
        /// <summary>
        /// Keeps the dragged token under the pointer; MoveTo marks it Snapped, so it is drawn at
        /// the exact point rather than at a slot offset.
        /// </summary>
        public void SendPointer(int a, int b)
        {
            if (this.firstSlot != -1)
            {
                ((MovingToken)this.tokens.GetAt((int)this.firstSlot)).MoveTo(a, b);
            }
        }
        /// <summary>
        /// Hides the base member rather than overriding it, which is why DrawContent casts to
        /// LobbyScreen to reach the base version; this one draws only the roll cells.
        /// </summary>
        public new void DrawPlayers(GuiPainter a)
        {
            if (this.cells.GetCount() > 0)
            {
                for (int i = 0; i < this.cells.GetCount(); i++)
                {
                    ((AnimatedCell)this.cells.GetAt(i)).Draw(a);
                }
            }
        }
        /// <summary>
        /// Maps a lane position in laneKeys to a sprite row; for example position 0 maps to row 3,
        /// and anything outside 0..3 gives -1.
        /// </summary>
        private int LaneToFrame(int a)
        {
            switch (a)
            {
                case 0:
                    return 3;
                case 1:
                    return 0;
                case 2:
                    return 1;
                case 3:
                    return 2;
                default:
                    return -1;
            }
        }
        /// <summary>
        /// Appends one label per slot at the slot centre, showing its Count, coloured by the local
        /// player's lane position.
        /// </summary>
        public void UpdateSlotCounters()
        {
            for (int i = 0; i < 6; i++)
            {
                Slot slot = (Slot)this.slots.GetAt(i);
                int a = this.IndexOfLane(this.laneKeys, LobbyScreen.SeatIndexOf(GameBootstrap.Connection.Team));
                this.AddDamageNumber(slot.X + PuzzleScreen.slotWidth / 2, slot.Y + PuzzleScreen.slotHeight / 2, slot.Count, this.LaneToFrame(a));
            }
        }
        private void AddDamageNumber(int a, int b, int g, int i)
        {
            DamageNumber number = new DamageNumber(a, b, g, i);
            this.damageNumbers.Add(number);
        }
        private void AddCell(int a, int b, int g, int i, bool j)
        {
            AnimatedCell cell = new AnimatedCell(a, b, g, i, j);
            this.cells.Add(cell);
        }
        private void AddToken(int a, int b, int g, int i, int j, int k, int r, int s, bool w)
        {
            MovingToken token = new MovingToken(a, b, g, i, j, k, r, s, w);
            this.tokens.Add(token);
        }
        /// <summary>
        /// Blinks the chosen slots by drawing a solid block when FrameCounter % 20 is 11..19, which
        /// is 9 frames out of every 20. The blocks are drawn before the slot images, so the images
        /// paint over them.
        /// </summary>
        public void DrawSlots(GuiPainter a)
        {
            if (this.slots.GetCount() > 0)
            {
                if (this.firstSlot != -1)
                {
                    a.SetColor(16777215);
                    if (GameScreen.FrameCounter % 20 > 10)
                    {
                        a.DrawSolidRect((float)(this.boardLeft + (int)this.firstSlot % 3 * (PuzzleScreen.slotWidth + 5)), (float)(this.boardTop + (int)this.firstSlot / 3 * (PuzzleScreen.slotHeight + 4)), (float)PuzzleScreen.slotWidth, (float)PuzzleScreen.slotHeight);
                    }
                }
                if (this.secondSlot != -1)
                {
                    a.SetColor(1112500);
                    if (GameScreen.FrameCounter % 20 > 10)
                    {
                        a.DrawSolidRect((float)(this.boardLeft + (int)this.secondSlot % 3 * (PuzzleScreen.slotWidth + 5)), (float)(this.boardTop + (int)this.secondSlot / 3 * (PuzzleScreen.slotHeight + 4)), (float)PuzzleScreen.slotWidth, (float)PuzzleScreen.slotHeight);
                    }
                }
                // Each slot image is cut from row slot.Row of the strip and placed at the same
                // grid position BuildSlots computed.
                for (int i = 0; i < this.slots.GetCount(); i++)
                {
                    Slot slot = (Slot)this.slots.GetAt(i);
                    if (ItemCatalog.GetFrame(872).Id != -1)
                    {
                        a.DrawImageAligned(ItemCatalog.GetFrame(872).Image, 0, slot.Row * PuzzleScreen.slotHeight, PuzzleScreen.slotWidth, PuzzleScreen.slotHeight, 0, this.boardLeft + i % 3 * (PuzzleScreen.slotWidth + 5), this.boardTop + i / 3 * (PuzzleScreen.slotHeight + 4), 0);
                    }
                }
            }
        }
        /// <summary>
        /// For each lobby actor that passes the Team test, draws the score text and, if the actor
        /// has a lane, a 6x6 lane icon below it.
        /// </summary>
        public void DrawLanes(GuiPainter a)
        {
            for (int i = 0; i < LobbyScreen.Slots2.GetCount(); i++)
            {
                Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
                if (actor.Team == LobbyScreen.HostId || actor.Team != -1)
                {
                    // The actor whose Team equals ScrollOffset blinks: its score is hidden while
                    // FrameCounter % 10 is below 5.
                    if (ScrollOffset != actor.Team || GameScreen.FrameCounter % 10 >= 5)
                    {
                        Fonts.FontRenderer.DrawText(a, string.Concat(actor.GetTotalScore(), StringResources.GetString78(), StringTable.GetDefaultName()), (float)actor.X, (float)(actor.Y + 2), 2);
                    }
                    int a2 = this.IndexOfLane(this.laneKeys, LobbyScreen.SeatIndexOf(actor.Team));
                    if (a2 != -1 && ItemCatalog.GetFrame(871).Id != -1)
                    {
                        a.DrawImageAligned(ItemCatalog.GetFrame(871).Image, 0, this.LaneToFrame(a2) * 6, 6, 6, 0, actor.X, actor.Y + 5 + Controller.LineHeight, GuiPainter.AlignLeft | GuiPainter.AlignCenterX);
                    }
                }
            }
        }
        /// <summary>
        /// The argument a is a Slots2 position. If it is the local seat, input is unlocked in drag
        /// mode (phase 2). For any seat, that actor's score starts blinking and the countdown
        /// restarts with timeLimit.
        /// </summary>
        public void SelectLane(sbyte a)
        {
            int num = LobbyScreen.SeatIndexOf(GameBootstrap.Connection.Team);
            Actor actor = (Actor)LobbyScreen.Slots2.GetAt((int)a);
            if (num == (int)a)
            {
                this.laneDone[num] = false;
                this.dragMode = true;
                ItemLeft = null;
                this.phase = 2;
                this.isBusy = false;
            }
            ScrollOffset = actor.Team;
            LobbyScreen.RetryCount = (int)this.timeLimit;
            LobbyScreen.CurrentTicks = GameScreen.GetSeconds();
            if (!this.showBanner)
            {
                this.showBanner = true;
            }
            // Only a non-host local player gets the confirm command, since the host never drags.
            if (GameBootstrap.Connection.Team != LobbyScreen.HostId && num == (int)a)
            {
                this.ShowConfirm();
            }
        }
        /// <summary>
        /// Draw order: board content first, then projectile numbers under the camera transform,
        /// then the base screen on top.
        /// </summary>
        public override void Draw(GuiPainter a)
        {
            this.DrawContent(a);
            GameScreen.BeginCameraTransform(a);
            this.DrawProjectiles(a);
            base.Draw(a);
        }
        /// <summary>
        /// Shows each projectile's value at its position while Rounds is not negative.
        /// </summary>
        private void DrawProjectiles(GuiPainter a)
        {
            for (int i = 0; i < this.projectiles.GetCount(); i++)
            {
                MoveAgent agent = (MoveAgent)this.projectiles.GetAt(i);
                if (agent.Rounds >= 0)
                {
                    Fonts.Medium.DrawText(a, string.Concat(StringResources.GetString226(), agent.StartDistance), (float)agent.X, (float)agent.Y, 2);
                }
            }
        }
        /// <summary>
        /// Draws the board only while a round is playing or paused. Slots go under the players, and
        /// lanes, countdown, banner, counters, tokens and cells go over them; slot labels are drawn
        /// in every state.
        /// </summary>
        public override void DrawContent(GuiPainter a)
        {
            base.DrawContent(a);
            if (LobbyScreen.IsPlaying || LobbyScreen.IsPaused3)
            {
                GameScreen.BeginCameraTransform(a);
                this.DrawSlots(a);
            }
            ((LobbyScreen)this).DrawPlayers(a);
            if (LobbyScreen.IsPlaying || LobbyScreen.IsPaused3)
            {
                GameScreen.BeginCameraTransform(a);
                this.DrawLanes(a);
                if (LobbyScreen.IsPlaying || LobbyScreen.IsPaused3)
                {
                    // Same time left as CheckTimeout computes; it is shown only while positive,
                    // outside replays, and before any roll cells appear.
                    int num = (int)((long)LobbyScreen.RetryCount - (long)LobbyScreen.TimerDeadline);
                    if (num > 0 && !LobbyScreen.IsReplay && this.cells.GetCount() <= 0)
                    {
                        Fonts.Medium.DrawText(a, string.Concat(num), (float)GameScreen.CenterX, 10f, 2);
                    }
                    if (this.showBanner)
                    {
                        // The timer rises once per draw call and stops at 100. Starting from 0,
                        // the text shows for 49 draws (values 1..49) and disappears at 50.
                        if (this.bannerTimer < 100)
                        {
                            this.bannerTimer += 1;
                        }
                        else
                        {
                            this.bannerTimer = 100;
                        }
                        if (this.bannerTimer < 50)
                        {
                            Fonts.Large.DrawText(a, StringTable.GoText, (float)GameScreen.CenterX, (float)(this.boardTop - 40), 2);
                        }
                    }
                }
                if (this.damageNumbers.GetCount() > 0)
                {
                    for (int i = 0; i < this.damageNumbers.GetCount(); i++)
                    {
                        DamageNumber number = (DamageNumber)this.damageNumbers.GetAt(i);
                        if (number.Value > 0)
                        {
                            number.Draw(a);
                        }
                    }
                }
                if (this.tokens.GetCount() > 0)
                {
                    for (int k = 0; k < this.tokens.GetCount(); k++)
                    {
                        MovingToken token = (MovingToken)this.tokens.GetAt(k);
                        if (token.Label > 0)
                        {
                            token.Draw(a);
                        }
                    }
                }
                // An arrow over the tapped slot, bobbing by FrameCounter % 4, shown only to
                // non-host players during counting.
                if (GameBootstrap.Connection.Team != LobbyScreen.HostId && LobbyScreen.IsPlaying && this.cells.GetCount() == 0)
                {
                    a.DrawImageAt(PuzzleScreen.overlayImage, (float)(this.boardLeft + PuzzleScreen.slotWidth / 2 + (int)this.pressedSlot % 3 * (PuzzleScreen.slotWidth + 5)), (float)(this.boardTop + PuzzleScreen.slotHeight / 2 + (int)this.pressedSlot / 3 * (PuzzleScreen.slotHeight + 4) + GameScreen.FrameCounter % 4 + 5), 3);
                }
                this.DrawPlayers(a);
            }
            this.DrawSlotLabels(a);
        }
        /// <summary>
        /// Sends every slot with its Count to the server and drops the counter labels. isBusy stays
        /// set until SelectLane clears it.
        /// </summary>
        public void EnterWaitPhase()
        {
            this.SetDefaultCursor();
            this.isBusy = true;
            PacketSender2.GetInstance().SendObjectList(this.slots, LobbyScreen.LevelMajor, LobbyScreen.LevelMinor);
            this.damageNumbers.Clear();
        }
        public override void Tick()
        {
            base.Tick();
            this.UpdateInput();
        }
        /// <summary>
        /// Not in drag mode, a tap raises the slot under the pointer. In drag mode, a tap inside
        /// the rectangle from slot 0's corner to slot 5's far corner starts a drag. Each touch flag
        /// is cleared when read, so an event is handled once.
        /// </summary>
        private void HandleInput()
        {
            if (this.isBusy)
            {
                return;
            }
            if (LobbyScreen.IsPlaying && !LobbyScreen.IsReplay && this.slots.GetCount() > 0)
            {
                if (GameScreen.IsTouchBegan)
                {
                    GameScreen.IsTouchBegan = false;
                    if (!this.dragMode)
                    {
                        for (int i = 0; i < this.slots.GetCount(); i++)
                        {
                            Slot slot = (Slot)this.slots.GetAt(i);
                            // Hit tests include both edges; the 5 and 4 pixel gaps keep
                            // neighbouring slots from overlapping.
                            if (GameScreen.PointerX >= slot.X && GameScreen.PointerX <= slot.X + PuzzleScreen.slotWidth && GameScreen.PointerY >= slot.Y && GameScreen.PointerY <= slot.Y + PuzzleScreen.slotHeight)
                            {
                                this.pressedSlot = (sbyte)i;
                                this.PressSlot();
                                break;
                            }
                        }
                    }
                    else if (GameScreen.IsPointInRectInt(((Slot)this.slots.GetAt(0)).X, ((Slot)this.slots.GetAt(0)).Y, ((Slot)this.slots.GetAt(this.slots.GetCount() - 1)).X + PuzzleScreen.slotWidth - ((Slot)this.slots.GetAt(0)).X, ((Slot)this.slots.GetAt(this.slots.GetCount() - 1)).Y + PuzzleScreen.slotHeight - ((Slot)this.slots.GetAt(0)).Y))
                    {
                        this.isDragging = true;
                        this.lastPointerX = GameScreen.PointerX;
                        this.lastPointerY = GameScreen.PointerY;
                    }
                }
                if (this.isDragging)
                {
                    this.lastPointerX = GameScreen.PointerX;
                    this.lastPointerY = GameScreen.PointerY;
                    if (GameScreen.IsTouchActive)
                    {
                        GameScreen.IsTouchActive = false;
                        for (int j = 0; j < this.slots.GetCount(); j++)
                        {
                            Slot slot2 = (Slot)this.slots.GetAt(j);
                            if (GameScreen.PointerX >= slot2.X && GameScreen.PointerX <= slot2.X + PuzzleScreen.slotWidth && GameScreen.PointerY >= slot2.Y && GameScreen.PointerY <= slot2.Y + PuzzleScreen.slotHeight)
                            {
                                // The token list is indexed like the slot list; a token whose
                                // label is not positive cannot be picked up.
                                if (((MovingToken)this.tokens.GetAt(j)).Label <= 0)
                                {
                                    break;
                                }
                                this.firstSlot = (sbyte)j;
                                break;
                            }
                        }
                    }
                    if (GameScreen.IsDragging)
                    {
                        GameScreen.IsDragging = false;
                        this.isDragging = false;
                        for (int k = 0; k < this.slots.GetCount(); k++)
                        {
                            Slot slot3 = (Slot)this.slots.GetAt(k);
                            if (GameScreen.PointerX >= slot3.X && GameScreen.PointerX <= slot3.X + PuzzleScreen.slotWidth && GameScreen.PointerY >= slot3.Y && GameScreen.PointerY <= slot3.Y + PuzzleScreen.slotHeight)
                            {
                                this.secondSlot = (sbyte)k;
                                break;
                            }
                        }
                        // A swap is sent only when both ends are set and they are different slots.
                        if (this.secondSlot != -1 && this.firstSlot != -1 && this.firstSlot != this.secondSlot)
                        {
                            this.CommitSwap();
                        }
                    }
                    this.SendPointer(GameScreen.PointerX, GameScreen.PointerY);
                }
            }
        }
        private void UpdateInput()
        {
            // The host never gets board input, and a seat whose lane is done is locked out.
            if (!this.laneDone[LobbyScreen.SeatIndexOf(GameBootstrap.Connection.Team)] && GameBootstrap.Connection.Team != LobbyScreen.HostId)
            {
                this.HandleInput();
            }
        }
        /// <summary>
        /// Eases every token one step and removes those that arrive, each arrival also resolving a
        /// pending swap. After RequestSwap, tokens of pairGroup are placed on the target slot with
        /// Moving set, so the next Step marks them arrived. That removal then triggers
        /// ResolvePendingSwap, which adds the new token.
        /// </summary>
        private void UpdateTokens()
        {
            if (this.tokens.GetCount() > 0 && this.slots.GetCount() > 0)
            {
                for (int i = 0; i < this.tokens.GetCount(); i++)
                {
                    MovingToken token = (MovingToken)this.tokens.GetAt(i);
                    token.Step();
                    if (token.IsArrived)
                    {
                        this.tokens.Remove(token);
                        this.ResolvePendingSwap();
                    }
                }
                Slot slot = (Slot)this.slots.GetAt((int)this.targetSlot);
                if (this.swapPending)
                {
                    for (int j = 0; j < this.tokens.GetCount(); j++)
                    {
                        MovingToken token2 = (MovingToken)this.tokens.GetAt(j);
                        if (token2.Group == (int)this.pairGroup)
                        {
                            token2.TargetX = slot.X;
                            token2.TargetY = slot.Y;
                            token2.CurX = slot.X;
                            token2.CurY = slot.Y;
                            token2.Moving = true;
                            token2.Snapped = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Resets only when no round is active or paused, so a start request during play keeps the
        /// board.
        /// </summary>
        public override void OnRequestStart()
        {
            base.OnRequestStart();
            if (!LobbyScreen.IsPlaying && !LobbyScreen.IsPaused3)
            {
                this.ResetState();
            }
        }
        /// <summary>
        /// While a round is active it runs the timeout, tokens, roll cells and projectiles;
        /// otherwise it falls back to UpdateIdle.
        /// </summary>
        public override void Update2()
        {
            base.Update2();
            if (LobbyScreen.IsPlaying || LobbyScreen.IsPaused3)
            {
                this.CheckTimeout();
                this.UpdateTokens();
                if (this.cells.GetCount() > 0)
                {
                    for (int i = 0; i < this.cells.GetCount(); i++)
                    {
                        AnimatedCell cell = (AnimatedCell)this.cells.GetAt(i);
                        cell.Advance();
                        // Once the roll result is in, each cell stops on the rolled frame with its
                        // own index; rollValues and cells both have three entries.
                        if (this.rollFinished)
                        {
                            cell.FixedFrame = (int)this.rollValues[i];
                            cell.IsFixed = true;
                        }
                    }
                }
                for (int k = 0; k < this.projectiles.GetCount(); k++)
                {
                    MoveAgent agent = (MoveAgent)this.projectiles.GetAt(k);
                    // Projectile steering: while the heading is more than 10 degrees off the
                    // bearing, it turns by PosX degrees toward the Direction side. Once aligned,
                    // it locks on and Rounds grows by 2 each frame, so it speeds up.
                    int num = TrigMath.Atan2Degrees(agent.TargetX - agent.X, -(agent.TargetY - agent.Y));
                    if (TrigMath.Abs(num - agent.Ammo) > 10)
                    {
                        agent.Ammo -= (int)(agent.PosX * (int)agent.Direction);
                        agent.Ammo = TrigMath.WrapAngle(agent.Ammo);
                    }
                    else
                    {
                        agent.Ammo = num;
                        agent.Rounds += 2;
                    }
                    // Coins cycles through 1..4; for example 4 resets to 0 and is then raised to
                    // 1.
                    if (agent.Coins >= 4)
                    {
                        agent.Coins = 0;
                    }
                    agent.Coins += 1;
                    int num2 = (int)(agent.Rounds * TrigMath.CosDegrees(agent.Ammo) >> 10);
                    int num3 = -(int)(agent.Rounds * TrigMath.SinDegrees(agent.Ammo)) >> 10;
                    // An agent is removed once it is closer to its target than one step (Rounds).
                    if (TrigMath.Distance(agent.X, agent.Y, agent.TargetX, agent.TargetY) >= (int)agent.Rounds)
                    {
                        agent.X += num2;
                        agent.Y += num3;
                    }
                    else
                    {
                        this.projectiles.Remove(agent);
                    }
                }
            }
            else
            {
                this.UpdateIdle();
            }
        }
        /// <summary>
        /// Takes the server's scores and fixes the roll cells. Replay mode is set, which stops
        /// input, countdown and timeouts; the reset command is offered and the scores are awarded.
        /// </summary>
        public void StartRoll(int[] a)
        {
            this.scores = a;
            this.rollFinished = true;
            this.awaitingResult = false;
            LobbyScreen.IsReplay = true;
            ItemLeft = null;
            this.showBanner = false;
            this.bannerTimer = 0;
            ItemDown = this.resetCommand;
            this.AwardScores();
        }
        /// <summary>
        /// Handler for command 8: returns the screen to idle, dropping projectiles, scores, labels,
        /// tokens and any selection.
        /// </summary>
        protected void Reset8()
        {
            this.Refresh();
            this.projectiles.Clear();
            LobbyScreen.IsReplay = false;
            LobbyScreen.IsPlaying = false;
            LobbyScreen.IsPaused3 = false;
            ScrollOffset = -1;
            this.scores = null;
            this.damageNumbers.Clear();
            this.tokens.Clear();
            this.firstSlot = -1;
            this.secondSlot = -1;
        }
        /// <summary>
        /// Pauses play and rebuilds the lane list from every non-host actor, then redraws the
        /// tokens of the current activeLane.
        /// </summary>
        public void BeginRound(sbyte a)
        {
            LobbyScreen.IsPlaying = false;
            LobbyScreen.IsPaused3 = true;
            this.laneKeys.Clear();
            this.ApplyLayout();
            for (int i = 0; i < LobbyScreen.Slots2.GetCount(); i++)
            {
                if (((Actor)LobbyScreen.Slots2.GetAt(i)).Team != LobbyScreen.HostId)
                {
                    this.laneKeys.Add(string.Concat(i));
                }
            }
            this.RefreshLaneCells();
            ItemDown = LobbyScreen.IdleButton;
        }
        public void ClearBindings()
        {
            ItemDown = null;
            ItemLeft = null;
        }
        public void ClearSelection()
        {
            ItemLeft = null;
        }
        /// <summary>
        /// Taps beyond the sixth are still counted in failCount, but they no longer raise the slot.
        /// </summary>
        private void PressSlot()
        {
            if (!this.dragMode && !this.laneDone[LobbyScreen.SeatIndexOf(GameBootstrap.Connection.Team)])
            {
                if ((int)this.failCount < 6)
                {
                    this.IncrementPressedSlot();
                }
                this.failCount += 1;
            }
        }
        /// <summary>
        /// Applies the same six-tap rule as PressSlot to the slot in pressedSlot.
        /// </summary>
        public override void OnRefresh()
        {
            if (!this.dragMode && !this.laneDone[LobbyScreen.SeatIndexOf(GameBootstrap.Connection.Team)])
            {
                if ((int)this.failCount < 6)
                {
                    this.IncrementPressedSlot();
                }
                this.failCount += 1;
            }
        }
        /// <summary>
        /// Handler for command 9. Outside drag mode it submits the counts early (phase 1). In drag
        /// mode it drops a held token and offers the confirm command instead.
        /// </summary>
        public void OnTimerEnd()
        {
            if (!this.dragMode)
            {
                if (!this.laneDone[LobbyScreen.SeatIndexOf(GameBootstrap.Connection.Team)])
                {
                    this.phase = 1;
                    this.EnterWaitPhase();
                }
            }
            else if (this.firstSlot != -1)
            {
                this.firstSlot = -1;
                ItemDown = null;
                ItemLeft = this.confirmCommand;
            }
        }
        /// <summary>
        /// Offers the watch button and the timer command, relabelled for this screen.
        /// </summary>
        public void ShowHints()
        {
            ItemDown = LobbyScreen.WatchButton;
            ItemLeft = this.timerCommand;
            ItemDown.Label = StringTable.WatchText;
            ItemLeft.Label = StringTable.SkipText;
        }
        private void ShowConfirm()
        {
            ItemDown = null;
            ItemLeft = this.confirmCommand;
        }
        /// <summary>
        /// Compares each key with b written as a decimal string; returns the list position, or -1
        /// if b is absent.
        /// </summary>
        public int IndexOfLane(ObjectList a, int b)
        {
            for (int i = 0; i < a.GetCount(); i++)
            {
                if (((string)a.GetAt(i)).Equals(string.Concat(b)))
                {
                    return i;
                }
            }
            return -1;
        }
        public void ReloadLanes()
        {
            LobbyScreen.Instance.RebuildSlotOrder();
            this.laneKeys.Clear();
            for (int i = 0; i < LobbyScreen.Slots2.GetCount(); i++)
            {
                if (((Actor)LobbyScreen.Slots2.GetAt(i)).Team != LobbyScreen.HostId)
                {
                    this.laneKeys.Add(string.Concat(i));
                }
            }
        }
        /// <summary>
        /// The argument g is the round length in seconds. ResetState runs before IsPlaying is set
        /// at the end, because it clears that flag.
        /// </summary>
        public void StartLevel(sbyte a, sbyte b, sbyte g)
        {
            base.OnSlotChanged(0, (int)g);
            GameScreen.CloseOverlays();
            this.ResetState();
            this.ClearAllReady();
            this.laneKeys.Clear();
            this.ApplyLayout();
            for (int i = 0; i < LobbyScreen.Slots2.GetCount(); i++)
            {
                if (((Actor)LobbyScreen.Slots2.GetAt(i)).Team != LobbyScreen.HostId)
                {
                    this.laneKeys.Add(string.Concat(i));
                }
            }
            if (GameBootstrap.Connection.Team != LobbyScreen.HostId)
            {
                this.ShowHints();
            }
            else
            {
                ItemDown = null;
                ItemLeft = null;
            }
            LobbyScreen.IsReplay = false;
            LobbyScreen.IsPlaying = true;
            LobbyScreen.RetryCount = (int)g;
            LobbyScreen.CurrentTicks = GameScreen.GetSeconds();
        }
        /// <summary>
        /// Marks the given lane done; if it is the local seat, input stays locked. The tokens are
        /// then rebuilt from that lane's labels.
        /// </summary>
        public void SetActiveLane(sbyte a)
        {
            this.activeLane = a;
            this.laneDone[(int)this.activeLane] = true;
            this.RefreshLaneCells();
        }
        /// <summary>
        /// A request whose two slots are equal is ignored. Otherwise the swap is queued for
        /// UpdateTokens, and phase 3 keeps CheckTimeout from finishing the round again.
        /// </summary>
        public void RequestSwap(sbyte a, sbyte b, sbyte g)
        {
            if (b != g)
            {
                this.activeLane = a;
                this.pairGroup = b;
                this.targetSlot = g;
                this.swapPending = true;
                this.phase = 3;
            }
        }
        /// <summary>
        /// Keeps the given array and reports six slots in which only slot rollValues[0] has Count
        /// 6. For example, a value of 2 sends counts 0,0,6,0,0,0. Then it spawns the roll cells.
        /// </summary>
        public void SetRollValues(sbyte[] a)
        {
            this.rollValues = a;
            ObjectList list = new ObjectList();
            for (int i = 0; i < 6; i++)
            {
                Slot slot = new Slot();
                if (i == (int)this.rollValues[0])
                {
                    slot.Count = 6;
                }
                list.Add(slot);
            }
            PacketSender2.GetInstance().SendObjectList(list, LobbyScreen.LevelMajor, LobbyScreen.LevelMinor);
            this.SpawnRollCells();
        }
        /// <summary>
        /// Places each occupied seat at slotLayouts[SlotOrder[i]], which has five entries. Seats
        /// whose order is 2, 3 or 4 use BaseLayer.
        /// </summary>
        public override void ApplyLayout()
        {
            for (int i = 0; i < LobbyScreen.SlotCount; i++)
            {
                Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
                if (actor.Team != -1)
                {
                    actor.VerticalOffset = 0;
                    actor.SetAction(0);
                    actor.SetAnimFrame((int)actor.State);
                    actor.X = (actor.StartX = PuzzleScreen.slotLayouts[(int)LobbyScreen.SlotOrder[i]].X);
                    actor.Y = (actor.StartY = PuzzleScreen.slotLayouts[(int)LobbyScreen.SlotOrder[i]].Y);
                    if (LobbyScreen.SlotOrder[i] == 2 || LobbyScreen.SlotOrder[i] == 3 || LobbyScreen.SlotOrder[i] == 4)
                    {
                        actor.Layer = (actor.SavedFacing = Walker.BaseLayer);
                    }
                    else
                    {
                        actor.Layer = (actor.SavedFacing = Walker.DefaultLayer);
                    }
                }
            }
        }
        /// <summary>
        /// Active MoveAgents from LaunchProjectile, steered and removed in Update2.
        /// </summary>
        private ObjectList projectiles = new ObjectList();
        private bool isDragging;
        private int lastPointerX;
        private int lastPointerY;
        /// <summary>
        /// Set while waiting on the server or after a timeout; while true, HandleInput does
        /// nothing.
        /// </summary>
        public bool isBusy;
        /// <summary>
        /// False while players tap to count; true once SelectLane lets the local player drag
        /// tokens.
        /// </summary>
        private bool dragMode;
        /// <summary>
        /// Set by RequestSwap and cleared by ResolvePendingSwap once the moved token arrives.
        /// </summary>
        private bool swapPending;
        private bool showBanner;
        private bool rollFinished;
        /// <summary>
        /// Per-slot score gains from StartRoll, indexed like Slots2.
        /// </summary>
        private int[] scores;
        private bool awaitingResult;
        public static TextureImage overlayImage;
        public static int slotWidth;
        public static int slotHeight;
        public static GridPoint[] slotLayouts;
        private DrawCommand timerCommand;
    }
}
