using App.Core;
using App.Dialogs;
using Core;
using Network;
using Xunit;

// The house editor (LevelScreen, its messages through App.Core.ServerPacketHandler): the world menu's My House asks
// for the house's kind and tileset (-53, -73), then the house (-55); the house's own menu (the top bar's tab) edits it.
public class HouseTests
{
    public HouseTests() { GameHost.EnterWorld(); }

    static void Tap(string label) => ScreenTests.Tap(label);

    static bool Logged(string line) => GameHost.RunUntil(() => GameHost.ServerLog.Contains(line), 3000);

    // the top bar's tab opens the menu of the screen shown (HudRenderer.UpdateTopBar -> OnIndexReset)
    static void OpenMenu()
    {
        if (GameScreen.CurrentScene == MainScene.GetInstance()) Tap(StringTable.Text002);
        else GameHost.Run("tap 10 15", "wait 8");
    }

    static void EnterHouse()
    {
        if (GameScreen.CurrentScene == LevelScreen.GetInstance()) return;
        OpenMenu();
        Tap(StringTable.Text290); // My House
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == LevelScreen.GetInstance(), 5000));
        GameHost.Run("wait 3");
    }

    static void LeaveHouse()
    {
        OpenMenu();
        Tap(StringTable.Text023); // Exit >
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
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
        Assert.Equal((60, 66), (Game.GameBootstrap.Connection.Health, Game.GameBootstrap.Connection.MaxHealth));
        Assert.True(Logged("recv -89 (5 bytes): 02003c0042"));
        // the house's own menu: the owner's entries
        OpenMenu();
        Assert.Contains(StringTable.Text218, GameHost.Labels);
        Assert.Contains(StringTable.Text276, GameHost.Labels);
        Tap(StringTable.Text023);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }
}
