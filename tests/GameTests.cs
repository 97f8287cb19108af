using App.Dialogs;
using Core;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The game as the player runs it (800x480): start, loading, login and the world, one job after another.
public partial class GameTests
{
    public GameTests() { GameHost.Start(); }

    [Fact]
    public void TheGameStartsOnTheLoadingScreenAndDrawsIt()
    {
        // GameHost.Start ran frames until LoadingScreen was current and a frame drew it
        Assert.Contains(GameHost.LoadingScreenLabels, l => l.Length > 0);
        Assert.True(Main.sessionGame != null && Main.sessionData != null);
        // the handshake after -79 makes the device's random id, keeps it in the data folder and sends it with -86
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv -86 ")));
        string id = File.ReadAllText(Path.Combine(Application.persistentDataPath, "device_id"));
        Assert.Matches("^[0-9a-z]{8}$", id);
        Assert.Contains($"recv -86 (49 bytes): byte 2, byte 13, utf \"0123456789abcdef\", utf \"Stand-in device\", utf \"{id}\", bool false, byte 0", GameHost.ServerLog);
    }

    [Fact]
    public void KeysAndTapsReachTheCurrentScreen()
    {
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == LoginScreen.GetInstance()));
        GameHost.Run("wait 5");
        // the lobby's right button (Other account) opens the login form
        GameHost.Run("tap 425 300", "wait 5");
        Assert.False(LoginScreen.isInLobby);
        Assert.True(LoginScreen.GetInstance().UserNameField.IsFocused());
        // a typed key reaches the focused field through GameScreen.MarkInput and the screen's OnKey
        GameHost.Run("key x", "wait 2");
        Assert.Equal("x", LoginScreen.GetInstance().UserNameField.GetText());
        GameHost.Run("key Backspace", "wait 2");
        Assert.Equal("", LoginScreen.GetInstance().UserNameField.GetText());
    }
}

public partial class GameTests
{
    [Fact]
    public void RegisteringWithoutAPasswordShowsTheLoginScreensMessageAndSendsNothing()
    {
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == LoginScreen.GetInstance() && !LoginScreen.isInLobby));
        GameHost.Run("tap 300 175", "wait 5", "type alice", "wait 5");
        LoginScreen.GetInstance().OnCommand(3); // the register button's command (the login panel never places the button)
        GameHost.Run("wait 5");
        Assert.Contains(Network.StringTable.ValueSetI[1], string.Join(" ", GameHost.Labels));
        Assert.DoesNotContain("recv -91", GameHost.ServerLog);
        GameScreen.CloseOverlays();
        GameHost.Run("wait 3");
    }

    [Fact]
    public void LoggingInWithATypedUserAndPasswordOpensTheWorld()
    {
        // the user name is still the one typed for registering
        GameHost.Run("tap 300 245", "wait 5", "type secret", "wait 5");
        GameHost.Run("tap 380 292", "wait 3"); // I agree with the terms
        GameHost.Run("tap 300 340"); // log in
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance()));
        Assert.Contains("recv -33 (", GameHost.ServerLog);
        Assert.Contains("utf \"alice\", utf \"secret\"", GameHost.ServerLog);
        Assert.Equal(1, Game.GameBootstrap.Connection.Team);
    }
}
