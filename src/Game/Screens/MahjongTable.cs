/*
 * Runs the client side of a four-seat tile table. It keeps the local ten-slot hand, each seat's
 * discard pile, tiles taken from discards and laid-down groups, draws all of them, and turns
 * touches and soft-key commands into requests sent through PacketSender2. Results and table events
 * come back through the public On... methods and StartRound/RestoreRound; these update the shared
 * arrays, then call ArrangeHand, LayoutHand or LayoutEaten to set animation targets that Update2
 * steps each frame. Code -1 means an empty tile, and IsRun and IsSet judge groups by code / 4 and
 * code % 4. A hand tile's kind is its group: 0 loose, eatenSetCount values for taken sets, 4 and
 * up for groups RegroupHand finds.
 */
namespace Game.Screens
{
    using System;
    using App.Core;
    using App.Localization;
    using App.Lobby;
    using Core;
    using Gameplay;
    using Network;

    /// <summary>
    /// Table screen, reached through GetInstance. Most entry points call CancelDrag first, so an
    /// unfinished drag is settled before the hand or the soft keys change.
    /// </summary>
    public class MahjongTable : LobbyScreen
    {
        /// <summary>
        /// Created on the first GetInstance call and returned by every later call; nothing shown
        /// here clears it.
        /// </summary>
        public static MahjongTable Instance4;
        /// <summary>
        /// Four discard slots per seat, indexed like LobbyScreen.Slots2. A null entry is an empty
        /// slot. OnDiscard fills the slot it is told to use, and LayoutHand sets the targets.
        /// </summary>
        private Tile[][] discardPiles;
        /// <summary>
        /// Baseline point of the local hand. ArrangeHand puts each slot at origin.Y, or 15 px
        /// higher when the tile is raised (isLocked). ResetLayout recreates it.
        /// </summary>
        public static GridPoint origin;
        /// <summary>
        /// Like the other static point arrays below, indexed by on-screen position
        /// (LobbyScreen.SlotOrder value 0 to 3), not by seat.
        /// </summary>
        public static GridPoint[] spawnPoints;
        /// <summary>
        /// Name and score labels in DrawPlayers and the turn marker in DrawContent are placed here.
        /// </summary>
        public static GridPoint[] seatAnchors;
        public static GridPoint[] seatTrays;
        /// <summary>
        /// Centres of discard piles and of final hands; DrawTimer and AddDiscard use the midpoint
        /// between positions 0 and 2 as the table centre.
        /// </summary>
        public static GridPoint[] discardAnchors;
        /// <summary>
        /// Centres of laid-down groups and of tiles taken from discards.
        /// </summary>
        public static GridPoint[] meldAnchors;
        private GridPoint handAnchor;
        /// <summary>
        /// Throwaway tile rebuilt for every meld or final-hand code DrawTable paints, so those rows
        /// need no Tile objects of their own.
        /// </summary>
        private Tile scratchTile;
        /// <summary>
        /// Twelve laid-down codes per seat. A single -1 separates groups and two -1 in a row end
        /// the row. DrawTable, OnLayDown, TrySendToMeld and OnCardSent all walk the row by these
        /// separators.
        /// </summary>
        private int[][] meldCodes;
        /// <summary>
        /// Up to three tiles per seat taken from other players' discards, filled front to back;
        /// loops stop at the first null.
        /// </summary>
        private Tile[][] eatenTiles;
        /// <summary>
        /// Tiles left in each seat's hand at round end. OnRoundResult replaces the whole array with
        /// the one it is given, and DrawTable reads each row up to its first -1.
        /// </summary>
        private int[][] finalHands;
        /// <summary>
        /// Number of sets the local player has taken. Each new one uses the incremented count as
        /// the kind of its tiles, so those kinds start at 1.
        /// </summary>
        private int eatenSetCount;
        /// <summary>
        /// Starts at 3. GroupSets increments it and uses the new value as the kind, so found groups
        /// get kinds 4, 5, ... and groupCounter - 3 is how many exist.
        /// </summary>
        private int groupCounter;
        private int bonusSetCount;
        /// <summary>
        /// Team id (not seat) of the player whose discard is current; turned into a seat with
        /// LobbyScreen.SeatOf where needed.
        /// </summary>
        private int lastDiscarder;
        /// <summary>
        /// Code of the current discard, -1 before the first one. RequestEat adds it to the
        /// selection, and OnEatResult puts it into the hand.
        /// </summary>
        private int lastDiscard;
        /// <summary>
        /// Player id given with each turn change; its seat picks where DrawContent paints the turn
        /// marker, and OnEatResult uses it to find the pile slot to empty.
        /// </summary>
        private int turnHolder;
        /// <summary>
        /// Tile lifted out of the hand and drawn by DrawHeldTile at slot ScrollAmount; code -1
        /// means nothing is held.
        /// </summary>
        private Tile heldTile;
        /// <summary>
        /// Slot ReturnHeldTile puts the held tile back into; -1 means there is no return slot.
        /// </summary>
        private int heldFromIndex;
        private bool roundOver;
        private int winnerSeat;
        private int feederSeat;
        private bool finished;
        private bool hasLaidDown;
        private int phase;
        /// <summary>
        /// True from SendGroupChange until OnGroupChangeResult arrives.
        /// </summary>
        private bool awaitingClaim;
        private bool isFlying;
        private GridPoint centerPoint;
        private Tile flyingTile;
        /// <summary>
        /// Step between tiles in discard piles, taken tiles and melds; the meld step is clamped
        /// between tileWidth / 2 and tileWidth.
        /// </summary>
        public int tileWidth;
        /// <summary>
        /// Eat soft key, command id 7. SelectDiscardTool shows it together with drawCommand.
        /// </summary>
        private DrawCommand eatCommand;
        private DrawCommand drawCommand;
        /// <summary>
        /// Show soft key, command id 9, which OnCommand routes to CancelClaim.
        /// </summary>
        private DrawCommand showCommand;
        /// <summary>
        /// X of hand slot 0. ArrangeHand recomputes it unless called with snap, and DrawHeldTile
        /// uses it too.
        /// </summary>
        private int handStartX;
        private int handTopY;
        /// <summary>
        /// CancelDrag acts only when isHolding is set and holdState is 2.
        /// </summary>
        private int holdState;
        private bool isHolding;
        /// <summary>
        /// Set when Tick grabs a hand tile; while it is set Update2 does not step hand tiles, so
        /// the dragged one is not pulled back to its slot.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Pointer-to-tile offset taken at grab time, so the tile keeps the same point under the
        /// finger while it follows.
        /// </summary>
        private int grabOffsetX;
        private int grabOffsetY;
        /// <summary>
        /// Hand slot being dragged, -1 when none.
        /// </summary>
        private int dragIndex;
        /// <summary>
        /// Tile DrawHand actually paints for a slot: the hand tile itself, or a blank copy at its
        /// position while the tile is still marked isSelected.
        /// </summary>
        private Tile drawTile;
        private int[] discardCounts = new int[4];
        /// <summary>
        /// Ten hand slots, all non-null once StartRound has run. Empty slots hold code -1. Loose
        /// tiles and found groups come first, and taken sets are kept after them (see
        /// MakeRoomForTile and FindFreeSlot).
        /// </summary>
        private Tile[] hand = new Tile[10];
        /// <summary>
        /// One entry per set the local player has taken: the discard tile that completed it, whose
        /// kind marks that set's tiles. Entries with code -1 are unused.
        /// </summary>
        private Tile[] eatenInHand = new Tile[3];
        private int[] eatenCounts = new int[4];
        private int[] meldCardCounts = new int[4];
        private sbyte[] finalCounts = new sbyte[4];
        /// <summary>
        /// Per seat, the discard-pile slot used last, as reported with the discard or eat result.
        /// </summary>
        private sbyte[] lastDiscardSlot = new sbyte[4];
        /// <summary>
        /// Round points per seat. -1 means no result; -2 shows the no-meld message in
        /// OnRoundResult.
        /// </summary>
        private int[] scores = new int[4];
        /// <summary>
        /// Colours DrawGroupMarker paints under tiles of kinds 1 or 4, 2 or 5, and 3 or 6.
        /// </summary>
        private int groupColor1 = 0x73af8;
        private int groupColor2 = 0x7e4f8;
        private int groupColor3 = 0x7f81e;
        /// <summary>
        /// -2 nothing pending. -1 a tile of a taken set was moved and the change was sent. 0 or
        /// more: a tile joined a taken set, and this is its old kind, restored if the change is
        /// refused.
        /// </summary>
        private int pendingGroup = -2;
        /// <summary>
        /// Codes of the raised tiles RequestEat sent, kept so OnEatResult can find and move them.
        /// </summary>
        private int[] selectedCodes = new int[5];
        /// <summary>
        /// tileSpacingX is the per-slot step of the hand, recomputed by ArrangeHand. tileSpacingY
        /// is derived from it and spaces final hands.
        /// </summary>
        public static int tileSpacing = 0x10;
        public static int tileSpacingX = 12;
        public static int tileSpacingY = 12;

        /// <summary>
        /// Lazily creates the single table screen; later calls return the same object.
        /// </summary>
        public static MahjongTable GetInstance()
        {
            if (Instance4 == null)
            {
                Instance4 = new MahjongTable();
            }
            return Instance4;
        }

        /// <summary>
        /// Allocates the per-seat rows before ResetState, which writes into meldCodes, eatenTiles
        /// and finalHands and needs every row to exist. The hand slots stay null until StartRound
        /// or RestoreRound fills them.
        /// </summary>
        public MahjongTable()
        {
            this.discardPiles = new Tile[4][];
            int index = 0;
            while (index < this.discardPiles.Length)
            {
                this.discardPiles[index] = new Tile[4];
                index++;
            }
            this.meldCodes = new int[4][];
            int seat = 0;
            while (seat < this.meldCodes.Length)
            {
                this.meldCodes[seat] = new int[12];
                seat++;
            }
            this.eatenTiles = new Tile[4][];
            int num2 = 0;
            while (num2 < this.eatenTiles.Length)
            {
                this.eatenTiles[num2] = new Tile[3];
                num2++;
            }
            this.finalHands = new int[4][];
            int row = 0;
            while (row < this.finalHands.Length)
            {
                this.finalHands[row] = new int[11];
                row++;
            }
            // Runs after the row arrays exist. It reallocates discardPiles again and sets the
            // per-round defaults.
            this.ResetState();
            // The ids passed here (7, 8, 9) are the values OnCommand switches on.
            this.eatCommand = new DrawCommand(StringTable.EatText, 7);
            this.drawCommand = new DrawCommand(StringTable.DrawCardText, 8);
            this.showCommand = new DrawCommand(StringTable.ShowText, 9);
            GameScreen.Backdrop.OnIndexReset();
            // 35 px step for table tiles, used by LayoutHand, LayoutEaten, RestoreRound and the
            // meld spacing in DrawTable.
            this.tileWidth = 0x23;
        }

        /// <summary>
        /// Routes the screen's three soft keys; any other id goes to the base screen.
        /// </summary>
        public override void OnCommand(int command)
        {
            switch (command)
            {
                case 7:
                    this.RequestEat();
                    break;

                case 8:
                    this.RequestDraw();
                    break;

                case 9:
                    // Command 9 comes from showCommand, and CancelClaim sends the whole hand.
                    this.CancelClaim();
                    break;

                default:
                    base.OnCommand(command);
                    break;
            }
        }

        /// <summary>
        /// Clears the table state before the base timers, so a reset never shows stale tiles with
        /// fresh timers.
        /// </summary>
        public override void ResetTimers()
        {
            this.ResetState();
            base.ResetTimers();
        }

        /// <summary>
        /// Puts all per-round table state back to empty and ends any pending group change. The hand
        /// array is not touched, so its tiles stay until StartRound or RestoreRound replaces them.
        /// </summary>
        public void ResetState()
        {
            // Only the first three passes do work, matching the three eatenInHand entries.
            for (int i = 0; i < 10; i++)
            {
                if (i < 3)
                {
                    this.eatenInHand[i] = new Tile((sbyte)-1, true);
                }
            }
            // Fresh rows drop the previous round's discard Tile objects, so DrawDiscards stops
            // showing them at once.
            this.discardPiles = new Tile[4][];
            int num2 = 0;
            while (num2 < this.discardPiles.Length)
            {
                this.discardPiles[num2] = new Tile[4];
                num2++;
            }
            // ScrollAmount is used as the slot where the held tile is shown and dropped; 0 puts it
            // at the left end.
            this.ScrollAmount = 0;
            this.lastDiscard = -1;
            for (int j = 0; j < 4; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    if (k < 3)
                    {
                        this.eatenTiles[j][k] = null;
                    }
                }
                for (int m = 0; m < 12; m++)
                {
                    this.meldCodes[j][m] = -1;
                    if (m < 11)
                    {
                        this.finalHands[j][m] = -1;
                    }
                }
                this.scores[j] = -1;
                this.discardCounts[j] = 0;
                this.eatenCounts[j] = 0;
                this.meldCardCounts[j] = 0;
                this.finalCounts[j] = 0;
                this.lastDiscardSlot[j] = 0;
            }
            this.eatenSetCount = 0;
            // 3 so the first group found by GroupSets gets kind 4, clear of the kinds given to
            // taken sets.
            this.groupCounter = 3;
            this.bonusSetCount = 0;
            // A tile with code -1 rather than null, because many checks read heldTile.code
            // directly.
            this.heldTile = new Tile((sbyte)-1, true);
            this.heldFromIndex = -1;
            this.phase = 1;
            this.roundOver = false;
            this.winnerSeat = -1;
            this.finished = false;
            this.hasLaidDown = false;
            this.pendingGroup = -2;
            this.awaitingClaim = false;
            this.feederSeat = -1;
            this.turnHolder = -1;
            this.isFlying = false;
            this.centerPoint = new GridPoint(GameScreen.CenterX, GameScreen.CenterY, 3);
            this.flyingTile = new Tile((sbyte)-1, true);
        }

        /// <summary>
        /// Rebuilds the hand baseline after the base layout, then re-spaces the hand only while a
        /// round is running.
        /// </summary>
        public override void InitLayout()
        {
            base.InitLayout();
            this.ResetLayout();
            if (LobbyScreen.IsPlaying)
            {
                this.ArrangeHand(false);
            }
            this.centerPoint = new GridPoint(GameScreen.CenterX, GameScreen.CenterY, 3);
        }

        /// <summary>
        /// Places the hand baseline 27 px left of screen centre, at content height minus
        /// Controller.Combo; handAnchor sits 24 px further left and above half a slot plus 4 px.
        /// </summary>
        public void ResetLayout()
        {
            origin = new GridPoint();
            this.handAnchor = new GridPoint();
            origin.X = GameScreen.CenterX - 0x1b;
            origin.Y = BaseScreen.ContentHeight() - Controller.Combo;
            this.handAnchor.X = origin.X - 0x18;
            this.handAnchor.Y = (origin.Y - (LobbyScreen.SlotHeight / 2)) - 4;
            GameScreen.Backdrop.OnIndexReset();
        }

        /// <summary>
        /// Eat on the down key and draw on the left key. UpdateTimers checks for exactly this pair
        /// to draw automatically when time runs out.
        /// </summary>
        public void SelectDiscardTool()
        {
            this.ItemDown = this.eatCommand;
            this.ItemLeft = this.drawCommand;
        }

        /// <summary>
        /// WatchButton on the down key marks the discard stage: when time runs out, UpdateTimers
        /// discards a tile on its own.
        /// </summary>
        public void SelectPassTool()
        {
            this.ItemDown = LobbyScreen.WatchButton;
            this.ItemLeft = null;
        }

        public void ClearTool()
        {
            this.ItemDown = null;
            this.ItemLeft = null;
        }

        /// <summary>
        /// Shows the show command, id 9, which UpdateTimers fires by its callback on timeout.
        /// </summary>
        public void SelectPassToolAlt()
        {
            this.ItemDown = this.showCommand;
            this.ItemLeft = null;
        }

        /// <summary>
        /// Leave button only. It is used once the round is over, so UpdateTimers finds no action to
        /// take.
        /// </summary>
        public void SelectNoTool()
        {
            this.ItemDown = LobbyScreen.LeaveButton;
            this.ItemLeft = null;
        }

        /// <summary>
        /// Clears roundOver before ResetTimers, so the refreshed screen draws the hand-turn marker
        /// again.
        /// </summary>
        public override void Refresh()
        {
            this.roundOver = false;
            this.ResetTimers();
            base.Refresh();
        }

        /// <summary>
        /// Puts the held tile back where it came from, in two steps. ShiftTilesLeft(ScrollAmount)
        /// removes the placeholder at the drop slot, then ShiftTilesRight(heldFromIndex) opens the
        /// source slot. Example: held from 2 and shown at 5; slot 5 is closed, slots 2..8 move up
        /// one, and the tile goes into slot 2.
        /// </summary>
        private void ReturnHeldTile()
        {
            if ((this.heldFromIndex != -1) && (this.heldTile.code != -1))
            {
                this.ShiftTilesLeft(this.ScrollAmount);
                this.ShiftTilesRight(this.heldFromIndex);
                this.hand[this.heldFromIndex] = this.heldTile;
                this.heldTile = new Tile((sbyte)-1, true);
            }
        }

        /// <summary>
        /// Uses a fresh empty tile rather than null, so later .code and .kind reads stay valid.
        /// </summary>
        private void ClearSlot(int slot)
        {
            this.hand[slot] = new Tile((sbyte)-1, true);
        }

        /// <summary>
        /// Stores the current time in whole seconds; UpdateTimers subtracts it from later readings
        /// to get elapsed seconds.
        /// </summary>
        private void RestartTimer()
        {
            LobbyScreen.CurrentTicks = Environment.TickCount / 1000;
        }

        /// <summary>
        /// Settles a hold in progress: drops any held tile through DropHeldTile, lowers the slot
        /// under it and clears the touch flag. With no hold in state 2 it does nothing.
        /// </summary>
        public void CancelDrag()
        {
            if (this.isHolding && (this.holdState == 2))
            {
                this.holdState = 0;
                this.isHolding = false;
                if (this.heldTile.code != -1)
                {
                    this.DropHeldTile();
                }
                this.LowerTile(this.ScrollAmount);
                GameScreen.IsTouchActive = false;
            }
        }

        /// <summary>
        /// Per-frame touch handling: picks a hand tile on touch start, lets it follow the pointer,
        /// then resolves a tap or a drop.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (GameScreen.IsTouchBegan)
            {
                this.dragIndex = -1;
                if (LobbyScreen.IsPlaying && (this.hand != null))
                {
                    // Scans from slot 9 down, so where tiles overlap the one painted last (on top)
                    // is picked.
                    int index = this.hand.Length - 1;
                    while (index >= 0)
                    {
                        if (((this.hand[index] != null) && (this.hand[index].code != -1)) && this.hand[index].IsUnderPointer())
                        {
                            this.isDragging = true;
                            this.dragIndex = index;
                            this.grabOffsetX = GameScreen.PointerX - this.hand[index].posX;
                            this.grabOffsetY = GameScreen.PointerY - this.hand[index].posY;
                            break;
                        }
                        index--;
                    }
                }
                GameScreen.IsTouchBegan = false;
            }
            if (this.isDragging)
            {
                // Both axes must move more than 5 px before the tile follows, so a purely
                // horizontal drag leaves it in place.
                if (((GameScreen.IsTouchActive && (TrigMath.Abs(GameScreen.GetDragDeltaX()) > 5)) && (TrigMath.Abs(GameScreen.GetDragDeltaY()) > 5)) && (this.dragIndex != -1))
                {
                    this.hand[this.dragIndex].posX = GameScreen.PointerX - this.grabOffsetX;
                    this.hand[this.dragIndex].posY = GameScreen.PointerY - this.grabOffsetY;
                }
                // When GameScreen.IsDragging is set, the gesture is resolved once, and the drag
                // state is cleared at the end of the block.
                if (GameScreen.IsDragging)
                {
                    // Movement under 10 px on both axes counts as a tap. It toggles the raised
                    // state, and raised tiles are what OnRefresh discards and RequestEat offers.
                    if ((TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10) && (TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10))
                    {
                        if (this.dragIndex != -1)
                        {
                            if (!this.hand[this.dragIndex].isLocked)
                            {
                                this.hand[this.dragIndex].isLocked = true;
                                this.hand[this.dragIndex].targetY = origin.Y - 15;
                            }
                            else
                            {
                                this.hand[this.dragIndex].isLocked = false;
                                this.hand[this.dragIndex].targetY = origin.Y;
                            }
                        }
                    }
                    else if ((this.dragIndex != -1) && (this.hand != null))
                    {
                        // Otherwise the tile was dropped. If it lands on another non-empty tile,
                        // it moves to that slot.
                        int num2 = this.hand.Length - 1;
                        while (num2 >= 0)
                        {
                            if (((num2 != this.dragIndex) && (this.hand[num2].code != -1)) && this.hand[num2].IsUnderPointer())
                            {
                                this.MoveTile(this.dragIndex, num2);
                                // Order changed, so every found group is cleared and the hand is
                                // grouped again from slot 0.
                                this.ClearGroups();
                                this.RegroupHand();
                                break;
                            }
                            num2--;
                        }
                    }
                    this.dragIndex = -1;
                    this.isDragging = false;
                    GameScreen.IsDragging = false;
                }
            }
        }

        /// <summary>
        /// Moves one tile from slot from to slot to, shifting the slots between by one place. Each
        /// shifted tile targets the position its new slot's old tile was at, so they slide over.
        /// Example from 2 to 4: tiles 3 and 4 go to slots 2 and 3, and tile 2 lands in slot 4
        /// aiming at old tile 4's spot.
        /// </summary>
        private void MoveTile(int from, int to)
        {
            if (from < to)
            {
                Tile tile = this.hand[from];
                int num = this.hand[to].posX;
                int num2 = this.hand[to].posY;
                int num3 = tile.posX;
                int num4 = tile.posY;
                // The dragged tile sits under the pointer. Snapping its position to its slot first
                // makes the tile shifted into from aim at the slot, not at the drop point.
                this.hand[from].posX = this.hand[from].targetX;
                this.hand[from].posY = this.hand[from].targetY;
                int index = from;
                while (index < to)
                {
                    int num6 = this.hand[index].posX;
                    int num7 = this.hand[index].posY;
                    this.hand[index] = this.hand[index + 1];
                    this.hand[index].targetX = num6;
                    this.hand[index].targetY = num7;
                    index++;
                }
                // The moved tile keeps the position it was dropped at as its start and animates
                // from there.
                this.hand[to] = tile;
                this.hand[to].posX = num3;
                this.hand[to].posY = num4;
                this.hand[to].targetY = num2;
                this.hand[to].targetX = num;
            }
            else if (from > to)
            {
                Tile tile2 = this.hand[from];
                int num8 = this.hand[to].posX;
                int num9 = this.hand[to].posY;
                int num10 = tile2.posX;
                int num11 = tile2.posY;
                this.hand[from].posX = this.hand[from].targetX;
                this.hand[from].posY = this.hand[from].targetY;
                int num12 = from;
                while (num12 > to)
                {
                    int num13 = this.hand[num12].posX;
                    int num14 = this.hand[num12].posY;
                    this.hand[num12] = this.hand[num12 - 1];
                    this.hand[num12].targetX = num13;
                    this.hand[num12].targetY = num14;
                    num12--;
                }
                this.hand[to] = tile2;
                this.hand[to].posX = num10;
                this.hand[to].posY = num11;
                this.hand[to].targetY = num9;
                this.hand[to].targetX = num8;
            }
        }

        /// <summary>
        /// Sends a non-empty, unraised tile back to the baseline. A raised tile keeps its raised
        /// target but loses isLocked, so the next ArrangeHand puts it down.
        /// </summary>
        public void LowerTile(int slot)
        {
            if ((this.hand[slot].code != -1) && !this.hand[slot].isLocked)
            {
                this.hand[slot].targetY = origin.Y;
            }
            this.hand[slot].isLocked = false;
        }

        /// <summary>
        /// Steps animations for hand, discard and taken tiles while playing or restoring, then
        /// checks the turn timer; otherwise runs the idle update.
        /// </summary>
        public override void Update2()
        {
            base.Update2();
            if (LobbyScreen.IsPlaying || LobbyScreen.IsPaused3)
            {
                if (LobbyScreen.IsPlaying && (!this.isDragging && (this.hand != null)))
                {
                    int index = this.hand.Length - 1;
                    while (index >= 0)
                    {
                        // DrawHand paints a blank in place of a tile while isSelected is set; once
                        // Step returns -1 the real tile is shown.
                        if ((this.hand[index] != null) && (this.hand[index].Step() == -1))
                        {
                            this.hand[index].isSelected = false;
                        }
                        index--;
                    }
                }
                int index2 = 0;
                while (index2 < 4)
                {
                    if (this.discardPiles[index2] != null)
                    {
                        for (int i = 0; i < this.discardPiles[index2].Length; i++)
                        {
                            if (this.discardPiles[index2][i] != null)
                            {
                                this.discardPiles[index2][i].Step();
                            }
                        }
                    }
                    index2++;
                }
                for (int j = 0; j < this.eatenTiles.Length; j++)
                {
                    for (int k = 0; k < this.eatenTiles[j].Length; k++)
                    {
                        if (this.eatenTiles[j][k] != null)
                        {
                            this.eatenTiles[j][k].Step();
                        }
                    }
                }
                // UpdateTimers runs every frame while playing, so a timeout acts on the first
                // frame the remaining time goes below zero.
                this.UpdateTimers();
            }
            else
            {
                this.UpdateIdle();
            }
        }

        /// <summary>
        /// Sets target positions for all ten hand slots, spacing the occupied ones to fit the
        /// screen. It does nothing while LobbyScreen.IsPaused3 is set, which RestoreRound sets.
        /// </summary>
        private void ArrangeHand(bool snap)
        {
            if (!LobbyScreen.IsPaused3)
            {
                // The first free slot equals the tile count when the tiles are packed to the left;
                // -1 means all ten are full.
                int num = this.FindFirstFree();
                if (num == -1)
                {
                    num = 10;
                }
                if ((LobbyScreen.IsPlaying || LobbyScreen.IsPaused3) && (num != 0))
                {
                    // Example: ScreenWidth 240, SlotWidth 30 and 10 tiles give (240 - 15) / 10 =
                    // 22, capped to 20 (two thirds of 30).
                    tileSpacingX = (GameScreen.ScreenWidth - (LobbyScreen.SlotWidth / 2)) / num;
                    if (tileSpacingX > ((LobbyScreen.SlotWidth / 3) * 2))
                    {
                        tileSpacingX = (LobbyScreen.SlotWidth / 3) * 2;
                    }
                }
                // The vertical step follows the horizontal one but never exceeds a quarter slot
                // width; with SlotWidth 30 that cap is 7.
                tileSpacingY = tileSpacingX;
                if (tileSpacingY > (LobbyScreen.SlotWidth / 4))
                {
                    tileSpacingY = LobbyScreen.SlotWidth / 4;
                }
                if (!snap)
                {
                    // Centres the row: the row spans spacing × count plus the rest of one slot.
                    // With the numbers above: (240 - 210) >> 1 + 15 = 30. It is never below half a
                    // slot width.
                    this.handStartX = ((GameScreen.ScreenWidth - ((tileSpacingX * num) + (LobbyScreen.SlotWidth - tileSpacingX))) >> 1) + (LobbyScreen.SlotWidth / 2);
                    if (this.handStartX < (LobbyScreen.SlotWidth / 2))
                    {
                        this.handStartX = LobbyScreen.SlotWidth / 2;
                    }
                }
                // Empty slots get targets too, so a tile put into one later already has a place.
                for (int i = 0; i < 10; i++)
                {
                    int num3 = 0;
                    if (this.hand[i].isLocked)
                    {
                        num3 = 15;
                    }
                    this.hand[i].SetTarget(this.handStartX + (i * tileSpacingX), origin.Y - num3);
                    // Each pass overwrites handTopY, so the last slot's target decides it.
                    this.handTopY = this.hand[i].targetY - (LobbyScreen.SlotHeight / 2) - 20;
                    // snap also copies the targets into the positions, so tiles jump into place
                    // instead of sliding.
                    if (snap)
                    {
                        this.hand[i].posX = this.hand[i].targetX;
                        this.hand[i].posY = this.hand[i].targetY;
                    }
                }
            }
        }

        /// <summary>
        /// Elapsed seconds go into TimerDeadline, and RetryCount is the limit. Example: limit 20,
        /// started at 1000 s, now 1025 s gives 25 elapsed, so 20 - 25 &lt; 0 and the automatic
        /// action for the current soft keys runs.
        /// </summary>
        public void UpdateTimers()
        {
            LobbyScreen.TimerDeadline = (int)((Environment.TickCount / 1000) - LobbyScreen.CurrentTicks);
            if ((LobbyScreen.RetryCount - LobbyScreen.TimerDeadline) < 0L)
            {
                if ((this.ItemDown == this.eatCommand) && (this.ItemLeft == this.drawCommand))
                {
                    // Timed out while eat/draw was offered: draw, and clear the keys so the draw
                    // is not asked for again next frame.
                    this.RequestDraw();
                    this.ClearTool();
                }
                else if (this.ItemDown == LobbyScreen.WatchButton)
                {
                    // Timed out in the discard stage. Slot 0 is the default even if grouped; a
                    // later loose (kind 0) tile replaces it only if its code is higher. Example:
                    // codes 3, 9, 7 with slot 1 grouped gives slot 2 (7 > 3).
                    int index = 0;
                    for (int i = 1; i < 10; i++)
                    {
                        if ((this.hand[i].kind == 0) && (this.hand[i].code > this.hand[index].code))
                        {
                            index = i;
                        }
                    }
                    // The held tile goes back into the hand first, so the chosen slot index and
                    // the hand sent out match what is drawn.
                    this.ReturnHeldTile();
                    PacketSender2.GetInstance().SendSingleByteCommand(this.hand[index].code);
                }
                else if (this.ItemDown == this.showCommand)
                {
                    this.ReturnHeldTile();
                    this.showCommand.Callback.Execute();
                }
            }
        }

        /// <summary>
        /// Places the held tile at slot ScrollAmount and decides its group. It can refuse and
        /// return the tile, keep it in its group next to a neighbour, join it to a taken set, or
        /// leave it loose. Joining or leaving a taken set is sent out, and OnGroupChangeResult
        /// completes it.
        /// </summary>
        private void DropHeldTile()
        {
            // Finds whether the held tile belongs to a set the local player took; eatenCode is
            // that set's taken discard code, or -1.
            int eatenCode = -1;
            for (int i = 0; i < 3; i++)
            {
                if (this.heldTile.kind == this.eatenInHand[i].kind)
                {
                    eatenCode = this.eatenInHand[i].code;
                }
            }
            // The held tile is put into the hand so ReleaseFromGroup can check it there. Both
            // references point to the same object, so a kind change there also changes heldTile.
            this.hand[this.ScrollAmount] = this.heldTile;
            if (eatenCode != -1)
            {
                // A tile of a taken set may leave only if the rest still forms a valid set;
                // otherwise the move is undone.
                if (!this.ReleaseFromGroup(this.ScrollAmount))
                {
                    this.heldTile = this.hand[this.ScrollAmount];
                    this.ClearSlot(this.ScrollAmount);
                    this.ReturnHeldTile();
                    return;
                }
                this.ClearSlot(this.ScrollAmount);
            }
            if (this.heldTile.kind != 0)
            {
                // If a neighbour of the drop slot has the same kind, the tile stays in its group
                // and no request is sent.
                if (((this.ScrollAmount > 0) && (this.hand[this.ScrollAmount - 1].kind == this.heldTile.kind)) || ((this.ScrollAmount < 9) && (this.hand[this.ScrollAmount + 1].kind == this.heldTile.kind)))
                {
                    this.hand[this.ScrollAmount] = this.heldTile;
                    this.heldTile = new Tile((sbyte)-1, true);
                    return;
                }
            }
            // Reached when the tile is not part of a taken set, or ReleaseFromGroup set its kind
            // to 0.
            if ((eatenCode == -1) || (this.heldTile.kind == 0))
            {
                int num3;
                if (this.ScrollAmount < 9)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        // The tile to the right of the drop slot belongs to taken set j, so a join
                        // is tried.
                        if ((this.eatenInHand[j].kind != 0) && (this.hand[this.ScrollAmount + 1].kind == this.eatenInHand[j].kind))
                        {
                            // Builds that set's codes with the held code put in the first
                            // non-member slot, then checks that set plus tile forms a run or set.
                            int[] numArray = new int[10];
                            int num5 = 0;
                            for (int m = 0; m < 10; m++)
                            {
                                if (this.hand[m].kind == this.eatenInHand[j].kind)
                                {
                                    numArray[m] = this.hand[m].code;
                                }
                                else
                                {
                                    numArray[m] = -1;
                                    if (num5 == 0)
                                    {
                                        num5 = 1;
                                        numArray[m] = this.heldTile.code;
                                    }
                                }
                            }
                            numArray = this.SortCodes(numArray);
                            if (this.IsSet(numArray) || this.IsRun(numArray))
                            {
                                // Keeps the tile's old kind so a refused change can restore it,
                                // then gives the tile the set's kind.
                                this.pendingGroup = this.heldTile.kind;
                                this.heldTile.kind = this.eatenInHand[j].kind;
                                this.hand[this.ScrollAmount] = this.heldTile;
                                // Sent only when the tile actually moved; dropping it back on its
                                // own slot sends nothing.
                                if (this.heldFromIndex != this.ScrollAmount)
                                {
                                    this.SendGroupChange(this.eatenInHand[j], this.eatenInHand[j].code);
                                }
                                return;
                            }
                            this.ReturnHeldTile();
                            return;
                        }
                    }
                }
                // Loose tiles may not be dropped into or past the first slot of the taken sets (or
                // the first empty slot); such a drop is undone.
                num3 = this.FindFreeSlot();
                if ((this.ScrollAmount >= num3) && (num3 != -1))
                {
                    this.ReturnHeldTile();
                    return;
                }
                this.hand[this.ScrollAmount] = this.heldTile;
                this.heldTile = new Tile((sbyte)-1, true);
                if (this.heldFromIndex != this.ScrollAmount)
                {
                    // The tile lands loose, and groups are rebuilt because the order changed.
                    this.hand[this.ScrollAmount].kind = 0;
                    this.ClearGroups();
                    this.RegroupHand();
                }
                return;
            }
            // The tile of a taken set still has its kind after release and has been moved out; the
            // leave is sent and OnGroupChangeResult places it.
            if (eatenCode != -1)
            {
                this.pendingGroup = -1;
                if (this.heldFromIndex != this.ScrollAmount)
                {
                    this.SendGroupChange(this.heldTile, eatenCode);
                }
            }
        }

        /// <summary>
        /// First slot that is empty or belongs to a taken set: the right end of the area where
        /// loose tiles may go. -1 when neither occurs.
        /// </summary>
        private int FindFreeSlot()
        {
            for (int i = 0; i < 10; i++)
            {
                if (this.hand[i].code == -1)
                {
                    return i;
                }
                if (this.IsEatenGroup(this.hand[i].kind))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sends the codes of groupTile's group together with eatenCode and sets awaitingClaim
        /// until the reply. A six-tile group is split into two sorted triples: the triple holding
        /// eatenCode is sent and moved to the end of the hand, and the other triple becomes loose.
        /// </summary>
        private void SendGroupChange(Tile groupTile, int eatenCode)
        {
            this.CancelDrag();
            this.awaitingClaim = true;
            int[] numArray = new int[5];
            for (int i = 0; i < 5; i++)
            {
                numArray[i] = -1;
            }
            int[] numArray2 = new int[6];
            for (int j = 0; j < 6; j++)
            {
                numArray2[j] = -1;
            }
            int index = 0;
            for (int k = 0; k < 10; k++)
            {
                if (this.hand[k].kind == groupTile.kind)
                {
                    numArray2[index] = this.hand[k].code;
                    index++;
                }
            }
            // Six members found (the sixth entry is filled), so the group is split.
            if (numArray2[5] != -1)
            {
                this.SortCodes(numArray2);
                int num5 = 0;
                for (int m = 0; m < numArray2.Length; m++)
                {
                    if (numArray2[m] == eatenCode)
                    {
                        num5 = m;
                    }
                }
                int num7 = 0;
                // eatenCode is among the three lowest codes, so those three are kept and moved;
                // the upper three lose their kind.
                if (num5 < 3)
                {
                    for (int n = 0; n < numArray2.Length; n++)
                    {
                        if (n > 2)
                        {
                            for (int num9 = 0; num9 < 10; num9++)
                            {
                                if (numArray2[n] == this.hand[num9].code)
                                {
                                    this.hand[num9].kind = 0;
                                }
                            }
                        }
                        else
                        {
                            numArray[num7] = numArray2[n];
                            num7++;
                            for (int num11 = 0; num11 < 10; num11++)
                            {
                                if (numArray2[n] == this.hand[num11].code)
                                {
                                    Tile tile = this.hand[num11];
                                    // Each kept tile is taken out and appended at the first free
                                    // slot, so the kept triple ends up together at the end.
                                    this.ShiftTilesLeft(num11);
                                    this.hand[this.FindFirstFree()] = tile;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // eatenCode is among the upper three, so the lower three become loose and the
                    // upper three are kept and moved.
                    for (int num12 = 0; num12 < numArray2.Length; num12++)
                    {
                        if (num12 < 3)
                        {
                            for (int num13 = 0; num13 < 10; num13++)
                            {
                                if (numArray2[num12] == this.hand[num13].code)
                                {
                                    this.hand[num13].kind = 0;
                                }
                            }
                        }
                        else
                        {
                            numArray[num7] = numArray2[num12];
                            num7++;
                            for (int num15 = 0; num15 < 10; num15++)
                            {
                                if (numArray2[num12] == this.hand[num15].code)
                                {
                                    Tile tile2 = this.hand[num15];
                                    this.ShiftTilesLeft(num15);
                                    this.hand[this.FindFirstFree()] = tile2;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Five or fewer members: all of their codes are sent unchanged.
                int num17 = 0;
                for (int num18 = 0; num18 < 10; num18++)
                {
                    if (this.hand[num18].kind == groupTile.kind)
                    {
                        numArray[num17] = this.hand[num18].code;
                        num17++;
                    }
                }
            }
            this.SortCodes(numArray);
            PacketSender2.GetInstance().SendListWithCount(numArray, eatenCode);
        }

        /// <summary>
        /// Completes a group change started by DropHeldTile. Result 0 is accepted. For -1 the held
        /// tile is placed loose at ScrollAmount. For a non-negative pendingGroup the tile already
        /// placed at ScrollAmount is marked loose if it moved. Otherwise the drop is undone and,
        /// for a join, the tile's old kind is put back. It always ends with no pending change and a
        /// re-spaced hand.
        /// </summary>
        public void OnGroupChangeResult(sbyte result)
        {
            this.CancelDrag();
            this.awaitingClaim = false;
            if (result == 0)
            {
                if (this.pendingGroup == -1)
                {
                    // The tile leaving its taken set was only held until now; it enters the hand
                    // here as a loose tile.
                    this.hand[this.ScrollAmount] = this.heldTile;
                    this.hand[this.ScrollAmount].kind = 0;
                    this.heldTile = new Tile((sbyte)-1, true);
                    if (this.heldFromIndex != this.ScrollAmount)
                    {
                        this.ClearGroups();
                        this.RegroupHand();
                    }
                    this.heldFromIndex = -1;
                }
                else if (this.pendingGroup >= 0)
                {
                    this.heldTile = new Tile((sbyte)-1, true);
                    if (this.heldFromIndex != this.ScrollAmount)
                    {
                        this.hand[this.ScrollAmount].kind = 0;
                        this.ClearGroups();
                        this.RegroupHand();
                    }
                }
            }
            else if (this.pendingGroup == -1)
            {
                this.ClearSlot(this.ScrollAmount);
                this.ReturnHeldTile();
            }
            else if (this.pendingGroup >= 0)
            {
                this.ClearSlot(this.ScrollAmount);
                this.ReturnHeldTile();
                // ReturnHeldTile has just put the tile back at heldFromIndex; its previous kind
                // saved in pendingGroup is restored.
                this.hand[this.heldFromIndex].kind = (sbyte)this.pendingGroup;
            }
            this.pendingGroup = -2;
            this.ArrangeHand(false);
        }

        /// <summary>
        /// Opens slot slot by moving slots slot..8 up one; whatever was in slot 9 is overwritten.
        /// Example slot 3: slot 9 gets slot 8's tile, and so on down to slot 4, and slot 3 becomes
        /// empty.
        /// </summary>
        private void ShiftTilesRight(int slot)
        {
            for (int i = 9; i > slot; i--)
            {
                this.hand[i] = this.hand[i - 1];
            }
            this.ClearSlot(slot);
        }

        /// <summary>
        /// Removes slot slot by moving slots slot+1..9 down one and emptying slot 9. The tile now
        /// at slot is lowered and unraised.
        /// </summary>
        public void ShiftTilesLeft(int slot)
        {
            for (int i = slot; i < 9; i++)
            {
                this.hand[i] = this.hand[i + 1];
            }
            this.ClearSlot(9);
            this.LowerTile(slot);
        }

        /// <summary>
        /// Table content is painted before the base screen, so base overlays appear on top.
        /// </summary>
        public override void Draw(GuiPainter painter)
        {
            this.DrawContent(painter);
            base.Draw(painter);
        }

        /// <summary>
        /// Paints the shared lobby content, the timer, and, while a round runs, scores, table tiles
        /// and a turn marker at the turn holder's seat anchor, with per-position offsets and
        /// bobbing.
        /// </summary>
        public override void DrawContent(GuiPainter painter)
        {
            base.DrawContent(painter);
            base.DrawPlayers(painter);
            this.DrawTimer(painter);
            if (LobbyScreen.IsPlaying)
            {
                this.DrawPlayers(painter);
                this.DrawTable(painter);
                this.DrawFlyingTile(painter);
                if (!this.roundOver)
                {
                    // The marker follows turnHolder's seat, mapped to its on-screen position
                    // through SlotOrder.
                    int seat = LobbyScreen.SeatOf(this.turnHolder);
                    switch (LobbyScreen.SlotOrder[seat])
                    {
                        case 0:
                            painter.DrawTextureFlippedInt(LobbyScreen.EmptySlotSprite, seatAnchors[0].X, (seatAnchors[0].Y + 6) - Controller.BobOffset, LobbyScreen.EmptySlotSprite.GetWidth() / 3, LobbyScreen.EmptySlotSprite.GetHeight() / 3, 3);
                            break;

                        case 1:
                            painter.DrawTextureFlippedInt(LobbyScreen.EmptySlotSprite, seatAnchors[1].X, seatAnchors[1].Y + Controller.BobOffset, LobbyScreen.EmptySlotSprite.GetWidth() / 3, LobbyScreen.EmptySlotSprite.GetHeight() / 3, 0);
                            break;

                        case 2:
                            painter.DrawTextureFlippedInt(LobbyScreen.EmptySlotSprite, seatAnchors[2].X, seatAnchors[2].Y - 6, LobbyScreen.EmptySlotSprite.GetWidth() / 3, LobbyScreen.EmptySlotSprite.GetHeight() / 3, 3);
                            break;

                        case 3:
                            painter.DrawTextureFlippedInt(LobbyScreen.EmptySlotSprite, seatAnchors[3].X - 12, (seatAnchors[3].Y + 12) + Controller.BobOffset, LobbyScreen.EmptySlotSprite.GetWidth() / 3, LobbyScreen.EmptySlotSprite.GetHeight() / 3, 3);
                            break;
                    }
                }
            }
            this.DrawSlotLabels(painter);
        }

        /// <summary>
        /// Paints each seated player's score label at its seat anchor. Below 160 px width only the
        /// current player's label is drawn. The current player's label blinks: it is hidden on
        /// frames where FrameCounter % 20 is 0 to 5, unless the round is over.
        /// </summary>
        public new void DrawPlayers(GuiPainter painter)
        {
            for (int i = 0; i < 4; i++)
            {
                Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
                if (actor.Team != -1)
                {
                    if ((GameScreen.ScreenWidth >= 160) || (actor.Team == this.ScrollOffset))
                    {
                        int index = LobbyScreen.SeatOf(this.ScrollOffset);
                        if ((i != index) || ((((GameScreen.FrameCounter % 20) > 5) && (i == index)) || this.roundOver))
                        {
                            Fonts.FontRenderer.DrawText(painter, actor.GetTotalScore() + StringResources.GetString78() + StringTable.GetDefaultName(), (float)seatAnchors[LobbyScreen.SlotOrder[i]].X, (float)seatAnchors[LobbyScreen.SlotOrder[i]].Y, seatAnchors[LobbyScreen.SlotOrder[i]].Z);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the remaining seconds while above zero, centred between the position 0 and
        /// position 2 discard anchors. Example: anchors at y 40 and 200 put it at 120 minus half a
        /// line.
        /// </summary>
        private void DrawTimer(GuiPainter painter)
        {
            if (LobbyScreen.IsPlaying && !LobbyScreen.IsReplay)
            {
                long num = LobbyScreen.RetryCount - LobbyScreen.TimerDeadline;
                if ((num > 0L) && ((seatAnchors != null) && (seatAnchors[0] != null)))
                {
                    Fonts.TimerFont.DrawText(painter, num + "", (float)GameScreen.CenterX, (float)((discardAnchors[0].Y + ((discardAnchors[2].Y - discardAnchors[0].Y) / 2)) - (Fonts.TimerFont.GetLineHeight() / 2)), 2);
                }
            }
        }

        /// <summary>
        /// Uses the highlighted drawing above 176 px width and the plain state drawing on narrower
        /// screens, as DrawHeldTile does.
        /// </summary>
        private void DrawFlyingTile(GuiPainter painter)
        {
            if (this.isFlying)
            {
                if (GameScreen.ScreenWidth > 0xb0)
                {
                    this.flyingTile.DrawHighlight(painter);
                }
                else
                {
                    this.flyingTile.DrawWithState(painter, false);
                }
            }
        }

        /// <summary>
        /// Paint order sets the stacking: position 1 taken tiles and melds, all discards, final
        /// hands, position 0 taken tiles and melds, position 3 taken tiles and melds, position 2
        /// melds, and the hand last so it is always on top.
        /// </summary>
        private void DrawTable(GuiPainter painter)
        {
            this.scratchTile = new Tile((sbyte)-1, true);
            int num = tileSpacingY;
            // Final hands on wide screens (over 200 px) use at least a 20 px step when
            // tileSpacingY has shrunk to 12 or less.
            if ((num <= 12) && (GameScreen.ScreenWidth > 200))
            {
                num = 20;
            }
            for (int i = 0; i < 4; i++)
            {
                Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
                if ((actor != null) && (actor.Team != -1))
                {
                    if (LobbyScreen.SlotOrder[i] == 1)
                    {
                        for (int index = 0; index < 3; index++)
                        {
                            if (this.eatenTiles[i][index] == null)
                            {
                                break;
                            }
                            Tile tile = this.eatenTiles[i][index];
                            // Taken tiles are given kind 1 so DrawGroupMarker paints them with the
                            // first group colour.
                            tile.kind = 1;
                            tile.DrawHighlight(painter);
                            this.DrawGroupMarker(1, tile.posX, tile.posY, LobbyScreen.SlotOrder[i], painter);
                        }
                    }
                }
            }
            for (int k = 0; k < 4; k++)
            {
                if (LobbyScreen.SlotOrder[k] == 1)
                {
                    int num7 = 0;
                    int num8 = 0;
                    int num9 = this.tileWidth / 2;
                    // Counts the row length up to the end marker, keeping single -1 gaps. Example:
                    // 4,5,6,-1,9,13,17,-1,-1 counts 8 at the second separator, then the double -1
                    // drops it to 7: two triples plus one gap.
                    for (int m = 0; m < 12; m++)
                    {
                        if (this.meldCodes[k][0] == -1)
                        {
                            break;
                        }
                        if (this.meldCodes[k][m] == -1)
                        {
                            if (num8 == 1)
                            {
                                num7--;
                                break;
                            }
                            num8 = 1;
                        }
                        else
                        {
                            num8 = 0;
                        }
                        num7++;
                    }
                    if (num7 > 0)
                    {
                        // Spreads the row over half the screen height, clamped to 17..35 with
                        // tileWidth 35. Example: CenterY 160 and 7 entries give 22.
                        num9 = GameScreen.CenterY / num7;
                        if (num9 > this.tileWidth)
                        {
                            num9 = this.tileWidth;
                        }
                        else if (num9 < (this.tileWidth / 2))
                        {
                            num9 = this.tileWidth / 2;
                        }
                    }
                    for (int num11 = 0; num11 < 12; num11++)
                    {
                        if (this.meldCodes[k][0] == -1)
                        {
                            break;
                        }
                        if (this.meldCodes[k][num11] != -1)
                        {
                            this.scratchTile = new Tile((sbyte)this.meldCodes[k][num11], true);
                            this.scratchTile.posX = meldAnchors[LobbyScreen.SlotOrder[k]].X;
                            // Centres the row on the anchor. With 7 entries, step 22 and anchor y
                            // 150, the first tile is at 150 - 66 = 84, and -1 slots leave empty
                            // gaps.
                            this.scratchTile.posY = (meldAnchors[LobbyScreen.SlotOrder[k]].Y - (((num7 - 1) * num9) / 2)) + (num11 * num9);
                            this.scratchTile.DrawHighlight(painter);
                        }
                    }
                }
            }
            this.DrawDiscards(painter);
            for (int n = 0; n < 4; n++)
            {
                Actor actor2 = (Actor)LobbyScreen.Slots2.GetAt(n);
                if ((actor2 != null) && (actor2.Team != -1))
                {
                    int num13 = 0;
                    for (int num14 = 0; num14 < 11; num14++)
                    {
                        if (this.finalHands[n][num14] == -1)
                        {
                            break;
                        }
                        num13++;
                    }
                    // Side positions 1 and 3 show final hands vertically, centred on the discard
                    // anchor.
                    if ((LobbyScreen.SlotOrder[n] == 1) || (LobbyScreen.SlotOrder[n] == 3))
                    {
                        for (int num15 = 0; num15 < 11; num15++)
                        {
                            if (this.finalHands[n][num15] == -1)
                            {
                                break;
                            }
                            this.scratchTile = new Tile((sbyte)this.finalHands[n][num15], true);
                            this.scratchTile.posX = discardAnchors[LobbyScreen.SlotOrder[n]].X;
                            this.scratchTile.posY = (discardAnchors[LobbyScreen.SlotOrder[n]].Y - (((num13 - 1) * num) / 2)) + (num15 * num);
                            this.scratchTile.DrawHighlight(painter);
                        }
                    }
                    if (LobbyScreen.SlotOrder[n] == 0)
                    {
                        for (int num16 = 0; num16 < 11; num16++)
                        {
                            if (this.finalHands[n][num16] == -1)
                            {
                                break;
                            }
                            this.scratchTile = new Tile((sbyte)this.finalHands[n][num16], true);
                            // Position 0 lays its final hand right to left, so slot 0 is at the
                            // right end.
                            this.scratchTile.posX = (discardAnchors[LobbyScreen.SlotOrder[n]].X + (((num13 - 1) * tileSpacingY) / 2)) - (num16 * tileSpacingY);
                            this.scratchTile.posY = discardAnchors[LobbyScreen.SlotOrder[n]].Y;
                            this.scratchTile.DrawHighlight(painter);
                        }
                    }
                }
            }
            for (int num17 = 0; num17 < 4; num17++)
            {
                Actor actor3 = (Actor)LobbyScreen.Slots2.GetAt(num17);
                if ((actor3 != null) && (actor3.Team != -1))
                {
                    if (LobbyScreen.SlotOrder[num17] == 0)
                    {
                        for (int num20 = 0; num20 < 3; num20++)
                        {
                            if (this.eatenTiles[num17][num20] == null)
                            {
                                break;
                            }
                            Tile tile2 = this.eatenTiles[num17][num20];
                            tile2.kind = 1;
                            tile2.DrawHighlight(painter);
                            this.DrawGroupMarker(1, tile2.posX, tile2.posY, 0, painter);
                        }
                    }
                }
            }
            // Positions 0 and 2 spread their melds over half the screen width instead of half its
            // height.
            for (int num21 = 0; num21 < 4; num21++)
            {
                int num22 = 0;
                int num23 = 0;
                int num24 = this.tileWidth / 2;
                for (int num25 = 0; num25 < 12; num25++)
                {
                    if (this.meldCodes[num21][0] == -1)
                    {
                        break;
                    }
                    if (this.meldCodes[num21][num25] == -1)
                    {
                        if (num23 == 1)
                        {
                            num22--;
                            break;
                        }
                        num23 = 1;
                    }
                    else
                    {
                        num23 = 0;
                    }
                    num22++;
                }
                if (num22 > 0)
                {
                    num24 = GameScreen.CenterX / num22;
                    if (num24 > this.tileWidth)
                    {
                        num24 = this.tileWidth;
                    }
                    else if (num24 < (this.tileWidth / 2))
                    {
                        num24 = this.tileWidth / 2;
                    }
                }
                if (LobbyScreen.SlotOrder[num21] == 0)
                {
                    if (this.meldCodes[num21][0] == -1)
                    {
                        break;
                    }
                    for (int num26 = 0; num26 < 12; num26++)
                    {
                        if (this.meldCodes[num21][num26] != -1)
                        {
                            this.scratchTile = new Tile((sbyte)this.meldCodes[num21][num26], true);
                            // Position 0 melds run right to left, centred on the anchor.
                            this.scratchTile.posX = (meldAnchors[LobbyScreen.SlotOrder[num21]].X + (((num22 - 1) * num24) / 2)) - (num26 * num24);
                            this.scratchTile.posY = meldAnchors[LobbyScreen.SlotOrder[num21]].Y;
                            this.scratchTile.DrawHighlight(painter);
                        }
                    }
                }
            }
            for (int num27 = 0; num27 < 4; num27++)
            {
                Actor actor4 = (Actor)LobbyScreen.Slots2.GetAt(num27);
                if (((actor4 != null) && (actor4.Team != -1)) && (LobbyScreen.SlotOrder[num27] == 3))
                {
                    for (int num30 = 0; num30 < 3; num30++)
                    {
                        if (this.eatenTiles[num27][num30] == null)
                        {
                            break;
                        }
                        Tile tile3 = this.eatenTiles[num27][num30];
                        tile3.kind = 1;
                        tile3.DrawHighlight(painter);
                        this.DrawGroupMarker(1, tile3.posX, tile3.posY, LobbyScreen.SlotOrder[num27], painter);
                    }
                }
            }
            for (int num31 = 0; num31 < 4; num31++)
            {
                Actor actor5 = (Actor)LobbyScreen.Slots2.GetAt(num31);
                if (((actor5 != null) && (actor5.Team != -1)) && (LobbyScreen.SlotOrder[num31] == 3))
                {
                    int num32 = 0;
                    int num33 = 0;
                    int num34 = this.tileWidth / 2;
                    for (int num35 = 0; num35 < 12; num35++)
                    {
                        if (this.meldCodes[num31][0] == -1)
                        {
                            break;
                        }
                        if (this.meldCodes[num31][num35] == -1)
                        {
                            if (num33 == 1)
                            {
                                num32--;
                                break;
                            }
                            num33 = 1;
                        }
                        else
                        {
                            num33 = 0;
                        }
                        num32++;
                    }
                    if (num32 > 0)
                    {
                        num34 = GameScreen.CenterY / num32;
                        if (num34 > this.tileWidth)
                        {
                            num34 = this.tileWidth;
                        }
                        else if (num34 < (this.tileWidth / 2))
                        {
                            num34 = this.tileWidth / 2;
                        }
                    }
                    for (int num36 = 0; num36 < 12; num36++)
                    {
                        if (this.meldCodes[num31][0] == -1)
                        {
                            break;
                        }
                        if (this.meldCodes[num31][num36] != -1)
                        {
                            this.scratchTile = new Tile((sbyte)this.meldCodes[num31][num36], true);
                            this.scratchTile.posY = (meldAnchors[LobbyScreen.SlotOrder[num31]].Y - (((num32 - 1) * num34) / 2)) + (num36 * num34);
                            this.scratchTile.posX = meldAnchors[LobbyScreen.SlotOrder[num31]].X;
                            this.scratchTile.DrawHighlight(painter);
                        }
                    }
                }
            }
            for (int num37 = 0; num37 < 4; num37++)
            {
                if (LobbyScreen.SlotOrder[num37] == 2)
                {
                    int num38 = 0;
                    int num39 = 0;
                    int num40 = this.tileWidth / 2;
                    for (int num41 = 0; num41 < 12; num41++)
                    {
                        if (this.meldCodes[num37][0] == -1)
                        {
                            break;
                        }
                        if (this.meldCodes[num37][num41] == -1)
                        {
                            if (num39 == 1)
                            {
                                num38--;
                                break;
                            }
                            num39 = 1;
                        }
                        else
                        {
                            num39 = 0;
                        }
                        num38++;
                    }
                    if (num38 > 0)
                    {
                        num40 = GameScreen.CenterX / num38;
                        if (num40 > this.tileWidth)
                        {
                            num40 = this.tileWidth;
                        }
                        else if (num40 < (this.tileWidth / 2))
                        {
                            num40 = this.tileWidth / 2;
                        }
                    }
                    for (int num42 = 0; num42 < 12; num42++)
                    {
                        if (this.meldCodes[num37][0] == -1)
                        {
                            break;
                        }
                        if (this.meldCodes[num37][num42] != -1)
                        {
                            this.scratchTile = new Tile((sbyte)this.meldCodes[num37][num42], true);
                            if (LobbyScreen.SlotOrder[num37] == 2)
                            {
                                // Position 2 melds run left to right, centred on the anchor.
                                this.scratchTile.posX = meldAnchors[LobbyScreen.SlotOrder[num37]].X - (((num38 - 1) * num40) / 2) + (num42 * num40);
                                this.scratchTile.posY = meldAnchors[LobbyScreen.SlotOrder[num37]].Y;
                            }
                            this.scratchTile.DrawHighlight(painter);
                        }
                    }
                }
            }
            if (this.hand != null)
            {
                this.DrawHand(painter);
            }
        }

        /// <summary>
        /// Paints each seated player's discards in slot order up to the first empty slot; nothing
        /// is shown once the round is over.
        /// </summary>
        private void DrawDiscards(GuiPainter painter)
        {
            if (!this.roundOver)
            {
                for (int i = 0; i < 4; i++)
                {
                    Actor actor = (Actor)LobbyScreen.Slots2.GetAt(i);
                    if ((actor != null) && (actor.Team != -1))
                    {
                        if ((LobbyScreen.SlotOrder[i] == 0) || (LobbyScreen.SlotOrder[i] == 2))
                        {
                            for (int k = 0; k < 4; k++)
                            {
                                if ((this.discardPiles[i] == null) || (this.discardPiles[i][k] == null))
                                {
                                    break;
                                }
                                if (LobbyScreen.SlotOrder[i] == 2)
                                {
                                    this.discardPiles[i][k].DrawHighlight(painter);
                                }
                                else
                                {
                                    this.discardPiles[i][k].DrawHighlight(painter);
                                }
                            }
                        }
                        else
                        {
                            for (int m = 0; m < 4; m++)
                            {
                                if (this.discardPiles[i][m] == null)
                                {
                                    break;
                                }
                                this.discardPiles[i][m].DrawHighlight(painter);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints the hand left to right so each tile overlaps the one before it, with the held
        /// tile inserted after slot ScrollAmount.
        /// </summary>
        private void DrawHand(GuiPainter painter)
        {
            for (int i = 0; i < 10; i++)
            {
                if ((this.hand[i] != null) && (this.hand[i].code != -1))
                {
                    // While a tile is still marked isSelected, a blank at its position is painted
                    // instead of its face.
                    this.drawTile = new Tile((sbyte)-1, true);
                    this.drawTile.posX = this.hand[i].posX;
                    this.drawTile.posY = this.hand[i].posY;
                    if (!this.hand[i].isSelected)
                    {
                        this.drawTile = this.hand[i];
                    }
                    // A tile followed by another is partly covered. DrawFace is used when the step
                    // is over 14 px or the next tile is still moving; otherwise Draw is used. The
                    // last tile and the held slot get the highlighted drawing.
                    if ((i < 9) && ((this.hand[i + 1].code != -1) && (i != this.ScrollAmount)))
                    {
                        if ((tileSpacingX > 14) || (this.hand[i + 1].posX != this.hand[i + 1].targetX))
                        {
                            this.drawTile.DrawFace(painter);
                        }
                        else
                        {
                            this.drawTile.Draw(painter);
                        }
                        if (this.hand[i].kind != 0)
                        {
                            this.DrawGroupMarker(this.hand[i].kind, this.hand[i].posX, this.hand[i].posY, 2, painter);
                        }
                    }
                    else
                    {
                        this.drawTile.DrawHighlight(painter);
                        if (this.hand[i].kind != 0)
                        {
                            this.DrawGroupMarker(this.hand[i].kind, this.hand[i].posX, this.hand[i].posY, 2, painter);
                        }
                    }
                }
                // Painting the held tile here puts it above slot ScrollAmount and below the tiles
                // to its right.
                if (i == this.ScrollAmount)
                {
                    this.DrawHeldTile(painter);
                }
            }
        }

        /// <summary>
        /// Draws a 7×2 px bar near the bottom-left of a tile (22 px below its top) in the colour
        /// for its group; kind 0 gets colour 0.
        /// </summary>
        private void DrawGroupMarker(int group, int x, int y, int orientation, GuiPainter painter)
        {
            int num = 0;
            switch (group)
            {
                case 1:
                case 4:
                    num = this.groupColor1;
                    break;

                case 2:
                case 5:
                    num = this.groupColor2;
                    break;

                case 3:
                case 6:
                    num = this.groupColor3;
                    break;
            }
            painter.SetColor(num);
            painter.DrawSolidRect((float)((x - (LobbyScreen.SlotWidth / 2)) + 2), (float)((y - (LobbyScreen.SlotHeight / 2)) + 0x16), 7f, 2f);
        }

        /// <summary>
        /// Pins the held tile to its slot: 5 px above the baseline while the hold is active, 10 px
        /// below it otherwise.
        /// </summary>
        private void DrawHeldTile(GuiPainter painter)
        {
            if (this.heldTile.code != -1)
            {
                this.heldTile.posX = this.handStartX + (this.ScrollAmount * tileSpacingX);
                this.heldTile.posY = origin.Y + (this.isHolding ? -5 : 10);
                if (GameScreen.ScreenWidth > 0xb0)
                {
                    if (this.ScrollAmount < 9)
                    {
                        this.heldTile.DrawHighlight(painter);
                    }
                    else
                    {
                        this.heldTile.DrawHighlight(painter);
                    }
                }
                else
                {
                    this.heldTile.DrawWithState(painter, false);
                }
            }
        }

        /// <summary>
        /// Walks the hand in windows of three adjacent slots (starting at 0 to 7), giving each
        /// window that forms a run or set the next groupCounter kind and jumping past it. The scan
        /// stops at the first taken-set tile, or at any window holding an already grouped tile, so
        /// ClearGroups must run first. Example: codes 0,1,2,5,9,13 give 0/4 = 1/4 = 2/4 = 0, a set
        /// (kind 4), then ranks 1,2,3 with code % 4 = 1, a run (kind 5).
        /// </summary>
        private void GroupSets()
        {
            int index = -1;
            for (int i = 0; i < 8; i++)
            {
                if (this.IsEatenGroup(this.hand[i].kind))
                {
                    return;
                }
                int[] numArray = new int[6];
                for (int j = 0; j < 6; j++)
                {
                    numArray[j] = -1;
                }
                for (int k = 0; k < 3; k++)
                {
                    if (this.hand[i + k].kind != 0)
                    {
                        index = k + 1;
                        return;
                    }
                    // Empty slots put -1 into the window, so a window touching the empty end never
                    // qualifies.
                    numArray[k] = this.hand[i + k].code;
                }
                if (index != -1)
                {
                    i = index;
                    index = -1;
                }
                else if (this.IsRun(numArray) || this.IsSet(numArray))
                {
                    this.groupCounter++;
                    for (int m = 0; m < 3; m++)
                    {
                        this.hand[i + m].kind = (sbyte)this.groupCounter;
                    }
                    i += 2;
                }
            }
        }

        /// <summary>
        /// Joins a loose tile to the group on its left or right if adding it still forms a run or
        /// set. Each side is weighted by the sum of code / 4 + 1 over its members, so the
        /// higher-valued group wins. A tie goes left when valid. Example: tile 16 beside left
        /// 4,8,12 (weight 9) and right 17,18,19 (weight 15) joins the right group.
        /// </summary>
        private void AttachToNeighbourGroup(int slot)
        {
            if ((this.hand[slot].kind == 0) && (this.hand[slot].code != -1))
            {
                int num = 0;
                int num2 = 0;
                if (((slot > 0) && (this.hand[slot - 1].kind != 0)) && (this.hand[slot - 1].code != -1))
                {
                    int[] numArray = new int[10];
                    for (int i = 0; i < 10; i++)
                    {
                        if (this.hand[i].kind == this.hand[slot - 1].kind)
                        {
                            numArray[i] = this.hand[i].code;
                            num += (numArray[i] / 4) + 1;
                        }
                        else
                        {
                            numArray[i] = -1;
                        }
                    }
                    numArray = this.SortCodes(numArray);
                    // After sorting, entry 9 is free unless the group fills all ten, so the
                    // candidate code goes there and the array is sorted again.
                    numArray[9] = this.hand[slot].code;
                    numArray = this.SortCodes(numArray);
                    if (!this.IsRun(numArray) && !this.IsSet(numArray))
                    {
                        num = 0;
                    }
                }
                // The right side is only checked when it is a different group from the left one,
                // so a tile between two tiles of the same group is not weighed twice.
                if ((slot < 9) && ((slot == 0) || ((slot != 0) && (this.hand[slot + 1].kind != this.hand[slot - 1].kind))))
                {
                    if ((this.hand[slot + 1].kind != 0) && (this.hand[slot + 1].code != -1))
                    {
                        int[] numArray2 = new int[10];
                        for (int j = 0; j < 10; j++)
                        {
                            if (this.hand[j].kind == this.hand[slot + 1].kind)
                            {
                                numArray2[j] = this.hand[j].code;
                                num2 += (numArray2[j] / 4) + 1;
                            }
                            else
                            {
                                numArray2[j] = -1;
                            }
                        }
                        numArray2 = this.SortCodes(numArray2);
                        numArray2[9] = this.hand[slot].code;
                        numArray2 = this.SortCodes(numArray2);
                        if (!this.IsRun(numArray2) && !this.IsSet(numArray2))
                        {
                            num2 = 0;
                        }
                    }
                }
                if (num < num2)
                {
                    this.hand[slot].kind = this.hand[slot + 1].kind;
                }
                else if (num > 0)
                {
                    this.hand[slot].kind = this.hand[slot - 1].kind;
                }
            }
        }

        /// <summary>
        /// Rebuilds found groups from kind 4 upward, attaches leftover loose tiles to neighbours,
        /// then checks whether the show command should appear.
        /// </summary>
        private void RegroupHand()
        {
            this.groupCounter = 3;
            this.GroupSets();
            for (int i = 0; i < 10; i++)
            {
                if (!this.IsEatenGroup(this.hand[i].kind) && ((this.hand[i].kind == 0) && (this.hand[i].code != -1)))
                {
                    this.AttachToNeighbourGroup(i);
                }
            }
            this.UpdateShowButton();
        }

        /// <summary>
        /// Makes every tile before the first taken-set tile loose, lowering groupCounter once for
        /// each run of the same kind. Taken sets sit after that point and keep their kinds.
        /// </summary>
        private void ClearGroups()
        {
            int num = 0;
            for (int i = 0; i < 10; i++)
            {
                if (this.IsEatenGroup(this.hand[i].kind))
                {
                    return;
                }
                if ((this.hand[i].kind != 0) && (num != this.hand[i].kind))
                {
                    num = this.hand[i].kind;
                    this.groupCounter--;
                }
                this.hand[i].kind = 0;
            }
        }

        /// <summary>
        /// True when group is the kind of one of the local player's taken sets. The search stops at
        /// the first entry with kind 0, so group 0 is never reported as taken.
        /// </summary>
        private bool IsEatenGroup(int group)
        {
            for (int i = 0; i < 3; i++)
            {
                if (this.eatenInHand[i].kind == 0)
                {
                    return false;
                }
                if (this.eatenInHand[i].kind == group)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a round with the dealt tiles. All ten slots are created empty, then the dealt
        /// codes are copied in. Every slot starts at screen centre with isSelected set, so each
        /// flies out as a blank and shows its face on arrival. The hand is then sorted and grouped,
        /// the soft keys are cleared unless it is the local turn, and the slots get targets.
        /// </summary>
        public void StartRound(sbyte timeLimit, ObjectList tiles, int currentPlayer, int holder)
        {
            // Calls the base class version; this class hides OnSlotChanged with its own.
            base.OnSlotChanged(currentPlayer, timeLimit);
            this.ResetState();
            this.RestartTimer();
            this.ScrollOffset = currentPlayer;
            this.lastDiscarder = this.ScrollOffset;
            LobbyScreen.RetryCount = timeLimit;
            this.turnHolder = holder;
            LobbyScreen.IsPlaying = true;
            int num = tiles.GetCount();
            int index = 0;
            while (index < 10)
            {
                this.hand[index] = new Tile((sbyte)-1, true);
                this.hand[index].posX = GameScreen.CenterX;
                this.hand[index].posY = GameScreen.CenterY;
                this.hand[index].isSelected = true;
                index++;
            }
            for (int i = 0; i < num; i++)
            {
                Tile tile = (Tile)tiles.GetAt(i);
                this.hand[i] = new Tile(tile.code, true);
                this.hand[i].posX = GameScreen.CenterX;
                this.hand[i].posY = GameScreen.CenterY;
                this.hand[i].isSelected = true;
            }
            // Sorting moves empty slots to the end, so the dealt tiles fill slots 0 upward in code
            // order.
            this.SortTiles(this.hand);
            this.RegroupHand();
            if (this.ScrollOffset != GameBootstrap.Connection.Team)
            {
                this.ClearTool();
            }
            this.ApplyLayout();
            this.ArrangeHand(false);
        }

        /// <summary>
        /// Discards the one raised tile. Zero or several raised tiles open a message instead, and a
        /// grouped tile must first pass ReleaseFromGroup.
        /// </summary>
        public override void OnRefresh()
        {
            this.CancelDrag();
            base.OnRefresh();
            this.ReturnHeldTile();
            int num = 0;
            int index = -1;
            for (int i = 0; i < 10; i++)
            {
                if ((this.hand[i].code != -1) && this.hand[i].isLocked)
                {
                    num++;
                    index = i;
                }
            }
            if (num > 1)
            {
                GameScreen.OpenDialog(StringTable.TooManyDiscardText);
            }
            else if (num == 0)
            {
                GameScreen.OpenDialog(StringTable.NothingSelectedText);
            }
            else if (this.CanDiscard(index))
            {
                this.ClearTool();
                this.SetDefaultCursor();
                PacketSender2.GetInstance().SendSingleByteCommand(this.hand[index].code);
            }
        }

        /// <summary>
        /// A loose tile can always be discarded. A grouped one only when ReleaseFromGroup allows
        /// it, which may dissolve or shrink its group as a side effect.
        /// </summary>
        private bool CanDiscard(int slot)
        {
            if (this.hand[slot].kind == 0)
            {
                return true;
            }
            if (!this.ReleaseFromGroup(slot))
            {
                GameScreen.OpenDialog(StringTable.CannotDiscardText);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the targets of one seat's discard tiles, centred on its discard anchor: right to
        /// left for position 0, left to right for 2, top to bottom otherwise. Example with
        /// tileWidth 35 and three tiles at position 2, anchor x 120: 85, 120, 155.
        /// </summary>
        public void LayoutHand(int seat)
        {
            int num = 0;
            if (this.discardPiles[seat] != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (this.discardPiles[seat][i] != null)
                    {
                        num++;
                    }
                }
            }
            for (int j = 0; j < 4; j++)
            {
                if (this.discardPiles[seat][j] != null)
                {
                    switch (LobbyScreen.SlotOrder[seat])
                    {
                        case 0:
                            this.discardPiles[seat][j].targetX = discardAnchors[LobbyScreen.SlotOrder[seat]].X + (((num - 1) * this.tileWidth) / 2) - (j * this.tileWidth);
                            this.discardPiles[seat][j].targetY = discardAnchors[LobbyScreen.SlotOrder[seat]].Y;
                            break;

                        case 2:
                            this.discardPiles[seat][j].targetX = (discardAnchors[LobbyScreen.SlotOrder[seat]].X - (((num - 1) * this.tileWidth) / 2)) + (j * this.tileWidth);
                            this.discardPiles[seat][j].targetY = discardAnchors[LobbyScreen.SlotOrder[seat]].Y;
                            break;

                        default:
                            this.discardPiles[seat][j].targetX = discardAnchors[LobbyScreen.SlotOrder[seat]].X;
                            this.discardPiles[seat][j].targetY = (discardAnchors[LobbyScreen.SlotOrder[seat]].Y - (((num - 1) * this.tileWidth) / 2)) + (j * this.tileWidth);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a discard by any player. Code -1 means the local discard failed, so the discard
        /// keys come back. Otherwise the new tile is put into the discarder's pile at the given
        /// slot and flies in from that player's screen edge, or from the local hand if the local
        /// player discarded. The next player then becomes current.
        /// </summary>
        public void OnDiscard(int nextPlayer, int discarder, int code, sbyte slot)
        {
            if (code == -1)
            {
                this.SelectPassTool();
                GameScreen.OpenDialog(StringTable.DiscardFailedText);
            }
            else
            {
                if (nextPlayer == GameBootstrap.Connection.Team)
                {
                    this.CancelDrag();
                }
                this.ClearTool();
                this.RestartTimer();
                int index = LobbyScreen.SeatOf(discarder);
                if (index != -1)
                {
                    if (nextPlayer == GameBootstrap.Connection.Team)
                    {
                        // When the local player is next and its own pile still has an empty slot,
                        // eat and draw are offered.
                        if ((this.FindEmptyIndex(this.discardPiles[LobbyScreen.LocalSlotIndex]) != -1) && (this.FindEmptyIndex(this.discardPiles[LobbyScreen.LocalSlotIndex]) <= 3))
                        {
                            this.SelectDiscardTool();
                        }
                        this.ClearGroups();
                        this.RegroupHand();
                    }
                    this.lastDiscard = code;
                    this.ScrollOffset = nextPlayer;
                    this.lastDiscarder = discarder;
                    this.lastDiscardSlot[index] = slot;
                    this.discardCounts[index]++;
                    this.discardPiles[index][this.lastDiscardSlot[index]] = new Tile((sbyte)this.lastDiscard, true);
                    // Sets the new tile's start point off-screen: above the top for position 0,
                    // past the left edge for 1, past the right edge for 3; position 2 keeps the
                    // default.
                    for (int j = 0; j < 4; j++)
                    {
                        if (this.discardPiles[index][j] != null)
                        {
                            switch (LobbyScreen.SlotOrder[index])
                            {
                                case 2:
                                    break;

                                case 0:
                                    this.discardPiles[index][this.lastDiscardSlot[index]].posX = discardAnchors[LobbyScreen.SlotOrder[index]].X;
                                    this.discardPiles[index][this.lastDiscardSlot[index]].posY = -LobbyScreen.SlotHeight / 2;
                                    break;

                                default:
                                    if (LobbyScreen.SlotOrder[index] == 1)
                                    {
                                        this.discardPiles[index][this.lastDiscardSlot[index]].posX = -LobbyScreen.SlotWidth / 2;
                                    }
                                    else
                                    {
                                        this.discardPiles[index][this.lastDiscardSlot[index]].posX = GameScreen.ScreenWidth + (LobbyScreen.SlotWidth / 2);
                                    }
                                    this.discardPiles[index][this.lastDiscardSlot[index]].posY = discardAnchors[LobbyScreen.SlotOrder[index]].Y;
                                    break;
                            }
                        }
                    }
                    this.LayoutHand(index);
                    // The local discard starts from where the tile sat in the hand, and the hand
                    // closes the gap.
                    if (this.lastDiscarder == GameBootstrap.Connection.Team)
                    {
                        for (int k = 0; k < 10; k++)
                        {
                            if (this.hand[k].code == this.lastDiscard)
                            {
                                this.discardPiles[index][this.lastDiscardSlot[index]].posX = this.hand[k].posX;
                                this.discardPiles[index][this.lastDiscardSlot[index]].posY = this.hand[k].posY;
                                this.ShiftTilesLeft(k);
                                break;
                            }
                        }
                        // If the held slot became empty, it moves to the last occupied slot.
                        // Example: nine tiles left in slots 0 to 8 gives FindFirstFree 9, so
                        // ScrollAmount becomes 8.
                        if (this.hand[this.ScrollAmount].code == -1)
                        {
                            this.ScrollAmount = this.FindFirstFree() - 1;
                        }
                    }
                    this.LowerSelectedTiles();
                    this.ArrangeHand(false);
                }
            }
        }

        /// <summary>
        /// Moves the turn to player; players with no seat are ignored. Eat and draw are offered
        /// only when the turn newly passes to the local player.
        /// </summary>
        public new void OnSlotChanged(int player, int holder)
        {
            if (LobbyScreen.SeatOf(player) != -1)
            {
                this.turnHolder = holder;
                if ((player == GameBootstrap.Connection.Team) && (this.ScrollOffset != player))
                {
                    this.SelectDiscardTool();
                    this.ArrangeHand(false);
                }
                this.ScrollOffset = player;
                this.RestartTimer();
            }
        }

        /// <summary>
        /// Sends the full local hand, after putting back any held tile. It is refused with a
        /// message when it is not the local turn.
        /// </summary>
        protected void CancelClaim()
        {
            this.CancelDrag();
            if (GameBootstrap.Connection.Team != this.ScrollOffset)
            {
                GameScreen.OpenDialog(StringTable.NotYourTurnText);
            }
            else
            {
                this.ReturnHeldTile();
                this.ClearTool();
                this.SetDefaultCursor();
                PacketSender2.GetInstance().SendSlotList(this.hand);
            }
        }

        /// <summary>
        /// Unraises every raised tile; skipped while a round is being restored.
        /// </summary>
        private void LowerSelectedTiles()
        {
            if (!LobbyScreen.IsPaused3)
            {
                for (int i = 0; i < 10; i++)
                {
                    if ((this.hand[i].code != -1) && this.hand[i].isLocked)
                    {
                        this.LowerTile(i);
                    }
                }
            }
        }

        /// <summary>
        /// Appends a seat's laid-down codes to its meld row after one -1 gap. For the local player
        /// it also removes those tiles from the hand and compacts it. When done is set the round
        /// ends and only the leave key remains.
        /// </summary>
        public void OnLayDown(bool success, int[] codes, bool done, int[] extra, int player)
        {
            int num = LobbyScreen.SeatOf(player);
            if (!success)
            {
                GameScreen.OpenDialog(StringTable.LayDownFailedText);
            }
            else
            {
                if (player == GameBootstrap.Connection.Team)
                {
                    this.CancelDrag();
                }
                this.LowerSelectedTiles();
                this.finished = done;
                // Finds where to append: the slot after the first -1 that follows another -1.
                // Example: 4,5,6,-1,-1 gives 4, keeping slot 3 as the gap. An empty row gives 0.
                int index = 1;
                for (int i = 0; i < this.meldCodes[num].Length; i++)
                {
                    if (this.meldCodes[num][i] == -1)
                    {
                        if (index == 1)
                        {
                            index = i;
                            break;
                        }
                        index = 1;
                    }
                    else
                    {
                        index = 0;
                    }
                }
                for (int j = index; j < codes.Length; j++)
                {
                    if (codes[j - index] != -1)
                    {
                        this.meldCodes[num][j] = codes[j - index];
                    }
                }
                if (GameBootstrap.Connection.Team == player)
                {
                    this.hasLaidDown = true;
                    for (int k = 0; k < 10; k++)
                    {
                        for (int m = 0; m < codes.Length; m++)
                        {
                            if (this.hand[k].code == codes[m])
                            {
                                this.ClearSlot(k);
                                break;
                            }
                        }
                    }
                    this.SelectPassTool();
                    // Sorting pushes the emptied slots to the end so the remaining tiles pack
                    // left.
                    this.hand = this.SortTiles(this.hand);
                    if (this.hand[this.ScrollAmount].code == -1)
                    {
                        this.ScrollAmount = this.FindFirstFree() - 1;
                    }
                    this.ArrangeHand(false);
                }
                if (this.finished)
                {
                    this.roundOver = true;
                    this.SelectNoTool();
                }
                // Recounts the seat's laid-down tiles, ignoring separators.
                this.meldCardCounts[num] = 0;
                for (int n = 0; n < this.meldCodes[num].Length; n++)
                {
                    if (this.meldCodes[num][n] != -1)
                    {
                        this.meldCardCounts[num]++;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the round with each seat's points and remaining tiles. The winner is the first seat
        /// with the lowest points from 0 to 999; negative points never win. Example: 12, -2, 5, 5
        /// gives seat 2. Each seated player with a result then gets a message, and players are
        /// unlocked.
        /// </summary>
        public void OnRoundResult(int[] points, int[][] remaining, int[] extra)
        {
            this.CancelDrag();
            int num = 1000;
            for (int i = 0; i < 4; i++)
            {
                if ((points[i] >= 0) && (points[i] < num))
                {
                    num = points[i];
                    this.winnerSeat = i;
                }
                this.scores[i] = points[i];
            }
            this.finalHands = remaining;
            for (int j = 0; j < 4; j++)
            {
                // Length of each remaining row up to its first -1, or -1 when the row is full.
                this.finalCounts[j] = (sbyte)this.FirstFreeCode(remaining[j]);
            }
            this.roundOver = true;
            this.SelectNoTool();
            for (int k = 0; k < 4; k++)
            {
                Actor actor = (Actor)LobbyScreen.Slots2.GetAt(k);
                if (((actor != null) && (actor.Team != -1)) && (this.scores[k] != -1))
                {
                    // -2 shows the no-meld message; other non-negative scores show the winning or
                    // losing message.
                    if (this.scores[k] == -2)
                    {
                        LobbyScreen.ShowPlayerMessage(actor.Team, StringResources.GetNoMeldText());
                    }
                    else if (k == this.winnerSeat)
                    {
                        LobbyScreen.ShowPlayerMessage(actor.Team, StringResources.GetString626());
                    }
                    else
                    {
                        LobbyScreen.ShowPlayerMessage(actor.Team, StringResources.GetString627());
                    }
                    actor.IsLocked = false;
                }
            }
            GameBootstrap.Connection.IsLocked = false;
            this.ArrangeHand(false);
        }

        /// <summary>
        /// Ends the round with the local seat as winner; the message is skipped while restoring.
        /// IsPlaying stays set so DrawContent keeps painting the table.
        /// </summary>
        public void OnLocalWin(int player)
        {
            this.roundOver = true;
            this.SelectNoTool();
            if (!LobbyScreen.IsPaused3)
            {
                this.winnerSeat = LobbyScreen.LocalSlotIndex;
                LobbyScreen.ShowPlayerMessage(((Actor)LobbyScreen.Slots2.GetAt(this.winnerSeat)).Team, StringResources.GetString626());
            }
            LobbyScreen.IsPlaying = true;
        }

        /// <summary>
        /// Ends the round with winner as the winning seat and the seat of the last discarder as
        /// feeder, and shows both messages.
        /// </summary>
        public void OnInstantWin(int winner, int[] codes)
        {
            this.roundOver = true;
            this.SelectNoTool();
            this.winnerSeat = winner;
            this.finished = true;
            this.feederSeat = LobbyScreen.SeatOf(this.lastDiscarder);
            LobbyScreen.ShowPlayerMessage(this.winnerSeat, StringResources.GetInstantWinText());
            LobbyScreen.ShowPlayerMessage(this.lastDiscarder, StringResources.GetFeederText());
        }

        /// <summary>
        /// Shows the show command once taken sets, found groups (groupCounter - 3) and bonus sets
        /// add up to 3. Example: one taken set and groupCounter 5 gives 1 + 2 + 0 = 3.
        /// </summary>
        private void UpdateShowButton()
        {
            if (((this.eatenSetCount + (this.groupCounter - 3)) + this.bonusSetCount) == 3)
            {
                this.ItemDown = this.showCommand;
            }
        }

        /// <summary>
        /// Says whether the tile at slot may leave its group, and updates kinds as it goes. Raised
        /// tiles are left out of the remainder check. For a found group it always returns true,
        /// dissolving the group if the rest is no longer valid. For a taken set it keeps the
        /// leading chain holding the taken discard and frees the rest, or frees a short leading
        /// chain if the rest is still valid.
        /// </summary>
        private bool ReleaseFromGroup(int slot)
        {
            int index = -1;
            for (int i = 0; i < 3; i++)
            {
                if ((this.eatenInHand[i].kind != 0) && (this.eatenInHand[i].kind == this.hand[slot].kind))
                {
                    index = i;
                    break;
                }
            }
            // Not part of a taken set: the rest of the group is checked without this tile.
            if (index == -1)
            {
                if (this.hand[slot].kind != 0)
                {
                    int[] numArray = new int[10];
                    for (int k = 0; k < 10; k++)
                    {
                        if (((this.hand[k].kind == this.hand[slot].kind) && !this.hand[k].isLocked) && (k != slot))
                        {
                            numArray[k] = this.hand[k].code;
                        }
                        else
                        {
                            numArray[k] = -1;
                        }
                    }
                    numArray = this.SortCodes(numArray);
                    // The rest is no longer a run or set, so every member, this tile included,
                    // becomes loose.
                    if (!this.IsRun(numArray) && !this.IsSet(numArray))
                    {
                        for (int m = 0; m < 10; m++)
                        {
                            if ((m != slot) && (this.hand[m].kind == this.hand[slot].kind))
                            {
                                this.hand[m].kind = 0;
                            }
                        }
                        this.hand[slot].kind = 0;
                    }
                }
                return true;
            }
            // Remaining members of the taken set, sorted, with the taken discard's position in
            // num5.
            int[] numArray2 = new int[10];
            for (int j = 0; j < 10; j++)
            {
                if (((this.hand[j].kind == this.eatenInHand[index].kind) && !this.hand[j].isLocked) && (j != slot))
                {
                    numArray2[j] = this.hand[j].code;
                }
                else
                {
                    numArray2[j] = -1;
                }
            }
            numArray2 = this.SortCodes(numArray2);
            int num5 = -1;
            int num6 = 0;
            for (int n = 0; n < 10; n++)
            {
                if (numArray2[n] == this.eatenInHand[index].code)
                {
                    num5 = n;
                }
            }
            // num6 is the last index of the leading chain where each next code has the same code /
            // 4, or the next code / 4 with the same code % 4. Example: 4,8,12,20 gives num6 2,
            // since 12 to 20 skips a rank.
            for (int num8 = 0; num8 < 9; num8++)
            {
                if ((numArray2[num8 + 1] == -1) || (((numArray2[num8 + 1] / 4) != (numArray2[num8] / 4)) && ((((numArray2[num8 + 1] / 4) - (numArray2[num8] / 4)) != 1) || ((numArray2[num8] % 4) != (numArray2[num8 + 1] % 4)))))
                {
                    break;
                }
                num6 = num8 + 1;
            }
            // A chain of three or more that does not contain the taken discard cannot be left
            // behind, so leaving is refused.
            if ((num5 > num6) && (num6 > 1))
            {
                return false;
            }
            // The chain of three or more keeps the set; tiles after it become loose.
            if (num6 > 1)
            {
                for (int num9 = num6 + 1; num9 < 10; num9++)
                {
                    for (int num10 = 0; num10 < 10; num10++)
                    {
                        if (numArray2[num9] == this.hand[num10].code)
                        {
                            this.hand[num10].kind = 0;
                        }
                    }
                }
                return true;
            }
            // Chain of at most two: it is split off, and the rest must still form a run or set. A
            // lone remaining tile leaves nothing valid, so it is refused.
            int[] numArray3 = new int[3];
            for (int num11 = 0; num11 < 3; num11++)
            {
                numArray3[num11] = -1;
            }
            for (int num12 = 0; num12 <= num6; num12++)
            {
                numArray3[num12] = numArray2[num12];
                numArray2[num12] = -1;
            }
            numArray2 = this.SortCodes(numArray2);
            if (this.IsRun(numArray2) || this.IsSet(numArray2))
            {
                for (int num13 = 0; num13 < 3; num13++)
                {
                    for (int num14 = 0; num14 < 10; num14++)
                    {
                        if (numArray3[num13] == this.hand[num14].code)
                        {
                            this.hand[num14].kind = 0;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks to take the current discard with two to five raised tiles. The raised codes plus
        /// the discard must form a run (kind 1) or a set (kind 0), and each raised tile must be
        /// allowed out of its group. Only then are the raised codes and the kind sent.
        /// </summary>
        private void RequestEat()
        {
            this.CancelDrag();
            this.ReturnHeldTile();
            for (int i = 0; i < this.selectedCodes.Length; i++)
            {
                this.selectedCodes[i] = -1;
            }
            int index = 0;
            for (int j = 0; j < 10; j++)
            {
                if ((this.hand[j].code != -1) && this.hand[j].isLocked)
                {
                    // A sixth raised tile stops the request before anything is sent.
                    if (index == 5)
                    {
                        GameScreen.OpenDialog(StringTable.TooManySelectedText);
                        return;
                    }
                    this.selectedCodes[index] = this.hand[j].code;
                    index++;
                }
            }
            if (index < 2)
            {
                GameScreen.OpenDialog(StringTable.SelectMoreText);
            }
            else
            {
                int[] numArray = new int[6];
                for (int k = 0; k < 5; k++)
                {
                    if (this.selectedCodes[k] != -1)
                    {
                        numArray[k] = this.selectedCodes[k];
                    }
                    else
                    {
                        numArray[k] = -1;
                    }
                }
                // The discard takes the sixth entry; IsRun and IsSet sort this array in place.
                numArray[5] = this.lastDiscard;
                sbyte kind = -1;
                if (this.IsRun(numArray))
                {
                    kind = 1;
                }
                if (this.IsSet(numArray))
                {
                    kind = 0;
                }
                if (kind == -1)
                {
                    GameScreen.OpenDialog(StringTable.CannotEatText);
                }
                else
                {
                    // The discard's code is not in the hand, so only the raised tiles are checked,
                    // each through ReleaseFromGroup.
                    for (int m = 0; m < numArray.Length; m++)
                    {
                        if (numArray[m] != -1)
                        {
                            for (int n = 0; n < 10; n++)
                            {
                                if (numArray[m] == this.hand[n].code)
                                {
                                    if (this.ReleaseFromGroup(n))
                                    {
                                        break;
                                    }
                                    GameScreen.OpenDialog(StringTable.CannotEatText);
                                    return;
                                }
                            }
                        }
                    }
                    this.ClearTool();
                    this.SetDefaultCursor();
                    PacketSender2.GetInstance().SendIntListCommand(this.selectedCodes, kind);
                }
            }
        }

        /// <summary>
        /// Handles the current player's eat result. On success, the taken discard leaves the pile
        /// and a copy goes into that seat's taken row. For the local player, the raised tiles and
        /// the discard become a new taken set at the end of the hand, and the discard's start point
        /// is used for the flight. On failure the local player gets a message and the eat/draw keys
        /// back.
        /// </summary>
        public void OnEatResult(bool success, int count, int holder, sbyte slot)
        {
            int index = LobbyScreen.SeatOf(this.ScrollOffset);
            if (index != -1)
            {
                if (this.ScrollOffset == GameBootstrap.Connection.Team)
                {
                    this.CancelDrag();
                }
                if (success)
                {
                    // The fly-from point is the position of the discarder's last discard tile.
                    int num2 = LobbyScreen.SeatOf(this.lastDiscarder);
                    int num3 = 0;
                    int num4 = 0;
                    if (num2 != -1)
                    {
                        num3 = this.discardPiles[num2][this.lastDiscardSlot[num2]].posX;
                        num4 = this.discardPiles[num2][this.lastDiscardSlot[num2]].posY;
                        int num5 = LobbyScreen.SeatOf(this.turnHolder);
                        // When the turn holder's seat differs from the discarder's, the holder's
                        // last pile tile replaces the discarder's and is sent to the saved point;
                        // then the holder's slot is emptied and the new holder and slot are
                        // recorded.
                        if (num2 != num5)
                        {
                            this.discardPiles[num2][this.lastDiscardSlot[num2]] = this.discardPiles[num5][this.lastDiscardSlot[num5]];
                            this.discardPiles[num2][this.lastDiscardSlot[num2]].targetX = num3;
                            this.discardPiles[num2][this.lastDiscardSlot[num2]].targetY = num4;
                            this.discardPiles[num5][this.lastDiscardSlot[num5]] = null;
                        }
                        this.discardPiles[num5][this.lastDiscardSlot[num5]] = null;
                        this.turnHolder = holder;
                        this.lastDiscardSlot[num5] = slot;
                        this.discardCounts[index] = this.lastDiscardSlot[index];
                        this.discardCounts[num5] = this.lastDiscardSlot[num5];
                    }
                    this.eatenCounts[index]++;
                    if (this.ScrollOffset == GameBootstrap.Connection.Team)
                    {
                        // The new count becomes the kind of this taken set's tiles.
                        this.eatenSetCount++;
                        // Three discards already in the local pile (slot 3 is the first empty)
                        // puts the show key on instead of the discard key.
                        if (this.FindEmptyIndex(this.discardPiles[LobbyScreen.LocalSlotIndex]) == 3)
                        {
                            this.SelectPassToolAlt();
                        }
                        else
                        {
                            this.SelectPassTool();
                        }
                        // Each selected tile is copied to the first free slot and then its old
                        // slot is closed, so the set gathers at the end of the hand.
                        for (int i = count - 1; i >= 0; i--)
                        {
                            for (int k = 0; k < 10; k++)
                            {
                                if (this.hand[k].code == this.selectedCodes[i])
                                {
                                    this.hand[k].kind = (sbyte)this.eatenSetCount;
                                    this.hand[this.FindFirstFree()] = this.hand[k];
                                    this.ShiftTilesLeft(k);
                                }
                            }
                        }
                        // The taken discard joins the set as a new hand tile flying from the pile,
                        // and is recorded as the marker of this set in eatenInHand.
                        int index2 = this.FindFirstFree();
                        this.hand[index2] = new Tile((sbyte)this.lastDiscard, true);
                        this.hand[index2].kind = (sbyte)this.eatenSetCount;
                        this.hand[index2].posX = num3;
                        this.hand[index2].posY = num4;
                        for (int j = 0; j < 3; j++)
                        {
                            if (this.eatenInHand[j].code == -1)
                            {
                                this.eatenInHand[j] = this.hand[index2];
                                break;
                            }
                        }
                        this.ClearGroups();
                        this.RegroupHand();
                    }
                    // Every seat's taken row gets a copy of the discard at its first empty entry.
                    int num8 = this.FirstEmptySlot(this.eatenTiles[index]);
                    this.eatenTiles[index][num8] = new Tile((sbyte)this.lastDiscard, true);
                    this.eatenTiles[index][num8].posX = num3;
                    this.eatenTiles[index][num8].posY = num4;
                    this.LayoutEaten(index);
                    this.LowerSelectedTiles();
                }
                else if (this.ScrollOffset == GameBootstrap.Connection.Team)
                {
                    GameScreen.OpenDialog(StringTable.CannotEatText);
                    this.SelectDiscardTool();
                }
                if ((GameBootstrap.Connection.Team == this.ScrollOffset) || (GameBootstrap.Connection.Team == this.lastDiscarder))
                {
                    this.ArrangeHand(false);
                }
                for (int m = 0; m < 4; m++)
                {
                    this.LayoutHand(m);
                }
            }
        }

        /// <summary>
        /// Sets the targets of one seat's taken tiles on its meld anchor: right to left for
        /// position 0, top to bottom for every other position, using the count up to the first
        /// null.
        /// </summary>
        private void LayoutEaten(int seat)
        {
            int num = 0;
            for (int i = 0; i < 3; i++)
            {
                if (this.eatenTiles[seat][i] == null)
                {
                    break;
                }
                num++;
            }
            for (int j = 0; j < 3; j++)
            {
                if (this.eatenTiles[seat][j] != null)
                {
                    switch (LobbyScreen.SlotOrder[seat])
                    {
                        case 0:
                            this.eatenTiles[seat][j].targetX = meldAnchors[LobbyScreen.SlotOrder[seat]].X + (((num - 1) * this.tileWidth) / 2) - (j * this.tileWidth);
                            this.eatenTiles[seat][j].targetY = meldAnchors[LobbyScreen.SlotOrder[seat]].Y;
                            break;

                        default:
                            this.eatenTiles[seat][j].targetX = meldAnchors[LobbyScreen.SlotOrder[seat]].X;
                            this.eatenTiles[seat][j].targetY = (meldAnchors[LobbyScreen.SlotOrder[seat]].Y - (((num - 1) * this.tileWidth) / 2)) + (j * this.tileWidth);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Settles the hand and clears the soft keys, then sends the draw request as the identity
        /// ping packet.
        /// </summary>
        private void RequestDraw()
        {
            this.CancelDrag();
            this.ReturnHeldTile();
            this.ClearTool();
            this.SetDefaultCursor();
            PacketSender2.GetInstance().SendIdentityPing();
        }

        /// <summary>
        /// Puts a drawn tile into the hand, before any taken-set tiles, flying from the table
        /// centre. It then shows the show or discard key on the local turn, depending on whether
        /// the local pile has three discards. Before the local player has laid down the hand is
        /// regrouped; after, the tile is offered to the laid-down groups.
        /// </summary>
        public void AddDiscard(int code)
        {
            this.CancelDrag();
            int index = this.MakeRoomForTile();
            this.hand[index] = new Tile((sbyte)code, true);
            this.ArrangeHand(false);
            // ArrangeHand has already given the slot its target; overwriting the position
            // afterwards makes the tile start at the table centre.
            this.hand[index].posX = GameScreen.CenterX;
            this.hand[index].posY = (discardAnchors[0].Y + ((discardAnchors[2].Y - discardAnchors[0].Y) / 2)) - (Fonts.TimerFont.GetLineHeight() / 2);
            if (this.FindEmptyIndex(this.discardPiles[LobbyScreen.LocalSlotIndex]) == 3)
            {
                if (GameBootstrap.Connection.Team == this.ScrollOffset)
                {
                    this.SelectPassToolAlt();
                }
            }
            else if (GameBootstrap.Connection.Team == this.ScrollOffset)
            {
                this.SelectPassTool();
            }
            if (!this.hasLaidDown)
            {
                this.ClearGroups();
                this.RegroupHand();
            }
            else
            {
                this.TrySendToMeld(this.hand[index].code);
            }
        }

        /// <summary>
        /// Walks the local meld row group by group. At each -1 it tests that group plus code, and
        /// sends the first group that still forms a run or set, code included.
        /// </summary>
        private void TrySendToMeld(int code)
        {
            int[] numArray = new int[6];
            for (int i = 0; i < 5; i++)
            {
                numArray[i] = -1;
            }
            int index = 0;
            for (int j = 0; j < 12; j++)
            {
                if (this.meldCodes[LobbyScreen.LocalSlotIndex][j] != -1)
                {
                    numArray[index] = this.meldCodes[LobbyScreen.LocalSlotIndex][j];
                    index++;
                }
                else
                {
                    index = 0;
                    numArray[5] = code;
                    this.SortCodes(numArray);
                    if (this.IsRun(numArray) || this.IsSet(numArray))
                    {
                        this.SendMeldCards(numArray);
                        return;
                    }
                    for (int k = 0; k < 6; k++)
                    {
                        numArray[k] = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Settles any drag before the codes go out, so the hand does not change while the send is
        /// pending.
        /// </summary>
        private void SendMeldCards(int[] codes)
        {
            this.CancelDrag();
            PacketSender2.GetInstance().SendIdList(codes);
        }

        /// <summary>
        /// Adds a card to the current player's melds after a successful send. The local player
        /// removes it from the hand. The card is then inserted at the end of every group in the row
        /// it extends. Example: row 4,8,12,-1 and code 16 gives 4,8,12,16,-1.
        /// </summary>
        public void OnCardSent(bool success, sbyte code)
        {
            int index = LobbyScreen.SeatOf(this.ScrollOffset);
            if (index != -1)
            {
                if (this.ScrollOffset == GameBootstrap.Connection.Team)
                {
                    this.CancelDrag();
                }
                if (success)
                {
                    if (GameBootstrap.Connection.Team == this.ScrollOffset)
                    {
                        // Empty slots sit at the end, so the search stops at the first one.
                        for (int k = 0; k < 10; k++)
                        {
                            if (this.hand[k].code == -1)
                            {
                                break;
                            }
                            if (code == this.hand[k].code)
                            {
                                this.ClearSlot(k);
                                break;
                            }
                        }
                        this.ArrangeHand(false);
                    }
                    int index2 = 0;
                    int[] numArray = new int[6];
                    for (int m = 0; m < 6; m++)
                    {
                        numArray[m] = -1;
                    }
                    for (int i = 0; i < this.meldCodes[index].Length; i++)
                    {
                        if (this.meldCodes[index][i] == -1)
                        {
                            index2 = 0;
                            numArray[5] = code;
                            this.SortCodes(numArray);
                            if (this.IsRun(numArray) || this.IsSet(numArray))
                            {
                                // Entries from i onward move right one place (slot 11 is
                                // overwritten), opening slot i for the code.
                                for (int num4 = 11; num4 > i; num4--)
                                {
                                    if (num4 - 1 >= 0)
                                    {
                                        this.meldCodes[index][num4] = this.meldCodes[index][num4 - 1];
                                    }
                                }
                                this.meldCodes[index][i] = code;
                            }
                            for (int j = 0; j < 6; j++)
                            {
                                numArray[j] = -1;
                            }
                        }
                        else
                        {
                            numArray[index2] = this.meldCodes[index][i];
                            index2++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the slot for a new tile: the first empty slot, or the first taken-set slot after
        /// moving it and later tiles right one (losing slot 9). The returned slot still refers to
        /// the moved tile until the caller overwrites it. -1 when all ten are loose or found-group
        /// tiles.
        /// </summary>
        private int MakeRoomForTile()
        {
            for (int i = 0; i < 10; i++)
            {
                if (this.hand[i].code == -1)
                {
                    return i;
                }
                if (this.IsEatenGroup(this.hand[i].kind))
                {
                    for (int k = 9; k > i; k--)
                    {
                        this.hand[k] = this.hand[k - 1];
                    }
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the first null entry, or -1 when all are filled.
        /// </summary>
        private int FindEmptyIndex(Tile[] tiles)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                if (tiles[i] == null)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// First empty hand slot, skipping the held slot while a tile is held so its place is not
        /// handed out twice. -1 when none.
        /// </summary>
        private int FindFirstFree()
        {
            for (int i = 0; i < 10; i++)
            {
                if (((this.heldTile.code == -1) || (i != this.ScrollAmount)) && (this.hand[i].code == -1))
                {
                    return i;
                }
            }
            return -1;
        }

        private int FirstEmptySlot(Tile[] tiles)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                if (tiles[i] == null)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the first -1 code, or -1 when there is none.
        /// </summary>
        private int FirstFreeCode(int[] codes)
        {
            for (int i = 0; i < codes.Length; i++)
            {
                if (codes[i] == -1)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Applies the base configuration, then unlocks the local connection and zeroes the start
        /// countdown.
        /// </summary>
        public override void Configure(sbyte mode, sbyte option, int first, int second, ObjectList players)
        {
            base.Configure(mode, option, first, second, players);
            GameBootstrap.Connection.IsLocked = false;
            LobbyScreen.StartCountdown = 0;
        }

        /// <summary>
        /// Sorts codes ascending in place, pushing every -1 to the end, and returns the same array.
        /// Example: -1,5,2 gives 5,-1,2, then 2,-1,5, then 2,5,-1.
        /// </summary>
        private int[] SortCodes(int[] codes)
        {
            for (int i = 0; i < (codes.Length - 1); i++)
            {
                for (int index = i + 1; index < codes.Length; index++)
                {
                    if (codes[index] != -1)
                    {
                        int num2 = codes[i];
                        if ((num2 > codes[index]) || (num2 == -1))
                        {
                            codes[i] = codes[index];
                            codes[index] = num2;
                        }
                    }
                }
            }
            return codes;
        }

        /// <summary>
        /// Same ordering as SortCodes, on tile codes. Empty tiles end up last, and no entry may be
        /// null.
        /// </summary>
        private Tile[] SortTiles(Tile[] tiles)
        {
            for (int i = 0; i < (tiles.Length - 1); i++)
            {
                for (int index = i + 1; index < tiles.Length; index++)
                {
                    if (tiles[index].code != -1)
                    {
                        Tile tile = tiles[i];
                        if ((tile.code > tiles[index].code) || (tile.code == -1))
                        {
                            tiles[i] = tiles[index];
                            tiles[index] = tile;
                        }
                    }
                }
            }
            return tiles;
        }

        /// <summary>
        /// True when the codes, ignoring -1, form a run of three or more: each step raises code / 4
        /// by one and keeps code % 4. Example: 1,5,9 gives ranks 0,1,2, all with code % 4 = 1, so
        /// true. The caller's array is sorted as a side effect.
        /// </summary>
        private bool IsRun(int[] codes)
        {
            int[] numArray = codes;
            numArray = this.SortCodes(numArray);
            int num2 = 0;
            for (int i = 0; i < (numArray.Length - 1); i++)
            {
                if (numArray[i + 1] == -1)
                {
                    break;
                }
                if ((((numArray[i] - numArray[i + 1]) != 0) && (((numArray[i + 1] / 4) - (numArray[i] / 4)) == 1)) && (((numArray[i] % 4) - (numArray[i + 1] % 4)) == 0))
                {
                    num2++;
                }
                else
                {
                    return false;
                }
            }
            // Two steps are needed, so two codes or fewer never count as a run.
            return num2 > 1;
        }

        /// <summary>
        /// True when three or more distinct codes, ignoring -1, share code / 4. Example: 8,9,10 all
        /// give 2, so true; a repeated code fails. The caller's array is sorted in place.
        /// </summary>
        private bool IsSet(int[] codes)
        {
            int[] numArray = codes;
            numArray = this.SortCodes(numArray);
            int num2 = 0;
            for (int i = 0; i < (numArray.Length - 1); i++)
            {
                if (numArray[i + 1] == -1)
                {
                    break;
                }
                if ((((numArray[i] / 4) - (numArray[i + 1] / 4)) == 0) && ((numArray[i] - numArray[i + 1]) != 0))
                {
                    num2++;
                }
                else
                {
                    return false;
                }
            }
            return num2 > 1;
        }

        /// <summary>
        /// Rebuilds a round from a snapshot with LobbyScreen.IsPaused3 set. Discard and taken tiles
        /// are placed directly at their final positions (position equals target), so nothing
        /// animates. The local seat's pile and taken row are then emptied, and the hand step is set
        /// as if ten tiles were held.
        /// </summary>
        public void RestoreRound(int timeLimit, int currentPlayer, int discarder, int[][] discards, int[][] eaten, int holder)
        {
            this.ResetState();
            // While this flag is set, ArrangeHand and LowerSelectedTiles do nothing.
            LobbyScreen.IsPaused3 = true;
            this.RestartTimer();
            for (int i = 0; i < discards.Length; i++)
            {
                // The count is 4 for any non-null row, so each pile is centred as if it held four
                // tiles.
                int num2 = 0;
                if (discards[i] != null)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        num2++;
                    }
                }
                for (int k = 0; k < discards[i].Length; k++)
                {
                    if (discards[i][k] != -1)
                    {
                        this.discardPiles[i][k] = new Tile((sbyte)discards[i][k], true);
                        switch (LobbyScreen.SlotOrder[i])
                        {
                            case 0:
                                // Layout matches LayoutHand: right to left for position 0, left to
                                // right for 2, vertical otherwise.
                                this.discardPiles[i][k].targetY = this.discardPiles[i][k].posY = discardAnchors[LobbyScreen.SlotOrder[i]].Y;
                                this.discardPiles[i][k].targetX = this.discardPiles[i][k].posX = discardAnchors[LobbyScreen.SlotOrder[i]].X + (((num2 - 1) * this.tileWidth) / 2) - (k * this.tileWidth);
                                break;

                            case 2:
                                this.discardPiles[i][k].targetY = this.discardPiles[i][k].posY = discardAnchors[LobbyScreen.SlotOrder[i]].Y;
                                this.discardPiles[i][k].targetX = this.discardPiles[i][k].posX = (discardAnchors[LobbyScreen.SlotOrder[i]].X - (((num2 - 1) * this.tileWidth) / 2)) + (k * this.tileWidth);
                                break;

                            default:
                                this.discardPiles[i][k].targetX = this.discardPiles[i][k].posX = discardAnchors[LobbyScreen.SlotOrder[i]].X;
                                this.discardPiles[i][k].targetY = this.discardPiles[i][k].posY = (discardAnchors[LobbyScreen.SlotOrder[i]].Y - (((num2 - 1) * this.tileWidth) / 2)) + (k * this.tileWidth);
                                break;
                        }
                    }
                }
            }
            for (int l = 0; l < eaten.Length; l++)
            {
                int num5 = 0;
                for (int num6 = 0; num6 < 3; num6++)
                {
                    num5++;
                }
                for (int m = 0; m < eaten[l].Length; m++)
                {
                    if (eaten[l][m] != -1)
                    {
                        this.eatenTiles[l][m] = new Tile((sbyte)eaten[l][m], true);
                        if (LobbyScreen.SlotOrder[l] == 0)
                        {
                            this.eatenTiles[l][m].targetX = this.eatenTiles[l][m].posX = meldAnchors[LobbyScreen.SlotOrder[l]].X + (((num5 - 1) * this.tileWidth) / 2) - (m * this.tileWidth);
                            this.eatenTiles[l][m].targetY = this.eatenTiles[l][m].posY = meldAnchors[LobbyScreen.SlotOrder[l]].Y;
                        }
                        else
                        {
                            this.eatenTiles[l][m].targetX = this.eatenTiles[l][m].posX = meldAnchors[LobbyScreen.SlotOrder[l]].X;
                            this.eatenTiles[l][m].targetY = this.eatenTiles[l][m].posY = (meldAnchors[LobbyScreen.SlotOrder[l]].Y - (((num5 - 1) * this.tileWidth) / 2)) + (m * this.tileWidth);
                        }
                    }
                }
            }
            LobbyScreen.RetryCount = timeLimit;
            this.ScrollOffset = currentPlayer;
            this.lastDiscarder = discarder;
            this.turnHolder = holder;
            LobbyScreen.IsPlaying = true;
            // The local seat's discard pile and taken row are emptied.
            for (int n = 0; n < 4; n++)
            {
                this.discardPiles[LobbyScreen.LocalSlotIndex][n] = null;
            }
            for (int num9 = 0; num9 < 3; num9++)
            {
                this.eatenTiles[LobbyScreen.LocalSlotIndex][num9] = null;
            }
            for (int num10 = 0; num10 < this.meldCodes.Length; num10++)
            {
                this.meldCodes[LobbyScreen.LocalSlotIndex][num10] = -1;
            }
            for (int num11 = 0; num11 < this.finalHands.Length; num11++)
            {
                this.finalHands[LobbyScreen.LocalSlotIndex][num11] = -1;
            }
            this.ApplyLayout();
            this.Reset2();
            // Uses ten tiles directly, since ArrangeHand does nothing while restoring. Example:
            // ScreenWidth 240 and SlotWidth 30 give 22, capped to 20.
            tileSpacingX = (GameScreen.ScreenWidth - (LobbyScreen.SlotWidth / 2)) / 10;
            if (tileSpacingX > ((LobbyScreen.SlotWidth / 3) * 2))
            {
                tileSpacingX = (LobbyScreen.SlotWidth / 3) * 2;
            }
        }

        /// <summary>
        /// Installs the player list. The local player's actor gets the connection's inventory, and
        /// every actor is reset to the default layer, action 2 and the frame for its state.
        /// </summary>
        public void SetPlayers(ObjectList players)
        {
            LobbyScreen.Slots2 = players;
            for (int i = 0; i < LobbyScreen.SlotCount; i++)
            {
                Actor actor = (Actor)players.GetAt(i);
                if (actor.Team == GameBootstrap.Connection.Team)
                {
                    actor.Inventory = GameBootstrap.Connection.Inventory;
                }
                actor.Layer = Walker.DefaultLayer;
                actor.SetAction((sbyte)2);
                actor.SetAnimFrame((int)actor.State);
            }
        }
    }
}
