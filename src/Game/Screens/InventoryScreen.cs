/*
 * Manages the local player's row of tiles, each identified by an sbyte code, on a turn-based table
 * screen; the single shared instance comes from GetInstance. LayoutItems places the row. Tick
 * turns touches into taps, which toggle a tile's highlight, or drags, which reorder tiles through
 * MoveItem; each change re-derives selectedCodes and selectedKind through HandRules.Classify.
 * StartSession, ApplyResult, SwitchTo, SetExtras and AdjustSlot update the hand, the animated
 * preview of the latest play built by BuildPreview, the turn owner held in ScrollOffset and the
 * TimerDeadline. OnRefresh sends the selection once it passes the requiresLowest and
 * HandRules.CanBeat checks. Update2 steps the animations, expires the turn timer and chooses the
 * offered commands, and DrawContent paints the layers in a fixed order.
 */
using System;
using App.Core;
using App.Localization;
using App.Lobby;
using Core;
using Gameplay;
using Network;
namespace Game.Screens
{

    /// <summary>
    /// GridSpan and GridStep are static and are rewritten by every constructor call, so all
    /// instances share the values from the most recent construction.
    /// </summary>
    public class InventoryScreen : LobbyScreen
    {
        
        /// <summary>
        /// Tiles of the latest play, built by BuildPreview. InitLayout sets this to null, and the
        /// reset paths set it to an empty list. OnRefresh skips the CanBeat check in both cases.
        /// </summary>
        public ObjectList PreviewItems;
        
        /// <summary>
        /// Codes of the latest play, passed to HandRules.CanBeat together with PreviewIndex.
        /// </summary>
        public sbyte[] PreviewCodes;
        
        /// <summary>
        /// Classify result for PreviewCodes; -1 after every reset.
        /// </summary>
        public sbyte PreviewIndex;
        
        /// <summary>
        /// Tiles set by SetExtras and drawn as a centred strip at mid-height while playing or
        /// paused; null disables that drawing.
        /// </summary>
        public ObjectList ExtraItems;
        
        /// <summary>
        /// Sorted codes of the currently highlighted hand tiles, recomputed on every toggle; this
        /// is the array OnRefresh sends.
        /// </summary>
        private sbyte[] selectedCodes;
        
        /// <summary>
        /// Classify result for selectedCodes; -1 means the selection is not a recognised kind, and
        /// Update2 then withholds WatchButton.
        /// </summary>
        private sbyte selectedKind;

        /// <summary>
        /// The local hand. StartSession stores the caller's list reference itself and sorts it in
        /// place, so the caller sees the same order.
        /// </summary>
        public ObjectList PlacedItems;

        /// <summary>
        /// Built with command id 7, the id OnCommand routes to OpenPanel.
        /// </summary>
        private DrawCommand passCommand;

        /// <summary>
        /// True from BuildPreview until one UpdatePreviewState pass finds every preview tile's Step
        /// returning -1.
        /// </summary>
        private bool previewAnimating;

        /// <summary>
        /// Base tile spacing: 26 on screens narrower than 200, 72 otherwise, and 144 when
        /// Controller.Difficulty is 2, whatever the width.
        /// </summary>
        public static int GridSpan;

        /// <summary>
        /// Used only by DrawTurnInfo to lift the countdown box for seat order 2 above the hand row.
        /// </summary>
        public static int GridStep;

        /// <summary>
        /// X of the first hand tile, computed by LayoutItems(false) and reused unchanged by
        /// LayoutItems(true).
        /// </summary>
        private int rowStartX;

        /// <summary>
        /// Baseline Y of the hand row; highlighted tiles target rowY - 15.
        /// </summary>
        private int rowY;

        /// <summary>
        /// Set when a touch starts on a hand tile and cleared when Tick handles the release.
        /// </summary>
        private bool isDragging;

        /// <summary>
        /// Pointer minus tile position at touch start, so a dragged tile keeps the point where it
        /// was grabbed under the finger.
        /// </summary>
        private int dragOffsetX;

        private int dragOffsetY;

        /// <summary>
        /// Index of the touched hand tile, or -1 when the touch missed every tile.
        /// </summary>
        private int dragIndex;
        
        /// <summary>
        /// Set by StartSession when the local hand contains code 0. While it is set, OnRefresh
        /// rejects any selection without code 0, and the flag clears after the first selection that
        /// passes.
        /// </summary>
        private bool requiresLowest;
        
        /// <summary>
        /// When false, StartSession never sets requiresLowest.
        /// </summary>
        public bool AllowReassign = true;
        
        public static InventoryScreen Instance5;
        
        /// <summary>
        /// Lazily creates the shared instance on first call and returns the cached one afterwards.
        /// </summary>
        public static InventoryScreen GetInstance()
        {
            if (Instance5 != null)
                return Instance5;
            return Instance5 = new InventoryScreen();
        }

        public InventoryScreen()
        {
            // Id 7 ties this command to the branch in OnCommand that opens the panel.
            passCommand = new DrawCommand(StringTable.Text027, 7);
            RefreshRowY();
            // For example, a width of 176 gives 26/32 and a width of 240 gives 72/97. The
            // Difficulty check that follows replaces either pair with 144/194.
            if (GameScreen.ScreenWidth < 200)
            {
                GridSpan = 26;
                GridStep = 32;
            }
            else
            {
                GridSpan = 72;
                GridStep = 97;
            }
            if (Controller.Difficulty == 2)
            {
                GridSpan = 144;
                GridStep = 194;
            }
        }

        /// <summary>
        /// Clears the preview, the selection and the turn owner (ScrollOffset -1) before the base
        /// reset. PlacedItems is left as it is.
        /// </summary>
        public override void ResetTimers()
        {
            PreviewItems = new ObjectList();
            PreviewIndex = -1;
            PreviewCodes = new sbyte[0];
            ScrollAmount = -1;
            selectedCodes = new sbyte[0];
            selectedKind = -1;
            ScrollOffset = -1;
            ExtraItems = new ObjectList();
            base.ResetTimers();
        }
        
        /// <summary>
        /// Command 7, the pass command, opens a confirmation box. Every other id goes to the base
        /// screen.
        /// </summary>
        public override void OnCommand(int a)
        {
            if (a == 7)
            {
                OpenPanel();
                return;
            }
            base.OnCommand(a);
        }
        
        public void RefreshRowY()
        {
            rowY = BaseScreen.ContentHeight();
        }
        
        /// <summary>
        /// Re-reads the content height before laying out the hand, because rowY feeds every tile
        /// target. Nulling PreviewItems afterwards hides the preview until the next BuildPreview.
        /// </summary>
        public override void InitLayout()
        {
            base.InitLayout();
            RefreshRowY();
            if (LobbyScreen.IsPlaying)
            {
                LayoutItems(false);
            }
            PreviewItems = null;
        }
        
        public override void Refresh()
        {
            ResetTimers();
            base.Refresh();
        }
        
        /// <summary>
        /// The box's command uses id 0, which is the id OnPointer handles by ending the local turn.
        /// </summary>
        protected void OpenPanel()
        {
            GameScreen.MessageBox.Open(StringTable.Text047, new DrawCommand(StringTable.Text014, 0, this), GameScreen.CloseAction);
        }
        
        /// <summary>
        /// Swaps the elements at a and b through a temporary, so a == b leaves the list unchanged.
        /// </summary>
        private static void SwapItems(ObjectList javaBaseArrayList, int a, int b)
        {
            object tmpFirst = javaBaseArrayList.GetAt(b);
            javaBaseArrayList.SetAt(javaBaseArrayList.GetAt(a), b);
            javaBaseArrayList.SetAt(tmpFirst, a);
        }

        /// <summary>
        /// Sorts in place into ascending gfd order by swapping whenever a later element is smaller.
        /// Example [5,2,7,1]: i=0 gives [1,5,7,2], i=1 gives [1,2,7,5], i=2 gives [1,2,5,7].
        /// </summary>
        private void SortByCode(ObjectList javaBaseArrayList)
        {
            for (int num = javaBaseArrayList.GetCount(), i = 0; i < num-1; i++)
            {
                for (int j = i+1; j < num; j++)
                {
                    Tile val = (Tile)javaBaseArrayList.GetAt(i);
                    Tile val2 = (Tile)javaBaseArrayList.GetAt(j);
                    if (val.gfd > val2.gfd)
                    {
                        SwapItems(javaBaseArrayList, i, j);
                    }
                }
            }
        }
        
        /// <summary>
        /// Id 0 clears the turn owner and requiresLowest, sends SendIdentityQuery and closes
        /// overlays. Other ids go to the base screen.
        /// </summary>
        public override void OnPointer(int a, int b)
        {
            if (a == 0)
            {
                ScrollOffset = -1;
                requiresLowest = false;
                PacketSender2.GetInstance().SendIdentityQuery();
                GameScreen.CloseOverlays();
                return;
            }
            base.OnPointer(a, b);
        }
        
        /// <summary>
        /// Flips the highlight of the tile at ScrollAmount, which must be a valid index, and names
        /// the resulting kind in a banner when it is recognised. Unlike SetSelected, it does not
        /// re-lay out the row.
        /// </summary>
        protected void ToggleSelected()
        {
            ((Tile)PlacedItems.GetAt(ScrollAmount)).isHighlighted = !((Tile)PlacedItems.GetAt(ScrollAmount)).isHighlighted;
            selectedCodes = GetSelectedCodes();
            selectedKind = HandRules.Classify(selectedCodes);
            if (selectedKind != -1)
            {
                ShowBanner(StringTable.HandKindNames[selectedKind], 10, -1);
            }
        }
        
        /// <summary>
        /// b is the seat side of the player who played. It chooses where the tiles fly in from: 2
        /// from the local hand, 0 from above the top edge, 3 from past the right edge and 1 from
        /// past the left edge. Any other value starts them at (0,0).
        /// </summary>
        public void BuildPreview(sbyte[] a, int b)
        {
            int num = 0;
            int num2 = 0;
            switch (b)
            {
                case 2:
                    num = GameScreen.CenterX;
                    num2 = GameScreen.ScreenHeight + GameScreen.HeaderOffset - 20;
                    // The break leaves only the inner loop, and the scan runs from the end, so the
                    // lowest-index hand tile whose code was played supplies the start point.
                    // Bottom centre is used when none match.
                    for (int num3 = PlacedItems.GetCount()-1; num3 >= 0; num3--)
                    {
                        Tile val = (Tile)PlacedItems.GetAt(num3);
                        for (int k = 0; k < a.Length; k++)
                        {
                            if (val.gfd == a[k])
                            {
                                num = val.posX;
                                num2 = val.posY;
                                break;
                            }
                        }
                    }
                    break;
                case 0:
                    num = GameScreen.CenterX;
                    num2 = -27;
                    break;
                case 3:
                    num = GameScreen.ScreenWidth + 10;
                    num2 = (GameScreen.ScreenHeight + GameScreen.HeaderOffset) / 2 - 20;
                    break;
                case 1:
                    num = -10;
                    num2 = (GameScreen.ScreenHeight + GameScreen.HeaderOffset) / 2 - 20;
                    break;
            }
            // Random offsets from TrigMath.Rng.apd shift the landing centre of each preview.
            int num4 = GameScreen.CenterX + TrigMath.Rng.apd(20);
            int num5 = GameScreen.CenterY - 20 + TrigMath.Rng.apd(25);
            if (GameScreen.ScreenWidth < 150)
            {
                num5 += 20;
            }
            int num6 = a.Length;
            // Spacing is capped at 12. Example: width 240 with 5 codes gives 180/5+1=37, capped to
            // 12, and num8=(60>>1)+6=36, so targets run num4-36, -24, -12, 0, +12.
            int num7 = (GameScreen.ScreenWidth - 60) / num6 + 1;
            if (num7 > 12)
            {
                num7 = 12;
            }
            int num8 = (num7 * num6 >> 1) + 6;
            previewAnimating = true;
            PreviewItems = new ObjectList();
            PreviewCodes = a;
            for (int m = 0; m < num6; m++)
            {
                Tile val2 = new Tile(a[m]);
                // Start X values are spread by the hand spacing DefaultDelay, while targets use
                // the tighter preview spacing.
                val2.posX = num + m * DefaultDelay;
                val2.posY = num2;
                val2.targetX = num4 - num8;
                val2.targetY = num5;
                num8 -= num7;
                PreviewItems.Add(val2);
            }
            PreviewIndex = HandRules.Classify(PreviewCodes);
        }
        
        /// <summary>
        /// Sends the current selection, after two gates. The requiresLowest gate demands code 0 in
        /// the selection. The CanBeat gate applies only when a previous play is shown. Either
        /// failure shows a message for the local team and returns without sending.
        /// </summary>
        public override void OnRefresh()
        {
            base.OnRefresh();
            if (requiresLowest)
            {
                bool flag = false;
                for (int num = 0; num < selectedCodes.Length; num++)
                {
                    if (selectedCodes[num] == 0)
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    LobbyScreen.ShowPlayerMessage(GameBootstrap.Connection.Team, StringTable.Text048);
                    return;
                }
                requiresLowest = false;
            }
            if (PreviewItems != null && PreviewItems.GetCount() != 0 && !HandRules.CanBeat(selectedCodes, selectedKind, PreviewCodes, PreviewIndex))
            {
                LobbyScreen.ShowPlayerMessage(GameBootstrap.Connection.Team, StringTable.Text049);
                return;
            }
            // Clearing ScrollOffset and ItemLeft ends the local turn on screen until ApplyResult
            // or SwitchTo names the next player.
            PacketSender2.GetInstance().SendByteArrayCommand(LevelMajor, LevelMinor, selectedCodes);
            ScrollOffset = -1;
            ItemLeft = null;
        }
        
        /// <summary>
        /// Sets the highlight explicitly, recomputes the selection and re-lays out the row, which
        /// moves a highlighted tile 15 px up.
        /// </summary>
        private void SetSelected(bool a)
        {
            ((Tile)PlacedItems.GetAt(ScrollAmount)).isHighlighted = a;
            selectedCodes = GetSelectedCodes();
            selectedKind = HandRules.Classify(selectedCodes);
            LayoutItems(false);
        }
        
        /// <summary>
        /// Runs the gesture state machine each frame. A touch start picks the tile under the
        /// pointer, a held touch drags it, and the release is read as a tap when the pointer moved
        /// under 10 px on both axes, or as a drop onto another tile otherwise.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            if (GameScreen.IsTouchBegan)
            {
                dragIndex = -1;
                if (IsPlaying && PlacedItems != null && PlacedItems.GetCount() > 0)
                {
                    // Tiles are tested from last to first because later tiles are drawn on top of
                    // earlier ones.
                    for (int num = PlacedItems.GetCount()-1; num >= 0; num--)
                    {
                        Tile val = (Tile)PlacedItems.GetAt(num);
                        if (val.IsUnderPointer())
                        {
                            isDragging = true;
                            dragIndex = num;
                            dragOffsetX = GameScreen.PointerX - val.posX;
                            dragOffsetY = GameScreen.PointerY - val.posY;
                            break;
                        }
                    }
                }
                // Clearing the flag consumes the touch-start event so it is handled once.
                GameScreen.IsTouchBegan = false;
            }
            if (isDragging)
            {
                if (GameScreen.IsTouchActive)
                {
                    // Both axes must exceed 5 px. A drag of 30 px sideways and 2 px vertically
                    // does not move the tile.
                    if (TrigMath.Abs(GameScreen.GetDragDeltaX()) > 5 && TrigMath.Abs(GameScreen.GetDragDeltaY()) > 5 && dragIndex != -1)
                    {
                        Tile val2 = (Tile)PlacedItems.GetAt(dragIndex);
                        val2.posX = GameScreen.PointerX - dragOffsetX;
                        val2.posY = GameScreen.PointerY - dragOffsetY;
                        return;
                    }
                }
                else if (GameScreen.IsDragging)
                {
                    // The release counts as a tap only when the drag stayed under 10 px on both
                    // axes.
                    if (TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10)
                    {
                        if (dragIndex != -1)
                        {
                            ScrollAmount = dragIndex;
                            Tile val3 = (Tile)PlacedItems.GetAt(dragIndex);
                            SetSelected(!((Tile)PlacedItems.GetAt(ScrollAmount)).isHighlighted);
                            if (val3.isHighlighted)
                            {
                                val3.targetY = rowY - 15;
                            }
                            else
                            {
                                val3.targetY = rowY;
                            }
                        }
                    }
                    else if (dragIndex != -1 && PlacedItems != null && PlacedItems.GetCount() > 0)
                    {
                        for (int num2 = PlacedItems.GetCount()-1; num2 >= 0; num2--)
                        {
                            Tile val5 = (Tile)PlacedItems.GetAt(num2);
                            if (num2 != dragIndex && val5.IsUnderPointer())
                            {
                                Tile val6 = (Tile)PlacedItems.GetAt(dragIndex);
                                val6.posX = GameScreen.PointerX - dragOffsetX;
                                val6.posY = GameScreen.PointerY - dragOffsetY;
                                MoveItem(dragIndex, num2);
                                break;
                            }
                        }
                    }
                    // These resets run after a tap, after a drop and after a release over empty
                    // space alike.
                    dragIndex = -1;
                    isDragging = false;
                    GameScreen.IsDragging = false;
                }
            }
        }
        
        /// <summary>
        /// Moves the tile content at index num to index num3 by copying contents one slot along
        /// with Tile.CopyFrom; the Tile objects stay in place. Each shifted slot keeps its own
        /// target but takes its neighbour's current position, so tiles animate from where they
        /// were. Example num=1, num3=3: slot 1 gets slot 2's content, slot 2 gets slot 3's, and
        /// slot 3 gets the saved copy of the original slot 1. Equal indices change nothing.
        /// </summary>
        private void MoveItem(int num, int num3)
        {
            if (num < num3)
            {
                Tile val = (Tile)PlacedItems.GetAt(num);
                int x = val.posX;
                int y = val.posY;
                Tile val2 = (Tile)PlacedItems.GetAt(num3);
                // A detached copy of the moving tile, because its slot is overwritten during the
                // shift.
                Tile val3 = new Tile(-1);
                Tile.CopyFrom(val3, val);
                for (int i = num; i < num3; i++)
                {
                    Tile val4 = (Tile)PlacedItems.GetAt(i);
                    int gft = val4.targetX;
                    int gfs = val4.targetY;
                    Tile val5 = (Tile)PlacedItems.GetAt(i + 1);
                    int gfe = val5.posX;
                    int gff = val5.posY;
                    Tile.CopyFrom(val4, val5);
                    val4.targetX = gft;
                    val4.targetY = gfs;
                    val4.posX = gfe;
                    val4.posY = gff;
                }
                Tile.CopyFrom(val2, val3);
                val2.posX = x;
                val2.posY = y;
                return;
            }
            if (num <= num3)
            {
                return;
            }
            // Mirror of the branch above for a move toward a lower index: contents shift up by one
            // slot, from num down to num3.
            Tile val6 = (Tile)PlacedItems.GetAt(num);
            int x2 = val6.posX;
            int y2 = val6.posY;
            Tile val7 = (Tile)PlacedItems.GetAt(num3);
            Tile val8 = new Tile(-1);
            Tile.CopyFrom(val8, val6);
            for (int j = num; j > num3; j--)
            {
                Tile val9 = (Tile)PlacedItems.GetAt(j);
                int gft2 = val9.targetX;
                int gfs2 = val9.targetY;
                Tile val10 = (Tile)PlacedItems.GetAt(j-1);
                int gfe2 = val10.posX;
                int gff2 = val10.posY;
                Tile.CopyFrom(val9, val10);
                val9.targetX = gft2;
                val9.targetY = gfs2;
                val9.posX = gfe2;
                val9.posY = gff2;
            }
            Tile.CopyFrom(val7, val8);
            val7.posX = x2;
            val7.posY = y2;
        }
        
        /// <summary>
        /// Advances the hand animations and the turn timer, and chooses which commands are offered
        /// for the current turn state.
        /// </summary>
        public override void Update2()
        {
            base.Update2();
            if (IsPlaying && PlacedItems != null && PlacedItems.GetCount() > 0)
            {
                for (int num = PlacedItems.GetCount()-1; num >= 0; num--)
                {
                    Tile val = (Tile)PlacedItems.GetAt(num);
                    // A Step result of 1 stops the loop, so lower-index tiles are not stepped in
                    // that frame. A result of -1 clears isSelected, and from then on DrawPlaced
                    // draws the real tile instead of a placeholder.
                    int gfu = val.Step();
                    if (gfu == 1)
                    {
                        break;
                    }
                    if (gfu == -1)
                    {
                        val.isSelected = false;
                    }
                }
            }
            // A TimerDeadline of 0 means no timer is running. When it expires on the local
            // player's turn, the client sends SendIdentityQuery and clears the turn owner. The
            // deadline is cleared in either case.
            if (TimerDeadline != 0L)
            {
                CurrentTicks = Environment.TickCount;
                if (CurrentTicks > TimerDeadline)
                {
                    if (ScrollOffset == GameBootstrap.Connection.Team)
                    {
                        PacketSender2.GetInstance().SendIdentityQuery();
                        ScrollOffset = -1;
                    }
                    TimerDeadline = 0L;
                }
            }
            // During a replay, only LeaveButton is offered. On the local turn, pass is always
            // offered, and WatchButton is offered only for a non-empty, recognised selection.
            // Otherwise, nothing is offered.
            if (IsPlaying || IsPaused3)
            {
                if (IsReplay)
                {
                    ItemUp = null;
                    ItemDown = LeaveButton;
                    ItemLeft = null;
                }
                else if (ScrollOffset == GameBootstrap.Connection.Team)
                {
                    ItemLeft = passCommand;
                    if (GetSelectedCodes().Length != 0)
                    {
                        if (selectedKind != -1)
                        {
                            ItemDown = WatchButton;
                        }
                        else
                        {
                            ItemDown = null;
                        }
                    }
                    else
                    {
                        ItemDown = null;
                    }
                }
                else
                {
                    ItemLeft = null;
                    ItemDown = null;
                }
                UpdatePreviewState();
                return;
            }
            UpdateTimer();
            ItemLeft = null;
        }
        
        /// <summary>
        /// a=true keeps the spacing and start X and snaps each tile straight to its target. a=false
        /// recomputes the spacing and lets tiles animate.
        /// </summary>
        private void LayoutItems(bool a)
        {
            if (PlacedItems.GetCount() > 0 && !a)
            {
                int num = 12;
                // DefaultDelay ends up equal to this value, capped at two thirds of GridSpan.
                // Example: width 240, GridSpan 72 and 13 tiles give (240-36)/13=15, under the cap
                // of 48.
                num = (GameScreen.ScreenWidth - GridSpan / 2) / PlacedItems.GetCount();
                if (num > GridSpan / 3 * 2)
                {
                    num = GridSpan / 3 * 2;
                }
                DefaultDelay = (GameScreen.ScreenWidth - 60) / PlacedItems.GetCount() + 1;
                if (DefaultDelay > num)
                {
                    DefaultDelay = num;
                }
                if (DefaultDelay < 9)
                {
                    DefaultDelay = 9;
                }
                DefaultDelay = num;
                // Centres the row, then clamps it to at least GridSpan/2. In the 13-tile example,
                // (240-(195+57))>>1 gives -6, and adding 36 gives 30, which is then raised to 36.
                rowStartX = (GameScreen.ScreenWidth - (DefaultDelay * PlacedItems.GetCount() + (GridSpan - DefaultDelay)) >> 1) + GridSpan / 2;
                if (rowStartX < GridSpan / 2)
                {
                    rowStartX = GridSpan / 2;
                }
            }
            int num2 = PlacedItems.GetCount();
            int num3 = rowStartX;
            for (int i = 0; i < num2; i++)
            {
                Tile val = (Tile)PlacedItems.GetAt(i);
                int num4 = 0;
                if (val.isHighlighted)
                {
                    num4 = -15;
                }
                val.SetTarget(num3, rowY + num4);
                num3 += DefaultDelay;
                if (a)
                {
                    val.posX = val.targetX;
                    val.posY = val.targetY;
                }
            }
        }
        
        /// <summary>
        /// Steps every preview tile each frame while animating, and stops only after a pass in
        /// which all of them return -1.
        /// </summary>
        public void UpdatePreviewState()
        {
            if (PreviewItems != null && previewAnimating)
            {
                int num = 0;
                for (int i = 0; i < PreviewItems.GetCount(); i++)
                {
                    if (((Tile)PreviewItems.GetAt(i)).Step() == -1)
                    {
                        num++;
                    }
                }
                if (num == PreviewItems.GetCount())
                {
                    previewAnimating = false;
                }
            }
        }
        
        /// <summary>
        /// Content is painted first so the base screen's drawing lands on top.
        /// </summary>
        public override void Draw(GuiPainter graphics)
        {
            this.DrawContent(graphics);
            base.Draw(graphics);
        }

        /// <summary>
        /// The calls run in layering order: preview, players, turn info, hand, extras, then slot
        /// labels on top. Turn info and extras show while playing or paused, and the hand only
        /// while playing.
        /// </summary>
        public override void DrawContent(GuiPainter e)
        {
            base.DrawContent(e);
            GameScreen.BeginCameraTransform(e);
            DrawPreview(e);
            DrawPlayers(e);
            if (IsPlaying || IsPaused3)
            {
                DrawTurnInfo(e);
            }
            if (IsPlaying)
            {
                DrawPlaced(e);
            }
            if (IsPlaying || IsPaused3)
            {
                DrawExtras(e);
            }
            DrawSlotLabels(e);
            GameScreen.BeginCameraTransform(e);
        }
        
        /// <summary>
        /// For each of the four occupied slots, SlotOrder gives the seat side. Seat 2 lifts the
        /// score label 60 px, and seats 1 and 3 nudge it 10 px left and right. The countdown box
        /// appears only for the turn owner and is hidden when LeaveButton is offered.
        /// </summary>
        private void DrawTurnInfo(GuiPainter a)
        {
            for (int num = 0; num < 4; num++)
            {
                Actor val = (Actor)Slots2.GetAt(num);
                if (val.Team != -1)
                {
                    int num2 = 0;
                    int num3 = 0;
                    if (SlotOrder[num] == 2)
                    {
                        num2 = -60;
                    }
                    if (SlotOrder[num] == 1)
                    {
                        num3 = -10;
                    }
                    else if (SlotOrder[num] == 3)
                    {
                        num3 = 10;
                    }
                    if (GameScreen.ScreenWidth > 160)
                    {
                        string str = val.GetTotalScore() + StringResources.GetString78() + StringTable.GetDefaultName();
                        Fonts.FontRenderer.DrawText(a, str, SeatPositions[SlotOrder[num]].X + num3, SeatPositions[SlotOrder[num]].Y + 5 + num2, SeatPositions[SlotOrder[num]].Z);
                    }
                    if (val.Team == ScrollOffset && ItemDown != LeaveButton)
                    {
                        string text = StringResources.GetString5();
                        if (TimerDeadline != 0L)
                        {
                            // Remaining seconds come from negating (now - deadline)/1000. Example:
                            // 12,500 ms left gives -12500/1000 = -12, since division truncates
                            // toward zero, so the box shows 12. CurrentTicks is refreshed only in
                            // Update2.
                            long num4 = (CurrentTicks - TimerDeadline) / 1000L;
                            text += -num4;
                        }
                        int num5 = SeatPositions[SlotOrder[num]].X;
                        int num6 = SeatPositions[SlotOrder[num]].Y + Controller.box;
                        if (SlotOrder[num] == 2)
                        {
                            // For the bottom seat, the box sits above the hand row instead of at
                            // the seat position.
                            num6 = rowY - GridStep / 2 - (Fonts.BodyFont.GetLineHeight() + 4);
                        }
                        ListMenu.DrawRect(num5 - 10, num6, 22, Fonts.BodyFont.GetLineHeight() + 2, 16776365, a);
                        a.SetColor(332544);
                        a.DrawOutline(num5 - 10, num6, 22, Fonts.BodyFont.GetLineHeight() + 2);
                        Fonts.BodyFont.DrawText(a, text, num5, num6 + 1, 2);
                    }
                }
            }
        }
        
        /// <summary>
        /// A tile still marked isSelected is drawn as a fresh placeholder Tile(-1, false) at its
        /// position. Draw style then depends on the screen and the tile. Narrow screens use
        /// DrawWithState. The last or a highlighted tile uses DrawHighlight. Wide spacing or a
        /// moving tile uses DrawFace. All other tiles use the plain Draw.
        /// </summary>
        public void DrawPlaced(GuiPainter a)
        {
            if (IsPlaying && PlacedItems != null && PlacedItems.GetCount() > 0)
            {
                for (int num = PlacedItems.GetCount(), i = 0; i < num; i++)
                {
                    Tile val = (Tile)PlacedItems.GetAt(i);
                    Tile val2 = new Tile(-1, false);
                    val2.posX = val.posX;
                    val2.posY = val.posY;
                    if (!val.isSelected)
                    {
                        val2 = (Tile)PlacedItems.GetAt(i);
                    }
                    if (GameScreen.ScreenWidth < 150)
                    {
                        val2.DrawWithState(a, false);
                    }
                    else if (i == num - 1 || val.isHighlighted || (val2 != null && val2.isHighlighted))
                    {
                        val2.DrawHighlight(a);
                    }
                    else if (DefaultDelay > 14 || val2.posX != val2.targetX || val2.posY != val2.targetY)
                    {
                        val2.DrawFace(a);
                    }
                    else
                    {
                        val2.Draw(a);
                    }
                }
            }
        }
        
        /// <summary>
        /// Lays the extra tiles out afresh on every draw: spacing is capped at 6, the row is
        /// centred on CenterX, and the strip sits at the vertical middle of the play area.
        /// </summary>
        private void DrawExtras(GuiPainter a)
        {
            if (ExtraItems == null || ExtraItems.GetCount() == 0)
            {
                return;
            }
            int num = ExtraItems.GetCount();
            int num2 = (GameScreen.ScreenWidth - 30) / num + 1;
            if (num2 > 6)
            {
                num2 = 6;
            }
            int num3 = GameScreen.CenterX - (num2 * num >> 1) + 3;
            int num4 = (GameScreen.ScreenHeight + GameScreen.HeaderOffset) / 2;
            for (int i = 0; i < num; i++)
            {
                Tile val = (Tile)ExtraItems.GetAt(i);
                val.posX = num3;
                val.posY = num4;
                num3 += num2;
                if (GameScreen.ScreenWidth < 150)
                {
                    val.DrawWithState(a, false);
                }
                else if (i == num - 1)
                {
                    val.DrawHighlight(a);
                }
                else
                {
                    val.Draw(a);
                }
            }
        }
        
        /// <summary>
        /// Skips drawing when the preview is null or empty, since InitLayout and the reset paths
        /// leave it that way.
        /// </summary>
        private void DrawPreview(GuiPainter a)
        {
            if (PreviewItems == null || PreviewItems.GetCount() == 0)
            {
                return;
            }
            DrawPreviewItems(a);
        }
        
        /// <summary>
        /// Uses the same draw-style rules as the extras strip, with the last tile highlighted.
        /// </summary>
        private void DrawPreviewItems(GuiPainter a)
        {
            for (int num = PreviewItems.GetCount(), i = 0; i < num; i++)
            {
                Tile val = (Tile)PreviewItems.GetAt(i);
                if (GameScreen.ScreenWidth < 150)
                {
                    val.DrawWithState(a, false);
                }
                else if (i == num - 1)
                {
                    val.DrawHighlight(a);
                }
                else
                {
                    val.Draw(a);
                }
            }
        }
        
        /// <summary>
        /// cardType doubles as the turn length in seconds through RetryCount and TimerDeadline. The
        /// hand is sorted and parked at the screen centre with isSelected set, so each tile draws
        /// as a placeholder until its animation toward the layout target ends.
        /// </summary>
        public void StartSession(int playerId, sbyte cardType, ObjectList superPair)
        {
            base.OnSlotChanged(playerId, cardType);
            IsPlaying = true;
            requiresLowest = false;
            if (AllowReassign && playerId == GameBootstrap.Connection.Team)
            {
                for (int i = 0; i < superPair.GetCount(); i++)
                {
                    if (((Tile)superPair.GetAt(i)).gfd == 0)
                    {
                        requiresLowest = true;
                        break;
                    }
                }
            }
            ExtraItems = null;
            PreviewItems = new ObjectList();
            PreviewIndex = -1;
            PreviewCodes = new sbyte[0];
            IsReplay = false;
            PlacedItems = superPair;
            SortByCode(superPair);
            for (int num = 0; num < PlacedItems.GetCount(); num++)
            {
                Tile val = (Tile)PlacedItems.GetAt(num);
                val.posX = GameScreen.CenterX;
                val.posY = (GameScreen.ScreenHeight + GameScreen.HeaderOffset) / 2;
                val.isSelected = true;
            }
            RetryCount = cardType;
            TimerDeadline = Environment.TickCount + cardType * 1000;
            if (playerId == GameBootstrap.Connection.Team)
            {
                ItemLeft = passCommand;
            }
            Actor val2 = FindPlayer(playerId);
            ShowBanner(val2.Label + StringTable.Text051, 20, val2.Team);
            PreviewIndex = -1;
            PreviewCodes = new sbyte[0];
            ScrollAmount = 2;
            // ScrollOffset becomes the starting player. ApplyLayout then LayoutItems(false) give
            // the parked tiles their row targets.
            ScrollOffset = playerId;
            ApplyLayout();
            LayoutItems(false);
        }
        
        /// <summary>
        /// playerId -1 skips the preview. When the local player played, those codes leave the hand
        /// and the row is re-laid out. nextPlayerId becomes the turn owner, and a RetryCount of 0
        /// falls back to a 30-second turn.
        /// </summary>
        public void ApplyResult(int playerId, sbyte[] cards, int nextPlayerId)
        {
            requiresLowest = false;
            if (playerId != -1)
            {
                int num = FindPlayerIndex(playerId);
                BuildPreview(cards, SlotOrder[num]);
            }
            if (playerId == GameBootstrap.Connection.Team)
            {
                RemoveItems(cards);
                ScrollAmount = 0;
                LayoutItems(false);
            }
            ScrollOffset = nextPlayerId;
            if (ScrollOffset == GameBootstrap.Connection.Team)
            {
                if (GetSelectedCodes().Length == 0)
                {
                    ItemLeft = passCommand;
                }
                else
                {
                    ItemLeft = WatchButton;
                }
            }
            else
            {
                ItemLeft = null;
            }
            if (RetryCount == 0)
            {
                RetryCount = 30;
            }
            TimerDeadline = Environment.TickCount + RetryCount * 1000;
        }
        
        /// <summary>
        /// reset clears the table through Reset2 and empties the preview. The banner text depends
        /// on whether the player's label equals StringResources.GetString5(). Unlike ApplyResult,
        /// the timer here has no fallback when RetryCount is 0.
        /// </summary>
        public void SwitchTo(int playerId, int nextPlayerId, bool reset)
        {
            if (reset)
            {
                Reset2();
            }
            Actor val = FindPlayer(playerId);
            string text = StringResources.GetString5();
            if (val.Label.Equals(StringResources.GetString5()))
            {
                text = StringTable.Text020;
            }
            else
            {
                text = StringTable.Text027;
            }
            ShowBanner(text, 60, val.Team);
            ScrollOffset = nextPlayerId;
            if (reset)
            {
                PreviewItems = new ObjectList();
                PreviewIndex = -1;
                PreviewCodes = new sbyte[0];
            }
            if (ScrollOffset == GameBootstrap.Connection.Team)
            {
                if (GetSelectedCodes().Length == 0)
                {
                    ItemLeft = passCommand;
                }
                else
                {
                    ItemLeft = WatchButton;
                }
            }
            else
            {
                ItemLeft = null;
            }
            TimerDeadline = Environment.TickCount + RetryCount * 1000;
        }
        
        /// <summary>
        /// Sorts the caller's array in place and rebuilds ExtraItems from it. When the actor found
        /// for num has Team equal to num, the hand list is emptied in place.
        /// </summary>
        public void SetExtras(int num, sbyte[] a)
        {
            Actor val = FindPlayer(num);
            HandRules.SortCards(a);
            ExtraItems = new ObjectList();
            for (int i = 0; i < a.Length; i++)
            {
                ExtraItems.Add(new Tile(a[i]));
            }
            if (val != null && val.Team == num)
            {
                if (PlacedItems != null)
                {
                    PlacedItems.Clear();
                }
            }
        }
        
        /// <summary>
        /// The shown score is Score + pointWon floored at 0; for example, 5 + (-8) gives 0. status
        /// is added to the running total, which is also pushed to the connection for the local
        /// team. num3 is shown 1-based.
        /// </summary>
        public void AdjustSlot(int num2, sbyte num3, int status, int pointWon)
        {
            Actor val = FindPlayer(num2);
            if (val != null)
            {
                val.IsLocked = false;
                int num4 = val.Score + pointWon;
                if (num4 < 0)
                {
                    num4 = 0;
                }
                val.SetScoreDisplay(num4);
                val.SetScore(val.GetTotalScore() + status);
                if (val.Team == GameBootstrap.Connection.Team)
                {
                    GameBootstrap.Connection.SetScore(val.GetTotalScore());
                }
            }
            ShowPlayerMessage(num2, StringTable.Text053 + (num3 + 1));
        }
        
        /// <summary>
        /// Sets IsReplay, which makes Update2 offer only LeaveButton and hides the countdown box.
        /// </summary>
        public void MarkInteractive()
        {
            IsReplay = true;
        }
        
        /// <summary>
        /// Also makes the local player the turn owner, so the pass command appears on the next
        /// Update2.
        /// </summary>
        public void ShowMessage(string str)
        {
            ShowBanner(str, 100, GameBootstrap.Connection.Team);
            ScrollOffset = GameBootstrap.Connection.Team;
        }
        
        public void SetBusy(bool a)
        {
            Reset2();
            IsPlaying = a;
        }
        
        /// <summary>
        /// Walks backward so that RemoveAt does not shift tiles that have not been checked yet.
        /// </summary>
        public void RemoveItems(sbyte[] cards)
        {
            for (int num = PlacedItems.GetCount()-1; num >= 0; num--)
            {
                Tile val = (Tile)PlacedItems.GetAt(num);
                for (int i = 0; i < cards.Length; i++)
                {
                    if (val.gfd == cards[i])
                    {
                        PlacedItems.RemoveAt(num);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the highlighted tiles in row order, then sorts their codes with
        /// HandRules.SortCards. It returns an empty array when nothing is highlighted and requires
        /// PlacedItems to be non-null.
        /// </summary>
        public sbyte[] GetSelectedCodes()
        {
            ObjectList val = new ObjectList();
            int num = PlacedItems.GetCount();
            for (int i = 0; i < num; i++)
            {
                Tile val2 = (Tile)PlacedItems.GetAt(i);
                if (val2.isHighlighted)
                {
                    val.Add(val2);
                }
            }
            int num2 = val.GetCount();
            sbyte[] array = new sbyte[num2];
            for (int j = 0; j < num2; j++)
            {
                array[j] = ((Tile)val.GetAt(j)).gfd;
            }
            HandRules.SortCards(array);
            return array;
        }
    }
}
