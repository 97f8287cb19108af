/*
 * Holds small records for the core layer: a chat entry whose text is wrapped and appended to Lines
 * as WrappedText objects, a positioned slot kind, and an item slot that sizes itself from its
 * catalog image.
 */
using System;
using App.Localization;
using Network;

namespace Core {
  public class ChatLine {
    public int Id;

    public string Title;

    public string Text;

    public ObjectList Lines;

    public IResettable Handler;

    public short LineCount;

    public sbyte Tag;

    /// <summary>
    /// Only this constructor runs SetText, so the two constructors without an id start with an
    /// empty Lines list, LineCount 0 and Id -1.
    /// </summary>
    public ChatLine (int id, string title, string text, sbyte tag = 0) {
      Id = id;
      Title = title;
      Text = text;
      Lines = new ObjectList ();
      SetText (text, false, tag);
    }

    public ChatLine (string title, string text) {
      Id = -1;
      Lines = new ObjectList ();
      Title = title;
      Text = text;
    }

    public ChatLine (string title, string text, sbyte tag) {
      Id = -1;
      Lines = new ObjectList ();
      Title = title;
      Text = text;
      this.Tag = tag;
    }

    public void SetText (string text, bool wrapped, sbyte active = 0) {
      Text = text;
      // Text keeps only the first wrapped line at two thirds of the screen width (480 px wide
      // gives 320), while the Lines entry gets the unwrapped text.
      Text = Fonts.TextMetrics.WrapText (Text, GameScreen.ScreenWidth / 3 * 2)[0];
      if (!text.Equals(StringResources.GetString5())) {
        WrappedText line = new WrappedText (text, wrapped);
        line.IsActive = active != 0;
        Lines.Add(line);
      }
      // LineCount rises on every call, even when no line is added, and stops at 99.
      if (LineCount < 99) {
        LineCount = (short) (LineCount + 1);
      }
    }
  }

  public class SlotPosition {
    public sbyte Kind;

    public short X;

    public short Y;

    public SlotPosition () {
    }
  }

  public class ItemSlot {
    public int Id;

    public short Index;

    public bool IsLocked = false;

    public bool IsVisible = false;

    public bool IsSelected = false;

    public int X = 0;
    public int Y = 0;

    public int Width, Height;

    public ItemSlot (int id, short index, bool locked, bool visible, bool selected) {
      Id = id;
      Index = index;
      IsLocked = locked;
      IsVisible = visible;
      IsSelected = selected;
    }

    /// <summary>
    /// Also stores the image's tile size in Width and Height, so call this before relying on those
    /// fields.
    /// </summary>
    public TextureImage LoadImage(int imageId) {
      TextureImage image = ItemCatalog.gde((short) imageId).Image;
      Width = image.TileWidth ();
      Height = image.TileHeight ();
      return image;
    }
  }
}
