using App.Core;
using App.Dialogs;
using Core;
using Network;

namespace Gameplay
{
	// The tabbed grid of things (bag, storage, shop stock, recipes, results...): each tab a list of
	// DrawCommands drawn one per cell, the picked one (dko on tab dkg) described in lines under the grid,
	// the tab's own left/right commands as soft keys. The slot pictures other panels draw their cells with live here too.
	public class Hud : BaseScreen
	{
		public static Hud djt;

		public static TextureImage[] dls;

		public static TextureImage[] dlt;

		public static TileSheet dlz;

		public static TileSheet dma;

		// cell size, cells a row, rows shown, bottom margin of the grid
		public static int dka = 40;

		public static int dkb = 6;

		public static int dkd = 3;

		public static int dkq;

		// the panel: top, width, height
		public static int djx;

		public static int djy;

		public static int djz;

		public static int TopOffset;

		// the tab shown and the cell picked on it
		public static int dkg;

		public static int dko;

		// picking a cell describes it / the grid was filled anew / shown from the bag
		public static bool dlb;

		public static bool dlc;

		public static bool dle;

		private static ObjectList lines = new ObjectList();

		public ObjectList[] dkh = new ObjectList[0];

		public bool dkw;

		public bool dkx;

		public bool dky;

		// runs when the grid is closed
		public IResettable dnk;

		// what the picked tab is about (its icon), sent with a pick
		public int dng;

		private string[] tabNames = new string[0];

		private sbyte[] tabIcons;

		private DrawCommand[] leftCommands = new DrawCommand[0];

		private DrawCommand[] rightCommands = new DrawCommand[0];

		private BaseScreen previousScreen;

		private int scrollRow;

		public static TextureImage[] SlotFrames
		{
			get { return dls; }
			set { dls = value; }
		}

		public static TextureImage[] SlotImages
		{
			get { return dls; }
			set { dls = value; }
		}

		public static int SlotSize
		{
			get { return dka; }
			set { dka = value; }
		}

		public static Hud Instance
		{
			get { return djt; }
		}

		static Hud()
		{
			dls = new TextureImage[3];
			for (int i = 0; i < dls.Length; i++)
			{
				dls[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/slot" + i + ".png");
			}
			dlt = new TextureImage[2];
			for (int i = 0; i < dlt.Length; i++)
			{
				dlt[i] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/slot_bar" + i + ".png");
			}
			dlz = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/slot_bar_end.png"), 4, 6);
			dma = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + "/gui/tab_head.png"), 120, 30);
		}

		public static Hud dnv()
		{
			if (djt == null)
			{
				djt = new Hud();
				dnz();
			}
			return djt;
		}

		public static Hud GetInstance()
		{
			return dnv();
		}

		// lays the panel out for the screen size
		public static void dnz()
		{
			djy = GameScreen.ScreenWidth - 20;
			dkb = djy / dka;
			if (dkb < 1)
			{
				dkb = 1;
			}
			djx = BaseScreen.TopBarHeight + 10 + TopOffset;
			djz = GameScreen.ScreenHeight - djx - BaseScreen.TopBarHeight - 10;
			dkd = (djz - Fonts.Default.GetLineHeight() * 5) / dka;
			if (dkd < 1)
			{
				dkd = 1;
			}
			dkq = 5;
		}

		// ---- filling ----

		public void dnx(string[] names, ObjectList[] lists, ObjectList commands, sbyte[] icons)
		{
			tabNames = names;
			dkh = lists;
			for (int i = 0; i < dkh.Length; i++)
			{
				if (dkh[i] == null)
				{
					dkh[i] = i == 0 && commands != null ? commands : new ObjectList();
				}
			}
			tabIcons = icons;
			leftCommands = new DrawCommand[dkh.Length];
			rightCommands = new DrawCommand[dkh.Length];
			if (dkg >= dkh.Length)
			{
				dkg = 0;
			}
			dlc = true;
			dob();
		}

		public void dnx(string[] names, ObjectList[] lists, ObjectList commands)
		{
			dnx(names, lists, commands, null);
		}

		public void Open(string[] names, ObjectList[] lists, ObjectList commands, sbyte[] icons)
		{
			dnx(names, lists, commands, icons);
			dnx(new DrawCommand(StringTable.Text215, new MainScene.CloseHudAction()), 0);
		}

		// the left command of tab
		public void dnx(DrawCommand command, int tab)
		{
			if (tab >= 0 && tab < leftCommands.Length)
			{
				leftCommands[tab] = command;
			}
			if (tab == dkg)
			{
				ItemUp = command;
			}
		}

		// the right command of tab
		public void SetRightCommand(DrawCommand command, int tab)
		{
			if (tab >= 0 && tab < rightCommands.Length)
			{
				rightCommands[tab] = command;
			}
			if (tab == dkg)
			{
				ItemDown = command;
			}
		}

		// whether picking a cell describes it
		public void SetDescribe(bool describe)
		{
			dlb = describe;
		}

		// the tab dkg is shown
		public void dob()
		{
			if (dkg < 0 || dkg >= dkh.Length)
			{
				dkg = 0;
			}
			dng = tabIcons != null && dkg < tabIcons.Length ? tabIcons[dkg] : 0;
			if (dkh.Length > 0 && dko >= dkh[dkg].GetCount())
			{
				dko = 0;
			}
			ItemUp = dkg < leftCommands.Length ? leftCommands[dkg] : null;
			ItemDown = dkg < rightCommands.Length ? rightCommands[dkg] : null;
			scrollRow = 0;
		}

		public void doj(int tab)
		{
			dkg = tab;
			dob();
		}

		// the cell dko is the picked one: it is scrolled into view and described
		public void dok()
		{
			if (dko / dkb < scrollRow)
			{
				scrollRow = dko / dkb;
			}
			else if (dko / dkb >= scrollRow + dkd)
			{
				scrollRow = dko / dkb - dkd + 1;
			}
			DrawCommand picked = Picked();
			if (picked != null)
			{
				picked.Execute();
			}
		}

		public void SelectCell(int index, bool describe)
		{
			dko = index;
			if (describe)
			{
				dlb = true;
			}
			dok();
		}

		// the lists changed under the grid
		public void OnListsChanged()
		{
			dob();
			dok();
		}

		// starts on the first cell
		public void doc()
		{
			dko = 0;
			scrollRow = 0;
			doo();
			dok();
		}

		public static void doo()
		{
			lines.Clear();
		}

		public static void doa(string line)
		{
			if (line != null)
			{
				lines.Add(line);
			}
		}

		public string CreateNotice(string text)
		{
			return text;
		}

		private DrawCommand Picked()
		{
			if (dkg < 0 || dkg >= dkh.Length || dko < 0 || dko >= dkh[dkg].GetCount())
			{
				return null;
			}
			return (DrawCommand)dkh[dkg].GetAt(dko);
		}

		// ---- showing ----

		public override void Show()
		{
			if (GameScreen.CurrentScene != this)
			{
				previousScreen = GameScreen.CurrentScene;
			}
			dnz();
			base.Show();
		}

		public override void OnShow()
		{
			Show();
		}

		// closed: back to the screen it was opened over
		public void Leave()
		{
			dkw = false;
			dkx = false;
			dky = false;
			doo();
			if (previousScreen != null && GameScreen.CurrentScene == this)
			{
				previousScreen.Show();
			}
			if (dnk != null)
			{
				IResettable onClose = dnk;
				dnk = null;
				onClose.Execute();
			}
		}

		public override void Update2()
		{
			if (previousScreen != null && previousScreen != this)
			{
				previousScreen.Update2();
			}
		}

		public override void Tick()
		{
			if (GameScreen.IsTouchBegan && dkh.Length > 0)
			{
				int top = djx + Fonts.Default.GetLineHeight() + 10;
				if (GameScreen.PointInRectInt(10, djx, djy, Fonts.Default.GetLineHeight() + 10) && tabNames.Length > 0)
				{
					GameScreen.IsTouchBegan = false;
					doj((GameScreen.PointerX - 10) * tabNames.Length / djy);
				}
				else if (GameScreen.PointInRectInt(10, top, dkb * dka, dkd * dka))
				{
					GameScreen.IsTouchBegan = false;
					int index = ((GameScreen.PointerY - top) / dka + scrollRow) * dkb + (GameScreen.PointerX - 10) / dka;
					if (index < dkh[dkg].GetCount())
					{
						dko = index;
						doo();
						dok();
					}
				}
			}
			base.Tick();
		}

		public override void OnKey(int key)
		{
			if (dkh.Length == 0)
			{
				return;
			}
			int count = dkh[dkg].GetCount();
			int index = dko;
			switch (key)
			{
			case -3:
				index--;
				break;
			case -4:
				index++;
				break;
			case -1:
				index -= dkb;
				break;
			case -2:
				index += dkb;
				break;
			case 35:
				doj((dkg + 1) % dkh.Length);
				return;
			case 42:
				doj((dkg + dkh.Length - 1) % dkh.Length);
				return;
			default:
				return;
			}
			if (index >= 0 && index < count)
			{
				dko = index;
				doo();
				dok();
			}
		}

		public override void Draw(GuiPainter painter)
		{
			if (previousScreen != null && previousScreen != this)
			{
				previousScreen.DrawContent(painter);
			}
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, 5, djx - 5, djy + 10, djz + 10, -1, false);
			int tabWidth = tabNames.Length > 0 ? djy / tabNames.Length : djy;
			for (int i = 0; i < tabNames.Length; i++)
			{
				if (i == dkg)
				{
					painter.DrawImageAt(dls[1], (float)(10 + tabWidth * i + tabWidth / 2), (float)(djx + Fonts.Default.GetLineHeight() / 2 + 5), 3);
				}
				Fonts.Default.DrawText(painter, tabNames[i], (float)(10 + tabWidth * i + tabWidth / 2), (float)(djx + 5), 2);
			}
			int top = djx + Fonts.Default.GetLineHeight() + 10;
			if (dkg < dkh.Length)
			{
				ObjectList cells = dkh[dkg];
				int first = scrollRow * dkb;
				int last = first + dkd * dkb;
				for (int i = first; i < last && i < cells.GetCount(); i++)
				{
					int x = 10 + i % dkb * dka;
					int y = top + (i / dkb - scrollRow) * dka;
					painter.DrawImageTopLeft(dls[i == dko ? 1 : 0], x, y);
					((DrawCommand)cells.GetAt(i)).Render(painter, x + dka / 2, y + dka / 2);
				}
			}
			int lineY = top + dkd * dka + dkq;
			for (int i = 0; i < lines.GetCount(); i++)
			{
				Fonts.Default.DrawText(painter, (string)lines.GetAt(i), 15f, (float)lineY, 0);
				lineY += Fonts.Default.GetLineHeight();
			}
			base.Draw(painter);
		}
	}
}
