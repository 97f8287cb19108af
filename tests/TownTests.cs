using App.Core;
using App.Dialogs;
using Core;
using Game;
using Gameplay;
using Network;
using Xunit;

// The town/farm (TownScreen, ServerPacketHandler3 answering PacketSender3), from the world's menu, against town.txt.
public class TownTests : IDisposable
{
    public TownTests() { GameHost.EnterWorld(); }

    // the town's home button (the header's first icon) asks for the world (-1 [8]); the stand-in cannot tell that from
    // the start's -1 [8], so the world's 80 comes from here, as the server sends it
    public void Dispose()
    {
        if (GameScreen.CurrentScene != TownScreen.GetInstance()) return;
        GameHost.Run("tap 23 18", "wait 5");
        var payload = new ByteWriter();
        payload.WriteSByte(21); payload.WriteSByte(0); payload.WriteInt16(120); payload.WriteInt16(120); payload.WriteSByte(0);
        PacketDispatcher.GetInstance().HandleMessage(new Packet(80, payload.ToArray()));
        GameHost.Run("wait 3");
    }

    // taps the middle of a label the last frame drew, as the player taps a command's text
    static void Tap(string label)
    {
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains(label), 3000), label + " is not drawn");
        var place = UnityEngine.Host.PlayerLoop.LastFrame.Labels.Last(l => l.Text == label).Place;
        GameHost.Run($"tap {(int)(place.x + place.width / 2)} {(int)place.y + 16}", "wait 8");
    }

    // the world's Menu soft key, then Farm; the server asks (102) and OK lets the player into the town
    static void EnterTown()
    {
        if (GameScreen.CurrentScene == TownScreen.GetInstance()) return;
        Tap("Menu");
        Tap(StringTable.Text269);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Go into your farm?"), 3000));
        Tap("Yes, I accept");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == TownScreen.GetInstance() && TownScreen.mapCells.GetCount() > 0, 5000));
    }

    [Fact]
    public void TheWorldMenusFarmAsksThenOpensThePlayersTownWithTheCityTheServerSends()
    {
        Tap("Menu");
        Tap(StringTable.Text269);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Go into your farm?"), 3000));
        Tap("Yes, I accept");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == TownScreen.GetInstance(), 5000));
        GameHost.Run("wait 5");
        Assert.Equal(Game.GameBootstrap.Connection.Team, TownScreen.activeCityId);
        Assert.Equal(4, TownScreen.mapCells.GetCount());
        Assert.False(TownScreen.isBattleMode);
        // the fields stand where the town's places (71) put them, on the tiles 74 brought
        TileOverlay first = (TileOverlay)TownScreen.mapCells.GetAt(0);
        Assert.Equal((2, 3), (first.TileX, first.TileY));
        Assert.Contains("recv 102 (2 bytes): byte 1, byte 0", GameHost.ServerLog);
        Assert.Contains("recv 69 (4 bytes): int 1", GameHost.ServerLog);
    }
}
