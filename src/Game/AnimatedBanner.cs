/*
 * Banner widget that loads four frame images by indexed resource name and derives a count from the
 * screen area; its Update and Draw do nothing.
 */
using App.Localization;
using Core;
using Network;

namespace Game {
  public class AnimatedBanner: Widget {
    private TextureImage[] frames;
    private int particleCount;

    public AnimatedBanner() {
      frames = new TextureImage[4];
      for (int i = 0; i < frames.Length; i++) {
        frames [i] = TextureImage.LoadResource (StringTable.GetDefaultLabel () + StringResources.ozs() + i);
      }
      // For a 480 by 320 screen: 153600 / 1000 + 50 = 203.
      particleCount = GameScreen.ScreenWidth * GameScreen.ScreenHeight / 1000 + 50;
    }

    public override void Unregister() {
      base.Unregister();
    }

    public override void Draw(GuiPainter painter) {
    }

    public override void Update() {
    }
  }
}
