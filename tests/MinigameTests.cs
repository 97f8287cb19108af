using App.Core;
using App.Dialogs;
using Core;
using Network;
using Xunit;

// The mini-games, the top-up, the screens nothing else opens and the device services, from the world as the
// player reaches them; the stand-in server answers from stubs/GameServer/minigames.txt.
public class MinigameTests
{
    public MinigameTests() { GameHost.EnterWorld(); }

    static void Say(string text)
    {
        var chat = UnityEngine.Host.PlayerLoop.LastFrame.Labels.First(l => l.Text == StringTable.Text129).Place;
        GameHost.Run($"tap {chat.x + chat.width / 2} {chat.y + 10}", "wait 3", "type " + text, "wait 2", "key Return");
    }

    [Fact]
    public void ThePenRaceOpensTakesABetShowsTheResultAndLeavesForTheTown()
    {
        // "race" in the chat: the server lines up six pens (1 mode 0); StageHandler takes it and opens the bet board
        Say("race");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == PlayScreen.GetInstance(), 5000));
        Assert.Same(StageHandler.Instance, PacketDispatcher.GetInstance().Fallback);
        Assert.Equal(40, (int)GameState.MapColumns); // the track, "map108", is the map the race stands on
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Brownie"), 3000)); // 2: the first pen's info
        Assert.Equal(7, GameHost.Labels.Count(l => l == StringTable.BetText)); // the title and each pen's button

        // the third pen's bet button, then 500: 5 goes out, the race runs and its result panel shows
        GameHost.Run("tap 540 222", "wait 10", "tap 400 215");
        // the pens run their second leg, 40 ticks (GameState.Round/RoundLength: up to the map's width and a tile), pen 13 the farthest
        // 99: one of the crowd along the track (the map's Direction-11 walkers) in view says it
        int third = 0, first = 0;
        bool cheered = false;
        Assert.True(GameHost.RunUntil(() =>
        {
            var pens = PlayScreen.GetInstance().Pens;
            if (pens != null && GameScreen.ActiveWindow == null) (third, first) = (pens[2].X, pens[0].X);
            cheered |= Enumerable.Range(0, GameState.Entities.GetCount()).Any(i => GameState.Entities.GetAt(i) is Gameplay.Actor a && a.Direction == 11 && a.Projectile2?.Text == "Go, go!");
            return GameScreen.ActiveWindow is StageHandler.InfoPanel;
        }, 5000));
        Assert.True(cheered);
        Assert.Equal(20 + 40 * 4, third);
        Assert.Equal(20 + 40 * 2, first);
        Assert.Contains("recv 5 (5 bytes): byte 13, int 500", GameHost.ServerLog);
        GameHost.Run("wait 2");
        Assert.Contains("Pen 3 wins", GameHost.Labels);

        // the panel's Close, then the top-left menu's "go home": 98, and the server puts the player back in the town
        var close = UnityEngine.Host.PlayerLoop.LastFrame.Labels.First(l => l.Text == StringTable.CloseText).Place;
        GameHost.Run($"tap {close.x + close.width / 2} {close.y + 5}", "wait 10");
        Assert.Null(GameScreen.ActiveWindow);
        GameHost.Run("tap 15 15", "wait 10", "tap 390 110");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 5000));
        // the lobby's handler stands first, the world's behind it takes its codes (84: the money), not the race's
        Assert.Same(Game.GameMessageHandler.Instance, PacketDispatcher.GetInstance().Fallback);
        WorldMapTests.Receive(84, w => { w.WriteInt32(2468); w.WriteInt32(100); w.WriteInt32(50); });
        Assert.Equal(2468, Game.GameBootstrap.Connection.Stats[0]);
    }
    [Fact]
    public void TheTopUpBuysThroughTheStoreWhichDeclinesUnlessTheTestApprovesThenReportsTheReceipt()
    {
        // the list as MatchScreen takes it (nothing in src opens it or sends the list): store packs (category 4)
        var packs = new ObjectList();
        for (int i = 0; i < 2; i++) packs.Add(new ResourceInfo { Difficulty = 4, Title = "Pack " + i, Tags = new[] { "0.99", "1000", "12" } });
        MatchScreen.GetInstance().SetCards(packs);
        MatchScreen.GetInstance().Enter(MainScene.GetInstance());
        GameHost.Run("wait 5");
        Assert.Equal(2, GameHost.Labels.Count(l => l == "0.99: 1000 12"));

        // the first pack, tapped twice (select, buy): the store stand-in declines and the game says so
        GameHost.Run("tap 330 125", "wait 5", "tap 330 125", "wait 5");
        Assert.Contains(StringTable.PurchaseFailedMessage, GameHost.Labels);
        Assert.Contains("PaymentDeclined", GameHost.Labels);
        GameHost.Run("tap 400 300", "wait 5");
        Assert.Null(GameScreen.ActiveModal);

        // approved by this test: the receipt goes to the server (-87 10: product, order id, 0); SubmitIfLoggedIn posts it
        // nowhere, as nothing sets the player's report URL (Actor.Label2)
        UnityEngine.Purchasing.Store.ApproveNextPurchase("""{"Json":"{\"PayloadData\":\"{\\\"orderId\\\":\\\"GPA.1\\\"}\"}"}""");
        GameHost.Run("tap 330 125", "wait 5", "tap 330 125", "wait 5");
        string receipt = "recv -87 (22 bytes): byte 10 | rest 000b" + Convert.ToHexString("gold_pack_1"u8).ToLowerInvariant() + "0005" + Convert.ToHexString("GPA.1"u8).ToLowerInvariant() + "00";
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains(receipt), 3000), receipt);
        Assert.Contains(GameHost.Labels, l => StringTable.Text378.StartsWith(l)); // "processing, please wait", which Submit opens
        GameHost.Run("tap 400 300", "wait 2");
        GameHost.EnterWorld();
    }
}

// The joystick mode and the movement check it runs (AntiCheat).
public class MinigameTestsDevices
{
    public MinigameTestsDevices() { GameHost.EnterWorld(); }

    [Fact]
    public void InTheJoystickModeTheMovementCheckReportsThePlayerAwayFromHisStartPoint()
    {
        // the options (which nothing a player taps opens): the joystick row (the fifth) switched on with its right arrow, then OK
        WorldMapTests.EnterTown(120, 120);
        OptionsScreen.GetInstance().Show();
        GameHost.Run("wait 5", "tap 512 280", "wait 5", "tap 399 455", "wait 5");
        Assert.True(OptionsScreen.soundEnabled);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
        Assert.Equal(2, Joystick()); // its base and knob, bottom left

        // a joystick walk keeps the player within 5 pixels of the point he walks to: nothing is reported
        const string report = "recv -87 (2 bytes): byte 14 | rest 01";
        int seen = GameHost.ServerLog.Length;
        GameHost.Run("drag 100 400 220 400 40", "wait 5");
        Assert.True(Game.GameBootstrap.Connection.X > 200);
        Assert.DoesNotContain(report, GameHost.ServerLog.Substring(seen));
        // a position moved behind the game's back (as a memory editor would): AntiCheat.CheckMovement sends -87 14, kind 1
        Game.GameBootstrap.Connection.X += 40;
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Substring(seen).Contains(report), 3000));

        // the row off again with its left arrow, as the player found it
        OptionsScreen.GetInstance().Show();
        GameHost.Run("wait 5", "tap 384 280", "wait 5", "tap 399 455", "wait 5");
        Assert.False(OptionsScreen.soundEnabled);
        Assert.Equal(0, Joystick());
        WorldMapTests.EnterTown(120, 120);
    }

    // the joystick's images the last frame drew (its art: gui/joy_base0, gui/joy_knob0)
    static int Joystick() => UnityEngine.Host.PlayerLoop.LastFrame.Textures.Count(t => t?.name?.EndsWith("/gui/joy_base0") == true || t?.name?.EndsWith("/gui/joy_knob0") == true);
}
