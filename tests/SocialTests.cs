using App.Core;
using App.Dialogs;
using Core;
using Gameplay;
using Network;
using Xunit;

// Chat, private messages, group/guild, gifts, item menus, NPC talk, trade and sound, from the world (issue 15); the
// server's side is stubs/GameServer/social.txt.
public class SocialTests
{
    public SocialTests() { GameHost.EnterWorld(); }

    // a tap at a point of the game's canvas (the screen's pixels are scaled to it)
    static void Tap(int x, int y)
    {
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        GameHost.Run($"tap {(int)(x * scale + scale / 2)} {(int)(y * scale + scale / 2)}", "wait 3");
    }

    static bool Logged(string text) => GameHost.RunUntil(() => GameHost.ServerLog.Contains(text), 3000);

    [Fact]
    public void TheChatBoxHasItsEmoticonPickerAndShowsWhatOthersSay()
    {
        // a letter opens the chat box with the picker's button at its right end; a tap on it opens the panel, a tap
        // outside closes it
        GameHost.Run("key h", "wait 2");
        TextField field = EventBus.gio().gid;
        int x = field.PosX + field.Width - field.Height / 2, y = field.PosY + field.Height / 2;
        Tap(x, y);
        Assert.True(App.Core.ScrollPanel.GetInstance().IsPanelOpen());
        Tap(x, 20);
        Assert.False(App.Core.ScrollPanel.GetInstance().IsPanelOpen());

        // opening the panel hid the on-screen keyboard; the keys go on: "hi" is sent (85), and the server has carol
        // walk up and answer, shown over her
        GameHost.Run("key h", "key i", "wait 2", "key Return", "wait 3");
        Assert.True(Logged("recv 85 (5 bytes): 0002686900"));
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("hello player"), 3000));
        Assert.False(EventBus.IsOpen);
    }
}
