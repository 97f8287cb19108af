/*
 * Describes an item with level, image, tier, cost columns and rows, and inventory placement, and
 * draws it from the sprite frame looked up by ImageId.
 */
using Network;

namespace Core {
  public class Item {
    public short Level;

    public short ImageId;

    public bool IsRotated;

    public const sbyte StateIdle = 0;

    public const sbyte StateRunning = 1;

    public const sbyte StateWaiting = 2;

    public const sbyte StateDone = 3;

    public const sbyte StateFailed = 4;

    public const sbyte CodeBase = 100;

    public const sbyte CodeAlt = 101;

    public sbyte Tier;

    public const sbyte MaxLevel = 5;

    public const sbyte MidLevel = 4;

    public const sbyte HighLevel = 6;

    public const sbyte LowLevel = 2;

    public const sbyte ThirdLevel = 3;

    public const sbyte TopLevel = 7;

    public sbyte Category;

    public string Name;

    public int Cols;

    public int RowCount;

    // as an inventory item: its sprite (ItemCatalog.GetSprite), slot, count and quick-bar number (-1: none)
    public short SpriteId;

    public short Slot;

    public short Quantity;

    public int Index = -1;

    /// <summary>
    /// TemplateId and Id both read SpriteId; only TemplateId can set it.
    /// </summary>
    public short TemplateId { get { return SpriteId; } set { SpriteId = value; } }

    public short Id { get { return SpriteId; } }

    public Item() {
    }

    public Item(short spriteId) {
      SpriteId = spriteId;
    }

    public void Draw(GuiPainter painter, int x, int y, int transform, int anchor) {
      SpriteFrame frame = Events.hob(ImageId);
      // A frame whose LastUsed is -1 draws nothing; otherwise the whole first tile, from source
      // 0,0, is drawn with the given transform and anchor.
      if (frame.LastUsed != -1) {
        painter.DrawImageAligned(frame.Image, 0, 0, frame.Image.TileWidth(), frame.Image.TileHeight(), transform, x, y, anchor);
      }
    }

    public void DrawIcon(GuiPainter painter, int x, int y, int transform, int anchor) {
      Draw(painter, x, y, transform, anchor);
    }
  }
}
