/*
 * Holds one sprite sequence's frame list and layout fields, and draws a chosen frame at a given
 * position. Draw chooses the sprite source from UseAlternate, while DrawFrame and DrawIcon forward
 * to it unchanged.
 */
namespace Network;

using Core;

public class FrameSequence
{
	public string Name;

	public short Layer;

	public short[] FrameIndices;

	public sbyte[] Steps;

	public short OffsetX;

	public short LastIndex = -1;

	public short[] Bounds = new short[2];

	public short OffsetY;

	public short Width;

	public short Height;

	public string Tag;

	public short Speed;

	public bool UseAlternate;

	public sbyte Scale = 1;

	public void Draw(GuiPainter a, int b, int g, int i, int j)
	{
		if (UseAlternate)
		{
			// b indexes FrameIndices, and the sprite id stored there goes either to
			// Events.DrawSpriteFrame or to ItemCatalog.Sprites.
			Events.DrawSpriteFrame(a, FrameIndices[b], g, i, j);
		}
		else
		{
			ItemCatalog.Sprites[FrameIndices[b]].Draw(a, g, i, j);
		}
	}

	public void DrawFrame(GuiPainter a, int b, int g, int i, int j)
	{
		Draw(a, b, g, i, j);
	}

	public void DrawIcon(GuiPainter a, int b, int g, int i, int j)
	{
		Draw(a, b, g, i, j);
	}
}
