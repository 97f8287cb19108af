using App.Core;
using Core;
using Gameplay;
using Network;

namespace App.Dialogs
{
	// The list of players whose houses can be visited (LevelScreen.ReturnToLevelList fills WaitingList and the "Select" command ItemDown),
	// and the pictures of its pages, which HudRenderer loads.
	public class Resources2 : BaseScreen
	{
		public static Resources2 ifl;

		// all players with a house (null until the server has sent them), what is being waited for, and whether to go home instead
		public static ObjectList ifs;
		public static int ifu;
		public static bool ifw;

		// the players shown
		public static ObjectList WaitingList;

		public static TextureImage[] ige;
		// close button of a window: [0] normal, [1] pressed (HudRenderer.DrawTitleBar's badge)
		public static TextureImage[] igf;
		public static TextureImage[] igi;
		public static TextureImage[] igj;
		public static TextureImage igk;
		public static TextureImage igl;
		// blinking marks: tiles 0 and 1 in turn
		public static TileSheet[] igm;

		public static TextureImage[] CloseButtons { get { return igf; } }
		public static TextureImage[] CloseButtonSprites { get { return igf; } }
		public static TileSheet[] BlinkTiles { get { return igm; } }
		public static TileSheet[] GlowSheets { get { return igm; } }

		// the screen to go back to, whether the list was opened from the menu, and the selected row
		public BaseScreen ifm;
		public bool igc;
		public int ifx;

		private int panelX;
		private int panelY;
		private int panelWidth;
		private int panelHeight;
		private int rowHeight;

		public static Resources2 ihl()
		{
			if (ifl == null)
			{
				ifl = new Resources2();
			}
			return ifl;
		}

		public static Resources2 GetInstance()
		{
			return ihl();
		}

		// the player of a team among all players
		public static Actor ihs(int team)
		{
			if (ifs == null)
			{
				return null;
			}
			for (int i = 0; i < ifs.GetCount(); i++)
			{
				Actor actor = (Actor)ifs.GetAt(i);
				if (actor.Team == team)
				{
					return actor;
				}
			}
			return null;
		}

		public Resources2()
		{
			this.ItemLeft = new DrawCommand(StringTable.CloseLabel, 1, this);
			this.ihn();
		}

		public override void Enter()
		{
			if (GameScreen.CurrentScene != this)
			{
				this.ifm = GameScreen.CurrentScene;
			}
			base.Enter();
		}

		// shows all players (from the menu)
		public void ShowAllPlayers(bool fromMenu)
		{
			WaitingList = ifs;
			this.igc = fromMenu;
			this.ihm();
			this.Show();
		}

		// shows the list again
		public void ihr()
		{
			this.ihm();
			this.Show();
		}

		// the list has changed: back to its first row
		public void ihm()
		{
			this.ifx = 0;
			this.ihn();
		}

		// lays the window out for the screen size
		public void ihn()
		{
			this.rowHeight = Fonts.ValueFont.GetLineHeight() + 6;
			this.panelWidth = GameScreen.ScreenWidth * 2 / 3;
			this.panelHeight = GameScreen.ViewHeight - 80;
			this.panelX = (GameScreen.ScreenWidth - this.panelWidth) / 2;
			this.panelY = 30;
		}

		public override void OnPointer(int command, int value)
		{
			if (command == 1 && this.ifm != null)
			{
				this.ifm.Show();
			}
		}

		public override void Update2()
		{
			int count = (WaitingList == null) ? 0 : WaitingList.GetCount();
			if (GameScreen.ConsumeKeyDown(2))
			{
				if (this.ifx > 0)
				{
					this.ifx--;
				}
			}
			else if (GameScreen.ConsumeKeyDown(8) && this.ifx < count - 1)
			{
				this.ifx++;
			}
			if (!GameScreen.IsTouchBegan)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				if (GameScreen.PointInRectInt(this.panelX, this.panelY + 30 + i * this.rowHeight, this.panelWidth, this.rowHeight))
				{
					GameScreen.IsTouchBegan = false;
					this.ifx = i;
					break;
				}
			}
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			GameScreen.Backdrop.DrawTitleBar(painter, this.panelX, this.panelY, this.panelWidth, this.panelHeight, -1, false);
			if (WaitingList != null)
			{
				for (int i = 0; i < WaitingList.GetCount(); i++)
				{
					int y = this.panelY + 30 + i * this.rowHeight;
					if (i == this.ifx)
					{
						GameScreen.Backdrop.DrawAccentRect(painter, this.panelX + 10, y, this.panelWidth - 20, this.rowHeight);
					}
					Fonts.ValueFont.DrawText(painter, ((Actor)WaitingList.GetAt(i)).Label, (float)(this.panelX + this.panelWidth / 2), (float)(y + 3), 2);
				}
			}
			base.Draw(painter);
		}
	}
}
