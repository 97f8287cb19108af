using App.Core;
using App.Dialogs;
using Core;
using Network;
using Xunit;

// The map the world stands on and the named files the server pushes with the sync answer (world.txt): the layout
// "map21" is stored under its name and loaded when the server puts the player on map 21; the path-finding walks a tap
// round the wall; the map's objects in the sync's catalog (-11) are placed and drawn; the speaker icons, the title logo
// and the info URL are read where the HUD and login screen want them.
public class WorldMapTests
{
    public WorldMapTests() { GameHost.EnterWorld(); }

    static Gameplay.Actor Player => Game.GameBootstrap.Connection;

    // taps map point (x, y) as the player does: through the camera and the host's screen scale
    internal static void TapMap(int x, int y)
    {
        var camera = CameraViewport.GetShared();
        float host = (float)UnityEngine.Screen.width / GameScreen.ScreenWidth;
        GameHost.Run($"tap {(int)((x - camera.ViewX) * Controller.Scale * host)} {(int)(((y - camera.ViewY) * Controller.Scale + GameScreen.TopOffset) * host)}");
    }

    // a server message handed to the dispatcher as SocketConnection hands them on
    internal static void Receive(int code, Action<ByteWriter> write)
    {
        var payload = new ByteWriter();
        write(payload);
        PacketDispatcher.GetInstance().HandleMessage(new Packet((sbyte)code, payload.ToArray()));
    }

    // 80: the town, the player at (x, y)
    internal static void EnterTown(int x, int y)
    {
        Receive(80, w => { w.WriteSByte(21); w.WriteSByte(0); w.WriteInt16((short)x); w.WriteInt16((short)y); w.WriteSByte(0); });
        GameHost.Run("wait 3");
    }

    [Fact]
    public void ATapBeyondTheWallWalksThePlayerRoundItOnTheStoredMap()
    {
        // 80 puts the player on the town at (520, 100), right of the wall (column 18, rows 0-14)
        EnterTown(520, 100);
        Assert.Equal((36, 20), ((int)GameState.MapColumns, (int)GameState.MapRows));
        Assert.Equal(GameState.TileWall, GameState.imt[5 * 36 + 18]);

        TapMap(120, 120);
        int lowest = 0;
        Assert.True(GameHost.RunUntil(() => { lowest = Math.Max(lowest, Player.Y); return Player.State2 == 0; }, 20000));
        Assert.InRange(Player.X, 119, 121);
        Assert.InRange(Player.Y, 119, 121);
        Assert.True(lowest >= 15 * 24, "went below the wall's end: " + lowest);
        EnterTown(120, 120); // where the login puts him, the camera on him
    }

    [Fact]
    public void TheMapsFloorIsDrawnFromTheGamesTileImageAgainAfterTheHouse()
    {
        // the house editor (HouseTests, before) puts the house's own tiles; the town loaded anew takes the game's again
        EnterTown(120, 120);
        Assert.Same(GameState.imn, GameState.imp.Texture);
        GameHost.Run("wait 3");
        // each floor tile in view is drawn as one of the tile image's tiles
        var tiles = GameState.imp.Tiles.Select(t => t?.Texture).ToHashSet();
        Assert.True(UnityEngine.Host.PlayerLoop.LastFrame.Textures.Count(tiles.Contains) > 100, "images: " + UnityEngine.Host.PlayerLoop.LastFrame.Images);
    }

    // the map's objects the sync's catalog (-11) holds for map 21, as GameState places them when the map loads
    static List<Gameplay.MapObject> Trees() => Enumerable.Range(0, GameState.Entities.GetCount()).Select(i => GameState.Entities.GetAt(i)).OfType<Gameplay.MapObject>().ToList();

    [Fact]
    public void TheMapsObjectsFromTheSyncsCatalogStandOnTheLoadedMapAndAreDrawn()
    {
        // world.txt: two trees (definition 510, frame 1 of image sheet 1, which the sync asked for) at column 1 and 14, row 2
        Assert.Contains("recv -44 (2 bytes): short 1", GameHost.ServerLog);
        EnterTown(120, 120);
        Assert.Equal(new[] { (24, 48), (336, 48) }, Trees().Select(t => (t.X, t.Y)).OrderBy(p => p.Item1));
        // each tree is drawn from image sheet 1, whatever else the frame draws
        var tree = ItemCatalog.GetImage(1).Image.Texture;
        Assert.Equal(2, UnityEngine.Host.PlayerLoop.LastFrame.Textures.Count(t => t == tree));
        foreach (var t in Trees()) GameState.Remove(t);
        GameHost.Run("wait 2");
        Assert.DoesNotContain(tree, UnityEngine.Host.PlayerLoop.LastFrame.Textures);
        EnterTown(120, 120); // the map loaded anew places them again
        Assert.Equal(2, Trees().Count);
    }

    [Fact]
    public void ATappedDoorTheHudNamesIsWalkedIntoAndAsksForItsMapsZones()
    {
        // the HUD's tile texts (HudRenderer.InitStringTables at the start) tell the map's door (world.txt: type 21, the
        // home map's zones, column 3, row 7) from the floor; the player stands where the login puts him
        Assert.NotNull(Game.HudRenderer.TextReserved);
        Assert.Equal(Game.HudRenderer.TextReserved, GameScreen.Backdrop.GetStatusText(3 * 24 + 12, 7 * 24 + 12));
        Assert.Null(GameScreen.Backdrop.GetStatusText(5 * 24 + 12, 7 * 24 + 12));
        TapMap(3 * 24 + 12, 7 * 24 + 12);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 80 (6 bytes): byte 21, byte -1,"), 5000), string.Join("\n", GameHost.ServerLog.Split('\n').Where(l => l.Contains(" 80 "))));
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ItemGridScreen.GetInstance(), 3000));
        EnterTown(120, 120);
    }

    [Fact]
    public void TheNamedFilesPushedWithTheSyncAreReadWhereTheyAreWanted()
    {
        Assert.NotNull(Game.HudRenderer.SpeakerIcons);
        Assert.NotNull(Game.HudRenderer.SpeakerIcons[1]);
        Assert.Equal("http://127.0.0.1/info", Network2.mrg("Ly90eHQvaW5mb191cmwudHh0"));
        Assert.StartsWith("iVBORw0KGgo", Network2.mrg("Ly9naWYvbG9nby5naWY="));
    }
}
