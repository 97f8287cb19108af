using App.Core;
using App.Dialogs;
using Core;
using Gameplay;
using Network;
using Xunit;

// The world (MainScene over GameState): what the server says about the map lands there and is drawn; the player walks
// by tapping and talks through the chat box.
public class WorldTests
{
    public WorldTests() { GameHost.EnterWorld(); }

    static Actor Player => Game.GameBootstrap.Connection;

    // a server message as SocketConnection builds it from the wire, handed to the dispatcher as it hands them on
    static void Receive(int code, Action<ByteWriter> write)
    {
        var payload = new ByteWriter();
        write(payload);
        PacketDispatcher.GetInstance().HandleMessage(new Packet((sbyte)code, payload.ToArray()));
    }

    // an actor as 80 lists them and 81 brings one: id, name, no items, x, y, facing, no badge, kind 0, no second item,
    // alive, spacing, nothing held or on the back, no overlay, no placed effects
    static void WriteActor(ByteWriter w, int id, string name, int x, int y)
    {
        w.WriteInt32(id); w.WriteUtf8String(name); w.WriteSByte(0); w.WriteInt16((short)x); w.WriteInt16((short)y);
        w.WriteSByte(0); w.WriteSByte(-1); w.WriteSByte(0); w.WriteInt16(-1); w.WriteSByte(0); w.WriteSByte(0);
        w.WriteInt16(-1); w.WriteInt16(-1); w.WriteInt16(0); w.WriteSByte(0);
    }

    static IEnumerable<ItemRecord> Records() => Enumerable.Range(0, MainScene.iyr.GetCount()).Select(i => (ItemRecord)MainScene.iyr.GetAt(i));

    static string Hex(params short[] values) => string.Concat(values.Select(v => ((ushort)v).ToString("x4")));

    [Fact]
    public void ATapOnTheMapWalksThePlayerThereAndTellsTheServerWhereHeStands()
    {
        int x = Player.X, y = Player.Y;
        GameHost.Run("tap 600 300");
        Assert.Equal(-5, Player.State2); // walking to the tapped point
        Assert.True(GameHost.RunUntil(() => Player.State2 == 0, 5000));
        Assert.True(Player.X > x);
        Assert.NotEqual(y, Player.Y);
        // -89: facing, x, y where the walk ended
        string position = "recv -89 (5 bytes): " + ((byte)Player.Layer).ToString("x2") + Hex((short)Player.X, (short)Player.Y);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains(position), 3000), position);
    }

    [Fact]
    public void PlayersTheServerBringsMovesAndTakesAwayLandOnTheMapAndInItsDrawing()
    {
        // 80: into the city with carol standing there (names are drawn outside the town)
        Receive(80, w => { w.WriteSByte(25); w.WriteSByte(0); w.WriteInt16(120); w.WriteInt16(120); w.WriteSByte(1); WriteActor(w, 7, "carol", 100, 130); });
        GameHost.Run("wait 3");
        Assert.Equal(25, GameState.CurrentMap);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
        Assert.Contains("carol", GameHost.Labels);
        Assert.Contains("player", GameHost.Labels);

        // 81 about the player moves the player and adds no one; saying "walk" (world.txt): dave comes (81) and walks right
        // to (190, 110) (93); 83 while he walks: he leaves once he stops
        Receive(81, w => WriteActor(w, Player.Team, "player", 130, 125));
        GameHost.Run("wait 3");
        Assert.Equal((130, 125), (Player.X, Player.Y));
        GameHost.Run("key r", "wait 2", "type walk", "wait 2", "key Return");
        Assert.True(GameHost.RunUntil(() => GameState.ird(8) is Actor walker && walker.X > 150, 3000));
        Actor dave = GameState.ird(8);
        Assert.Equal("dave", dave.Label);
        Assert.Equal(3, GameState.Actors.GetCount());
        Receive(83, w => w.WriteInt32(8));
        GameHost.Run("wait 3");
        Assert.Same(dave, GameState.ird(8));
        Assert.Contains("dave", GameHost.Labels);
        Assert.InRange(dave.X, 151, 189);
        Assert.Equal(Walker.DefaultLayer, dave.Layer);
        Assert.True(GameHost.RunUntil(() => GameState.ird(8) == null, 3000));
        Assert.InRange(dave.X, 190 - dave.Step, 190);
        GameHost.Run("wait 2");
        Assert.DoesNotContain("dave", GameHost.Labels);
        Assert.Contains("carol", GameHost.Labels);

        // saying "kite": 89 names one of the player's own objects (kept by MainScene); 83 takes it away
        GameHost.Run("key r", "wait 2", "type kite", "wait 2", "key Return");
        Assert.True(GameHost.RunUntil(() => Records().Any(r => r.drb == 500 && r.dqw == "kite"), 3000));
        Receive(83, w => w.WriteInt32(500));
        Assert.DoesNotContain(Records(), r => r.drb == 500);

        // back to the town where the login put the player
        Receive(80, w => { w.WriteSByte(24); w.WriteSByte(0); w.WriteInt16(120); w.WriteInt16(120); w.WriteSByte(0); });
        GameHost.Run("wait 3");
        Assert.Equal(24, GameState.CurrentMap);
        Assert.Equal(1, GameState.Actors.GetCount());
    }

    [Fact]
    public void TheChatBoxSendsWhatIsTypedAndNothingWhenEmpty()
    {
        // a letter key opens the chat box, the close key (F2) shuts it
        int sent = GameHost.ServerLog.Split("recv 85 ").Length;
        GameHost.Run("key h", "wait 2");
        Assert.True(EventBus.IsOpen);
        GameHost.Run("key F2", "wait 2");
        Assert.False(EventBus.IsOpen);

        // the Chat soft key opens it too; Return on nothing sends nothing, on typed text sends it as 85 (text, channel 0)
        var chat = UnityEngine.Host.PlayerLoop.LastFrame.Labels.First(l => l.Text == StringTable.Text129).Place;
        string tapChat = $"tap {chat.x + chat.width / 2} {chat.y + 10}";
        GameHost.Run(tapChat, "wait 2", "key Return", "wait 2");
        Assert.False(EventBus.IsOpen);
        GameHost.Run(tapChat, "wait 2");
        Assert.True(EventBus.IsOpen);
        GameHost.Run("type hello there", "wait 2", "key Return", "wait 3");
        Assert.False(EventBus.IsOpen);
        string said = "recv 85 (14 bytes): 000b" + Convert.ToHexString("hello there"u8).ToLowerInvariant() + "00";
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains(said), 3000), said);
        Assert.Equal(sent + 1, GameHost.ServerLog.Split("recv 85 ").Length);
    }
}
