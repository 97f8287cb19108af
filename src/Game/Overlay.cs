/*
 * Window base that becomes GameScreen.ActiveWindow on Show and skips ticking and drawing while any
 * modal, such as BuildPlacer, is active.
 */
using Core;

namespace Game {
  public abstract class Overlay: Controller {
    public void Show() {
      GameScreen.ActiveWindow = this;
    }

    public virtual void ShowPage(int page) {
    }

    public void Hide() {
      GameScreen.ActiveWindow = null;
    }

    public override void Tick() {
      if (GameScreen.ActiveModal == null) {
        base.Tick();
      }
    }

    public override void Draw(GuiPainter painter) {
      if (GameScreen.ActiveModal == null) {
        base.Draw(painter);
      }
    }
  }
}
