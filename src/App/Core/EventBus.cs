using System;
using Core;
using Network;

namespace App.Core
{
	public class EventBus
	{
		public static EventBus gic;

		public static bool gie;

		public static bool IsFrozen;

		public static bool IsBlocking;

		public static bool IsWaiting;

		public TextField gid;

		public IGameScreen gif;

		public ObjectList RecentChats = new ObjectList();

		public DateTime LastChatTime = DateTime.Now;

		public int ChatInterval;

		public static bool IsOpen
		{
			get
			{
				return gie;
			}
		}

		public TextField InputField
		{
			get
			{
				return gid;
			}
		}

		public static EventBus gio()
		{
			if (gic == null)
			{
				gic = new EventBus();
			}
			return gic;
		}

		public static EventBus GetInstance()
		{
			return gio();
		}

		public EventBus()
		{
			gid = new TextField(StringTable.Text129, GameScreen.CurrentScene, null);
			gim(GameScreen.ViewHeight);
		}

		public void gim(int height)
		{
			gid.PosX = 5;
			gid.Width = gid.SavedY = GameScreen.ScreenWidth - 10;
			gid.PosY = height - gid.Height - 5;
		}

		public void gim()
		{
			Open();
		}

		public void Open()
		{
			if (GameScreen.CurrentScene is IGameScreen)
			{
				gif = (IGameScreen)GameScreen.CurrentScene;
			}
			gid.ActiveHandler = GameScreen.CurrentScene;
			gid.SetText(App.Localization.StringResources.GetString5());
			gie = true;
			gim(GameScreen.ViewHeight);
			gid.SetFocusAndShowKeyboard(true);
			ScrollPanel.GetInstance().Open(gid.PosX + gid.Width - gid.Height / 2, gid.PosY + gid.Height / 2);
		}

		public void Dispatch(int key, IGameScreen parent)
		{
			gif = parent;
			if (!gie && key >= 32)
			{
				Open();
				gid.HandleKey(key);
			}
		}

		public void gip(int key, IGameScreen parent)
		{
			Dispatch(key, parent);
		}

		public void gin(int key)
		{
			if (key == -5 || key == 10)
			{
				Send();
				return;
			}
			if (key == -7 || key == -22)
			{
				Close();
				return;
			}
			gid.HandleKey(key);
		}

		public void Send()
		{
			string text = gid.GetText();
			Close();
			if (gif != null)
			{
				gif.Say(text);
			}
		}

		public void Close()
		{
			gie = false;
			gid.SetText(App.Localization.StringResources.GetString5());
			gid.SetFocus(false);
			TouchKeyboard.Close();
		}

		public void Update()
		{
			gid.Update();
			if (TouchKeyboard.Keyboard != null && TouchKeyboard.Keyboard.done)
			{
				Send();
			}
		}

		public void Open(string text)
		{
			if (GameScreen.CurrentScene is IGameScreen)
			{
				gif = (IGameScreen)GameScreen.CurrentScene;
			}
			gid.ActiveHandler = GameScreen.CurrentScene;
			gie = true;
			gim(GameScreen.ViewHeight);
			gid.SetFocus(true);
			gid.SetText(text);
		}

		public void Draw(GuiPainter painter)
		{
			gid.Draw(painter);
			ScrollPanel.GetInstance().Draw(painter, gid.PosX + gid.Width - gid.Height / 2, gid.PosY + gid.Height / 2);
		}
	}
}
