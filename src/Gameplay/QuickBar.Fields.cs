using Core;
namespace Gameplay
{
	public partial class QuickBar
	{
		private static QuickBar instance;

		private ObjectList entries;

		private bool isAssignMode;

		private int centerX;

		private int centerY;

		private int panelWidth;

		private int panelHeight;

		private int columns;

		private int rows;

		private int selectedIndex;

		private ObjectList slotItems;

		private ObjectList slotKinds;

		private DrawCommand confirmButton;

		private AxisScroller scroller;

		public int activeItemIndex;

		public int targetId;

		public int actionType;

		public override void BuildLayout()
		{
			Layout();
		}

		private partial class UseSlotAction
		{
			private int slotIndex;
		}

		private partial class SlotEntry
		{
			public Item item;

			public ObjectList itemIds;

			public ObjectList itemKinds;
		}
	}
}
