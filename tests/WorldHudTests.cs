using App.Dialogs;
using Core;
using Network;
using Xunit;

// The HUD over the world: the top bar's speaker icon toggles the sound.
public class WorldHudTests
{
    public WorldHudTests() { GameHost.EnterWorld(); }

    [Fact]
    public void TheSpeakerIconTheServerPushedIsDrawnAtTheTopAndTogglesTheSound()
    {
        // the icon (a named file pushed with the sync, WorldMapTests) stands in the middle of the top bar
        Assert.Contains(UnityEngine.Host.PlayerLoop.LastFrame.Textures, t => Game.HudRenderer.SpeakerIcons.Any(i => i.Texture == t));
        int sound = OptionsScreen.GetInstance().settings[2];
        int x = GameScreen.ScreenWidth / 2 * UnityEngine.Screen.width / GameScreen.ScreenWidth;
        GameHost.Run($"tap {x} 20", "wait 3");
        Assert.Equal(1 - sound, OptionsScreen.GetInstance().settings[2]);
        GameHost.Run($"tap {x} 20", "wait 3");
        Assert.Equal(sound, OptionsScreen.GetInstance().settings[2]);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }
}
