using Core;
using Network;

namespace Gameplay
{
	// The slot frames item grids draw under each item: [0] normal, [1] selected.
	public class Theme
	{
		public static TextureImage[] SlotFrames = new TextureImage[]
		{
			TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/castle_install_slot.png"),
			TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/selected.png")
		};
	}
}
