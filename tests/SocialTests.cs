using App.Core;
using App.Dialogs;
using Core;
using Gameplay;
using Network;
using Xunit;

// Chat, private messages, group/guild, gifts, item menus, NPC talk, trade and sound, from the world; the
// server's side is stubs/GameServer/social.txt.
public class SocialTests
{
    public SocialTests() { GameHost.EnterWorld(); }

    // a tap at a point of the game's canvas (the screen's pixels are scaled to it)
    static void Tap(int x, int y)
    {
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        GameHost.Run($"tap {(int)(x * scale + scale / 2)} {(int)(y * scale + scale / 2)}", "wait 3");
    }

    // a tap on a label drawn in the last frame (dx, dy pixels from its middle)
    internal static void TapLabel(string text, int dx = 0, int dy = 0)
    {
        var place = UnityEngine.Host.PlayerLoop.LastFrame.Labels.Last(l => l.Text == text).Place;
        GameHost.Run($"tap {(int)(place.x + place.width / 2) + dx} {(int)place.y + 10 + dy}", "wait 3");
    }

    static bool Logged(string text) => GameHost.RunUntil(() => GameHost.ServerLog.Contains(text), 3000);

    [Fact]
    public void TheChatBoxHasItsEmoticonPickerAndShowsWhatOthersSay()
    {
        // a letter opens the chat box with the picker's button at its right end; a tap on it opens the panel, a tap
        // outside closes it
        GameHost.Run("key h", "wait 2");
        TextField field = EventBus.gio().gid;
        int x = field.PosX + field.Width - field.Height / 2, y = field.PosY + field.Height / 2;
        Tap(x, y);
        Assert.True(App.Core.ScrollPanel.GetInstance().IsPanelOpen());
        Tap(x, 20);
        Assert.False(App.Core.ScrollPanel.GetInstance().IsPanelOpen());

        // opening the panel hid the on-screen keyboard; the keys go on: "hi" is sent (85), and the server has carol
        // walk up and answer, shown over her with her "#1" and "#0" as the picker's faces
        GameHost.Run("key h", "key i", "wait 2", "key Return", "wait 3");
        Assert.True(Logged("recv 85 (5 bytes): 0002686900"));
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(" hello player "), 3000));
        Assert.DoesNotContain(GameHost.Labels, l => l.Contains('#'));
        Assert.False(EventBus.IsOpen);
    }

    [Fact]
    public void AnEmoticonPickedGoesIntoTheChatOrIsSent()
    {
        // the picker's faces (emoticon/face_N, GIF animations) load when it opens; a tap on the first puts its mark in
        // the field, drawn where the keyboard leaves room; Return sends it (85 "#0 ")
        GameHost.Run("key h", "wait 2");
        TextField field = EventBus.gio().gid;
        int x = field.PosX + field.Width - field.Height / 2, y = field.PosY + field.Height / 2;
        int contentX = x - 300 + 11, contentY = y - field.Height / 2 - 160 + 65;
        Tap(x, y);
        GameHost.Run("wait 5");
        Tap(contentX + 5, contentY + 5);
        Assert.Equal("#0 ", field.GetText());
        Assert.Contains("#0 ", GameHost.Labels);
        GameHost.Run("key Return", "wait 3");
        Assert.True(Logged("recv 85 (6 bytes): 000323302000"));

        // the second tab's pets are sent at once when picked ("$pet1")
        GameHost.Run("key h", "wait 2");
        Tap(x, y);
        Tap(x - 300 + 57 + 57 / 2 + 57 / 2, contentY - 30);
        GameHost.Run("wait 5");
        Tap(contentX + 29 + 5, contentY + 5);
        Assert.True(Logged("recv 85 (8 bytes): 0005247065743100"));
        GameHost.Run("key F2", "wait 3");
        Assert.False(EventBus.IsOpen);
    }

    [Fact]
    public void AtMostFiveFacesGoIntoOneChatLine()
    {
        // each pick closes the picker; the sixth face picked for the same line is left out
        GameHost.Run("key h", "wait 2");
        TextField field = EventBus.gio().gid;
        int x = field.PosX + field.Width - field.Height / 2, y = field.PosY + field.Height / 2;
        for (int i = 0; i < 6; i++)
        {
            Tap(x, y);
            Tap(x - 300 + 11 + 5, y - field.Height / 2 - 160 + 65 + 5);
        }
        Assert.Equal("#0 #0 #0 #0 #0 ", field.GetText());
        GameHost.Run("key F2", "wait 3");
        Assert.False(EventBus.IsOpen);
    }

    [Fact]
    public void APrivateMessageIsWrittenSentReceivedAndRead()
    {
        // saying "mail" has the server open the form (-88 mode 0); recipient and text are typed; carol's message that
        // comes meanwhile (mode 1) waits and leaves them as typed, Send sends them
        GameHost.Run("key h", "wait 2", "type mail", "key Return", "wait 5");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == OptionsDialog.GetInstance(), 3000));
        TapLabel("Recipient:", 80);
        GameHost.Run("type carol", "wait 3");
        TapLabel("Message:", 0, 40);
        GameHost.Run("type see you", "wait 3");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("send -88 (29 bytes"), 3000));
        GameHost.Run("wait 5");
        TapLabel("Send");
        Assert.True(Logged("recv -88 (23 bytes): byte 0, byte 0, int 7, utf \"carol\", utf \"see you\", byte 0"));

        // her answer waits too; Cancel closes the form and shows her messages in turn, a tap outside closes each
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("send -88 (36 bytes"), 3000));
        TapLabel("Cancel");
        Assert.Same(OptionsDialog.GetInstance(), GameScreen.CurrentScene);
        Assert.Contains("Are you there?", GameHost.Labels);
        Assert.Contains("carol", GameHost.Labels);
        GameHost.Run("tap 400 440", "wait 3");
        Assert.Contains("Thanks for your mail!", GameHost.Labels);
        GameHost.Run("tap 400 440", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void GroupMessagesReachServerPacketHandler2AndTheWorldKeepsItsOwn()
    {
        // saying "guild" has the server send -112 12; ServerPacketHandler2 asks for the group (-112 1 [5]) and shows
        // the answer on PlayerStore; the group's message (9) lands in the messages screen, unread
        GameHost.Run("key h", "wait 2", "type guild", "key Return", "wait 5");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == PlayerStore.grm(), 3000));
        Assert.True(Logged("recv -112 (5 bytes): byte 1 | rest 00000005"));
        Assert.Contains("Lake Club", GameHost.Labels);
        Assert.Contains("carol", GameHost.Labels);
        Assert.True(GameHost.RunUntil(() => App.Dialogs.Hud.jwj().jvm, 3000));

        // the world's handler still takes its codes: 84 sets the player's money
        var money = new ByteWriter();
        money.WriteInt32(1234); money.WriteInt32(100); money.WriteInt32(50);
        PacketDispatcher.GetInstance().HandleMessage(new Packet(84, money.ToArray()));
        Assert.Equal(1234, Game.GameBootstrap.Connection.Stats[0]);

        TapLabel(StringTable.Text215);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheOnlineGiftsShowTheirProgressAndAReachedGiftIsClaimed()
    {
        // saying "gift" has the server send the progress (-87 action 0): the screen shows over the world
        GameHost.Run("key h", "wait 2", "type gift", "key Return", "wait 5");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ShopScreen.GetInstance(), 3000));
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("60") && ShopScreen.GetInstance().displayedGold == 60, 3000));

        // the gift at 60 is reached and not taken: a tap claims it (-87 [4][3]), the rewards come (action 2) and are
        // acknowledged (-87 [4][0])
        TapLabel("60", 0, -38);
        Assert.True(Logged("recv -87 (2 bytes): byte 4 | rest 03"));
        Assert.True(Logged("recv -87 (2 bytes): byte 4 | rest 00"));

        // its OK leaves (-87 [4][2]), answered with an empty action 1
        TapLabel("OK");
        Assert.True(Logged("recv -87 (2 bytes): byte 4 | rest 02"));

        // a tap beside the panel goes back to the world
        GameHost.Run("tap 10 300", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheWorldMenuListsItsCommandsAndRunsThePickedOne()
    {
        // the Menu soft key opens the world's list (ScrollableListMenu over the world); a row runs its command: the
        // messages screen, whose Close goes back
        TapLabel(StringTable.Text002);
        Assert.Same(ScrollableListMenu.GetInstance(), GameScreen.OverlayScreen);
        Assert.Contains(StringTable.Text185, GameHost.Labels);
        TapLabel(StringTable.Text185);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == App.Dialogs.Hud.jwj(), 3000));
        Assert.Null(GameScreen.OverlayScreen);
        TapLabel(StringTable.Text215);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheTopBarsTabOpensTheWorldCommandsAsIconsUnderIt()
    {
        // a tap on the tab (top left) opens the ItemSelectMenu under it, an icon a command, its rows sharing the frame's
        // height; the eighth icon runs its command: whether to leave the world, No stays
        Tap(10, 10);
        var menu = ItemSelectMenu.GetInstance();
        Assert.Same(menu, GameScreen.OverlayScreen);
        Assert.Equal(10, menu.items.GetCount());
        int rowHeight = (TextureImage.LoadResource(StringTable.GetDefaultLabel() + "select/frame").TileHeight() - 11) / 10;
        Tap(33, 28 + GameScreen.HintAlpha + 7 * rowHeight + rowHeight / 2);
        Assert.Null(GameScreen.OverlayScreen);
        Assert.Contains(StringTable.Text044, GameHost.Labels);
        TapLabel(StringTable.Text015);
        Assert.True(GameHost.RunUntil(() => GameScreen.ActiveModal == null, 3000));
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void ARewardIsPickedFromTheTimedOffer()
    {
        // saying "offer" has the server make one (-14): the dialog counts its seconds down, the HUD's button runs meanwhile
        GameHost.Run("key h", "wait 2", "type offer", "key Return", "wait 5");
        var dialog = App.Dialogs.ChoiceDialog.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == dialog, 3000));
        Assert.True(dialog.IsOpen);
        Assert.Contains(GameScreen.FormatTime(dialog.TargetIndex), GameHost.Labels);

        // the items' sprites come (-108); a tap on the second item selects it, its command sends the pick (-14 [1][1])
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("fishing rod"), 3000));
        var grid = GameScreen.HudPanel;
        Tap(grid.StartX + grid.CellHeight * 3 / 2, grid.OriginY + grid.CellWidth / 2);
        Assert.Equal(1, dialog.Index);
        Tap(dialog.ItemDown.OffsetX, dialog.ItemDown.OffsetY + ListMenu.reserveB / 2);
        Assert.True(Logged("recv -14 (2 bytes): 0101"));

        // a tap outside closes it
        GameHost.Run("tap 10 460", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void ATapOnAnNpcOpensHisTalkAndAnOptionAnswersHim()
    {
        // the player where the login puts him (120, 120); saying "tom" brings the NPC Tom (id above 2,000,000,000) beside him
        WorldMapTests.EnterTown(120, 120);
        GameHost.Run("key h", "wait 2", "type tom", "key Return", "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Tom"), 3000));

        // a tap on him asks for his talk (-59 [id]); the answer shows it in the ScrollPanel
        WorldMapTests.TapMap(100, 112);
        GameHost.Run("wait 3");
        Assert.True(Logged("recv -59 (4 bytes): int 2000000001"));
        var panel = App.Dialogs.ScrollPanel.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == panel && GameHost.Labels.Contains("Where can I fish?"), 3000));
        Assert.Contains("Fine weather for fishing today!", GameHost.Labels);

        // the first option sends its id and waits for his next words; Goodbye sends its own and closes the panel, and Tom
        // goes (83)
        TapLabel("Where can I fish?");
        Assert.True(Logged("recv -59 (4 bytes): int 1"));
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Try the lake beyond the wall."), 3000));
        // a tap on the empty rows below his one option picks nothing
        int asked = GameHost.Count("recv -59");
        TapLabel("Goodbye", 0, (int)(60 * GuiPainter.Scale * UnityEngine.Screen.width / ScreenScaler.DesignWidth));
        GameHost.Run("wait 8");
        Assert.Equal(asked, GameHost.Count("recv -59"));
        Assert.Same(panel, GameScreen.OverlayScreen);
        TapLabel("Goodbye");
        Assert.True(Logged("recv -59 (4 bytes): int 2"));
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == null && GameScreen.ActiveModal == null && !GameHost.Labels.Contains("Tom"), 3000));
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void ATradeIsLockedAndMadeOrCancelled()
    {
        // saying "trade" has carol start one (127 [0]); the player's lock is 127 [0], carol locks too (127 [1])
        GameHost.Run("key h", "wait 2", "type trade", "key Return", "wait 5");
        var trade = TradePanel.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == trade && GameHost.Labels.Contains("carol"), 3000));
        TapLabel(StringTable.LockLabel);
        Assert.True(Logged("recv 127 (1 bytes): 00"));
        Assert.True(trade.PurchaseStarted);
        Assert.True(GameHost.RunUntil(() => trade.PurchaseReady, 3000));

        // the trade is 127 [1]; the server ends it (127 [2]) and the world is back
        TapLabel(StringTable.TradeLabel);
        Assert.True(Logged("recv 127 (1 bytes): 01"));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 3000));

        // a tap beside the panel asks whether to cancel; yes sends 127 [2]
        GameHost.Run("key h", "wait 2", "type trade", "key Return", "wait 5");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == trade, 3000));
        GameHost.Run("tap 790 240", "wait 3");
        TapLabel(StringTable.YesLabel);
        Assert.True(Logged("recv 127 (1 bytes): 02"));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance() && GameScreen.ActiveModal == null, 3000));
    }

    [Fact]
    public void SoundPlaysAsTheStoredSettingsSayAndAServerClipWithTheMusicOn()
    {
        // Main's AudioManager.Initialize made the channels only on a compact device; on one it makes them
        Assert.Equal(Main.isCompactDevice, AudioManager.Channels != null);
        bool compact = Main.isCompactDevice;
        Main.isCompactDevice = true;
        var options = App.Dialogs.OptionsScreen.GetInstance();
        try
        {
            AudioManager.Initialize();
            var music = (SoundChannel)AudioManager.Channels[89];
            var click = (SoundChannel)AudioManager.Channels[7];
            AudioManager.PlaySound(89);
            Assert.True(music.IsBusy());

            // music and effects stored off: the options screen applies them when shown; the music stops and stays off
            void Store(int off)
            {
                options.settings[2] = options.settings[3] = off;
                options.SaveSettings(100);
                options.Show();
                MainScene.GetInstance().Show();
            }
            Store(1);
            Assert.False(music.IsBusy());
            Assert.True(music.Disabled && click.Disabled);
            AudioManager.PlaySound(89);
            Assert.False(music.IsBusy());

            // stored on again: the music plays
            Store(0);
            Assert.False(music.Disabled || click.Disabled);
            AudioManager.PlaySound(89);
            Assert.True(music.IsBusy());
        }
        finally
        {
            Main.isCompactDevice = compact;
        }

        // the top bar's speaker icon switches the music off; saying "music" has the server send clip 5 (-69), a WAV, which
        // is not played
        var source = Main.MainBehaviour.GetComponent<UnityEngine.AudioSource>();
        int found = options.settings[2];
        string speaker = $"tap {GameScreen.ScreenWidth / 2 * UnityEngine.Screen.width / GameScreen.ScreenWidth} 20";
        GameHost.Run(speaker, "wait 3");
        if (options.settings[2] == 0) GameHost.Run(speaker, "wait 3");
        void SayMusic()
        {
            int sent = GameHost.Count("send -69");
            GameHost.Run("key h", "wait 2", "type music", "key Return", "wait 5");
            Assert.True(GameHost.RunUntil(() => GameHost.Count("send -69") > sent, 3000));
            GameHost.Run("wait 3");
        }
        SayMusic();
        UnityEngine.AudioClip clip = AudioManager.GetClip(null, 5);
        Assert.False(source.isPlaying);

        // switched on again, the clip the server sends is played
        GameHost.Run(speaker, "wait 3");
        SayMusic();
        Assert.True(source.isPlaying);
        Assert.Same(clip, source.clip);
        if (options.settings[2] != found) GameHost.Run(speaker, "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }
}
