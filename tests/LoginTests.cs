using App.Dialogs;
using Core;
using Network;
using UnityEngine.Host;
using Xunit;

// The loading and login screens (issue 13), right after GameTests: what a start keeps for the next one, the login
// screen's buttons, every way to log in, and the checks the screen makes. It ends logged in, in the world.
public class LoginTests
{
    public LoginTests()
    {
        GameHost.Start();
        // PrefsStorage reads and writes at once on the game's thread; a test's thread runs the game's frames
        if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = Main.mainThreadName;
        else Main.mainThreadName = Thread.CurrentThread.Name;
    }

    static LoginScreen Login => LoginScreen.GetInstance();

    static string Shown => string.Join(" ", GameHost.Labels);

    static int Count(string logged) => GameHost.ServerLog.Split(logged).Length - 1;

    // taps the middle of a label the last frame drew
    static void Tap(string label)
    {
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(label), 3000), label + " is not drawn: " + Shown);
        var place = PlayerLoop.LastFrame.Labels.Last(l => l.Text == label).Place;
        GameHost.Run($"tap {(int)(place.x + place.width / 2)} {(int)place.y + 8}", "wait 5");
    }

    static void ToTheLobby()
    {
        Login.Show(); // as LoadingScreen.ReturnToMenu shows it
        GameHost.Run("wait 5");
        Assert.True(LoginScreen.isInLobby);
    }

    [Fact]
    public void TheFirstStartKeptItsDataAndSoundClipsSoTheNextStartAsksForNothing()
    {
        // the first start asked for the clip list (-51 [1]) and the one clip (-69 [5]), counted like the other answers
        Assert.Contains("recv -69 (1 bytes): byte 5", GameHost.ServerLog);
        Assert.Equal(LoadingScreen.Answered, 0); // the loading screen ended with every answer counted
        // what the next start's loading reads: the catalog's versions and the clip table kept in PrefsStorage/Logger
        AudioManager.LoadPairTable();
        Assert.Equal(1, AudioManager.TotalWeight);
        int asked = Count("recv -"), pending = ItemCatalog.PendingRequests;
        GameScreen.EffectPlayer.Synchronize(new ObjectList(), 1, 1, 1, 1, 1, 0);
        AudioManager.CheckTotalWeight(1);
        GameHost.Run("wait 10");
        Assert.Equal(0, ItemCatalog.PendingRequests);
        Assert.Equal(asked, Count("recv -"));
    }

    [Fact]
    public void ARefusedLoginShowsTheServersTextAndStaysOnTheLoginScreen()
    {
        ToTheLobby();
        GameHost.Run("tap 425 300", "wait 5"); // Other account
        Login.UserNameField.SetText("bad");
        GameHost.Run("tap 300 340"); // log in
        Assert.True(GameHost.RunUntil(() => Shown.Contains("Wrong user name or password."), 5000), Shown);
        GameHost.Run("wait 30");
        Assert.Same(Login, GameScreen.CurrentScene);
        Assert.Contains("recv -33 (", GameHost.ServerLog);
        GameScreen.ResetTargets();
    }

    [Fact]
    public void RegisteringChecksTheFieldsThenTheServerRefusesOrAcceptsTheAccount()
    {
        Login.UserNameField.SetText("taken");
        Login.PasswordField.SetText("secret");
        Login.ConfirmField.SetText("");
        Login.OnCommand(3); // register
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ValueSetI[2], Shown); // no confirmation
        GameScreen.ResetTargets();
        Login.ConfirmField.SetText("other");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ValueSetI[3], Shown); // password and confirmation differ
        GameScreen.ResetTargets();
        Assert.Equal(0, Count("recv -91"));

        Login.ConfirmField.SetText("secret");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.Text175, Shown); // do you accept the terms
        Tap(StringTable.Text004); // yes: -91
        Assert.True(GameHost.RunUntil(() => Shown.Contains("This user name is taken."), 5000), Shown);
        GameScreen.ResetTargets();

        Login.UserNameField.SetText("newname");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Tap(StringTable.Text004);
        // accepted: the server's account is put in the fields (SetCredentials) for logging in
        Assert.True(GameHost.RunUntil(() => Shown.Contains(StringTable.Text350), 5000), Shown);
        Assert.Equal(("player", "secret"), (Login.UserNameField.GetText(), Login.PasswordField.GetText()));
        Assert.Contains("utf \"newname\", utf \"secret\"", GameHost.ServerLog);
        GameScreen.ResetTargets();
        GameHost.Run("wait 3");
    }

    [Fact]
    public void TheLoginRemembersTheUserAndPasswordForTheNextStart()
    {
        var remember = typeof(LoginScreen).GetField("rememberCredentials", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        if (!(bool)remember.GetValue(Login)) GameHost.Run("tap 262 300", "wait 3"); // Save login details
        Assert.True((bool)remember.GetValue(Login));
        Login.UserNameField.SetText("alice");
        Login.PasswordField.SetText("secret");
        GameHost.Run("tap 300 340"); // log in
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance()));
        // the next start's LoginScreen reads them back (LoadSession) and its lobby offers to play as alice
        var next = new LoginScreen();
        next.LoadSession();
        Assert.Equal(("alice", "secret"), (next.UserNameField.GetText(), next.PasswordField.GetText()));
    }
}
