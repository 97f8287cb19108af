using System.Net;
using System.Net.Sockets;
using App.Core;
using Core;
using Game;
using Network;
using Xunit;

// The game's sessions (Game.SocketConnection) against a server the test plays on a free port of 127.0.0.1: the key
// exchange, the XOR key both ways, the frames' lengths, the senders and the dispatcher with the handlers it hands on to.
public class NetworkTests
{
    public NetworkTests() { GameHost.EnterWorld(); }

    static Gameplay.Actor Player => GameBootstrap.Connection;

    static byte[] Ints(params int[] values) => values.SelectMany(v => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }).ToArray();

    [Fact]
    public void ASendersPacketArrivesWholeAndTheServersPacketReachesTheHandlerTheDispatcherHandsItTo()
    {
        using var server = new Server(data: false, 0x5A);
        PacketSender3.GetInstance().SendIntSByteCode53(123456, -5);
        Assert.Equal(new byte[] { 0, 1, 0xE2, 0x40, 0xFB }, server.WaitFor(53));
        SceneUpdateHandler.Register(); // the world's handler, as the dispatcher's 80 installs it
        server.Send(84, Ints(4321, 77, 9));
        Assert.True(GameHost.RunUntil(() => Player.Stats[0] == 4321));
        Assert.Equal(77, Player.Stats[2]);
        Assert.Equal(9, Player.BonusValue);
    }

    [Fact]
    public void AKeyOfSeveralBytesRunsOnAcrossTheFramesBothWays()
    {
        // against a 4-byte key, each frame starts at another place in the key (client: 7, 11, 18 bytes; server: 17, 17, 15)
        using var server = new Server(data: false, 0x11, 0x80, 0x3C, 0xF7);
        PacketSender4.GetInstance().SendString("hi");
        PacketSender3.GetInstance().SendIntPairCode52(7, -8);
        PacketSender4.GetInstance().SendStringAlone("héllo wörld");
        Assert.Equal(new byte[] { 0, 2, (byte)'h', (byte)'i' }, server.WaitFor(-25));
        Assert.Equal(Ints(7, -8), server.WaitFor(52));
        Assert.Equal("héllo wörld", new ByteReader(server.WaitFor(99).Select(b => (sbyte)b).ToArray()).ReadUtf8String());
        SceneUpdateHandler.Register();
        server.Send(84, Ints(5001, 1, 2).Concat(new byte[2]).ToArray());
        server.Send(84, Ints(5002, 3, 4).Concat(new byte[2]).ToArray());
        server.Send(84, Ints(5003, 5, 6));
        Assert.True(GameHost.RunUntil(() => Player.Stats[0] == 5003));
        Assert.Equal(5, Player.Stats[2]);
    }

    [Fact]
    public void TheServersDataAnswersCarryAFourByteLengthAndPassSixtyFourKilobytes()
    {
        using var server = new Server(data: true, 0x21, 0x42, 0x63);
        // -51 kind 0: a frame image (image 3, frame 77, version 5) of 70000 bytes, which the dispatcher saves
        byte[] image = Png(300, 40).Concat(new byte[70000 - 24]).ToArray();
        server.Send(-51, new byte[] { 0, 3, 0, 77, 0, 5 }.Concat(image).ToArray(), longLength: true);
        SceneUpdateHandler.Register();
        server.Send(84, Ints(6001, 8, 9)); // a 2-byte length again: it is read right only if all 70000 bytes were taken
        Assert.True(GameHost.RunUntil(() => Player.Stats[0] == 6001));
        Assert.Equal(300, ItemCatalog.LoadFrameImage(3, 77, 5).Width);
    }

    [Fact]
    public void TheAnswersToTheFramesSpritesAndIconsDrawingAsksForFillTheCatalogue()
    {
        using var server = new Server(data: true, 0x05, 0x06);
        ItemCatalog.GetFrame(4321); // -80 [frame id]
        Assert.Equal(new byte[] { 0x10, 0xE1 }, server.WaitFor(-80));
        server.Send(-80, new byte[] { 0x10, 0xE1, 0, 24 }.Concat(Png(30, 20)).ToArray());
        ItemCatalog.GetSprite(2345); // -108 [sprite id]: sprites from 2000 on come one by one
        Assert.Equal(new byte[] { 0x09, 0x29 }, server.WaitFor(-108));
        // as ParseSprites reads one: id, offsets, tile -2 (a placeholder), name, layer, icon 4322
        server.Send(-108, new byte[] { 0x09, 0x29, 0, 0, 0, 0, 0, 0, 0xFF, 0xFE, 0, 4, (byte)'l', (byte)'a', (byte)'m', (byte)'p', 0, 0x10, 0xE2 });
        Assert.True(GameHost.RunUntil(() => ItemCatalog.GetFrame(4321).LastUsed != -1 && ItemCatalog.GetSprite(2345).spriteId == 2345));
        Assert.Equal(30, ItemCatalog.GetFrame(4321).Image.Width);
        DrawableElement sprite = ItemCatalog.GetSprite(2345);
        Assert.Equal("lamp", sprite.Name);
        Assert.Null(sprite.Icon); // its icon is asked for: -109 [icon id]
        Assert.Equal(new byte[] { 0x10, 0xE2 }, server.WaitFor(-109));
        server.Send(-109, new byte[] { 0x10, 0xE2, 0, 24 }.Concat(Png(16, 12)).ToArray());
        Assert.True(GameHost.RunUntil(() => sprite.Icon != null));
        Assert.Equal(12, sprite.Icon.Height);
    }

    // a PNG's first 24 bytes: the signature and the IHDR chunk's width and height
    static byte[] Png(int width, int height) =>
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.Concat(Ints(width, height)).ToArray();

    /// <summary>Plays the game server for a new SocketConnection, which stands in the game's sessionGame or sessionData
    /// until disposed (the dispatcher's Fallback is kept): reads the client's plain -27, answers -27 plain
    /// [len:2][keyLen][key], then XORs every byte both ways with the running key (key[i] ^= key[i-1]), one index a way.</summary>
    sealed class Server : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<(sbyte Code, byte[] Payload)> got = new List<(sbyte, byte[])>();
        readonly SocketConnection client = new SocketConnection("127.0.0.1"), previous;
        readonly bool data;
        readonly PacketHandlerBase fallback = PacketDispatcher.GetInstance().Fallback;
        readonly byte[] key, running;
        NetworkStream stream;
        volatile bool keyed;
        int readIndex, writeIndex;

        public Server(bool data, params byte[] key)
        {
            this.data = data;
            this.key = key;
            running = key.ToArray();
            for (int i = 1; i < running.Length; i++) running[i] ^= running[i - 1];
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            previous = data ? Main.sessionData : Main.sessionGame;
            if (data) Main.sessionData = client; else Main.sessionGame = client;
            client.SetListener(PacketDispatcher.GetInstance());
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        }

        void Serve()
        {
            try
            {
                stream = listener.AcceptTcpClient().GetStream();
                byte[] hello = Read(3);
                if (hello[0] != 0xE5) return;
                stream.Write(new byte[] { 0xE5, 0, (byte)(key.Length + 1), (byte)key.Length }.Concat(key).ToArray());
                keyed = true;
                while (true)
                {
                    sbyte code = (sbyte)Xor(Read(1), ref readIndex)[0];
                    byte[] length = Xor(Read(2), ref readIndex);
                    byte[] payload = Xor(Read(length[0] << 8 | length[1]), ref readIndex);
                    lock (got) got.Add((code, payload));
                }
            }
            catch (Exception) { }
        }

        byte[] Read(int count) { var bytes = new byte[count]; stream.ReadExactly(bytes); return bytes; }

        byte[] Xor(byte[] bytes, ref int index)
        {
            for (int i = 0; i < bytes.Length; i++) { bytes[i] ^= running[index]; index = (index + 1) % running.Length; }
            return bytes;
        }

        public byte[] WaitFor(sbyte code)
        {
            byte[] payload = null;
            Assert.True(GameHost.RunUntil(() => { lock (got) payload = got.FirstOrDefault(m => m.Code == code).Payload; return payload != null; }), "no " + code);
            return payload;
        }

        public void Send(sbyte code, byte[] payload, bool longLength = false)
        {
            Assert.True(GameHost.RunUntil(() => keyed));
            var length = longLength ? Ints(payload.Length) : new[] { (byte)(payload.Length >> 8), (byte)payload.Length };
            stream.Write(Xor(new[] { (byte)code }.Concat(length).Concat(payload).ToArray(), ref writeIndex));
        }

        public void Dispose()
        {
            if (data) Main.sessionData = previous; else Main.sessionGame = previous;
            PacketDispatcher.GetInstance().Fallback = fallback;
            client.Disconnect();
            listener.Stop();
            stream?.Close();
        }
    }
}
