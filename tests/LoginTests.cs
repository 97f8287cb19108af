using App.Dialogs;
using Core;
using Network;
using UnityEngine.Host;
using Xunit;

// The loading and login screens, right after GameTests: what a start keeps for the next one, the login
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

    // the sync's requests: the tables, the data answers and the sound clips
    static int Asked() => new[] { "recv -45 ", "recv -46 ", "recv -7 ", "recv -10 ", "recv -11 ", "recv -51 (1 bytes): byte 1\n", "recv -69 " }.Sum(GameHost.Count);

    // taps the middle of a label the last frame drew
    static void Tap(string label)
    {
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(label), 3000), label + " is not drawn: " + Shown);
        var place = PlayerLoop.LastFrame.Labels.Last(l => l.Text == label).Place;
        GameHost.Run($"tap {(int)(place.x + place.width / 2)} {(int)place.y + 8}", "wait 5");
    }

    // taps a point of the game's canvas (the host's 800x480 window shows it scaled)
    static void TapGame(int x, int y) => GameHost.Run($"tap {x * 800 / GameScreen.ScreenWidth} {y * 480 / GameScreen.ScreenHeight}", "wait 3");

    // the world is open (80) and its burst handled, up to the player's house kind (-53 [0]), which shows the world again
    static bool InTheWorld() => GameScreen.CurrentScene == MainScene.GetInstance() && Game.GameBootstrap.Connection.PendingAction != -1;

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
        Assert.Equal(0, LoadingScreen.Answered); // the loading screen ended with every answer counted
        // what the next start's loading reads: the catalog's versions and the clip table kept in PrefsStorage/Logger
        AudioManager.LoadPairTable();
        Assert.Equal(1, AudioManager.TotalWeight);
        int asked = Asked(), pending = ItemCatalog.PendingRequests;
        GameScreen.EffectPlayer.Synchronize(new ObjectList(), 1, 1, 1, 1, 1, 0);
        AudioManager.CheckTotalWeight(1);
        GameHost.Run("wait 10");
        Assert.Equal(0, ItemCatalog.PendingRequests);
        Assert.Equal(asked, Asked());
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
        GameScreen.CloseOverlays();
    }

    [Fact]
    public void RegisteringChecksTheFieldsThenTheServerRefusesOrAcceptsTheAccount()
    {
        Login.UserNameField.SetText("");
        Login.OnCommand(3); // register
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ValueSetI[0], Shown); // no user name
        GameScreen.CloseOverlays();
        Login.UserNameField.SetText("taken");
        Login.PasswordField.SetText("secret");
        Login.ConfirmField.SetText("");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ValueSetI[2], Shown); // no confirmation
        GameScreen.CloseOverlays();
        Login.ConfirmField.SetText("other");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.ValueSetI[3], Shown); // password and confirmation differ
        GameScreen.CloseOverlays();
        Assert.Equal(0, GameHost.Count("recv -91"));

        Login.ConfirmField.SetText("secret");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Assert.Contains(StringTable.Text175, Shown); // do you accept the terms
        Tap(StringTable.Text004); // yes: -91
        Assert.True(GameHost.RunUntil(() => Shown.Contains("This user name is taken."), 5000), Shown);
        GameScreen.CloseOverlays();

        Login.UserNameField.SetText("newname");
        Login.OnCommand(3);
        GameHost.Run("wait 3");
        Tap(StringTable.Text004);
        // accepted: the server's account is put in the fields (SetCredentials) for logging in
        Assert.True(GameHost.RunUntil(() => Shown.Contains(StringTable.Text350), 5000), Shown);
        Assert.Equal(("player", "secret"), (Login.UserNameField.GetText(), Login.PasswordField.GetText()));
        Assert.Contains("utf \"newname\", utf \"secret\"", GameHost.ServerLog);
        GameScreen.CloseOverlays();
        GameHost.Run("wait 3");
    }

    [Fact]
    public void TheKeyboardsDoneKeyAndTheModalPromptHandTheTypedCodeToTheLoginScreen()
    {
        var urls = UnityEngine.Application.openedUrls;
        // the login menu's promo code entry (OnPointer 4) opens the keyboard; Done with nothing typed hands nothing on
        Login.OnPointer(4, -1);
        GameHost.Run("wait 3", "done", "wait 40");
        int opened = urls.Count;
        Login.OnPointer(4, -1);
        GameHost.Run("wait 3", "type GIFT1", "done", "wait 40");
        // TextEntryHandler got the code: the login screen's notice opens the support page
        Assert.Equal(opened + 1, urls.Count);
        Assert.Equal("http://127.0.0.1:19129/support", urls[^1]);
        // the modal prompt (MessageBox) asking for the login screen's command 100: Done is its OK, and the screen
        // reads the typed text back with GetText
        GameScreen.ModalScreen.Show(StringTable.Text164, 100, TouchKeyboard.SingleLineMode, Login);
        var field = GameScreen.ModalScreen.TextInput;
        GameHost.Run("wait 3");
        TapGame(field.PosX + field.Width / 2, field.PosY + field.Height / 2); // its text field opens the keyboard
        GameHost.Run("type GIFT2", "done", "wait 40");
        Assert.Equal("GIFT2", GameScreen.ModalScreen.GetText());
        Assert.Equal(opened + 2, urls.Count);
        GameScreen.CloseOverlays();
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
        // the keyboard opened on the filled field holds its text once: what the player types is added to it
        GameHost.Run("tap 300 175", "wait 5");
        Assert.Equal("alice", TouchKeyboard.Keyboard.text);
        GameHost.Run("type x", "wait 3", "done", "wait 40");
        Assert.Equal("alicex", Login.UserNameField.GetText());
        Login.UserNameField.SetText("alice");
        GameHost.Run("tap 300 340"); // log in
        Assert.True(GameHost.RunUntil(InTheWorld));
        // the next start's LoginScreen reads them back (LoadSession) and its lobby offers to play as alice
        var next = new LoginScreen();
        next.LoadSession();
        Assert.Equal(("alice", "secret"), (next.UserNameField.GetText(), next.PasswordField.GetText()));
    }

    [Fact]
    public void ResetWipesTheLocalDataAndTheGameSyncsItAgain()
    {
        ToTheLobby();
        int synced = GameHost.Count("recv -46 ");
        GameHost.Run("tap 20 460", "wait 5"); // Reset: the data is wiped at once, the dialog restarts the loading
        Assert.Null(PrefsStorage.Load("versions"));
        Assert.Null(PrefsStorage.Load("login_session"));
        // an object table found cut short (its count and no entries) is asked for again (-10) with the rest
        PrefsStorage.Save(ItemCatalog.ObjectDefinitionsKey, new sbyte[] { 0, 2 });
        int objects = GameHost.Count("recv -10 ");
        Tap("OK");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == LoadingScreen.GetInstance(), 3000));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == Login && LoginScreen.isInLobby));
        Assert.Equal(synced + 1, GameHost.Count("recv -46 ")); // the tables are asked for again
        Assert.Equal(objects + 1, GameHost.Count("recv -10 "));
    }

    [Fact]
    public void PlayNowOnADeviceWithoutAnAccountLogsInAsAGuestAndTheNextStartPicksAServerAndLogsInByDevice()
    {
        // a start with nothing remembered (the data was wiped): the lobby's left button is Play Now
        LoginScreen.Instance = null;
        Login.LoadSession();
        ToTheLobby();
        Assert.Contains(StringTable.Text506, GameHost.Labels);
        int byDevice = GameHost.Count("recv -32 ");
        GameHost.Run("tap 380 300"); // Play Now: -87 [1]; the server's guest account (-42) logs in by device id (-32)
        Assert.True(GameHost.RunUntil(InTheWorld));
        Assert.Contains("recv -87 (1 bytes): byte 1", GameHost.ServerLog);
        Assert.Equal(byDevice + 1, GameHost.Count("recv -32 "));

        // the next start remembers the guest account: its lobby says Play, which downloads the server list (GET /servers
        // from the hosts' URL); the player picks the second server, a second stand-in on 19130, and logs in there by device
        new Thread(() => GameServer.Program.Main(new[] { Path.Combine(AppContext.BaseDirectory, "start-to-world.txt"), "19130" })) { IsBackground = true }.Start();
        LoginScreen.Instance = null;
        Login.LoadSession();
        ToTheLobby();
        Assert.Contains(StringTable.Text507, GameHost.Labels);
        GameHost.Run("tap 380 300");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ScrollScreen.GetInstance() && GameHost.Labels.Contains("South"), 5000), Shown);
        Assert.Contains("GET /servers: 77 bytes", GameHost.ServerLog);
        Assert.Equal(new[] { "North", "South" }, Game.GameBootstrap.ResourceTable[0][0].Skip(1));
        Assert.Equal(new[] { 19129, 19130 }, Game.GameBootstrap.CommandArgs[0][0]); // the CR cut off, not a digit
        Tap("South");
        Assert.True(GameHost.RunUntil(InTheWorld));
        Assert.Equal(19130, ((System.Net.IPEndPoint)Main.sessionGame.fay.Client.RemoteEndPoint).Port);
        Assert.Equal((0, 1), (ScrollScreen.lineIndex, ScrollScreen.charIndex));
        Assert.Equal(byDevice + 2, GameHost.Count("recv -32 "));
        Assert.Equal(1, Game.GameBootstrap.Connection.Team);
    }

    [Fact]
    public void TheOptionsLanguagePickerSetsTheLanguageAndTheSettingsAreKeptForTheNextStart()
    {
        var options = OptionsScreen.GetInstance();
        options.Show();
        GameHost.Run("wait 5");
        options.settings[5] = 1; // English, whose picker lets the player choose again
        GameHost.Run("tap 399 455", "wait 5"); // OK
        GameScreen.CloseOverlays();
        options.Show();
        GameHost.Run("wait 15");
        int w = options.valueSprites[0].TileWidth(), h = options.valueSprites[0].TileHeight();
        TapGame((options.panelX + 70 + options.panelX + options.panelWidth - 32) / 2 + 2, options.panelY + 6 * options.rowHeight - 20 + h / 2 + 2);
        Assert.True(options.isDraggingSlot); // the languages are listed
        // the third language's row (each row's place reaches down into the next one's)
        TapGame(options.panelX + options.panelWidth - 23 - w + 2, options.panelY + options.rowHeight * 3 + h / 2 + h + 6);
        Assert.Contains(StringTable.ChangeLanguagePrompt + StringTable.MappedGroups[5][2], Shown); // change to it?
        Tap(StringTable.Text004);
        GameScreen.CloseOverlays();
        Assert.Equal(2, options.settings[5]); // DismissHandler hands the picked index on
        GameHost.Run("tap 399 455", "wait 5"); // OK: the pack runs
        Assert.Equal(2, Game.GameBootstrap.ReleaseStage);
        GameScreen.CloseOverlays();
        // kept: the next start's options read the language back
        var next = new OptionsScreen();
        next.LoadSettings();
        Assert.Equal(2, next.settings[5]);
        options.Show();
        GameHost.Run("wait 5");
        options.settings[5] = 0;
        GameHost.Run("tap 399 455", "wait 5");
        GameScreen.CloseOverlays();
        GameScreen.Backdrop.Refresh();
        GameHost.Run("wait 3");
        Assert.Equal(0, Game.GameBootstrap.ReleaseStage);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void AnAccountWithoutAnAvatarMakesOneInTheCharacterCreationAndEntersTheWorld()
    {
        ToTheLobby();
        GameHost.Run("tap 425 300", "wait 5"); // Other account
        Assert.Contains(StringTable.Text515, Shown); // the guest account (Play Now) will be lost
        Tap("Yes");
        Login.UserNameField.SetText("newbie");
        Login.PasswordField.SetText("secret");
        GameHost.Run("tap 300 340", "wait 5"); // log in: the server list (downloaded before) comes first
        Tap("North");
        // the login answers 2: no avatar yet
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == StartScreen.GetInstance(), 5000), Shown);
        var start = StartScreen.GetInstance();
        Assert.Contains(StringTable.Text202, GameHost.Labels);
        TapGame(start.ActionButton.PosX + start.ActionButton.Width / 2, start.ActionButton.PosY + 4); // the name
        GameHost.Run("type Kim", "wait 3");
        Assert.Equal("Kim", start.ActionButton.GetText());
        // the first row's right arrow, twice: the third of the scale-50 parts (Hair 1, Hat 5, the crowd's 10), drawn
        for (int i = 0; i < 2; i++)
            TapGame(start.centerX + start.panelWidth / 2 - 12 - start.HoverRightIcons[0].TileWidth() / 2, start.centerY + start.panelHeight / 2 - 12 - start.titleIcon.TileHeight() + 4);
        Assert.Equal(2, start.tier50Index);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(StringTable.Text099 + " 2"), 1000), Shown);
        Tap(StringTable.Text201); // Done: -5 with the name and the parts; 1 = made, then the first scene
        Assert.True(GameHost.RunUntil(InTheWorld));
        Assert.Contains("recv -5 (17 bytes): utf \"Kim\", byte 1, byte 5, short 0, short 0, short 2, short 4, short 10", GameHost.ServerLog);
        Assert.Contains("recv 80 (6 bytes): byte 21", GameHost.ServerLog); // MainScene.LoadBoard: area 21
        Assert.Equal(1, Game.GameBootstrap.Connection.Team);
        // the world draws him in his five parts (their frames cut from image sheet 0) facing either way: here walking left
        var sheet = ItemCatalog.GetImage(0)?.Image.Texture;
        WorldMapTests.TapMap(60, 120);
        Assert.True(GameHost.RunUntil(() => Game.GameBootstrap.Connection.Layer == App.Core.Walker.BaseLayer, 3000));
        GameHost.Run("wait 2");
        Assert.Equal(5, UnityEngine.Host.PlayerLoop.LastFrame.Textures.Count(t => t == sheet));
    }
}
