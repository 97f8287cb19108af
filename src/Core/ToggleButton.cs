/*
 * A button drawn from the fortune wheel screen's button images. When it is pressed and then
 * released inside its bounds, it sends TargetId through PacketSender4. DrawAt must run before
 * HandleInput, because the first drawn position becomes the origin for the hit test.
 */
using App.Localization;
using Gameplay;
using Network;

namespace Core
{
	public class ToggleButton
	{
		public void DrawAt(GuiPainter painter, float x, float y)
		{
			if (this.IsVisible && !this.IsDisabled)
			{
				// -1 marks an unset origin. Only the first drawn position is kept, so drawing the
				// button elsewhere later does not move its hit area.
				if (this.originX == -1f || this.originY == -1f)
				{
					this.originX = x;
					this.originY = y;
				}
				painter.DrawImageAt(FortuneWheelScreen.Get().ButtonImages[this.ImageIndex], x, y, 3);
				Fonts.ButtonFont.DrawString(painter, StringTable.ButtonLabel, x, y - Fonts.ButtonFont.GetLineHeight() / 2, 2);
			}
		}

		public void HandleInput()
		{
			if (this.IsVisible && !this.IsDisabled)
			{
				// A touch inside a rectangle the size of ButtonImages[0], centred on the origin,
				// uses up the touch and switches to pressed image 1.
				if (GameScreen.IsTouchActive && GameScreen.PointInRectFloat(this.originX - FortuneWheelScreen.Get().ButtonImages[0].TileWidth() / 2, this.originY - FortuneWheelScreen.Get().ButtonImages[0].TileHeight() / 2, FortuneWheelScreen.Get().ButtonImages[0].TileWidth(), FortuneWheelScreen.Get().ButtonImages[0].TileHeight()))
				{
					GameScreen.IsTouchActive = false;
					this.IsPressed = true;
					this.ImageIndex = 1;
				}
				// TargetId is sent only when the press ends inside the same rectangle, and the
				// drag flag is then cleared.
				if (this.IsPressed && GameScreen.IsDragging)
				{
					this.IsPressed = false;
					if (GameScreen.PointInRectFloat(this.originX - FortuneWheelScreen.Get().ButtonImages[0].TileWidth() / 2, this.originY - FortuneWheelScreen.Get().ButtonImages[0].TileHeight() / 2, FortuneWheelScreen.Get().ButtonImages[0].TileWidth(), FortuneWheelScreen.Get().ButtonImages[0].TileHeight()))
					{
						this.ImageIndex = 0;
						GameScreen.IsDragging = false;
						PacketSender4.GetInstance().SendIntX(this.TargetId);
					}
				}
			}
		}

		public short Id;

		public sbyte Group;

		public int Column;

		public int Row;

		public int Width;

		public int Height;

		public int Rank;

		public int TargetId;

		public int ImageIndex;

		public bool IsVisible;

		public bool IsDisabled;

		public bool IsPressed;

		public float originX = -1f;

		public float originY = -1f;

		public string Label = StringResources.GetString5();
	}
}
