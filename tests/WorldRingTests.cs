using App.Core;
using App.Dialogs;
using Core;
using Gameplay;
using Network;
using Xunit;

// The ring of actions around a player tapped next to the player (FormationEditor through HudRenderer.TryOpenPopup):
// anna, whom the stand-in brings beside the player at login (world.txt), gets the ring; its profile item shows what she
// wears in the Hud, whose Close goes back to the world.
public class WorldRingTests
{
    public WorldRingTests() { GameHost.EnterWorld(); }

    static string TapAt(UnityEngine.Rect place, float below) => $"tap {(int)(place.x + place.width / 2)} {(int)(place.y + below)}";

    static UnityEngine.Rect Place(string text) => UnityEngine.Host.PlayerLoop.LastFrame.Labels.First(l => l.Text == text).Place;

    [Fact]
    public void ATapOnAPlayerBesideOpensTheRingAndItsProfileItemShowsHim()
    {
        // the town again, the player at (120, 120) and anna beside him (as the login's 81 brings her)
        WorldMapTests.EnterTown(120, 120);
        WorldMapTests.Receive(81, w => { w.WriteInt32(2); w.WriteUtf8String("anna"); w.WriteSByte(0); w.WriteInt16(145); w.WriteInt16(125); w.WriteSByte(0); w.WriteSByte(-1); w.WriteSByte(0); w.WriteInt16(-1); w.WriteSByte(0); w.WriteSByte(0); w.WriteInt16(-1); w.WriteInt16(-1); w.WriteInt16(0); w.WriteSByte(0); });
        WorldMapTests.TapMap(145, 110);
        GameHost.Run("wait 10");
        Assert.Same(FormationEditor.GetInstance(), GameScreen.CurrentScene);
        Assert.Contains("anna", GameHost.Labels);

        // an item's icon sits under its label
        float host = (float)UnityEngine.Screen.width / GameScreen.ScreenWidth;
        GameHost.Run(TapAt(Place(StringTable.Text024), (ItemMenu.cursorStyle.TileHeight + 10) * host + 8), "wait 15");
        Assert.Same(Gameplay.Hud.dnv(), GameScreen.CurrentScene);
        Assert.Contains("anna", GameHost.Labels);
        GameHost.Run(TapAt(Place(StringTable.Text215), 8), "wait 5");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
        Assert.Null(GameScreen.ActiveModal);
    }
}
