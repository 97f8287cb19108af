using App.Core;
using App.Dialogs;
using Core;
using Gameplay;
using Network;
using Xunit;

// What SceneUpdateHandler takes besides the players that come and go (WorldTests): 87 an actor's state, 88 one of the
// player's objects with its state, 84 the counters the top bar shows, -111 a player's result shown over the world.
public class WorldObjectTests
{
    public WorldObjectTests() { GameHost.EnterWorld(); }

    static Gameplay.Actor Player => Game.GameBootstrap.Connection;

    [Fact]
    public void StatesObjectsCountersAndAResultLandInTheWorldAndItsDrawing()
    {
        // 87: the player sits (state 2), then stands again (0)
        WorldMapTests.Receive(87, w => { w.WriteInt32(Player.Team); w.WriteSByte(2); });
        Assert.Equal(2, Player.State);
        WorldMapTests.Receive(87, w => { w.WriteInt32(Player.Team); w.WriteSByte(0); });
        Assert.Equal(0, Player.State);

        // 88: the player's object 600, "cat", named here (icon -1), in state 1
        WorldMapTests.Receive(88, w => { w.WriteInt32(600); w.WriteInt32(Player.Team); w.WriteInt16(-1); w.WriteUtf8String("cat"); w.WriteInt32(5); w.WriteSByte(1); w.WriteInt32(1); w.WriteInt32(2); w.WriteInt32(3); });
        var cat = Enumerable.Range(0, MainScene.iyr.GetCount()).Select(i => (ItemRecord)MainScene.iyr.GetAt(i)).Single(r => r.drb == 600);
        Assert.Equal(("cat", 1), (cat.dqw, cat.drg));
        WorldMapTests.Receive(83, w => w.WriteInt32(600));

        // 84: money, fullness and moves; each change floats over the player
        int money = Player.Stats[0];
        WorldMapTests.Receive(84, w => { w.WriteInt32(money + 77); w.WriteInt32(50); w.WriteInt32(20); });
        Assert.Equal(money + 77, Player.Stats[0]);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("77 " + StringTable.Text028), 5000)); // after the login's own

        // -111: the player's result (rank 1 of 3, score 100) over the world, which the stand-in sends when the player
        // says "result"; its Close goes back to the world
        GameHost.Run("key r", "wait 2", "type result", "wait 2", "key Return");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == Gameplay.Hud.dnv(), 3000));
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ScoreLabel + 100, GameHost.Labels);
        Assert.Contains(StringTable.InfoLabels[3] + "1/3", GameHost.Labels);
        ScreenTests.Tap(StringTable.Text215);
        GameHost.Run("wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheMessageBannerShowsTheTextGivenToGameScreenOverTheWorldForAWhile()
    {
        GameScreen.ShowMessage("the market opens");
        GameHost.Run("wait 2");
        Assert.Contains("the market opens", GameHost.Labels);
        Assert.True(GameHost.RunUntil(() => !GameHost.Labels.Contains("the market opens"), 5000));
    }
}
