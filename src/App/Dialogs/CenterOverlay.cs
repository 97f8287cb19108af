/*
 * Screen layered over whichever scene was current when it was shown. GetInstance lazily creates
 * one shared instance. Show records the underlying scene, and Draw and Update2 call that scene
 * first so it stays drawn and updated beneath the overlay.
 */
using Core;
using App.Core;

namespace App.Dialogs
{
	public class CenterOverlay : BaseScreen
	{
		private static CenterOverlay instance;

		private BaseScreen previousScreen;

		private int centerX;

		private int centerY;

		private int spareY;

		private int spareX;

		public static CenterOverlay GetInstance()
		{
			if (CenterOverlay.instance != null)
			{
				return CenterOverlay.instance;
			}
			return CenterOverlay.instance = new CenterOverlay();
		}

		public CenterOverlay()
		{
		}

		public void Recenter()
		{
			this.UpdateCenter();
		}

		public void UpdateCenter()
		{
			this.centerX = GameScreen.ScreenWidth / 2;
			this.centerY = GameScreen.ViewHeight / 2;
		}

		public override void Show()
		{
			// Skipping the capture when this overlay is already current keeps previousScreen from
			// pointing at itself, which would make Draw and Update2 call themselves.
			if (GameScreen.CurrentScene != this)
			{
				this.previousScreen = GameScreen.CurrentScene;
			}
			base.Show();
		}

		public override void Draw(GuiPainter a)
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Draw(a);
			}
			base.Draw(a);
		}

		public override void Update2()
		{
			if (this.previousScreen != null)
			{
				this.previousScreen.Update2();
			}
		}

		public override void Tick()
		{
			base.Tick();
		}

		public override void OnClose()
		{
		}

		public override void Update()
		{
		}
	}
}
