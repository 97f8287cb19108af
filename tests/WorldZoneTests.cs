using App.Dialogs;
using Core;
using Network;
using Xunit;

// A zone on the map (86, ItemCatalog.OnZoneAdded: the stand-in sends "Market" at login, world.txt): drawn with its name
// and picture (a stage sprite the sync brings), tapped it opens the ring of its items; an item sends 48 [3][zone][index].
public class WorldZoneTests
{
    public WorldZoneTests() { GameHost.EnterWorld(); }

    [Fact]
    public void AZoneTheServerPlacesIsDrawnAndItsRingSendsThePickedItem()
    {
        WorldMapTests.EnterTown(120, 120);
        WorldMapTests.Receive(86, w =>
        {
            w.WriteInt32(7); w.WriteUtf8String("Market"); w.WriteInt32(300); w.WriteInt32(200); w.WriteSByte(0); w.WriteSByte(1); w.WriteInt16(5);
            for (int i = 0; i < 6; i++) w.WriteInt32(0);
            w.WriteInt32(60); w.WriteInt32(60); w.WriteSByte(2); w.WriteInt16(1); w.WriteInt16(2);
        });
        GameHost.Run("wait 3");
        Assert.Contains("Market", GameHost.Labels);

        WorldMapTests.TapMap(288, 175);
        GameHost.Run("wait 10");
        Assert.Same(FormationEditor.GetInstance(), GameScreen.CurrentScene);
        // the ring's first item: 22.5 degrees round (slots of 45), where the opening ring stops (radius 82)
        float host = (float)UnityEngine.Screen.width / GameScreen.ScreenWidth;
        var ring = FormationEditor.GetInstance();
        GameHost.Run($"tap {(int)((ring.panelX * Controller.Scale + 75) * host)} {(int)((ring.panelY * Controller.Scale - 31 + GameScreen.TopOffset) * host)}", "wait 15");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 48 (6 bytes): 030000000700"), 3000));
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }
}
