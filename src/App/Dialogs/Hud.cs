using App.Core;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;

namespace App.Dialogs
{
	// The messages screen, opened from the top bar's menu button: one conversation per player or sender,
	// the lines said in it, and a field to write to the player of the open one. jvl/jvm flag unread
	// private/other messages for the top bar's badge. While it shows, the map is not drawn (jug).
	public class Hud : BaseScreen
	{
		public static Hud jug;

		public bool jvl;

		public bool jvm;

		private readonly ObjectList conversations = new ObjectList();

		private int current = -1;

		private readonly TextField input;

		private readonly DrawCommand sendCommand;

		private readonly DrawCommand closeCommand;

		private BaseScreen previousScreen;

		private int inputY;

		public static Hud Instance
		{
			get { return jug; }
		}

		public static Hud jwj()
		{
			if (jug == null)
			{
				jug = new Hud();
			}
			return jug;
		}

		public static Hud GetInstance()
		{
			return jwj();
		}

		public Hud()
		{
			input = new TextField(StringResources.GetString5(), this, null);
			sendCommand = new DrawCommand(StringTable.Text130, 0, this);
			closeCommand = new DrawCommand(StringTable.Text215, 1, this);
			ItemUp = sendCommand;
			ItemLeft = closeCommand;
			jwk(GameScreen.ScreenHeight);
		}

		private class Conversation
		{
			public int PartnerId;

			public string Title;

			public sbyte Kind;

			public ObjectList Lines = new ObjectList();
		}

		// the field sits over the keyboard (or the bottom bar) of a screen this high
		public void jwk(int height)
		{
			input.PosX = 10;
			input.Width = GameScreen.ScreenWidth - 20;
			inputY = height - Controller.Stage - 3 - input.Height - 10;
			input.PosY = inputY;
		}

		// opens the conversation with actor
		public void jwm(Actor actor)
		{
			if (actor == null)
			{
				return;
			}
			current = Find(actor.Team, actor.Label);
			Show();
		}

		// a message came: title is who or what it is from, kind 0 a player's, else the game's
		public void jwm(string title, string text, int count, sbyte kind)
		{
			int index = Find(-1, title);
			Conversation conversation = (Conversation)conversations.GetAt(index);
			conversation.Kind = kind;
			conversation.Lines.Add(text);
			if (GameScreen.CurrentScene != this || current != index)
			{
				if (kind == 0)
				{
					jvl = true;
				}
				else
				{
					jvm = true;
				}
			}
		}

		private int Find(int partnerId, string title)
		{
			for (int i = 0; i < conversations.GetCount(); i++)
			{
				Conversation conversation = (Conversation)conversations.GetAt(i);
				if ((partnerId != -1 && conversation.PartnerId == partnerId) || (title != null && title.Equals(conversation.Title)))
				{
					if (partnerId != -1)
					{
						conversation.PartnerId = partnerId;
					}
					return i;
				}
			}
			Conversation added = new Conversation();
			added.PartnerId = partnerId;
			added.Title = title;
			conversations.Add(added);
			return conversations.GetCount() - 1;
		}

		public override void Show()
		{
			if (GameScreen.CurrentScene != this)
			{
				previousScreen = GameScreen.CurrentScene;
			}
			if (current == -1 && conversations.GetCount() > 0)
			{
				current = 0;
			}
			jvl = false;
			jvm = false;
			input.SetFocus(true);
			base.Show();
		}

		public override void OnPointer(int command, int value)
		{
			switch (command)
			{
			case 0:
				Send();
				break;
			case 1:
				input.SetFocus(false);
				if (previousScreen != null)
				{
					previousScreen.Show();
				}
				else
				{
					MainScene.GetInstance().Show();
				}
				break;
			}
		}

		// says what is written to the player of the open conversation
		private void Send()
		{
			string text = input.GetText();
			if (current == -1 || text == null || text.Trim().Length == 0)
			{
				return;
			}
			Conversation conversation = (Conversation)conversations.GetAt(current);
			if (conversation.PartnerId == -1)
			{
				return;
			}
			PacketSender4.GetInstance().SendIntString(conversation.PartnerId, text);
			conversation.Lines.Add(GameBootstrap.Connection.Label + StringResources.GetString86() + text);
			input.SetText(StringResources.GetString5());
		}

		public override void OnKey(int key)
		{
			if (input.IsFocused() && input.HandleKey(key))
			{
				return;
			}
			if (key == -3 && current > 0)
			{
				current--;
			}
			else if (key == -4 && current < conversations.GetCount() - 1)
			{
				current++;
			}
		}

		public override void Update2()
		{
			input.Update();
		}

		public override void Tick()
		{
			if (GameScreen.IsTouchBegan && conversations.GetCount() > 0 && GameScreen.PointInRectInt(0, BaseScreen.TopBarHeight, GameScreen.ScreenWidth, Fonts.Default.GetLineHeight() + 10))
			{
				GameScreen.IsTouchBegan = false;
				current = GameScreen.PointerX * conversations.GetCount() / GameScreen.ScreenWidth;
			}
			base.Tick();
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			painter.SetColor(BaseScreen.BackgroundColor);
			painter.DrawSolidRect(0f, 0f, (float)GameScreen.ScreenWidth, (float)GameScreen.ScreenHeight);
			int top = BaseScreen.TopBarHeight;
			int tabWidth = conversations.GetCount() > 0 ? GameScreen.ScreenWidth / conversations.GetCount() : GameScreen.ScreenWidth;
			for (int i = 0; i < conversations.GetCount(); i++)
			{
				Conversation conversation = (Conversation)conversations.GetAt(i);
				if (i == current)
				{
					painter.SetColor(BaseScreen.PrimaryPalette[0]);
					painter.DrawSolidRect((float)(tabWidth * i), (float)top, (float)tabWidth, (float)(Fonts.Default.GetLineHeight() + 10));
				}
				Fonts.Default.DrawText(painter, conversation.Title, (float)(tabWidth * i + tabWidth / 2), (float)(top + 5), 2);
			}
			if (current != -1)
			{
				ObjectList lines = ((Conversation)conversations.GetAt(current)).Lines;
				int y = inputY - 5 - Fonts.Default.GetLineHeight();
				for (int i = lines.GetCount() - 1; i >= 0 && y > top + Fonts.Default.GetLineHeight() + 10; i--)
				{
					Fonts.Default.DrawText(painter, (string)lines.GetAt(i), 10f, (float)y, 0);
					y -= Fonts.Default.GetLineHeight();
				}
			}
			input.Draw(painter);
			base.Draw(painter);
		}
	}
}
