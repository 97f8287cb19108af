using App.Dialogs;
using Core;
using Network;

namespace Game
{
	// A thing placed on the map that is not a walker: furniture, markers, dropped items, tile overlays.
	// X/Y (from EntityBase) are its place on the map, PosY its width, Direction 1 marks it as an object.
	public class MapObject : EntityBase
	{
		public sbyte Variant;

		// what kind of object this is: -9 a guide arrow, -3 a cursor, -2 a passing mark, else the sprite frame it shows
		public int ObjectType;

		// the currency a placed object is bought with (Gameplay.MapObject's variant: 1 coins, 2 gold), as PacketSender sends it
		public int drg
		{
			get
			{
				return Variant;
			}
			set
			{
				Variant = (sbyte)value;
			}
		}

		public MapObject()
		{
			Direction = 1;
		}

		public MapObject(int type, int x, int y, int width)
		{
			Direction = 1;
			ObjectType = type;
			X = x;
			Y = y;
			PosY = (short)width;
		}

		public override void Activate()
		{
			Update();
		}

		public override void Paint(GuiPainter painter)
		{
			Draw(painter);
		}

		public override void Place(short x, short y, int valueA, int valueB)
		{
			X = x;
			Y = y;
		}

		public virtual void Update()
		{
		}

		public virtual void Draw(GuiPainter painter)
		{
			if (X + PosY < CameraViewport.GetShared().ViewX || X - PosY > CameraViewport.GetShared().ViewX + GameScreen.ScreenWidth)
			{
				return;
			}
			if (ObjectType == -9)
			{
				if (MainScene.FocusArrow != null)
				{
					painter.DrawImageAt(MainScene.FocusArrow, (float)X, (float)(Y - GameScreen.FrameCounter % 10 / 2), 3);
				}
				return;
			}
			if (ObjectType >= 0)
			{
				SpriteFrame frame = ItemCatalog.GetFrame((short)ObjectType);
				if (frame != null && frame.Image != null)
				{
					painter.DrawImageAt(frame.Image, (float)X, (float)Y, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
				}
			}
		}
	}
}
