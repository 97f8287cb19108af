using System.Text;
using UnityEngine.Host;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// Tests that run the game share one game: it starts once, as the player starts it, against the stand-in server on
// 127.0.0.1 with the shipped script, and each test goes on from where the game is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("GameOrder", "Tests")]
[assembly: TestCollectionOrderer("GameOrder", "Tests")]

public static class GameHost
{
    static readonly StringBuilder serverLog = new StringBuilder();
    static bool started;

    /// <summary>The labels of the first frame that drew LoadingScreen, the game's first screen.</summary>
    public static List<string> LoadingScreenLabels { get; private set; }

    /// <summary>What the stand-in server has logged: every message it got and sent.</summary>
    public static string ServerLog { get { lock (serverLog) return serverLog.ToString(); } }

    /// <summary>How many times the server's log holds the text.</summary>
    public static int Count(string logged) => ServerLog.Split(logged).Length - 1;

    public static void Start()
    {
        if (started) return;
        started = true;
        Console.SetOut(new LogWriter());
        UnityEngine.Application.persistentDataPath = Path.Combine(Directory.CreateTempSubdirectory("program-test").FullName, "program-data"); // a first start: no data folder yet
        string script = Path.Combine(AppContext.BaseDirectory, "start-to-world.txt");
        new Thread(() => GameServer.Program.Main(new[] { script })) { IsBackground = true }.Start();
        UnityPlayer.Player.BuildScene();
        RunUntil(() => Core.GameScreen.CurrentScene == App.Dialogs.LoadingScreen.GetInstance() && PlayerLoop.LastFrame.Labels.Count > 0);
        LoadingScreenLabels = Labels.ToList();
    }

    /// <summary>Runs commands of the host's input script ("wait 500ms", "tap 425 300", "type alice", ...).</summary>
    public static void Run(params string[] lines)
    {
        foreach (string line in lines) UnityPlayer.Player.Run(line);
    }

    /// <summary>Runs frames until the condition holds or the time runs out; tells whether it holds.</summary>
    public static bool RunUntil(Func<bool> condition, int milliseconds = 15000)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.ElapsedMilliseconds > milliseconds) return false;
            Run("wait 1");
        }
        return true;
    }

    public static IEnumerable<string> Labels => PlayerLoop.LastFrame.Labels.Select(l => l.Text);

    /// <summary>Brings the game into the world, logging in from the login screen as a player does the first time.</summary>
    public static void EnterWorld()
    {
        Start();
        if (Game.GameBootstrap.Connection == null || Game.GameBootstrap.Connection.Team != 1)
        {
            RunUntil(() => Core.GameScreen.CurrentScene == App.Dialogs.LoginScreen.GetInstance());
            Run("wait 5");
            if (App.Dialogs.LoginScreen.isInLobby) Run("tap 425 300", "wait 5");
            Run("tap 300 175", "wait 5", "type bob", "wait 5", "tap 300 245", "wait 5", "type secret", "wait 5", "tap 380 292", "wait 3", "tap 300 340");
        }
        else if (Core.GameScreen.CurrentScene != App.Dialogs.MainScene.GetInstance() || Core.GameScreen.OverlayScreen != null || Core.GameScreen.ModalScreen != null || Core.GameScreen.ActiveWindow != null)
        {
            // a test that failed half-way leaves its screen or dialog: the next test class starts in the world all the same
            Core.GameScreen.OverlayScreen = null;
            Core.GameScreen.ModalScreen = null;
            Core.GameScreen.ActiveWindow = null;
            App.Dialogs.MainScene.GetInstance().Show();
        }
        // the world's burst ends with the player's house kind (-53); a first start asks for its tileset (-73), whose answer
        // closes what is open (LevelScreen.SaveLevelData)
        RunUntil(() => Core.GameScreen.CurrentScene == App.Dialogs.MainScene.GetInstance() && App.Dialogs.LevelScreen.GetInstance().levelData?.Image != null);
    }

    sealed class LogWriter : TextWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
        public override void Write(char value) { lock (serverLog) serverLog.Append(value); }
        public override void Write(string value) { lock (serverLog) serverLog.Append(value); }
    }
}

/// <summary>Runs the test classes by name and the tests of a class in the order they are written, so a test goes on from
/// where the one before left the game (GameTests first: start, loading, login; then LoginTests, the login screen's jobs).</summary>
public class GameOrder : ITestCaseOrderer, ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
        collections.OrderBy(c => c.DisplayName.Contains("GameTests") ? "" : c.DisplayName.Contains("LoginTests") ? "\u0001" : c.DisplayName, StringComparer.Ordinal);

    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
        testCases.OrderBy(t => t.TestMethod.Method.ToRuntimeMethod().MetadataToken);
}
