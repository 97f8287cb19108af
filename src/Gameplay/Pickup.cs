/*
 * Renders an animated pickup on the map. Update cycles SpinFrame from 0 to 7, and it starts at a
 * random value so that pickups do not move in step. Draw skips the pickup when an option hides it,
 * when the editor is paused and HideFlag is 0, or when it is off-screen. Otherwise it draws a
 * shadow, then the pickup effect raised by 0 to 3 pixels according to SpinFrame.
 */
using UnityEngine;
using App.Localization;
using App.Dialogs;
using Core;
using Game;
using Network;

namespace Gameplay
{
	public class Pickup : MapObject
	{
		private string label;

		public sbyte SpinFrame;

		public sbyte HideFlag;

		public Pickup(string name, int x, int y)
		{
			this.X = x;
			this.Y = y;
			this.label = name;
			this.SpinFrame = (sbyte)TrigMath.RandomUpTo(8);
		}

		public override void Update()
		{
			this.SpinFrame++;
			if (this.SpinFrame >= 8)
			{
				this.SpinFrame = 0;
			}
		}

		public override void Draw(GuiPainter gl)
		{
			if (OptionsScreen.GetInstance().settings[1] == 1 || FormationEditor.GetInstance().isPaused && this.HideFlag == 0)
			{
				return;
			}
			if (this.X < CameraViewport.GetShared().ViewX || this.X > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth || this.Y < CameraViewport.GetShared().ViewY || this.Y > CameraViewport.GetShared().ViewY + GameScreen.ViewHeight + 10f)
			{
				return;
			}
			gl.DrawImageAt(GameState.ShadowImage, (float)this.X, (float)this.Y, 3);
			if (EffectManager.PickupEffect != null)
			{
				EffectManager.PickupEffect.DrawFrame(0, (float)this.X, (float)(this.Y - 10 + this.SpinFrame / 2), 0, GuiPainter.AlignBottom | GuiPainter.AlignCenterX, gl);
			}
		}
	}
}
