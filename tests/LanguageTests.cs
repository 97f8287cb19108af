using System.Reflection;
using App.Dialogs;
using Core;
using Network;
using Xunit;

// Network.StringTable (language 0) and its packs Game.LookupTablesInitializer (English) and Game.TableInitializer
// (language 2): the player's language choice, what each language fills, and the buy prompt's tokens.
public class LanguageTests
{
    public LanguageTests() { GameHost.EnterWorld(); }

    static readonly Func<StringTable>[] Languages = { () => new StringTable(), () => new Game.LookupTablesInitializer(), () => new Game.TableInitializer() };

    static string Shown => string.Join(" ", GameHost.Labels);

    [Fact]
    public void PickingEnglishInTheOptionsRunsItsPackAndTheScreensShowItsText()
    {
        string restartText = StringTable.Text342, nameRow = StringTable.MappedGroups[0][2];
        OptionsScreen.GetInstance().Show(); // from the world (nothing a player taps opens the settings in this build)
        GameHost.Run("wait 5");
        Assert.Contains(nameRow, GameHost.Labels);
        // the language row's choice (its picker is drawn on compact devices only): English
        OptionsScreen.GetInstance().settings[5] = 1;
        GameHost.Run("tap 399 455", "wait 5"); // OK: SaveSettings stores the choice and runs its pack
        Assert.Equal(1, Game.GameBootstrap.ReleaseStage);
        Assert.NotEqual(restartText, StringTable.Text342);
        Assert.Contains(StringTable.Text342, Shown); // LoginScreen.ShowResetDialog reads it after the pack ran
        GameScreen.CloseOverlays();

        OptionsScreen.GetInstance().Show(); // its rows read the table each frame
        GameHost.Run("wait 5");
        Assert.Contains(StringTable.MappedGroups[0][2], GameHost.Labels);
        Assert.DoesNotContain(nameRow, GameHost.Labels);
        // the base language chosen again (the device is compact, so Show keeps the choice); OK brings the base back
        OptionsScreen.GetInstance().settings[5] = 0;
        GameHost.Run("tap 399 455", "wait 5");
        Assert.Equal(0, Game.GameBootstrap.ReleaseStage);
        Assert.Contains(restartText, Shown);
        GameScreen.CloseOverlays();
        GameScreen.Backdrop.Refresh(); // the HUD's texts, as the restart the game asks for would
        GameHost.Run("wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void EveryLanguageFillsEveryFieldAReaderUses()
    {
        // no language fills these and nothing in src reads them
        string[] unread = { nameof(StringTable.Text173), nameof(StringTable.Text594) };
        var fields = typeof(StringTable).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(string) || f.FieldType == typeof(string[]) || f.FieldType == typeof(string[][])).ToList();
        Assert.True(fields.Count > 600);
        try
        {
            foreach (Func<StringTable> language in Languages)
            {
                // DefaultLabels and FallbackLabels are filled once, by their initializers
                foreach (FieldInfo f in fields) if (f.Name != nameof(StringTable.DefaultLabels) && f.Name != nameof(StringTable.FallbackLabels)) f.SetValue(null, null);
                string pack = language().GetType().Name;
                foreach (FieldInfo f in fields.Where(f => !unread.Contains(f.Name)))
                {
                    object value = f.GetValue(null);
                    bool filled = value is string || value is string[] a && a.All(s => s != null) || value is string[][] g && g.All(r => r != null && r.All(s => s != null));
                    Assert.True(filled, pack + "." + f.Name);
                }
            }
        }
        finally { new StringTable(); }
    }

    [Fact]
    public void TheBuyPromptShowsTheItemAndBothPricesInEachLanguage()
    {
        try
        {
            foreach (Func<StringTable> language in Languages)
            {
                string pack = language().GetType().Name;
                // TownScreen's purchase: GameScreen.ShowChoice fills StringTable.TokenTemplate through ReplaceTokens
                GameScreen.ShowChoice(1234, 56, null, null, null, 99, "Lantern", " x7");
                GameHost.Run("wait 3");
                foreach (string part in new[] { "Lantern", "x7", "1234", "56" })
                    Assert.True(Shown.Contains(part), pack + ": " + part + " in " + Shown);
                Assert.DoesNotContain("#", Shown);
                GameScreen.CloseOverlays();
            }
        }
        finally { GameScreen.CloseOverlays(); new StringTable(); }
        GameHost.Run("wait 3");
    }
}
