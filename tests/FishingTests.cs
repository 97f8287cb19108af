using App.Dialogs;
using Core;
using Gameplay;
using Network;
using Xunit;

// Fishing (BattleScreen, its line a SegmentChain in MainScene.ActivePanels, the server's 45/41/79/43/44 through
// SceneUpdateHandler): a tap on a fishing spot walks the player there and casts.
public class FishingTests
{
    public FishingTests() { GameHost.EnterWorld(); }

    static Actor Player => Game.GameBootstrap.Connection;

    static SegmentChain Line => BattleScreen.GetInstance().CurrentEncounter;

    // The fishing spot on the world's map (world.txt: map 21, column 7, row 2): the player, where the login puts him, taps
    // its middle (180, 60) and walks there
    static void TapAFishingSpot()
    {
        WorldMapTests.EnterTown(120, 120);
        WorldMapTests.TapMap(180, 60);
    }

    [Fact]
    public void ATapOnAFishingSpotCastsTheLineWhichMovesAndIsDrawnUntilThePlayerStops()
    {
        TapAFishingSpot();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == BattleScreen.GetInstance(), 5000));
        int before = UnityEngine.Host.PlayerLoop.LastFrame.Images; // no line out yet
        Assert.Equal(GameState.iqt(180, 60), GameState.iqt(Player.X, Player.Y)); // on the spot
        Assert.Contains("recv 45 (0 bytes)", GameHost.ServerLog);
        // 41: the player's line goes out; the player tells the server he fishes (90 [13])
        Assert.True(GameHost.RunUntil(() => Line.Owner == Player && BattleScreen.FindEntry(Player.Team) == Line, 3000));
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 90 (1 bytes): 0d"), 3000));
        // SegmentChain.Tick swings the rod (the player's state 2 and 13 in turn), then throws the line out
        Assert.True(GameHost.RunUntil(() => Player.State == 2, 1000));
        Assert.True(GameHost.RunUntil(() => Player.State == 13, 1000));
        Assert.True(GameHost.RunUntil(() => Line.FlipTimer == -1, 3000));
        int tipY = Line.Segments[Line.SegmentCount - 1].Y;
        GameHost.Run("wait 3");
        Assert.NotEqual(tipY, Line.Segments[Line.SegmentCount - 1].Y); // the line falls
        Assert.True(UnityEngine.Host.PlayerLoop.LastFrame.Images > before); // SegmentChain.Draw: the float
        // the player's rod (81 gives him item 4001, a sprite of kind 70): the line hangs from its tip and lands in the water
        Assert.NotNull(ItemCatalog.gcy(Player.Inventory, 70));
        Assert.True(GameHost.RunUntil(() => Line.Mode == 1, 5000));
        // dave fishing beside the spot (46): his line is in the water, his bite (79) starts his round, 43 ends it, 44 takes
        // his line out; his line is ticked and drawn all along
        SegmentChain dave = BattleScreen.FindEntry(7);
        Assert.NotNull(dave);
        Assert.Equal(1, dave.Mode);
        Assert.True(GameHost.RunUntil(() => dave.Boosting, 3000)); // 79
        Assert.True(GameHost.RunUntil(() => dave.Reversed, 3000)); // 43
        Assert.True(GameHost.RunUntil(() => BattleScreen.FindEntry(7) == null, 3000)); // 44
        // the bite (79) starts the round: three pieces to drag, one by one, onto the slots' bar; the order goes to the server (43)
        Assert.True(GameHost.RunUntil(() => Line.Boosting, 5000));
        GameHost.Run("wait 5");
        var screen = BattleScreen.GetInstance();
        var pieces = (Core.ObjectList)typeof(BattleScreen).GetField("pieces", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(screen)!;
        Assert.Equal(3, pieces.GetCount());
        float toPixels = (float)GuiPainter.Scale * UnityEngine.Screen.width / ScreenScaler.DesignWidth;
        int barY = (int)((GameScreen.ViewHeight - Controller.Stage - 90 + 10) * toPixels);
        int barX = (int)(GameScreen.ScreenWidth / 2 * toPixels);
        var camera = CameraViewport.GetShared();
        for (int i = 0; i < 3; i++)
        {
            object tile = pieces.GetAt(i);
            int x = (int)((int)tile.GetType().GetField("PosX")!.GetValue(tile)! - camera.ViewX);
            int y = (int)((int)tile.GetType().GetField("PosY")!.GetValue(tile)! - camera.ViewY);
            GameHost.Run($"drag {(int)(x * toPixels)} {(int)(y * toPixels)} {barX} {barY} 6", "wait 5");
        }
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 43 (5 bytes): bool true, byte 3"), 3000));
        // 43 the catch (7) comes in, 44 the line is out of the water, -111 the result
        Assert.True(GameHost.RunUntil(() => BattleScreen.FindEntry(Player.Team) == null, 8000));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == Gameplay.Hud.dnv(), 3000));
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ScoreLabel + 120, GameHost.Labels);
        ScreenTests.Tap(StringTable.Text215); // the result's Close: back to the fishing
        // Retry stops (44); the server takes the line out (44) and the player is back in the world
        ScreenTests.Tap(StringTable.Retry);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 44 (0 bytes)"), 3000));
        Assert.Equal(0, MainScene.ActivePanels.GetCount());
    }
}
