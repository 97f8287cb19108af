using App.Dialogs;
using Core;
using Network;
using Xunit;

// The world menu (the Menu soft key): its bag shows the player's items (GameBootstrap.Roster) with its two soft keys, its zones item asks the server how
// full the map's zones are (80 with zone -1, answered by 90) and takes the player into the one he taps; its help starts
// the tutorial guide (IntroScreen).
public class WorldMenuTests
{
    public WorldMenuTests() { GameHost.EnterWorld(); }

    static string TapOn(string text)
    {
        var place = UnityEngine.Host.PlayerLoop.LastFrame.Labels.First(l => l.Text == text).Place;
        return $"tap {(int)(place.x + place.width / 2)} {(int)(place.y + 8)}";
    }

    static void OpenMenuAndPick(string item)
    {
        GameHost.Run("wait 2");
        GameHost.Run(TapOn(StringTable.Text002), "wait 5");
        GameHost.Run(TapOn(item), "wait 10");
    }

    [Fact]
    public void TheBagOpensOnThePlayersOutfitAndBag()
    {
        OpenMenuAndPick(StringTable.Text182);
        Assert.Same(Gameplay.Hud.dnv(), GameScreen.CurrentScene);
        Assert.Contains(StringTable.Text389, GameHost.Labels);
        // the bag's tab: Select on the left soft key, Close beside it, which asks first, then goes back to the world; Yes
        // sends -67 and waits until the server brings the world (80) and the player as he is (81: his rod)
        GameHost.Run(TapOn(StringTable.Text347), "wait 5");
        Assert.Contains(StringTable.Text042, GameHost.Labels);
        GameHost.Run(TapOn(StringTable.Text215), "wait 5");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
        Assert.Same(GameScreen.MessageBox, GameScreen.ActiveModal);
        GameHost.Run(TapOn(StringTable.Text014), "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv -67 (1 bytes): byte 0") && GameScreen.ActiveModal == null, 3000));
        // the bag opens again on its Party tab, the player's items: the first is picked and named; No keeps the world as it is
        OpenMenuAndPick(StringTable.Text182);
        Assert.Contains("Rod", GameHost.Labels);
        GameHost.Run(TapOn(StringTable.Text347), "wait 5");
        GameHost.Run(TapOn(StringTable.Text215), "wait 5");
        GameHost.Run(TapOn(StringTable.Text015), "wait 5");
        Assert.Null(GameScreen.ActiveModal);
    }

    [Fact]
    public void TheZonesItemListsTheServersZonesAndEntersThePickedOne()
    {
        OpenMenuAndPick(StringTable.Text183);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ItemGridScreen.GetInstance(), 3000));
        GameHost.Run("wait 3");
        Assert.Contains("2", GameHost.Labels);
        GameHost.Run(TapOn("1"), "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 80 (6 bytes): byte 21, byte 1,"), 3000), string.Join("\n", GameHost.ServerLog.Split('\n').Where(l => l.Contains(" 80 ") || l.Contains(" 90 "))));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 3000));
        Assert.Equal(21, GameState.CurrentMap);
    }

    [Fact]
    public void TheHelpItemStartsTheTutorialGuideWhichCanBeSkipped()
    {
        OpenMenuAndPick(StringTable.Text230);
        Assert.True(Game.IntroScreen.PageVisible);
        Assert.Contains(StringTable.SkipLabel, GameHost.Labels);
        GameHost.Run(TapOn(StringTable.SkipLabel), "wait 10");
        Assert.Same(GameScreen.MessageBox, GameScreen.ActiveModal);
        GameHost.Run(TapOn(StringTable.Text014), "wait 10");
        Assert.Null(GameScreen.ActiveModal);
        Assert.Null(GameScreen.Tutorial);
        Assert.DoesNotContain(StringTable.SkipLabel, GameHost.Labels);
        WorldMapTests.EnterTown(120, 120); // the camera back on the player
    }
}
