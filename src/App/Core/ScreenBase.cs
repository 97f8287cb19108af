/*
 * Base for overlay dialogs: SetAsCurrent installs the instance as GameScreen.OverlayScreen; Tick,
 * Draw and Update3 are overridable hooks.
 */
using Core;

namespace App.Core
{
	public class ScreenBase : Controller
	{
		public ScreenBase()
		{
		}

		public virtual void Update3()
		{
		}

		/// <summary>
		/// Declared new rather than override, so a caller holding a Controller reference runs
		/// Controller.Tick and not this or a subclass override; the same holds for Draw.
		/// </summary>
		public virtual new void Tick()
		{
			base.Tick();
		}

		public virtual new void Draw(GuiPainter painter)
		{
			base.Draw(painter);
		}

		public void SetAsCurrent()
		{
			GameScreen.OverlayScreen = this;
		}
	}
}
