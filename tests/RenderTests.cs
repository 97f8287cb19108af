using App.Core;
using App.Dialogs;
using Core;
using Network;
using UnityEngine.Host;
using Xunit;

// What the screens draw: text through Fonts to the painter, and the frames ItemCatalog fetches from the server.
public class RenderTests
{
    public RenderTests() { GameHost.EnterWorld(); }

    // screen pixels per logical unit: the painter's scale times the screen scaler's
    static float Scale => GuiPainter.Scale * ScreenScaler.Scale;

    // a message as the server sends it, handed to the dispatcher as SocketConnection hands on what it reads
    static void Receive(sbyte code, Action<ByteWriter> payload)
    {
        var w = new ByteWriter();
        payload(w);
        PacketDispatcher.GetInstance().HandleMessage(new Packet(code, w.ToArray()));
    }

    [Fact]
    public void TheWorldsSoftKeyIsDrawnThroughFontsCentredOnItsSlotAndAsWideAsFontsMeasuresIt()
    {
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == null && PlayerLoop.LastFrame.Labels.Count > 0));
        string menu = MainScene.GetInstance().ItemLeft.Label;
        LabelRecord label = PlayerLoop.LastFrame.Labels.First(l => l.Text == menu);
        Assert.Equal((GameScreen.Slots[2].X + BaseScreen.SlotSize / 2) * Scale, label.Place.x + label.Place.width / 2, 2);
        Assert.Equal(Fonts.Bold.MeasureWidth(menu) * Scale, label.Place.width, 2);
    }

    [Fact]
    public void AFrameTheServerSendsIsDrawnByTheBoardThatAskedForIt()
    {
        // 89 (saying "kite"): one of the player's objects, named and without an icon, so its picture is frame 0;
        // the board (what the top bar's board button opens) shows it and asks the server for frame 0 (-80)
        GameHost.Run("key r", "wait 2", "type kite", "wait 2", "key Return");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 85 (7 bytes): 00046b69746500")));
        GameHost.Run("wait 3");
        MainScene.jaw().jbf(GameScreen.ScreenWidth - 10, 30);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv -80 (2 bytes): 0000")));
        GameHost.Run("wait 3");
        Assert.Equal(-1, ItemCatalog.GetFrame(0).LastUsed);

        // the answer: [short frame id][short length][a 200x200 PNG] (big enough to show through the placeholder board's clip)
        byte[] png = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 200, 0, 0, 0, 200 }.CopyTo(png, 0);
        Receive(-80, w => { w.WriteInt16(0); w.WriteInt16((short)png.Length); w.WriteByteArray(png); });
        GameHost.Run("wait 3");
        Assert.Equal(200, ItemCatalog.GetFrame(0).Image.Texture.width);
        Assert.Contains(ItemCatalog.GetFrame(0).Image.Texture, PlayerLoop.LastFrame.Textures); // the frame is drawn now
        GameHost.Run("tap 50 240", "wait 3"); // a tap outside the board closes it
        Assert.Null(GameScreen.OverlayScreen);
    }
}
