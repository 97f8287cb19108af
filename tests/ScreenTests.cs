using App.Dialogs;
using Core;
using Network;
using UnityEngine.Host;
using Xunit;

// Screens shown with Show() in the world: they become the current screen, draw, and take
// presses on their bottom-bar commands.
public class ScreenTests
{
    public ScreenTests() { GameHost.EnterWorld(); }

    // taps the middle of a label the last frame drew, as the player taps a command's text
    internal static void Tap(string label)
    {
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(label), 3000), label + " is not drawn on " + GameScreen.CurrentScene + ": " + string.Join(", ", GameHost.Labels));
        var place = PlayerLoop.LastFrame.Labels.Last(l => l.Text == label).Place;
        // below the box of a long list (the world menu shows 200 of the 300 rows of the view): the player drags it up
        for (int i = 0; i < 4 && GameScreen.OverlayScreen is App.Dialogs.ScrollableListMenu && place.y + 16 >= UnityEngine.Screen.height * 5 / 6; i++)
        {
            GameHost.Run("drag 400 380 400 200 5", "wait 20");
            place = PlayerLoop.LastFrame.Labels.Last(l => l.Text == label).Place;
        }
        GameHost.Run($"tap {(int)(place.x + place.width / 2)} {(int)place.y + 16}", "wait 8");
    }

    [Fact]
    public void TheWorldMenuShowsTheMessagesScreenWhoseCloseReturnsToTheWorld()
    {
        Tap(StringTable.Text002); // Menu
        Tap(StringTable.Text185); // the messages: MainScene.OnRetry -> Hud.Show()
        Assert.Same(Hud.GetInstance(), GameScreen.CurrentScene);
        Assert.Contains(StringTable.Text130, GameHost.Labels); // Send, drawn by Hud.Draw
        Tap(StringTable.Text215); // Close: Hud.OnPointer(1) shows the screen it came from
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void EachBottomBarCommandHasItsOwnPlaceAndRunsAlone()
    {
        // the world's Chat (left) opens the chat line, not the menu (right); F2 closes it
        Tap(StringTable.Text129);
        Assert.True(App.Core.EventBus.IsOpen);
        Assert.Null(GameScreen.OverlayScreen);
        GameHost.Run("key F2", "wait 3");
        Assert.False(App.Core.EventBus.IsOpen);
        // the options, shown as the login screen shows them, over the world: OK at its own place goes back
        OptionsScreen.GetInstance().Show();
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.MappedGroups[6][^1], GameHost.Labels); // a row OptionsScreen.DrawContent draws
        Tap(StringTable.OkText);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }
}
