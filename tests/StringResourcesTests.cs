using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// App.Localization.StringResources: every getter the game calls reads its own line of the embedded text.
public class StringResourcesTests
{
    static readonly Type Strings = typeof(Core.ByteWriter).Assembly.GetType("App.Localization.StringResources", true);

    static string Get(string getter) => (string)Strings.GetMethod(getter).Invoke(null, null);

    static string[] Lines()
    {
        using var reader = new StreamReader(Strings.Assembly.GetManifestResourceStream("StringResources.txt"));
        return reader.ReadToEnd().Split('\n').Select(l => Regex.Replace(l, @"\\([\\nt])", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : "\\")).ToArray();
    }

    [Fact]
    public void EachGetterReturnsTheLineOfItsIndex()
    {
        string[] lines = Lines();
        var cache = (string[])Strings.GetField("Cache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        var getters = Strings.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.ReturnType == typeof(string) && m.GetParameters().Length == 0).ToList();
        Assert.True(getters.Count > 2900);
        foreach (MethodInfo getter in getters)
        {
            Array.Clear(cache);
            string text = (string)getter.Invoke(null, null);
            int index = Array.FindIndex(cache, c => c != null);
            Assert.True(index >= 0, getter.Name);
            Assert.Equal(lines[index], text);
        }
    }

    [Fact]
    public void TheServerHostsNameThisMachine()
    {
        foreach (string host in new[] { Get("GetDefaultCommand"), Get("GetString191") })
            Assert.All(Dns.GetHostAddresses(host), a => Assert.True(IPAddress.IsLoopback(a), host));
        Assert.StartsWith("http://127.0.0.1:", Get("GetPrimaryServerUrl"));
    }

    [Fact]
    public void TheLoadingTextRepeatsAMethodOfProcessToGame()
    {
        // ProcessToGame.Start: InvokeRepeating(StringResources.GetString1(), 0.6f, 0.6f)
        Assert.NotNull(typeof(ProcessToGame).GetMethod(Get("GetString1"), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public));
    }
}
