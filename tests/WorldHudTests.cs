using App.Dialogs;
using Core;
using Network;
using Xunit;

// The HUD over the world: in the joystick control mode (OptionsScreen's settings[4], kept in soundEnabled) the virtual
// joystick is drawn bottom left and a drag from it walks the player that way; the top bar's speaker icon toggles the sound.
public class WorldHudTests
{
    public WorldHudTests() { GameHost.EnterWorld(); }

    static Gameplay.Actor Player => Game.GameBootstrap.Connection;

    [Fact]
    public void InTheJoystickModeADragFromTheJoystickWalksThePlayer()
    {
        WorldMapTests.EnterTown(120, 120);
        OptionsScreen.soundEnabled = true;
        try
        {
            GameHost.Run("wait 3"); // its base and knob drawn (the town's leaves, still blowing, change the images drawn each frame)
            GameHost.Run("drag 100 400 220 400 40", "wait 5");
            Assert.True(Player.Health > 200, "walked right to " + Player.Health);
            Assert.InRange(Player.MaxHealth, 110, 130);
        }
        finally
        {
            OptionsScreen.soundEnabled = false;
            CameraViewport.SkipAutoCenter = true;
        }
        WorldMapTests.EnterTown(120, 120);
    }

    [Fact]
    public void TheSpeakerIconTheServerPushedIsDrawnAtTheTopAndTogglesTheSound()
    {
        // the icon (a named file pushed with the sync, WorldMapTests) stands in the middle of the top bar
        Assert.NotNull(Game.HudRenderer.SpeakerIcons);
        int sound = OptionsScreen.GetInstance().settings[2];
        int x = GameScreen.ScreenWidth / 2 * UnityEngine.Screen.width / GameScreen.ScreenWidth;
        GameHost.Run($"tap {x} 20", "wait 3");
        Assert.Equal(1 - sound, OptionsScreen.GetInstance().settings[2]);
        GameHost.Run($"tap {x} 20", "wait 3");
        Assert.Equal(sound, OptionsScreen.GetInstance().settings[2]);
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }
}
