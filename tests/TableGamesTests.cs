using App.Core;
using App.Dialogs;
using App.Lobby;
using Core;
using Game;
using Game.Screens;
using Gameplay;
using Network;
using Xunit;

// The table games: through a game hall's door in the world to the rooms (MarketMenu), a room's tables (ShopMenu) and a
// table's seats (LobbyScreen), then each game; the stand-in server answers from table-games.txt.
public class TableGamesTests : IDisposable
{
    public TableGamesTests() { GameHost.EnterWorld(); }

    // out of the hall by its own exit: the server brings the world back (80), which takes the game's handler off
    public void Dispose()
    {
        if (GameScreen.CurrentScene != MainScene.GetInstance())
        {
            GameScreen.OpenWaitBox();
            MarketMenu.GetInstance().OnCommand(2);
            GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance() && GameScreen.ActiveModal == null, 5000);
        }
    }

    static void Logged(string line) => Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains(line), 3000), line + " not in:\n" + string.Join("\n", GameHost.ServerLog.Split('\n').Where(l => l.Contains("recv ") || l.Contains("send ")).TakeLast(6)));

    // the game halls' doors on the world's map (world.txt: map 21, row 9, columns 4, 6, 8, 10): the player, where the login
    // puts him, taps the door, walks there and asks for the door's map (80 [door][-1]); the server answers 111 with the
    // hall's game
    static void EnterHall(int door)
    {
        int column = door == 72 ? 4 : door == 73 ? 6 : door == 76 ? 8 : 10;
        WorldMapTests.EnterTown(120, 120);
        WorldMapTests.TapMap(column * 24 + 12, 9 * 24 + 12);
        Logged($"recv 80 (6 bytes): byte {door}, byte -1,");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MarketMenu.GetInstance(), 5000));
    }

    // rooms, a room's tables (room 1's by default), a table (the first by default)
    static void SitAtTable(int door, string room = "tap 300 171", string table = "tap 128 102")
    {
        EnterHall(door);
        GameHost.Run("wait 3", room);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance(), 5000));
        GameHost.Run("wait 3", table);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene is LobbyScreen, 5000));
        GameHost.Run("wait 3");
    }

    [Fact]
    public void AHallsDoorShowsItsRoomsARoomItsTablesATableItsSeats()
    {
        EnterHall(73);
        Logged("send 111 (1 bytes");
        Assert.Same(GameMessageHandler.State, MahjongTable.GetInstance());
        GameHost.Run("wait 3");
        Assert.Contains("9", GameHost.Labels);
        GameHost.Run("tap 300 171");
        Logged("recv 97 (1 bytes): byte 1");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance(), 5000));
        GameHost.Run("wait 3");
        Assert.Equal(3, ShopMenu.GetInstance().items.GetCount());
        Assert.Contains("500", GameHost.Labels);
        // a slow drag straight down the list joins no table
        int joined = GameHost.Count("recv 98");
        GameHost.Run("drag 128 102 128 140 20", "wait 20");
        Assert.Equal(joined, GameHost.Count("recv 98"));
        GameHost.Run("tap 128 102");
        Logged("recv 98 (4 bytes): byte 1, byte 1, utf \"\"");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MahjongTable.GetInstance(), 5000));
        GameHost.Run("wait 3");
        Assert.Equal(1, LobbyScreen.HostId);
        Assert.Contains("carol", GameHost.Labels);
        Assert.Contains("player", GameHost.Labels);
        Assert.True(LobbyScreen.FindPlayer(7).IsLocked);
    }

    [Fact]
    public void ATableWithAPasswordTakesItAndTheTablesRefresh()
    {
        EnterHall(73);
        GameHost.Run("wait 3", "tap 300 171");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance(), 5000));
        // table 2 wants a password: the keyboard opens, what is typed goes with 98
        GameHost.Run("wait 3", "tap 304 102");
        Assert.True(GameHost.RunUntil(() => UnityEngine.TouchScreenKeyboard.visible, 3000));
        GameHost.Run("type pw", "key Return", "wait 70");
        Logged("recv 98 (6 bytes): byte 1, byte 2, utf \"pw\"");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MahjongTable.GetInstance(), 3000));
        ShopMenu.GetInstance().Show();
        int asked = GameHost.ServerLog.Split("recv 97 ").Length;
        ShopMenu.GetInstance().OnKeyUp(1);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Split("recv 97 ").Length > asked, 3000));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance() && ShopMenu.GetInstance().items.GetCount() == 3, 3000));
    }

    [Fact]
    public void TheSeatsReadyBetChatAndKickThroughTheServer()
    {
        SitAtTable(73);
        LobbyScreen table = LobbyScreen.Instance;
        Assert.Same(MahjongTable.GetInstance(), table);
        // ready: 16 [room][table][true]; the server's 16 marks the player ready
        table.OnCommand(5);
        Logged("recv 16 (3 bytes): byte 1, byte 1, bool true");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.FindPlayer(1).IsLocked, 3000));
        // bet: 29 [room][table][int]; the server's 29 sets the table's credits
        table.OnPointer(10, 0);
        Assert.True(GameHost.RunUntil(() => UnityEngine.TouchScreenKeyboard.visible, 3000));
        GameHost.Run("type 300", "key Return", "wait 70");
        Logged("recv 29 (6 bytes): byte 1, byte 1, int 300");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.Credits == 300, 3000));
        // chat: 28 [room][table][text]; the server's 99 shows it over the player
        table.OnPointer(12, 0);
        Assert.True(GameHost.RunUntil(() => UnityEngine.TouchScreenKeyboard.visible, 3000));
        GameHost.Run("type hi", "key Return", "wait 70");
        Logged("recv 28 (6 bytes): byte 1, byte 1, utf \"hi\"");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("hello table"), 3000));
        Assert.Contains("Message was sent.", GameHost.Labels);
        GameHost.Run("tap 400 450", "wait 5");
        Assert.Null(GameScreen.ActiveModal);
        // kick: the menu lists carol; 11 [room][table][int id]; the server's 11 takes her seat
        table.OnPointer(2, 0);
        GameHost.Run("wait 5", "tap 380 110", "wait 5");
        Logged("recv 11 (6 bytes): byte 1, byte 1, int 7");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.FindPlayer(7) == null, 3000));
    }

    static Tile[] Hand => (Tile[])typeof(MahjongTable).GetField("hand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(MahjongTable.GetInstance())!;

    // a tap on the hand's card with this code, near its top (the soft key sits over the middle of the hand): it rises
    static void TapCard(int code)
    {
        Tile card = Hand.First(t => t.code == code);
        float scale = ScreenScaler.Scale * GuiPainter.Scale;
        GameHost.Run("wait 20", $"tap {(int)(card.targetX * scale)} {(int)((card.targetY - LobbyScreen.SlotHeight / 2 + 4) * scale)}", "wait 5");
    }

    // Phỏm: the host starts (30), carol discards the 3 of suit 2 (14); the player takes the 3s of suits 0 and 1 and
    // eats it (114); lays his three melds down (115); discards his last card (31); after carol's discard he draws (113)
    // the 10 of suit 0, which goes onto his run 7-8-9 of suit 0 (116)
    [Fact]
    public void PhomEatsLaysDownAndSendsToAMeld()
    {
        SitAtTable(73);
        MahjongTable table = MahjongTable.GetInstance();
        table.OnCommand(2); // Start
        Logged("recv 30 (2 bytes): byte 1, byte 1");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.IsPlaying && table.ItemLeft != null, 3000)); // carol's discard: Eat and Draw
        TapCard(12);
        TapCard(13);
        table.OnCommand(7); // Eat
        Logged("recv 114 (8 bytes): byte 1, byte 1, bytes 0c0dffffff00");
        Assert.True(GameHost.RunUntil(() => Hand.Count(t => t.kind == 1) == 3 && Hand.Any(t => t.code == 14), 3000));
        table.OnCommand(9); // Show
        Logged("recv 115 (13 bytes): byte 1, byte 1, bytes 141516ff1c2024ff0d0c0e");
        Assert.True(GameHost.RunUntil(() => Hand.Count(t => t.code != -1) == 1, 3000));
        TapCard(1);
        table.OnCommand(4); // the discard key
        Logged("recv 31 (3 bytes): byte 1, byte 1, bytes 01");
        Assert.True(GameHost.RunUntil(() => table.ItemLeft != null, 3000));
        table.OnCommand(8); // Draw
        Logged("recv 113 (2 bytes): byte 1, byte 1");
        Logged("recv 116 (6 bytes): byte 1, byte 1, bytes 1c202428");
        Assert.True(GameHost.RunUntil(() => Hand.All(t => t.code == -1), 3000));
        // the round is over (51): the tip's OK clears it and the rooms come back
        Assert.True(GameHost.RunUntil(() => GameScreen.ActiveModal != null, 3000));
        GameHost.Run("wait 5", "tap 400 450");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MarketMenu.GetInstance() && !LobbyScreen.IsPlaying, 3000));
    }

    // the table's menu: its entry of command 5 (RetrySession) leaves the table
    static void LeaveTable()
    {
        LobbyScreen.Instance.OnCommand(0);
        GameHost.Run("wait 5");
        SocialTests.TapLabel(StringTable.ReadyText);
    }

    // "bye" said at the table: carol leaves (14); the options menu's Leave (15) brings the room's tables (97), the
    // player keeps his name and hosts the table he sits at next; room 1's table 3 is mid-round: its state comes (112)
    [Fact]
    public void LeavingTheTableKeepsThePlayerAndAMidRoundTableShowsItsRound()
    {
        SitAtTable(73);
        LobbyScreen table = LobbyScreen.Instance;
        table.OnPointer(12, 0);
        Assert.True(GameHost.RunUntil(() => UnityEngine.TouchScreenKeyboard.visible, 3000));
        GameHost.Run("type bye", "key Return", "wait 70", "tap 400 450", "wait 5");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.FindPlayer(7) == null, 3000));
        LeaveTable();
        Logged("recv 15 (2 bytes): byte 1, byte 1");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance(), 3000));
        Assert.Equal("player", GameBootstrap.Connection.Label);
        GameHost.Run("wait 3", "tap 128 102");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.FindPlayer(1) == GameBootstrap.Connection && LobbyScreen.FindPlayer(7) != null, 3000));
        Assert.Equal(1, LobbyScreen.HostId);
        LeaveTable();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance(), 3000));
        GameHost.Run("wait 3", "tap 480 102");
        Logged("send 112 (");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.IsPlaying && LobbyScreen.IsPaused3 && MahjongTable.GetInstance().ScrollOffset == 8, 3000));
        LeaveTable();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopMenu.GetInstance() && !LobbyScreen.IsPlaying, 3000));
    }

    // the rooms' Menu: its third entry asks for the map (127 [0]): the world (80); Join a room (18) seats the player
    // (98); at the table, Menu > Table info (24) shows it again (98)
    [Fact]
    public void TheRoomsMenuGoesToTheMapOrJoinsATableAndTableInfoShowsIt()
    {
        EnterHall(73);
        GameHost.Run("wait 3", "tap 707 446", "wait 5");
        SocialTests.TapLabel(StringTable.Text076);
        Logged("recv 127 (1 bytes): 00");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance() && !GameScreen.MessageBox.IsSpeaking, 5000));
        EnterHall(73);
        GameHost.Run("wait 3", "tap 707 446", "wait 5");
        SocialTests.TapLabel(StringTable.Text008);
        Logged("recv 18 (0 bytes)");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MahjongTable.GetInstance() && !GameScreen.MessageBox.IsSpeaking, 3000));
        int shown = GameHost.Count("send 98 ");
        MahjongTable.GetInstance().OnCommand(0);
        GameHost.Run("wait 5");
        SocialTests.TapLabel(StringTable.InfoText);
        Logged("recv 24 (4 bytes)");
        Assert.True(GameHost.RunUntil(() => GameHost.Count("send 98 ") > shown && !GameScreen.MessageBox.IsSpeaking, 3000));
    }

    // the 13-card table's rules: a card is rank * 4 + suit, rank 12 the 2
    [Fact]
    public void HandRulesClassifyHandsAndSayWhatBeatsWhat()
    {
        Assert.Equal(HandRules.Sequence, HandRules.Classify(new sbyte[] { 0, 5, 9 }));
        Assert.Equal(-1, HandRules.Classify(new sbyte[] { 40, 44, 48 }));                  // a run may not end on a 2
        Assert.Equal(HandRules.Pair, HandRules.Classify(new sbyte[] { 8, 11 }));
        Assert.Equal(HandRules.ConsecutivePairs3, HandRules.Classify(new sbyte[] { 0, 1, 4, 5, 8, 9 }));
        Assert.Equal(HandRules.Quad, HandRules.Classify(new sbyte[] { 20, 21, 22, 23 }));
        Assert.Equal(-1, HandRules.Classify(new sbyte[] { 0, 9 }));
        Assert.True(HandRules.CanBeat(new sbyte[] { 9 }, HandRules.Single, new sbyte[] { 8 }, HandRules.Single));
        Assert.False(HandRules.CanBeat(new sbyte[] { 7 }, HandRules.Single, new sbyte[] { 8 }, HandRules.Single));
        Assert.False(HandRules.CanBeat(new sbyte[] { 4, 8, 12, 16 }, HandRules.Sequence, new sbyte[] { 0, 4, 8 }, HandRules.Sequence));
        Assert.True(HandRules.CanBeat(new sbyte[] { 4, 8, 13 }, HandRules.Sequence, new sbyte[] { 0, 4, 8 }, HandRules.Sequence));
        // a quad cuts a 2; a red 2 (suit 2, 3) scores the whole base
        HandRules.BaseScore = 10;
        Assert.True(HandRules.CanBeat(new sbyte[] { 20, 21, 22, 23 }, HandRules.Quad, new sbyte[] { 51 }, HandRules.Single));
        Assert.Equal(10, HandRules.LastScore);
        Assert.True(HandRules.CanBeat(new sbyte[] { 20, 21, 22, 23 }, HandRules.Quad, new sbyte[] { 48 }, HandRules.Single));
        Assert.Equal(5, HandRules.LastScore);
        Assert.False(HandRules.CanBeat(new sbyte[] { 20, 21, 22, 23 }, HandRules.Quad, new sbyte[] { 44 }, HandRules.Single));
    }

    // the gem duel's board: three alike in a line; a swap of one cell into a line of two makes a match
    [Fact]
    public void TheGemBoardFindsAMoveAndAMatch()
    {
        var board = new GemBoardScreen();
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var cells = (MoveAgent[][])typeof(GemBoardScreen).GetField("cells", flags)!.GetValue(board)!;
        bool Has(string method, params object[] args) => (bool)typeof(GemBoardScreen).GetMethod(method, flags)!.Invoke(board, args)!;
        // a board with no two alike side by side: kinds 0..4 by (row + 2 * column) % 5
        for (int row = 0; row < 8; row++)
            for (int col = 0; col < 8; col++)
                cells[row][col] = new MoveAgent(0, 0, (row + 2 * col) % 5);
        Assert.False(Has("HasPossibleMove"));
        // row 3: kind 7 at columns 0 and 1, and at column 3 of row 4: a move (down-left of the line)
        cells[3][0].Speed = cells[3][1].Speed = cells[4][2].Speed = 7;
        Assert.True(Has("HasPossibleMove"));
        // the cell swapped into (3, 2) makes three in the row; cell (4, 2) where it stands makes none
        typeof(GemBoardScreen).GetField("swapSource", flags)!.SetValue(board, 3 * 8 + 2);
        typeof(GemBoardScreen).GetField("settling", flags)!.SetValue(board, false);
        cells[3][2].Speed = 7;
        Assert.True(Has("FormsMatch", 3 * 8 + 2));
        Assert.False(Has("FormsMatch", 4 * 8 + 3));
    }

    // the puzzle party (door 76) at room 9's table 3, which carol hosts (table-games.txt): the player's ready brings the
    // host's start (30); he taps slot 0 twice and slot 4 once and skips the time left: his counts go as 31, come back as
    // his lane (31) with the host's roll (27) and his turn to move (103); he drags slot 0's count onto slot 2 (115), says
    // OK (49), and the server's result (51) takes 100 from carol to him
    [Fact]
    public void PuzzlePartyTapsSlotsSwapsACountAndEndsWithTheResult()
    {
        SitAtTable(76, "tap 300 363", "tap 480 102");
        Assert.Same(PuzzleScreen.GetInstance(), GameScreen.CurrentScene);
        GameHost.Run("tap 356 446"); // I'm ready
        Logged("recv 16 (3 bytes): byte 9, byte 3, bool true");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.IsPlaying, 3000));
        // slots 0 and 4 at (315, 192) and (400, 275) on the screen; Skip
        GameHost.Run("tap 315 192", "wait 5", "tap 315 192", "wait 5", "tap 400 275", "wait 5", "tap 707 446");
        Logged("recv 31 (8 bytes): byte 9, byte 3, bytes 020000000100");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Confirm"), 3000));
        GameHost.Run("drag 315 192 485 192 5", "wait 5");
        Logged("recv 115 (4 bytes): byte 9, byte 3, bytes 0002");
        Assert.True(GameHost.RunUntil(() => PuzzleScreen.Instance3.laneSpecs[1][2] == 2, 3000));
        GameHost.Run("tap 707 446"); // Confirm
        Logged("recv 49 (2 bytes): byte 9, byte 3");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("1100 $") && GameHost.Labels.Contains("700 $"), 3000));
        GameHost.Run("tap 376 446", "wait 3"); // Reset: the round is over
        Assert.False(LobbyScreen.IsPlaying);
    }

    // the puzzle's moves on a board of its own (room 0, table 0: the server has no rule for it), the player at seat 1
    // beside the host: a tap counts on the slot it hits, six a round, none between slots; a drag swaps only from a slot
    // holding a count to another slot; the server's swap (115) lands only a count on another slot
    [Fact]
    public void PuzzleTapsCountOnTheSlotHitAndASwapMovesACountToAnotherSlot()
    {
        var kept = (LobbyScreen.Slots2, LobbyScreen.SlotCount, LobbyScreen.HostId);
        try
        {
            var seats = new ObjectList();
            foreach (int id in new[] { 7, GameBootstrap.Connection.Team, -1, -1, -1 }) seats.Add(new Actor { Team = id });
            (LobbyScreen.Slots2, LobbyScreen.SlotCount, LobbyScreen.HostId) = (seats, 5, 7);
            LobbyScreen.IsPlaying = LobbyScreen.IsPaused3 = false;
            var board = (PuzzleScreen)PuzzleScreen.GetInstance();
            LobbyScreen.LevelMajor = LobbyScreen.LevelMinor = 0;
            board.StartLevel(0, 0, 90);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var slots = (ObjectList)typeof(PuzzleScreen).GetField("slots", flags)!.GetValue(board)!;
            void Input() => typeof(PuzzleScreen).GetMethod("HandleInput", flags)!.Invoke(board, null);
            int X(int slot) => board.boardLeft + slot % 3 * (PuzzleScreen.slotWidth + 5) + PuzzleScreen.slotWidth / 2;
            int Y(int slot) => board.boardTop + slot / 3 * (PuzzleScreen.slotHeight + 4) + PuzzleScreen.slotHeight / 2;
            void Touch(int x, int y) { GameScreen.Instance.BeginTouch(x, y); Input(); }
            void Drag(int from, int to) { Touch(X(from), Y(from)); GameScreen.Instance.BeginDrag(X(to), Y(to)); Input(); }
            foreach (int slot in new[] { 0, 0, 4, 5, 5, 5, 5 }) Touch(X(slot), Y(slot));
            Touch(X(0) + PuzzleScreen.slotWidth / 2 + 2, Y(0));
            Assert.Equal(new[] { 2, 0, 0, 0, 1, 3 }, Enumerable.Range(0, 6).Select(i => ((Network.Slot)slots.GetAt(i)).Count));
            // the server's 31 gives seat 1 its lane, 103 its turn to move
            var handler = new GridStateHandler();
            handler.ProcessGridPacket(new Packet((sbyte)31, new sbyte[] { 0, 0, 1, 2, 0, 0, 0, 1, 3 }));
            handler.ProcessGridPacket(new Packet((sbyte)103, new sbyte[] { 0, 0, 1 }));
            Drag(1, 2);
            Drag(0, 0);
            Assert.False(board.isBusy);
            Drag(0, 2);
            Assert.True(board.isBusy && board.firstSlot == 0 && board.secondSlot == 2);
            handler.ProcessGridPacket(new Packet((sbyte)115, new sbyte[] { 0, 0, 1, 0, 2, 0 }));
            handler.ProcessGridPacket(new Packet((sbyte)115, new sbyte[] { 0, 0, 1, 2, 2, 5 }));
            Assert.Equal(new sbyte[] { 2, 0, 0, 0, 1, 3 }, board.laneSpecs[1]);
            handler.ProcessGridPacket(new Packet((sbyte)115, new sbyte[] { 0, 0, 1, 0, 2, 2 }));
            Assert.Equal(new sbyte[] { 2, 0, 2, 0, 1, 3 }, board.laneSpecs[1]);
        }
        finally
        {
            (LobbyScreen.Slots2, LobbyScreen.SlotCount, LobbyScreen.HostId) = kept;
            LobbyScreen.IsPlaying = LobbyScreen.IsPaused3 = false;
        }
    }

    // the 13-card table (door 72: FormationHandler, Game.Screens.InventoryScreen), room 2, table 3: the host starts
    // (30), the deal's 13 cards come in order; a drag reorders the hand; the player taps the pair of 3s and plays them
    // (31), carol beats them with the pair of 5s (shown); the player passes (49, confirmed); carol plays her last card,
    // the round is over: the player's cards left shown (50), places, scores and money (51)
    [Fact]
    public void ThirteenCardsDealPlayReorderPassAndTheRoundsResult()
    {
        SitAtTable(72, "tap 300 235");
        var table = Game.Screens.InventoryScreen.GetInstance();
        Assert.Same(table, GameScreen.CurrentScene);
        GameHost.Run("wait 7", "tap 400 450"); // Start match
        Logged("recv 30 (2 bytes): byte 2, byte 3");
        Logged("recv 53 (2 bytes): byte 2, byte 3");
        sbyte[] Hand() => Enumerable.Range(0, table.PlacedItems.GetCount()).Select(i => ((Tile)table.PlacedItems.GetAt(i)).code).ToArray();
        bool Settled() => LobbyScreen.IsPlaying && Enumerable.Range(0, table.PlacedItems.GetCount()).Select(i => (Tile)table.PlacedItems.GetAt(i)).All(c => c.posX == c.targetX && c.posY == c.targetY);
        Assert.True(GameHost.RunUntil(Settled, 5000));
        Assert.Equal(new sbyte[] { 0, 1, 6, 9, 13, 17, 22, 26, 30, 35, 40, 44, 50 }, Hand());
        Assert.Contains("Skip my turn", GameHost.Labels); // the soft keys are drawn after the cards' faces
        // a card's left edge (the cards overlap from the left), near its top; the last card dragged onto the third
        string At(int index, int down = 0) => $"{(int)((72 + 32 * index - 32) * 1.6)} {(int)((252 + down) * 1.6)}";
        GameHost.Run($"drag {At(12)} {At(2, 10)} 10", "wait 10");
        Assert.Equal(new sbyte[] { 0, 1, 50, 6, 9, 13, 17, 22, 26, 30, 35, 40, 44 }, Hand());
        Assert.True(GameHost.RunUntil(Settled, 5000));
        GameHost.Run($"tap {At(0)}", "wait 5", $"tap {At(1)}", "wait 5");
        Assert.Same(LobbyScreen.WatchButton, table.ItemDown);
        GameHost.Run("tap 400 450"); // the play key
        Logged("recv 31 (5 bytes): byte 2, byte 3, bytes 020001");
        Assert.True(GameHost.RunUntil(() => table.PreviewCodes.SequenceEqual(new sbyte[] { 10, 11 }) && table.ScrollOffset == 1, 3000));
        Assert.Equal(new sbyte[] { 50, 6, 9, 13, 17, 22, 26, 30, 35, 40, 44 }, Hand());
        Assert.Equal(HandRules.Pair, table.PreviewIndex);
        GameHost.Run("wait 5", "tap 720 450", "wait 5"); // Skip my turn: the confirm's Yes
        Assert.Contains("Yes", GameHost.Labels);
        GameHost.Run("tap 70 450");
        Logged("recv 49 (2 bytes): byte 2, byte 3");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.FindPlayer(7).GetTotalScore() == 810 && LobbyScreen.FindPlayer(1).GetTotalScore() == 990, 3000));
        Assert.Equal(new sbyte[] { 51 }, table.PreviewCodes);
        Assert.Equal(11, table.ExtraItems.GetCount());
        Assert.Equal(900, LobbyScreen.FindPlayer(1).Score);
        Assert.Equal(900, LobbyScreen.FindPlayer(7).Score);
        Assert.Same(LobbyScreen.LeaveButton, table.ItemDown);
        GameHost.Run("wait 3");
        Assert.Contains("990 $", GameHost.Labels);
        Assert.Contains("810 $", GameHost.Labels);
        // the tip's OK: the round's state is cleared and the rooms are asked for again (96)
        int asked = GameHost.Count("recv 96 ");
        GameHost.Run("tap 400 450");
        Assert.True(GameHost.RunUntil(() => GameHost.Count("recv 96 ") > asked && GameScreen.CurrentScene == MarketMenu.GetInstance(), 3000));
        Assert.False(LobbyScreen.IsPlaying || LobbyScreen.IsReplay);
    }

    // the gem duel (door 77) at room 9, table 1: the host starts (30) and the server's board is shown; the player drags
    // the gem of cell 50 down onto 58, three of kind 5 in the bottom row: the swap goes as 31, the cells matched as 114,
    // the server's 114 refills them and the turn ends (49); carol's swap (31) and match (114), then the result (51)
    [Fact]
    public void TheGemDuelShowsTheBoardSendsTheSwapAndPlaysTheOpponents()
    {
        SitAtTable(77, "tap 300 363");
        GemBoardScreen board = GemBoardScreen.GetInstance();
        Assert.Same(board, GameScreen.CurrentScene);
        GameHost.Run("tap 347 446"); // Start match
        Logged("recv 30 (2 bytes): byte 9, byte 1");
        Assert.True(GameHost.RunUntil(() => LobbyScreen.IsPlaying && board.ItemLeft != null, 3000)); // settled: End turn
        Logged("recv -80 (2 bytes): 036b"); // the gems' picture, for drawing them
        var cells = (MoveAgent[][])typeof(GemBoardScreen).GetField("cells", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(board)!;
        short[] Row(int row) => cells[row].Select(c => c.Speed).ToArray();
        Assert.Equal(new short[] { 0, 2, 4, 1, 3, 0, 5, 5 }, Row(0));
        Assert.Equal(new short[] { 5, 5, 1, 3, 0, 2, 4, 1 }, Row(7));
        // the board at 266, 42 of the game's 24-pixel cells, 1.6 screen pixels each; a drag only after the turn's first second
        GameHost.Run("wait 1000ms", "drag 522 317 522 360", "wait 30");
        Logged("recv 31 (4 bytes): byte 9, byte 1, bytes 323a");
        Logged("recv 114 (5 bytes): byte 9, byte 1, bytes 38393a");
        Logged("recv 49 (2 bytes): byte 9, byte 1");
        Assert.True(GameHost.RunUntil(() => board.ItemLeft == LobbyScreen.LeaveButton, 5000)); // the duel is over
        Assert.Equal(new short[] { 3, 4, 0, 1, 3, 2, 4, 1 }, Row(0)); // both matches refilled as the server said
        Assert.Equal(new short[] { 1, 3, 1, 3, 0, 2, 4, 1 }, Row(7));
        Assert.Equal(0, cells[1][5].Speed); // carol's swap, 13 up to 5
        Assert.Equal(900, GameBootstrap.Connection.GetTotalScore());
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("-100"), 2000));
        // the table's Leave ends the duel; out of the hall, the world draws the player
        SocialTests.TapLabel(StringTable.LeaveCaption);
        Assert.False(LobbyScreen.IsPlaying);
        Dispose();
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("player"), 3000));
    }
}
