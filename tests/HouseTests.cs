using App.Core;
using App.Dialogs;
using Core;
using Network;
using Xunit;

// The house editor (LevelScreen, its messages through App.Core.ServerPacketHandler): the world menu's My House asks
// for the house's kind and tileset (-53, -73), then the house (-55); the house's own menu (the top bar's tab) edits it.
public class HouseTests
{
    // a test that leaves a chair in the house is followed by one that goes on with it
    public HouseTests() { if (GameScreen.CurrentScene != LevelScreen.GetInstance() || Chair == null) GameHost.EnterWorld(); }

    static void Tap(string label) => ScreenTests.Tap(label);

    static bool Logged(string line) => GameHost.RunUntil(() => GameHost.ServerLog.Contains(line), 3000);

    // the top bar's tab opens the menu of the screen shown (HudRenderer.UpdateTopBar -> OnIndexReset)
    static void OpenMenu()
    {
        if (GameScreen.CurrentScene == MainScene.GetInstance()) Tap(StringTable.Text002);
        else GameHost.Run("tap 10 15", "wait 8");
    }

    // from the world, the house comes fresh from the server
    static void EnterHouse()
    {
        OpenMenu();
        Tap(StringTable.Text290); // My House
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == LevelScreen.GetInstance(), 5000));
        GameHost.Run("wait 3");
    }

    // Exit >: the world's map comes from the server (80), as at the world's first entry
    static void LeaveHouse()
    {
        OpenMenu();
        Tap(StringTable.Text023);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 3000));
    }

    static Gameplay.Actor Player => Game.GameBootstrap.Connection;

    // Menu > Visit Friends before My House was ever opened (LevelScreen.SelectUnitType, for the kind of the player's own
    // house, which the login told: -53 [0]), Visit Friends: the players (-48) and their houses' kinds (-53 [1]); those of
    // the player's kind are listed (Resources2); one picked and Select opens his house (-55)
    [Fact]
    public void AFriendPickedFromTheHouseListHasHisHouseOpened()
    {
        OpenMenu();
        Tap(StringTable.Text291);
        Tap(StringTable.Text291);
        Assert.True(Logged("recv -48 (0 bytes)"));
        Assert.True(Logged("recv -53 (1 bytes): byte 1"));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == Resources2.ihl(), 3000));
        Assert.Equal(new[] { "erin" }, Enumerable.Range(0, Resources2.WaitingList.GetCount()).Select(i => ((Gameplay.Actor)Resources2.WaitingList.GetAt(i)).Label));
        Tap("erin");
        Tap(StringTable.Text042); // Select
        Assert.True(Logged("recv -55 (4 bytes): int 9"));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == LevelScreen.GetInstance() && LevelScreen.GetInstance().levelId == 9, 3000));
        Assert.Equal((5, 3), ((int)GameState.Columns, (int)GameState.Rows));
        // a visitor's menu has only the way out
        OpenMenu();
        Assert.DoesNotContain(StringTable.Text276, GameHost.Labels);
        Tap(StringTable.Text023);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 3000));
    }

    [Fact]
    public void MyHouseInTheWorldMenuLoadsTheTilesetAndOpensThePlayersHouse()
    {
        EnterHouse();
        Assert.True(Logged("recv -53 (1 bytes): byte 0"));
        Assert.True(Logged("recv -73 (0 bytes)"));
        Assert.True(Logged("recv -55 (4 bytes): int 1"));
        // the house of the script: 5 columns, 4 rows, the walls on top, the way out (21) in the middle of the bottom row
        Assert.Equal((5, 4), ((int)GameState.Columns, (int)GameState.Rows));
        Assert.Equal(68, GameState.CurrentMap);
        Assert.Equal(new sbyte[] { 88, 88, 88, 88, 88, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 21, 80, 80 }, GameState.imt);
        // the player stands above the way out and tells the server so (-89: facing, x, y)
        Assert.Equal((60, 66), (Game.GameBootstrap.Connection.X, Game.GameBootstrap.Connection.Y));
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Split('\n').Any(l => l.Contains("recv -89 (5 bytes): ") && l.TrimEnd().EndsWith("003c0042")), 3000));
        // the house's own menu: the owner's entries
        OpenMenu();
        Assert.Contains(StringTable.Text218, GameHost.Labels);
        Assert.Contains(StringTable.Text276, GameHost.Labels);
        Tap(StringTable.Text023);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 3000));
    }

    // a tap on the house's wall (row 0) or above the house walks the player nowhere: he stays on his floor cell (no -89)
    [Fact]
    public void ATapOnTheWallOrOutsideTheHouseLeavesThePlayerWhereHeStands()
    {
        int told = GameHost.Count("recv -89");
        EnterHouse();
        Assert.True(GameHost.RunUntil(() => GameHost.Count("recv -89") > told, 3000));
        told = GameHost.Count("recv -89");
        var stands = (Player.X, Player.Y);
        WorldMapTests.TapMap(60, 12);
        GameHost.Run("wait 60");
        WorldMapTests.TapMap(60, -48);
        GameHost.Run("wait 60");
        Assert.Equal(stands, (Player.X, Player.Y));
        Assert.Equal(told, GameHost.Count("recv -89"));
        LeaveHouse();
    }

    // Exit >: the world's map comes back (80 [21 0], answered with the map) and the house's visitor with the house's map goes
    [Fact]
    public void LeavingTheHouseBringsTheWorldsMapBack()
    {
        EnterHouse();
        Assert.NotNull(GameState.ird(7));
        int asked = GameHost.Count("recv 80 (6 bytes): byte 21, byte 0");
        LeaveHouse();
        Assert.Equal(asked + 1, GameHost.Count("recv 80 (6 bytes): byte 21, byte 0"));
        Assert.Equal((21, 36), (GameState.MapId, (int)GameState.MapColumns));
        Assert.Null(GameState.ird(7));
    }

    // Decorate > Floor & Walls: the palette (-13), a tile picked from it painted on a floor cell, Done sends the tiles (-16)
    static void Repaint(string cellTap)
    {
        EnterHouse();
        OpenMenu();
        Tap(StringTable.Text276); // Decorate
        Tap(StringTable.Text278); // Floor & Walls
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == ItemMenu.GetInstance(), 3000));
        GameHost.Run("tap 330 330", "wait 8"); // Stone floor
        Assert.True(LevelScreen.isPaletteOpen);
        GameHost.Run(cellTap, "wait 8");
        Tap(StringTable.Text248); // Done
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(StringTable.Text014), 3000)); // the server's question
    }

    [Fact]
    public void APaintedFloorTileGoesToTheServerAndStaysWhenThePlayerConfirms()
    {
        Repaint("tap 362 384"); // the floor cell (1, 1)
        Assert.True(Logged("recv -13 (0 bytes)"));
        Assert.True(Logged("recv -16 (28 bytes): short 0, short 20 | rest 0202020202000101"));
        Tap(StringTable.Text014); // Yes: -16 [1]
        Assert.True(Logged("recv -16 (28 bytes): short 1, short 20 | rest 0202020202000101"));
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("The house is repainted."), 3000));
        Tap(StringTable.Text025);
        Assert.Equal(1, GameState.TileMap[6]);
        Assert.False(LevelScreen.isPaletteOpen);
    }

    [Fact]
    public void RefusingTheRepaintPutsTheOldTilesBack()
    {
        Repaint("tap 438 384"); // the floor cell (3, 1)
        Assert.Equal(1, GameState.TileMap[8]);
        Tap(StringTable.Text015); // No
        Assert.Equal(0, GameState.TileMap[8]);
        Assert.Null(GameScreen.ActiveModal);
        LeaveHouse();
    }

    [Fact]
    public void TheNameTypedForTheHouseGoesToTheServer()
    {
        EnterHouse();
        OpenMenu();
        Tap(StringTable.Text019); // Edit name and intro: the keyboard
        GameHost.Run("type Rose Cottage", "wait 3", "key Return", "wait 5");
        // -75: 0 (the house's name), the text
        Assert.True(Logged("recv -75 (15 bytes): byte 0, utf \"Rose Cottage\""));
        Assert.Same(LevelScreen.GetInstance(), GameScreen.CurrentScene);
        LeaveHouse();
    }

    // Decorate > Buy Furniture > Chairs > Wooden chair: the chair stands where the player stood, its ✓ handle buys it
    static void BuyAChair()
    {
        EnterHouse();
        OpenMenu();
        Tap(StringTable.Text276); // Decorate
        Tap(StringTable.Text277); // Buy Furniture: the categories of the furniture (-10)
        Tap("Chairs");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Wooden chair"), 3000));
        GameHost.Run("tap 390 390", "wait 8");
        Assert.True(LevelScreen.isPlacingUnit);
        Assert.True(Logged("recv -80 (2 bytes): 0032")); // its picture
        GameHost.Run("tap 362 394", "wait 8"); // the ✓ handle, left of the chair's top
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(StringTable.Text014), 3000));
        Tap(StringTable.Text014); // Yes, for 1000 coins
        // -74: the chair, column 2, row 2, coins (1); the server's house has it there and the cell is taken
        Assert.True(Logged("recv -74 (5 bytes): short 500, byte 2, byte 2, byte 1"));
        Assert.True(GameHost.RunUntil(() => GameState.imt[12] == 88, 3000));
        Assert.False(LevelScreen.isPlacingUnit);
    }

    static Gameplay.MapObject Chair => Enumerable.Range(0, GameState.Entities.GetCount()).Select(GameState.Entities.GetAt).OfType<Gameplay.MapObject>().FirstOrDefault(m => m.TypeId == 500);

    [Fact]
    public void AChairBoughtFromTheShopIsPlacedAndTheHouseComesBackWithIt()
    {
        BuyAChair();
        Assert.Equal((48, 48), (Chair.X, Chair.Y));
        // the editing is over and the player stands in the house again, drawn
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(Player.Label), 3000), string.Join("|", GameHost.Labels));
    }

    // the chair just bought, Decorate > Arrange: a tap picks it, a drag moves it a cell right, its ✓ handle tells the server (-71)
    [Fact]
    public void AChairDraggedToAnotherCellIsMovedThere()
    {
        OpenMenu();
        Tap(StringTable.Text276); // Decorate
        Tap(StringTable.Text279); // Arrange
        Assert.True(LevelScreen.isPlacingRecipe);
        GameHost.Run("tap 400 422", "wait 5"); // the chair
        GameHost.Run("drag 400 422 440 422 8", "wait 5");
        Assert.True(GameHost.RunUntil(() => Chair.X == 73, 2000), Chair.X + "," + Chair.Y);
        GameHost.Run("tap 382 365", "wait 8"); // its ✓ handle, left of its top
        // -71: the chair, from column 2, row 2 to column 3, row 2, not turned; the cells it left and took
        Assert.True(Logged("recv -71 (7 bytes): short 500, byte 2, byte 2, byte 3, byte 2, byte 0"));
        Assert.Equal(80, GameState.imt[12]);
        Assert.Equal(88, GameState.imt[13]);
        // picked again, its turn handle (above it) turns it: -71 at the chair's cell (column 3, row 2) with the turn 2
        GameHost.Run("tap 438 422", "wait 5", "tap 421 325", "wait 8");
        Assert.True(Logged("recv -71 (7 bytes): short 500, byte 3, byte 2, byte 3, byte 2, byte 2"));
        Assert.Equal(2, Chair.Tint);
        Tap(StringTable.Text248); // Done
        Assert.False(LevelScreen.isPlacingRecipe);
    }

    // the chair moved and turned, Arrange, a tap on it, then Move away (the top key): asked, the chair goes back to the server (-54) and out
    [Fact]
    public void AChairPutAwayLeavesTheHouse()
    {
        OpenMenu();
        Tap(StringTable.Text276);
        Tap(StringTable.Text279);
        GameHost.Run("tap 458 441", "wait 5");
        Tap(StringTable.Text137);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(StringTable.Text014), 3000), string.Join("|", GameHost.Labels));
        Tap(StringTable.Text014);
        Assert.True(Logged("recv -54 (5 bytes): short 500, byte 3, byte 2, byte 2"));
        Assert.True(GameHost.RunUntil(() => Chair == null, 3000));
        Assert.Equal(80, GameState.imt[13]);
        Tap(StringTable.Text248); // Done
        LeaveHouse();
    }

    // the house's menu lists the players visiting (Workers); one picked is sent out (-51) and the server takes him away
    [Fact]
    public void AVisitorPickedFromTheHouseMenuIsSentOut()
    {
        EnterHouse();
        Assert.NotNull(GameState.ird(7));
        OpenMenu();
        Tap(StringTable.Text021); // Workers
        Tap("dave");
        Assert.True(Logged("recv -51 (4 bytes): byte 0, byte 0, short 7")); // the player's id, 7
        Assert.True(GameHost.RunUntil(() => GameState.ird(7) == null, 3000));
        LeaveHouse();
    }

    // LevelScreen's menu 4 (only the swap lists' Menu opens it, and nothing opens those; the test does): Reset house, Yes: -88 [2][0], the house comes back bare
    [Fact]
    public void ResettingTheHouseAsksTheServerWhichSendsTheHouseBareAgain()
    {
        BuyAChair();
        LevelScreen.GetInstance().OnPointer(4, 0);
        Tap(StringTable.Text300); // Reset house
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(StringTable.Text014), 3000), string.Join("|", GameHost.Labels));
        Tap(StringTable.Text014);
        Assert.True(Logged("recv -88 (2 bytes): byte 2, byte 0"));
        Assert.True(GameHost.RunUntil(() => Chair == null && GameState.imt[12] == 80, 3000));
        LeaveHouse();
    }

    // LevelScreen's menu 4 again: Edit house info, the form of three labelled fields (Gameplay.ChoiceDialog): the password,
    // the new one and the new one again; each field tapped takes what is typed; Done (Return in the last) sends
    // -88 [1][current][new]
    [Fact]
    public void ThePasswordFormSendsTheCurrentAndTheNewPassword()
    {
        EnterHouse();
        LevelScreen.GetInstance().OnPointer(4, 0);
        Tap(StringTable.Text019);
        var form = Gameplay.ChoiceDialog.GetInstance();
        Assert.True(GameHost.RunUntil(() => form.Options != null && GameHost.Labels.Contains(StringTable.TripleGroups[2][0]), 3000));
        float toPixels = (float)GuiPainter.Scale * UnityEngine.Screen.width / ScreenScaler.DesignWidth;
        string[] typed = { "old1", "new2", "new2" };
        for (int i = 0; i < 3; i++)
        {
            var field = form.Options[i];
            GameHost.Run($"tap {(int)((field.PosX + field.Width / 2) * toPixels)} {(int)((field.PosY + field.Height / 2) * toPixels)}", "wait 10", "type " + typed[i], "wait 2", "key Return", "wait 5");
            Assert.Equal(typed[i], field.GetText());
        }
        // Return in the last field is the form's Done
        Assert.True(Logged("recv -88 (13 bytes): byte 1"));
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("The password is changed."), 3000));
        Tap(StringTable.Text025);
        LeaveHouse();
    }
}
