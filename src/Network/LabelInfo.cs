/*
 * A text string paired with an integer X, Y position.
 */
namespace Network;

public class LabelInfo
{
	public string Text;

	public int X;

	public int Y;
}
