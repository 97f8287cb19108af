using App.Core;
using App.Localization;
using Core;
using Game;
using Gameplay;
using Network;

namespace App.Dialogs
{
	// The world screen: the map the player walks on with the other players, their pets and the things
	// lying there (kept in Network.GameState), the player's own objects (iyr) and the world menu.
	// SceneUpdateHandler puts the server's world messages here (AddActor, RemoveObject, MoveObject...).
	public class MainScene : BaseScreen, IGameScreen
	{
		public static MainScene Instance;

		// the map the player asked to go to (or stands on); the one before a table game started
		public static sbyte pendingSceneId = -1;

		public static sbyte previousSceneMode = -1;

		public static sbyte pendingMode;

		public static sbyte pendingAction = -1;

		// the actor picked on the map (its menu, its info, the target of an object)
		public static Actor iyh;

		// the player's own objects and pets (ItemRecord: dqw name, dra frame, drb id, drg 0 object / 1 pet)
		public static ObjectList iyr = new ObjectList();

		public static TextureImage iya;

		public static TextureImage iyn;

		public static TextureImage FocusArrow;

		// lines cast by the players standing on the map (SegmentChain)
		public static ObjectList ActivePanels = new ObjectList();

		// a copy of the player wearing the item looked at in a shop or bag
		public static Actor izm;

		public static MapZone ActiveZone;

		public static sbyte SelectedTab;

		public static sbyte SelectedIndex;

		public static int firstUnitId = -1;

		public static int secondUnitId = -1;

		public static bool isBattleRunning;

		public static bool isTutorialShown;

		public static int lastSelectedSlot = -1;

		// the bag must be built again before it is shown
		public bool izr;

		public bool IsAlternateMode;

		public DrawCommand retryButton;

		private DrawCommand chatCommand;

		public static Actor ItemPreview
		{
			get { return izm; }
			set { izm = value; }
		}

		public static MainScene GetInstance()
		{
			if (Instance == null)
			{
				Instance = new MainScene();
			}
			return Instance;
		}

		public static MainScene jaw()
		{
			return GetInstance();
		}

		public static MainScene GetCurrent()
		{
			return GetInstance();
		}

		static MainScene()
		{
			FocusArrow = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetString217());
		}

		public MainScene()
		{
			GameState.ini = new DrawCommand(StringTable.Text002, -1, this);
			chatCommand = new DrawCommand(StringTable.Text129, -2, this);
			retryButton = new DrawCommand(StringTable.Text081, -3, this);
			ItemLeft = GameState.ini;
			ItemUp = chatCommand;
		}

		// ---- switching in ----

		public override void Show()
		{
			Actor player = GameBootstrap.Connection;
			if (player != null)
			{
				GameState.iqq(player);
				CameraViewport.GetShared().FocusTarget = player;
			}
			ItemLeft = GameState.ini;
			ItemUp = chatCommand;
			base.Show();
			OnLoaded();
		}

		public void OnEnter()
		{
			LoadBoard();
		}

		public void ResumeGame()
		{
			CameraViewport.SkipAutoCenter = false;
			Show();
		}

		public override void OnLoaded()
		{
			// the camera starts on the player (it follows him only with the keys; by touch the player moves it)
			CameraViewport.GetShared().FocusOnTarget();
			CameraViewport.GetShared().RecalculateBounds(GameState.MapId);
		}

		// the player has a character: go into the world (the home map, its first zone)
		public void LoadBoard()
		{
			pendingSceneId = 21;
			GameScreen.OpenWaitBox();
			NetworkSender.GetInstance().SendLocation(21, 0);
		}

		// ---- one frame ----

		public override void Update2()
		{
			GameScreen.ScreenLimits.iqs();
			for (int i = 0; i < ActivePanels.GetCount(); i++)
			{
				((SegmentChain)ActivePanels.GetAt(i)).Tick();
			}
			if (CameraViewport.GetShared().FocusTarget != null)
			{
				CameraViewport.GetShared().Tick();
			}
		}

		public override void Tick()
		{
			base.Tick();
			if (GameScreen.CurrentScene == this && !EventBus.gie && UnityEngine.Input.touchCount <= 1 && !GameScreen.IsPinching)
			{
				GameScreen.ScreenLimits.iqt();
			}
			if (GameBootstrap.Connection != null)
			{
				GameBootstrap.Connection.ResetIdle();
			}
		}

		public override void Draw(GuiPainter painter)
		{
			DrawContent(painter);
			base.Draw(painter);
			GameScreen.FlushCanvas(painter);
		}

		public override void DrawContent(GuiPainter painter)
		{
			UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one * Controller.Scale, UnityEngine.Vector2.zero);
			GameScreen.ScreenLimits.iqq(painter);
			GameScreen.ScreenLimits.iqv(painter);
			UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one / Controller.Scale, UnityEngine.Vector2.zero);
			GameScreen.ScreenLimits.iqp(painter);
			GameScreen.DrawHintBubble(painter);
		}

		// ---- input ----

		public override void OnKey(int key)
		{
			if (key == -5 || key == 10)
			{
				Actor player = GameBootstrap.Connection;
				if (player != null)
				{
					GameState.inp = new GridPoint(player.X, player.Y - 10);
					GameScreen.Backdrop.TryOpenPopup(player.X, player.Y - 10);
				}
			}
			else if (key >= 32 && key < 127)
			{
				EventBus.GetInstance().Open();
			}
		}

		// the top bar's tab: the world's commands as icons in the ItemSelectMenu under it (each its own icon)
		public override void OnIndexReset()
		{
			ObjectList menu = WorldCommands();
			for (int i = 0; i < menu.GetCount(); i++)
			{
				((DrawCommand)menu.GetAt(i)).Flags = (sbyte)i;
			}
			ItemSelectMenu.GetInstance().Open(menu);
		}

		// the world's commands; the Menu soft key lists them (ScrollableListMenu)
		private ObjectList WorldCommands()
		{
			ObjectList menu = new ObjectList();
			menu.Add(new DrawCommand(StringTable.Text182, -4, this));
			menu.Add(new DrawCommand(StringTable.Text185, -5, this));
			menu.Add(new DrawCommand(StringTable.Text183, -6, this));
			menu.Add(new DrawCommand(StringTable.Text230, -7, this));
			menu.Add(new DrawCommand(StringTable.Text269, -8, this));
			menu.Add(new DrawCommand(StringTable.ItemBoxTitles[0], -9, this));
			menu.Add(new DrawCommand(StringTable.PanelTitle, -10, this));
			menu.Add(retryButton);
			menu.Add(new DrawCommand(StringTable.Text290, -11, this));
			menu.Add(new DrawCommand(StringTable.Text291, -12, this));
			return menu;
		}

		// the world's commands (negative codes), and server 87: actor objectId takes state value (sits, lies, jumps...)
		public override void OnPointer(int objectId, int value)
		{
			switch (objectId)
			{
			case -1:
				ScrollableListMenu.GetInstance().Open(WorldCommands());
				return;
			case -2:
				EventBus.GetInstance().Open();
				return;
			case -3:
				ShowExitPrompt();
				return;
			case -4:
				jbb();
				return;
			case -5:
				OnRetry();
				return;
			case -6:
				jbr();
				return;
			case -7:
				isTutorialShown = true;
				jbs();
				return;
			case -11:
				// the player's house: its kind and tileset first (-53 [0], LevelScreen.ApplyMenuResult), then the house itself (-55)
				lastSelectedSlot = GameBootstrap.Connection.Team;
				App.Core.ServerPacketHandler.Register();
				GameScreen.OpenWaitBox();
				PacketSender.GetInstance().SendSkillUse(0);
				return;
			case -12:
				// the houses of the kind of the player's own (-53 [0] told it): LevelScreen.SelectUnitType's menu, whose Visit Friends
				// asks for the players (-48) and their houses' kinds (-53 [1]) and lists them (Resources2)
				App.Core.ServerPacketHandler.Register();
				LevelScreen.GetInstance().SelectUnitType(GameBootstrap.Connection.PendingAction);
				return;
			case -8:
				// the farm: the server asks (102 [0 text]) or lets the player in (102 [1 ...], ServerPacketHandler3)
				PacketSender3.GetInstance().SendOptionalPairCode102(0, -1);
				return;
			case -9:
				// the market stall's prompt (ItemBoxWindow.ShowPrompt): the market (103 [1 0]) or the player's own stall (103 [0]);
				// the server opens them, as it opens the workshop (91 [0]) (ServerPacketHandler3 103, 91)
				ItemBoxWindow.GetInstance().ShowPrompt();
				return;
			case -10:
				PacketSender3.GetInstance().SendZeroCode91();
				return;
			}
			Actor actor = GameState.ird(objectId);
			if (actor != null)
			{
				actor.SetMode((short)value);
			}
		}

		// ---- what the server says about the map (SceneUpdateHandler) ----

		// server 81: an actor came onto the map
		public void AddActor(Actor actor)
		{
			Actor player = GameBootstrap.Connection;
			if (player != null && actor.Team == player.Team)
			{
				player.X = player.StartX = actor.X;
				player.Y = player.StartY = actor.Y;
				// what the player wears and holds (his fishing rod: SegmentChain.InitAnchors hangs the line from it)
				player.Inventory = actor.Inventory;
				return;
			}
			actor.StartX = actor.X;
			actor.StartY = actor.Y;
			GameState.iqq(actor);
		}

		// server 83: an actor leaves the map once it stopped walking (or one of the player's objects went away)
		public void RemoveObject(int objectId)
		{
			Actor actor = GameState.ird(objectId);
			if (actor != null && actor != GameBootstrap.Connection)
			{
				actor.NeedsRelease = true;
				return;
			}
			ItemRecord record = FindRecord(objectId);
			if (record != null)
			{
				iyr.Remove(record);
			}
		}

		// server 93: actor objectId walks to position (x in the high 16 bits, y in the low 16 bits)
		public void MoveObject(int objectId, int position)
		{
			Actor actor = GameState.ird(objectId);
			if (actor == null || actor == GameBootstrap.Connection)
			{
				return;
			}
			int x = (short)(position >> 16);
			int y = (short)position;
			actor.Commands.Add(new GridPoint(x, y, (int)(x >= actor.X ? Walker.DefaultLayer : Walker.BaseLayer)));
		}

		// server 90: how full each zone of the asked map is; the player picks one
		public void SetObjectOrder(int[] order)
		{
			if (pendingSceneId == -1)
			{
				pendingSceneId = (sbyte)GameState.MapId;
			}
			ItemGridScreen.GetInstance().SetItems(order);
			ItemGridScreen.GetInstance().Open(this);
		}

		// server 88: one of the player's objects or pets, with its state
		public void ShowObjectDetails(int objectId, int ownerId, int iconId, string title, int amount, int state, int firstValue, int secondValue, int thirdValue)
		{
			ShowObjectLabel(objectId, ownerId, iconId, title, iconId);
			ItemRecord record = FindRecord(objectId);
			if (record != null)
			{
				record.drg = state;
			}
		}

		// server 89: an object's name and picture; the player's go to its list, the others show by their owner
		public void ShowObjectLabel(int objectId, int ownerId, int iconId, string title, int frame)
		{
			if (iconId != -1 && (title == null || title.Length == 0))
			{
				DrawableElement element = ItemCatalog.gdb((short)iconId);
				if (element != null)
				{
					title = ItemCatalog.gda(element);
				}
			}
			if (GameBootstrap.Connection == null || ownerId != GameBootstrap.Connection.Team)
			{
				Actor owner = GameState.ird(ownerId);
				if (owner != null)
				{
					owner.OverlayItem = (short)frame;
				}
				return;
			}
			ItemRecord record = FindRecord(objectId);
			if (record == null)
			{
				record = new ItemRecord(title, 0);
				record.drb = objectId;
				iyr.Add(record);
			}
			record.dqw = title;
			record.dra = frame;
		}

		private static ItemRecord FindRecord(int objectId)
		{
			for (int i = 0; i < iyr.GetCount(); i++)
			{
				ItemRecord record = (ItemRecord)iyr.GetAt(i);
				if (record.drb == objectId)
				{
					return record;
				}
			}
			return null;
		}

		// ---- what the player says ----

		// the player stands at (x, y) facing layer
		public void SendPosition(int x, int y, int layer)
		{
			PacketSender4.GetInstance().SendIntIntShort(layer, x, (short)y);
		}

		// the player now walks, sits, lies... (state)
		public static void SendAction(short state)
		{
			NetworkSender.GetInstance().SendAction((sbyte)state);
		}

		// the chat box's text: what the player says to the map
		public void Say(string text)
		{
			if (text.Trim().Length > 0)
			{
				NetworkSender.GetInstance().SendChat(text);
			}
		}

		// tells where the player is now
		public void RefreshCursor()
		{
			Actor player = GameBootstrap.Connection;
			if (player == null)
			{
				return;
			}
			SendPosition(player.X, player.Y, (int)player.Layer);
		}

		public void ShowExitPrompt()
		{
			GameScreen.OpenDialogWith(StringTable.Text044, new SceneController.ReturnToMainCallback());
		}

		// the connection is gone or given up: nothing of the world stays
		public void ResetSession()
		{
			if (Main.sessionGame != null)
			{
				Main.sessionGame.ClearPending();
				Main.sessionGame.Disconnect();
			}
			if (Main.sessionData != null)
			{
				Main.sessionData.ClearPending();
				Main.sessionData.Disconnect();
			}
			GameState.imz.Clear();
			GameState.Entities.Clear();
			GameState.ina.Clear();
			GameState.inh = null;
			GameState.MapId = -1;
			iyh = null;
			izm = null;
			ActiveZone = null;
			iyr.Clear();
			ActivePanels.Clear();
			pendingSceneId = -1;
			previousSceneMode = -1;
			isBattleRunning = false;
		}

		// ---- the menu's entries ----

		// messages
		public void OnRetry()
		{
			App.Dialogs.Hud.jwj().Show();
		}

		// bag
		public void jbb()
		{
			FormationEditor.GetInstance().CommitLayout();
			izr = false;
		}

		// the zones of this map
		public void jbr()
		{
			pendingSceneId = (sbyte)GameState.MapId;
			GameScreen.OpenWaitBox();
			NetworkSender.GetInstance().SendLocation(GameState.MapId, -1);
		}

		// help
		public void jbs()
		{
			if (GameScreen.Tutorial == null)
			{
				GameScreen.Tutorial = new IntroScreen();
			}
			GameScreen.Tutorial.StartScene(this);
		}

		// the menu around a picked actor is closed
		public void OnCancel()
		{
			if (iyh != null)
			{
				iyh.IsPaused = false;
			}
			GameState.inh = null;
			GameState.iol = false;
			GameScreen.OverlayScreen = null;
		}

		// what an actor wears
		public void ShowProfile(Actor actor)
		{
			if (actor == null)
			{
				return;
			}
			Gameplay.Hud.dnv().dnx(new string[] { actor.Label }, new ObjectList[] { ItemCells(actor, 0, false) }, null, null);
			Gameplay.Hud.dnv().dnx(new DrawCommand(StringTable.Text215, new CloseHudAction()), 0);
			if (GameScreen.CurrentScene != Gameplay.Hud.dnv())
			{
				Gameplay.Hud.dnv().Show();
			}
		}

		public void jbh(Actor actor)
		{
			ShowProfile(actor);
		}

		// a two-player action with target is over: target is the one picked now
		public void jbg(Actor target)
		{
			iyh = target;
			GameState.inh = target;
		}

		// the player's objects board at screen point (x, y)
		public void jbf(int x, int y)
		{
			ObjectList pets = new ObjectList();
			for (int i = 0; i < iyr.GetCount(); i++)
			{
				ItemRecord record = (ItemRecord)iyr.GetAt(i);
				if (record.drg == 1)
				{
					pets.Add(new ItemCell(record.dqw, (IResettable)null, record.dra));
				}
			}
			DragBoard.GetInstance().Load(new ObjectList(), pets, x, y);
		}

		// a message about the world
		public void jbf(string message)
		{
			GameScreen.OpenDialog(message);
		}

		// the items of an actor, one cell each
		public ObjectList ItemCells(Actor actor, int mode, bool selectable)
		{
			ObjectList cells = new ObjectList();
			if (actor == null || actor.Inventory == null)
			{
				return cells;
			}
			for (int i = 0; i < actor.Inventory.GetCount(); i++)
			{
				Item item = (Item)actor.Inventory.GetAt(i);
				cells.Add(new ItemCell(selectable ? StringTable.Text042 : StringResources.GetString5(), item, mode));
			}
			return cells;
		}

		// the items of a list (bag, storage...), one cell each; action (if any) runs when one is chosen
		public ObjectList ItemCells(ObjectList items, int ownerId, int mode, string label, bool selectable, bool showCount, IResettable action)
		{
			ObjectList cells = new ObjectList();
			if (items == null)
			{
				return cells;
			}
			for (int i = 0; i < items.GetCount(); i++)
			{
				ItemCell cell = new ItemCell(selectable ? label : StringResources.GetString5(), (Item)items.GetAt(i), mode);
				cell.Callback = action;
				cell.ShowCount = showCount;
				cells.Add(cell);
			}
			return cells;
		}

		// the command that uses the item picked in a list (left key of the bag)
		public DrawCommand UseItemCommand(ObjectList items, int mode, int argument, bool wear)
		{
			return new DrawCommand(wear ? StringTable.Text042 : StringTable.Text226, new UseItemAction(items, mode, argument, wear));
		}

		// the command that puts the item picked in a list away (right key of the bag)
		public DrawCommand jbf(ObjectList items, int mode, int argument, bool wear)
		{
			return new DrawCommand(StringTable.Text215, new CloseHudAction());
		}

		// ---- the player's look in a shop or bag ----

		public static void jbt(Actor actor)
		{
			izm = Actor.CopyActor(actor);
		}

		public static void CreateItemPreview(Actor actor)
		{
			jbt(actor);
		}

		public static void SetPreviewItem(DrawableElement element)
		{
			if (izm == null)
			{
				jbt(GameBootstrap.Connection);
			}
			if (izm != null && element != null)
			{
				izm.ReplaceItem(new Item(element.spriteId));
			}
		}

		// the fields of a form are all filled in
		public static bool AllFilled(TextField[] fields)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				if (fields[i].GetText() == null || fields[i].GetText().Trim().Length == 0)
				{
					GameScreen.OpenDialog(StringTable.Text185);
					return false;
				}
			}
			return true;
		}

		public static string GetDefaultLabel()
		{
			return StringTable.Text042;
		}

		// an item in a list of the bag or of a profile
		private class ItemCell : DrawCommand
		{
			private readonly Item item;

			private readonly int frame = -1;

			private readonly int mode;

			public bool ShowCount;

			public ItemCell(string label, Item item, int mode) : base(label, (IResettable)null)
			{
				this.item = item;
				this.mode = mode;
			}

			public ItemCell(string label, IResettable action, int frame) : base(label, action)
			{
				this.frame = frame;
			}

			public override void Render(GuiPainter painter, int x, int y)
			{
				if (item == null)
				{
					if (frame != -1)
					{
						ItemCatalog.gcy(painter, frame, x, y, 3);
					}
					return;
				}
				DrawableElement element = ItemCatalog.gdb(item.SpriteId);
				if (element != null)
				{
					element.Draw(painter, x, y, 0, 3);
				}
				if (ShowCount && item.Quantity > 1)
				{
					Fonts.Default.DrawText(painter, string.Concat(item.Quantity), (float)(x + Gameplay.Hud.dka / 2 - 2), (float)(y + Gameplay.Hud.dka / 2 - Fonts.Default.GetLineHeight()), 1);
				}
			}

			public override void Execute()
			{
				if (item == null)
				{
					return;
				}
				DrawableElement element = ItemCatalog.gdb(item.SpriteId);
				if (element == null)
				{
					return;
				}
				Gameplay.Hud.doo();
				Gameplay.Hud.doa(ItemCatalog.gda(element));
				if (mode == 0 || mode == 1)
				{
					SetPreviewItem(element);
				}
			}
		}

		private class UseItemAction : IResettable
		{
			private readonly ObjectList items;

			private readonly int mode;

			private readonly int argument;

			private readonly bool wear;

			public UseItemAction(ObjectList items, int mode, int argument, bool wear)
			{
				this.items = items;
				this.mode = mode;
				this.argument = argument;
				this.wear = wear;
			}

			public void Execute()
			{
				int index = Gameplay.Hud.dko;
				if (items == null || index < 0 || index >= items.GetCount())
				{
					return;
				}
				Item item = (Item)items.GetAt(index);
				NetworkSender.GetInstance().SendEquip(item.SpriteId, mode, wear ? argument : 0);
				GameScreen.OpenWaitBox();
			}
		}

		public class CloseHudAction : IResettable
		{
			public void Execute()
			{
				Gameplay.Hud.dnv().Leave();
			}
		}
	}
}
