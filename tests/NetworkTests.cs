using System.Net;
using System.Net.Sockets;
using App.Core;
using Game;
using Network;
using Xunit;

// The game's session (Game.SocketConnection) against the stand-in server (stubs/GameServer) on a free port of 127.0.0.1
// with a key of four bytes: the key exchange, the XOR running on across frames both ways, the senders and the dispatcher.
public class NetworkTests
{
    public NetworkTests() { GameHost.EnterWorld(); }

    [Fact]
    public void ASendersMessagesArriveWholeAndTheServersAnswersReachTheirHandlerUnderAKeyOfSeveralBytes()
    {
        string script = Path.Combine(Directory.CreateTempSubdirectory("network").FullName, "network.txt");
        File.WriteAllText(script, "key 17 128 60 247\nlog -25 utf\nlog 52 int int\nlog 99 utf\n" +
            "on 52 reply 84 int 5001 int 1 int 2 short 0\nafter 52 push 84 int 5003 int 5 int 6\n");
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        new Thread(() => GameServer.Program.Main(new[] { script, port.ToString() })) { IsBackground = true }.Start();
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("listening on 127.0.0.1:" + port)));

        // the game's session on that server (the world's own comes back after)
        SocketConnection previous = Main.sessionGame, session = Main.sessionGame = new SocketConnection("127.0.0.1");
        session.SetListener(PacketDispatcher.GetInstance());
        session.Connect("127.0.0.1", port);
        try
        {
            // client frames of 7, 11 and 18 bytes, server frames of 17 and 15: each starts at another place in the key
            PacketSender4.GetInstance().SendString("hi");
            PacketSender3.GetInstance().SendIntPairCode52(424242, -8);
            PacketSender4.GetInstance().SendStringAlone("héllo wörld");
            Assert.True(GameHost.RunUntil(() => GameBootstrap.Connection.Stats[0] == 5003), "money " + GameBootstrap.Connection.Stats[0]);
            Assert.Equal(5, GameBootstrap.Connection.Stats[2]);
            Assert.Contains("recv -25 (4 bytes): utf \"hi\"", GameHost.ServerLog);
            Assert.Contains("recv 52 (8 bytes): int 424242, int -8", GameHost.ServerLog);
            Assert.Contains("recv 99 (15 bytes): utf \"héllo wörld\"", GameHost.ServerLog);
        }
        finally
        {
            Main.sessionGame = previous;
            session.Disconnect();
        }
    }
}
