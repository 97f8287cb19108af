/*
 * A four-seat lobby screen that keeps the seated actors and the lobby settings in static state,
 * places the actors around the table and sends the players' menu choices as packets. Configure
 * loads the level pair, credits, host and actor list. RebuildSlotOrder then gives each slot a seat
 * relative to the local player, and ApplyLayout moves the actors to SeatPositions by that order.
 * Each frame, Update2 ticks the seated actors, and UpdateTimer or UpdateButtons chooses which
 * command sits on each soft key. Menu choices come back through OnCommand, OnKeyUp or OnPointer,
 * or through nested IResettable and IMessageSink objects that send the request through
 * PacketSender2 or PacketSender4. A Team of -1 marks an empty slot everywhere.
 */
using System;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Game.Screens;
using Gameplay;
using Network;

namespace App.Lobby
{
	/// <summary>
	/// Abstract, and InitLayout and the drawing methods are virtual, so subclasses can change the
	/// seat geometry and rendering. Almost all state is static, so every instance shares the one
	/// roster.
	/// </summary>
	public abstract class LobbyScreen : SlotBar, IGameScreen
	{
		/// <summary>
		/// Set by OnShow; OnCommand and the nested callbacks act on this instance rather than on
		/// whichever object received the call.
		/// </summary>
		public static LobbyScreen Instance;
		public static bool IsPlaying;
		public static bool IsPaused3;
		public static bool IsReplay;
		/// <summary>
		/// Holds Actor objects. Every loop casts entries to Actor and indexes up to SlotCount, so
		/// the list needs at least SlotCount entries. Configure replaces it as a whole.
		/// </summary>
		public static ObjectList Slots2;
		public int ScrollOffset;
		public int ScrollAmount;
		/// <summary>
		/// LevelMajor and LevelMinor are sent with most packets and compared by IsCurrentSettings.
		/// </summary>
		public static sbyte LevelMajor;
		public static sbyte LevelMinor;
		/// <summary>
		/// Compared with GameBootstrap.Connection.Team to decide whether the local player gets the
		/// host menu and buttons.
		/// </summary>
		public static int HostId;
		public static int Credits;
		/// <summary>
		/// Set by Configure to the slot holding the local team. If that team is not found, the
		/// previous value remains. RebuildSlotOrder starts its rotation here.
		/// </summary>
		public static sbyte LocalSlotIndex;
		/// <summary>
		/// Zero means no running timer. UpdateTimer resets it to zero once CurrentTicks passes it,
		/// and DrawTimers shows a countdown only while it is nonzero.
		/// </summary>
		public static long TimerDeadline;
		public static long CurrentTicks;
		public static int RetryCount;
		/// <summary>
		/// Set to 100 when the local player readies, and lowered by one per Update2 until it
		/// reaches zero. While it is nonzero, UpdateButtons takes the unready key off the screen.
		/// </summary>
		public static int StartCountdown;
		public static int SlotWidth;
		public static int SlotHeight;
		/// <summary>
		/// DrawDragIcon draws this centred on DragX, DragY at DragWidth by DragHeight, and skips it
		/// when it is null.
		/// </summary>
		public static TextureImage DragIcon;
		public static int DragX;
		public static int DragY;
		public static int DragWidth;
		public static int DragHeight;
		/// <summary>
		/// The buttons are static, so each new LobbyScreen replaces them. UpdateButtons changes the
		/// labels of StartButton and KickButton in place.
		/// </summary>
		public static DrawCommand ReadyButton;
		public static DrawCommand StartButton;
		public static DrawCommand LeaveButton;
		public static DrawCommand WatchButton;
		public static DrawCommand KickButton;
		public static DrawCommand IdleButton;
		public static DrawCommand ChatButton;
		/// <summary>
		/// DrawPlayerSprite uses index 1 for the host and index 0 for a ready player.
		/// </summary>
		public static TextureImage[] Markers;
		/// <summary>
		/// Seats by index: 0 at top centre, 1 at left, 2 at bottom centre, 3 at right. Values in
		/// SlotOrder index this array.
		/// </summary>
		public static GridPoint[] SeatPositions;
		public static TextureImage EmptySlotSprite;
		/// <summary>
		/// Banner used when ShowBanner gets player id -1. Update2 drops it once it expires.
		/// </summary>
		private static Bubble localMessageBalloon;

		public void ClearSlotSprites()
		{
		}

		/// <summary>
		/// Closing the screen takes the same path as choosing Leave, so the leave packets are still
		/// sent.
		/// </summary>
		public override void OnClose()
		{
			RetrySession();
		}

		// a table shown (98) becomes the lobby's Instance through OnShow, which nothing else calls
		public override void Show()
		{
			base.Show();
			OnShow();
		}

		/// <summary>
		/// Key state is cleared before the base OnShow, so a key held on the previous screen does
		/// not act here.
		/// </summary>
		public override void OnShow()
		{
			GameScreen.ClearKeyDown();
			base.OnShow();
			Instance = this;
		}

		public int DefaultDelay = 10;
		/// <summary>
		/// Team whose turn timer DrawTimers shows and whose local player gets the watch key. -1
		/// means none.
		/// </summary>
		public int HighlightedId = -1;

		/// <summary>
		/// InitLayout runs before the buttons are built, so layout code cannot read the buttons
		/// created here.
		/// </summary>
		public LobbyScreen()
		{
			this.InitLayout();
			ChatButton = new DrawCommand(StringTable.ChatCaption, 0);
			ReadyButton = new DrawCommand(StringTable.ReadyCaption, 1);
			StartButton = new DrawCommand(StringTable.StartCaption, 2);
			LeaveButton = new DrawCommand(StringTable.LeaveCaption, 3);
			WatchButton = new DrawCommand(StringTable.WatchCaption, 4);
			KickButton = new DrawCommand(StringTable.KickCaption, 5);
			IdleButton = new DrawCommand(StringTable.IdleCaption, 6);
			AddSlot(10, 1);
			AddSlot(0, 5);
			AddSlot(11, 2);
			AddSlot(12, 4);
		}

		/// <summary>
		/// Sets the slot size and the four seat anchors from the current screen size. For example,
		/// seat 2 sits at (CenterX, ScreenHeight - 15) with centre alignment. Actors are placed
		/// again only when a game is running or paused, and Reset2 runs only when an earlier
		/// instance exists.
		/// </summary>
		public virtual void InitLayout()
		{
			SlotWidth = 72;
			SlotHeight = 97;
			SeatPositions = new GridPoint[] {new GridPoint(GameScreen.CenterX, 55, Fonts.AnchorCenter), new GridPoint(35, GameScreen.CenterY - 20, Fonts.AnchorLeft), new GridPoint(GameScreen.CenterX, GameScreen.ScreenHeight - 15, Fonts.AnchorCenter), new GridPoint(GameScreen.ScreenWidth - 35, GameScreen.CenterY - 20, Fonts.AnchorRight)};
			RefreshSlots();
			if (IsPlaying || IsPaused3)
			{
				ApplyLayout();
			}
			if (Instance != null)
			{
				Reset2();
			}
		}

		/// <summary>
		/// Clears the shared Actions list and closes any open overlays.
		/// </summary>
		public void ResetPlayers()
		{
			Actions.Clear();
			RefreshSlots();
			GameScreen.CloseOverlays();
		}

		/// <summary>
		/// Clears the up and down keys before the dialog opens. On confirm, PromptCallback returns
		/// the lobby to a fresh, not-playing state.
		/// </summary>
		public void PromptAndStart(string pMessage)
		{
			ItemUp = null;
			ItemDown = null;
			GameScreen.ShowDialog(pMessage, new PromptCallback());
		}

		/// <summary>
		/// Toggles the local player's ready flag by sending the opposite of the local slot's
		/// IsLocked. A player already in State 1 cannot toggle. Readying (val true) starts the
		/// 100-frame StartCountdown. The wait box stays open until a reply arrives.
		/// </summary>
		public virtual void OnRequestStart()
		{
			if (FindPlayer(GameBootstrap.Connection.Team).State == 1)
			{
				return;
			}
			bool val = !((Actor)Slots2.GetAt(LocalSlotIndex)).IsLocked;
			if (val)
			{
				StartCountdown = 100;
			}
			SetDefaultCursor();
			GameScreen.OpenWaitBox();
			PacketSender2.GetInstance().SendBoolCommand(LevelMajor, LevelMinor, val);
		}

		/// <summary>
		/// Acts on Instance, not on this, so it affects the screen that is currently shown.
		/// </summary>
		public void SetDefaultCursor()
		{
			Instance.ItemDown = IdleButton;
			Instance.ItemLeft = null;
		}

		public virtual void OnRefresh()
		{
		}

		/// <summary>
		/// Host start check. It counts the other seated players: i counts the ready ones and num
		/// the rest. The start goes ahead only when at least one other player is ready and none is
		/// unready. For example, with three others of whom two are ready, num is 1 and the
		/// not-ready dialog opens. Empty seats are ignored.
		/// </summary>
		protected void TryStartGame()
		{
			if (IsPlaying)
			{
				return;
			}
			int i = 0;
			int num = 0;
			for (int j = 0; j < SlotCount; j++)
			{
				Actor player = (Actor)Slots2.GetAt(j);
				if (player.Team != GameBootstrap.Connection.Team && player.Team != -1)
				{
					if (player.IsLocked)
					{
						i++;
					}
					else
					{
						num++;
					}
				}
			}
			if (i == 0 || num > 0)
			{
				GameScreen.OpenDialog(StringTable.NotAllReadyMessage);
				return;
			}
			// A MahjongTable instance gets its keys set directly instead of a wait box.
			if ((object)Instance == (object)MahjongTable.Instance4)
			{
				Instance.ItemDown = IdleButton;
				Instance.ItemLeft = null;
			}
			else
			{
				GameScreen.OpenWaitBox();
			}
			Reset2();
			PacketSender4.GetInstance().SendSbytePair(LevelMajor, LevelMinor);
		}

		/// <summary>
		/// Uses the same key-to-action mapping as OnKeyUp; changing one without the other makes
		/// touch and key input behave differently.
		/// </summary>
		public override void OnPointer(int key, int keyCode)
		{
			switch (key)
			{
				case 1:
					ShowOptionsMenu();
					return;
				case 2:
					ShowKickMenu();
					return;
				case 3:
					ShowSpectatorMenu();
					return;
				case 4:
					OpenRanking();
					return;
				case 5:
					RetrySession();
					return;
				case 6:
					// Sends the local team id through PacketSender4 and waits behind a wait box.
					GameScreen.OpenWaitBox();
					PacketSender4.GetInstance().SendInt(GameBootstrap.Connection.Team);
					return;
				case 10:
					ShowNameDialog();
					return;
				case 11:
					ShowColorMenu();
					return;
				case 12:
					ShowRoleMenu();
					return;
			}
		}

		public override void OnKeyUp(int key)
		{
			switch (key)
			{
				case 1:
					ShowOptionsMenu();
					return;
				case 2:
					ShowKickMenu();
					return;
				case 3:
					ShowSpectatorMenu();
					return;
				case 4:
					OpenRanking();
					return;
				case 5:
					RetrySession();
					return;
				case 6:
					GameScreen.OpenWaitBox();
					PacketSender4.GetInstance().SendInt(GameBootstrap.Connection.Team);
					return;
				case 10:
					ShowNameDialog();
					return;
				case 11:
					ShowColorMenu();
					return;
				case 12:
					ShowRoleMenu();
					return;
			}
		}

		/// <summary>
		/// Leave and message are always listed; settings appears only when ShopMenu.CurrentMode is
		/// nonzero.
		/// </summary>
		private void ShowOptionsMenu()
		{
			ObjectList pItems = new ObjectList();
			DrawCommand menuItem = new DrawCommand(StringTable.LeaveText, 10, this);
			DrawCommand menuItem2 = new DrawCommand(StringTable.SettingsText, 11, this);
			DrawCommand menuItem3 = new DrawCommand(StringTable.MessageText, 12, this);
			pItems.Add(menuItem);
			if (ShopMenu.CurrentMode != 0)
			{
				pItems.Add(menuItem2);
			}
			pItems.Add(menuItem3);
			ScrollableListMenu.GetInstance().Open(pItems);
		}

		/// <summary>
		/// Builds the main lobby menu. Reset is offered only to the host outside play, and Start
		/// only when at least two seats are filled. Refresh needs two or more seated players, while
		/// Info, Reload and Ready are always added.
		/// </summary>
		public override void OnIndexReset()
		{
			DrawCommand menuItemReset = new DrawCommand(StringTable.ResetText, 1, this);
			DrawCommand menuItemStart = new DrawCommand(StringTable.StartGameText, 2, this);
			int num = 0;
			ObjectList pItems;
			for (int j = 0; j < SlotCount; j++)
			{
				if (((Actor)Slots2.GetAt(j)).Team != -1)
				{
					num++;
				}
			}
			pItems = new ObjectList();
			if (HostId == GameBootstrap.Connection.Team && !IsPlaying)
			{
				pItems.Add(menuItemReset);
				if (num > 1)
				{
					pItems.Add(menuItemStart);
				}
			}
			if (num > 1)
			{
				pItems.Add(new DrawCommand(StringTable.RefreshText, 3, this));
			}
			pItems.Add(new DrawCommand(StringTable.InfoText, 6, this));
			pItems.Add(new DrawCommand(StringTable.ReloadText, 4, this));
			pItems.Add(new DrawCommand(StringTable.ReadyText, 5, this));
			if (pItems.GetCount() == 1 && HostId == GameBootstrap.Connection.Team)
			{
				this.OnKeyUp(1);
				return;
			}
			ScrollableListMenu.GetInstance().Open(pItems);
		}

		public static void ShowMenuActions(ObjectList pItems, int selectedIndex)
		{
			ScrollableListMenu.GetInstance().Open(pItems);
		}

		/// <summary>
		/// Clears the turn timer and all three mode flags, which puts the screen back in plain
		/// lobby state.
		/// </summary>
		public virtual void ResetTimers()
		{
			CurrentTicks = 0L;
			TimerDeadline = 0L;
			IsPlaying = false;
			IsPaused3 = false;
			IsReplay = false;
		}

		public void RefreshSlots()
		{
		}

		/// <summary>
		/// Empties both position lists and then places the actors again. ApplyLayout reads
		/// SeatPositions and SlotOrder, not these lists.
		/// </summary>
		public void ResetLayout(int mode)
		{
			Positions.Clear();
			AltPositions.Clear();
			ApplyLayout();
		}

		/// <summary>
		/// The slot order is rebuilt before layout because ApplyLayout reads SlotOrder.
		/// </summary>
		public void AssignPlayer(int pIndex, Actor pPlayer)
		{
			Slots2.SetAt(pPlayer, pIndex);
			RebuildSlotOrder();
			ApplyLayout();
		}

		/// <summary>
		/// Moves the actor to its entry in AltPositions by slot index, so that list must have an
		/// entry there. State 1 also stops OnRequestStart from toggling ready.
		/// </summary>
		public void SetPlayerPosition(int pPlayerId)
		{
			Actor player = FindPlayer(pPlayerId);
			if (player != null)
			{
				int index = FindPlayerIndex(pPlayerId);
				GridPoint point = (GridPoint)AltPositions.GetAt(index);
				player.X = point.X;
				player.Y = point.Y;
				player.State = 1;
			}
		}

		public virtual void Refresh()
		{
			RefreshSlots();
			Reset2();
		}

		/// <summary>
		/// Places each actor at Positions[i]. The host and ready actors in State 0 get the raised
		/// pose (offset -8, action 2), the same pose SetPlayerReady uses. Layers alternate by slot
		/// parity: in sell mode odd slots get DefaultLayer, otherwise even slots do. For example,
		/// in sell mode slot 1 gets DefaultLayer and slot 0 gets BaseLayer.
		/// </summary>
		public void ApplyPlayerColors()
		{
			for (int i = 0; i < Slots2.GetCount(); i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				GridPoint point = (GridPoint)Positions.GetAt(i);
				player.SetPosition(point.X, point.Y);
				if (player.Team == HostId || player.IsLocked)
				{
					if (player.State == 0)
					{
						player.VerticalOffset = -8;
						player.SetAction(2);
					}
				}
				if (ShopMenu.CurrentMode == ShopMenu.ModeSell && i % 2 == 1 || ShopMenu.CurrentMode != ShopMenu.ModeSell && i % 2 == 0)
				{
					player.Layer = player.SavedFacing = Walker.DefaultLayer;
				}
				else
				{
					player.Layer = player.SavedFacing = Walker.BaseLayer;
				}
			}
		}

		public override void Tick()
		{
			base.Tick();
		}

		/// <summary>
		/// StartCountdown stops at zero, and only seated actors are ticked.
		/// </summary>
		public override void Update2()
		{
			base.Update2();
			if (StartCountdown > 0)
			{
				StartCountdown--;
			}
			for (int i = 0; i < SlotCount; i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (player.Team != -1)
				{
					player.UpdateTick();
				}
			}
			// Dropping the expired balloon makes the next ShowBanner with id -1 create a fresh one
			// at the centre.
			if (localMessageBalloon != null && localMessageBalloon.IsExpired())
			{
				localMessageBalloon = null;
			}
		}

		/// <summary>
		/// In the lobby it hands off to UpdateButtons. In play, the watch key appears only when the
		/// highlighted team is the local one, and the chat key only while ReelGame.isReady.
		/// CurrentTicks is refreshed only while a deadline is set.
		/// </summary>
		public void UpdateTimer()
		{
			if (!IsPlaying)
			{
				UpdateButtons();
				return;
			}
			if (HighlightedId == GameBootstrap.Connection.Team)
			{
				ItemDown = WatchButton;
			}
			else
			{
				ItemDown = null;
			}
			ItemLeft = null;
			if (ReelGame.isReady)
			{
				ItemUp = ChatButton;
			}
			else
			{
				ItemUp = null;
			}
			if (TimerDeadline != 0L)
			{
				CurrentTicks = GameScreen.GetTicks();
				if (CurrentTicks > TimerDeadline)
				{
					TimerDeadline = 0L;
				}
			}
		}

		/// <summary>
		/// Host: Start takes the down key unless the idle button is already there. Its label blinks
		/// only when no seat is empty and every other seated player is ready. FrameCounter % 10
		/// &gt; 7 holds on 2 frames in 10 (remainders 8 and 9). Non-host outside pause: the kick
		/// key becomes Unready once the local player is ready and is hidden while StartCountdown
		/// runs. When the player is not ready, its label blinks instead.
		/// </summary>
		public virtual void UpdateButtons()
		{
			if (HostId == GameBootstrap.Connection.Team)
			{
				if (ItemDown != IdleButton)
				{
					ItemDown = StartButton;
					StartButton.Label = StringTable.StartCaption;
				}
				bool flag = true;
				for (int i = 0; i < SlotCount; i++)
				{
					Actor player = (Actor)Slots2.GetAt(i);
					if (player.Team == -1)
					{
						flag = false;
					}
					else if (player.Team != GameBootstrap.Connection.Team && !player.IsLocked)
					{
						flag = false;
					}
				}
				if (flag && GameScreen.FrameCounter % 10 > 7)
				{
					StartButton.Label = StringResources.GetString5();
					return;
				}
			}
			else if (!IsPaused3)
			{
				ItemDown = KickButton;
				KickButton.Label = StringTable.KickCaption;
				for (int j = 0; j < SlotCount; j++)
				{
					Actor player2 = (Actor)Slots2.GetAt(j);
					if (player2.Team == GameBootstrap.Connection.Team)
					{
						if (!player2.IsLocked)
						{
							if (GameScreen.FrameCounter % 10 > 7)
							{
								KickButton.Label = StringResources.GetString78();
							}
						}
						else
						{
							KickButton.Label = StringTable.UnreadyCaption;
							if (StartCountdown == 0)
							{
								ItemDown = KickButton;
							}
							else
							{
								ItemDown = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Subscribers on the event bus see the key before the base handler does.
		/// </summary>
		public override void OnKey(int pKey)
		{
			EventBus.GetInstance().Dispatch(pKey, this);
			base.OnKey(pKey);
		}

		/// <summary>
		/// The local balloon is drawn first, so anything base.Draw paints lands over it.
		/// </summary>
		public override void Draw(GuiPainter pGraphics)
		{
			if (localMessageBalloon != null)
			{
				localMessageBalloon.Draw(pGraphics);
			}
			base.Draw(pGraphics);
			GameScreen.ScreenLimits.Draw(pGraphics);
			GameScreen.PrepareCanvas(pGraphics);
		}

		/// <summary>
		/// Draws only seated actors. The marker sprite goes PosX + 5 pixels above the actor's Y.
		/// </summary>
		public virtual void DrawPlayers(GuiPainter pGraphics)
		{
			for (int i = 0; i < SlotCount; i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (player.Team != -1)
				{
					player.DrawOverlay(pGraphics, player.X, player.Y, false);
					player.DrawLabel(pGraphics, player.X, player.Y, false, false);
					this.DrawPlayerSprite(pGraphics, player.X, player.Y - player.PosX - 5, GuiPainter.AlignCenterX | GuiPainter.AlignCenterY, player);
				}
			}
		}

		public void DrawSlotLabels(GuiPainter pGraphics)
		{
			for (int i = 0; i < Slots2.GetCount(); i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (player.Team != -1 && player.Projectile2 != null)
				{
					player.Projectile2.Draw(pGraphics);
				}
			}
		}

		/// <summary>
		/// Always clips to the view height. In play or pause the overlay is drawn under the fixed
		/// transform; otherwise it uses the camera transform and is drawn only while
		/// ReelGame.isReady.
		/// </summary>
		public override void DrawContent(GuiPainter pGraphics)
		{
			GameScreen.BeginFixedTransform(pGraphics);
			pGraphics.SetClip(0, 0, GameScreen.ScreenWidth, GameScreen.ViewHeight);
			if (IsPlaying || IsPaused3)
			{
				DrawOverlay(pGraphics);
				return;
			}
			GameScreen.BeginCameraTransform(pGraphics);
			if (ReelGame.isReady)
			{
				DrawOverlay(pGraphics);
			}
		}

		/// <summary>
		/// Draws only when InputMode is -1, the value Configure sets. The level is drawn as prefix,
		/// major, separator and minor, so levels 3 and 2 appear with 3 and 2 around the separator.
		/// </summary>
		public virtual void DrawOverlay(GuiPainter pGraphics)
		{
			GameScreen.Backdrop.Render(pGraphics);
			if (GameScreen.InputMode == -1)
			{
				if ((object)GameScreen.CurrentScene != (object)GemBoardScreen.Instance2)
				{
					DrawDragIcon(pGraphics);
				}
				if (!IsPlaying)
				{
					Fonts.TitleFont.DrawString(pGraphics, StringResources.GetLevelPrefix() + LevelMajor + StringResources.GetLevelSeparator() + LevelMinor, GameScreen.CenterX, GameScreen.ScreenHeight / 2 - 10, 2);
					Fonts.FontRenderer.DrawString(pGraphics, Credits + StringTable.CreditsSuffix, GameScreen.CenterX, GameScreen.ScreenHeight / 2 + 10, 2);
					return;
				}
				if ((object)GameScreen.CurrentScene == (object)GemBoardScreen.Instance2)
				{
					GemBoardScreen.Instance2.DrawPlayers(pGraphics);
				}
			}
		}

		/// <summary>
		/// Centres the icon on its point. For example, DragX 100 with DragWidth 40 starts the icon
		/// at x 80.
		/// </summary>
		private void DrawDragIcon(GuiPainter pGraphics)
		{
			if (DragIcon == null)
			{
				return;
			}
			pGraphics.DrawTextureFlippedInt(DragIcon, DragX - DragWidth / 2, DragY - DragHeight / 2, DragWidth, DragHeight, 0);
		}

		/// <summary>
		/// Same backdrop, level and credits text as DrawOverlay, with no mode or scene checks.
		/// </summary>
		public virtual void DrawStatus(GuiPainter pGraphics)
		{
			GameScreen.Backdrop.Render(pGraphics);
			Fonts.TitleFont.DrawString(pGraphics, StringResources.GetLevelPrefix() + LevelMajor + StringResources.GetLevelSeparator() + LevelMinor, GameScreen.CenterX, GameScreen.ScreenHeight / 2 - 10, 2);
			Fonts.FontRenderer.DrawString(pGraphics, Credits + StringTable.CreditsSuffix, GameScreen.CenterX, GameScreen.ScreenHeight / 2 + 10, 2);
		}

		/// <summary>
		/// Three lines stacked about the camera view centre: category, level and credits, each one
		/// LineHeight apart. The slot bubbles follow.
		/// </summary>
		public void DrawHeader(GuiPainter pGraphics)
		{
			Fonts.FontRenderer.DrawString(pGraphics, MarketMenu.CategoryName, (int)(CameraViewport.GetShared().ViewX + GameScreen.CenterX), (int)(CameraViewport.GetShared().ViewY + GameScreen.CenterY - Controller.LineHeight - Controller.LineHeight / 2 - 5f - 10f - 10f), 2);
			Fonts.FontRenderer.DrawString(pGraphics, StringResources.GetLevelPrefix() + LevelMajor + StringResources.GetLevelSeparator() + LevelMinor, (int)(CameraViewport.GetShared().ViewX + GameScreen.CenterX), (int)(CameraViewport.GetShared().ViewY + GameScreen.CenterY - Controller.LineHeight / 2 - 5f - 10f - 10f), 2);
			Fonts.FontRenderer.DrawString(pGraphics, Credits + StringTable.CreditsSuffix, (int)(CameraViewport.GetShared().ViewX + GameScreen.CenterX), (int)(CameraViewport.GetShared().ViewY + GameScreen.CenterY - 5f + Controller.LineHeight / 2 - 10f - 10f), 2);
			DrawSlotLabels(pGraphics);
		}

		/// <summary>
		/// Skips actors whose Label equals StringResources.GetString5(), the name RemovePlayer
		/// gives a cleared slot. Sprites go 50 pixels above each actor.
		/// </summary>
		public virtual void DrawPlayerNames(GuiPainter pGraphics)
		{
			for (int i = 0; i < Slots2.GetCount(); i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (!player.Label.Equals(StringResources.GetString5()))
				{
					player.DrawOverlay(pGraphics, player.X, player.Y, false);
					player.DrawLabel(pGraphics, player.X, player.Y, false, false);
					this.DrawPlayerSprite(pGraphics, player.X, player.Y - 50, GuiPainter.AlignCenterX | GuiPainter.AlignCenterY, player);
				}
			}
		}

		/// <summary>
		/// Asks ShopMenu to apply its mode when Markers is null. Markers are drawn only outside
		/// play, and the host returns early, so the host never also gets the ready marker.
		/// </summary>
		public void DrawPlayerSprite(GuiPainter pGraphics, int x, int y, int flag, Actor player)
		{
			if (Markers == null)
			{
				ShopMenu.GetInstance().ApplyMode();
			}
			if (!IsPlaying)
			{
				if (player.Team == HostId)
				{
					pGraphics.DrawImageAt(Markers[1], x, y, flag);
					return;
				}
				if (player.IsLocked)
				{
					pGraphics.DrawImageAt(Markers[0], x, y, flag);
				}
			}
		}

		/// <summary>
		/// num shifts every row by 10, or by -5 when hints are on. The local player's row is drawn
		/// at the bottom of the view and the others near the top.
		/// </summary>
		public void DrawTimers(GuiPainter pGraphics)
		{
			int num = 10;
			if (GameScreen.HintLevel > 0)
			{
				num = -5;
			}
			for (int i = 0; i < SlotCount; i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (player.Team != -1)
				{
					string text = StringResources.GetString5();
					int num2;
					if (player.Team == HighlightedId && TimerDeadline != 0L)
					{
						// Seconds left, negated. For example, deadline 15000 and now 12500 gives
						// -2500 / 1000 = -2 by truncation, shown as 2.
						long seconds = (CurrentTicks - TimerDeadline) / 1000L;
						text += -seconds;
					}
					num2 = Fonts.NameFont.MeasureWidth(player.Label);
					if (GameBootstrap.Connection.Team == player.Team)
					{
						Fonts.SmallFont.DrawString(pGraphics, text, GameScreen.CenterX - num2 - 3, GameScreen.ViewHeight - GameScreen.HeaderOffset - Fonts.SmallFont.GetHeight() + num, 1);
						int num3 = 0;
						int num4 = GameScreen.ViewHeight - GameScreen.HeaderOffset - Controller.NameOffset + num;
						if (player.HeldItem != -1)
						{
							// A held item draws its icon left of the name and pushes the name 6
							// pixels right.
							num3 = 6;
							ItemCatalog.DrawIcon(pGraphics, (int)player.HeldItem, GameScreen.CenterX - Fonts.NameFont.MeasureWidth(player.ShortName) / 2 - num3, num4, 0);
						}
						Fonts.NameFont.DrawString(pGraphics, player.ShortName, GameScreen.CenterX + num3, num4, 2);
						Fonts.FontRenderer.DrawString(pGraphics, player.GetTotalScore() + StringResources.GetString78() + StringTable.GetDefaultName(), GameScreen.CenterX + num2 + 3, GameScreen.ViewHeight - GameScreen.HeaderOffset - Controller.LineHeight + num, 0);
						if (player.Projectile2 != null)
						{
							player.Projectile2.SetPosition(GameScreen.CenterX, GameScreen.ScreenHeight - 35);
							player.Projectile2.Draw(pGraphics);
						}
					}
					else
					{
						Fonts.SmallFont.DrawString(pGraphics, text, GameScreen.CenterX - num2 - 3, 2f, 1);
						int num5 = 0;
						if (player.HeldItem != -1)
						{
							num5 = 6;
							ItemCatalog.DrawIcon(pGraphics, (int)player.HeldItem, GameScreen.CenterX - Fonts.NameFont.MeasureWidth(player.ShortName) / 2 - num5, 3, 0);
						}
						Fonts.NameFont.DrawString(pGraphics, player.ShortName, GameScreen.CenterX + num5, 2f, 2);
						Fonts.FontRenderer.DrawString(pGraphics, player.GetTotalScore() + StringResources.GetString78() + StringTable.GetDefaultName(), GameScreen.CenterX + Fonts.NameFont.MeasureWidth(player.Label) + 3, 6f, 0);
						if (player.Projectile2 != null)
						{
							player.Projectile2.SetPosition(GameScreen.CenterX, 4 + player.Projectile2.Height);
							player.Projectile2.Draw(pGraphics);
						}
					}
				}
			}
		}

		public void OpenRanking()
		{
			Gameplay.Hud.GetInstance().OnShow();
		}

		/// <summary>
		/// Leaving mid-game (playing and not paused) asks for confirmation first; otherwise
		/// RetryAction runs at once. It captures Instance as it is at call time.
		/// </summary>
		protected void RetrySession()
		{
			IResettable pCallback = new RetryAction(Instance);
			if (IsPlaying && !IsPaused3)
			{
				GameScreen.OpenDialogWith(StringTable.LeaveConfirm, pCallback);
				return;
			}
			pCallback.Execute();
		}

		/// <summary>
		/// Menu ids. Cases 1 to 5 act on Instance.
		/// </summary>
		public override void OnCommand(int key)
		{
			switch (key)
			{
				case 0:
					OnIndexReset();
					return;
				case 1:
					Instance.ResetPlayers();
					return;
				case 2:
					Instance.TryStartGame();
					return;
				case 3:
					Instance.Refresh();
					return;
				case 4:
					Instance.OnRefresh();
					return;
				case 5:
					Instance.OnRequestStart();
					return;
				case 10:
					RetrySession();
					return;
				case 11:
					EventBus.GetInstance().Open();
					return;
				case 12:
					MainScene.GetInstance().OnRetry();
					return;
				case 100:
					// Same rule as AmountInputHandler: text that is not an integer is swallowed,
					// and negative amounts send nothing and leave the overlay open.
					try
					{
						int num = int.Parse(GameScreen.ModalScreen.GetText());
						if (num >= 0)
						{
							GameScreen.CloseOverlays();
							PacketSender4.GetInstance().SendSbytePairInt(LevelMajor, LevelMinor, num);
						}
					}
					catch (Exception)
					{
					}
					return;
				case 101:
					// Sends the modal text and shows the sent notice.
					PacketSender4.GetInstance().SendSbytePairString(LevelMajor, LevelMinor, GameScreen.ModalScreen.GetText());
					GameScreen.OpenDialog(StringTable.SentText);
					return;
			}
		}

		/// <summary>
		/// Numeric keyboard; AmountInputHandler receives the result.
		/// </summary>
		protected void ShowNameDialog()
		{
			TouchKeyboard.Open(StringTable.AmountPrompt, TouchKeyboard.NumericMode, StringResources.GetString5(), new AmountInputHandler(), false);
		}

		/// <summary>
		/// Three choices from ValueSetA[0..2], carrying ids 2, 3 and 4.
		/// </summary>
		protected void ShowColorMenu()
		{
			ObjectList pItems = new ObjectList();
			for (int i = 0; i < 3; i++)
			{
				pItems.Add(new DrawCommand(StringTable.ValueSetA[i], new ColorChoice(2 + i)));
			}
			ShowMenuActions(pItems, 0);
		}

		/// <summary>
		/// Multiline keyboard; TextInputHandler sends the text.
		/// </summary>
		public void ShowRoleMenu()
		{
			TouchKeyboard.Open(StringTable.MessageText, TouchKeyboard.MultilineMode, StringResources.GetString5(), new TextInputHandler(), false);
		}

		/// <summary>
		/// Lists every seated player except the local one; a choice kicks by team id.
		/// </summary>
		protected void ShowKickMenu()
		{
			ObjectList pItems = new ObjectList();
			for (int j = 0; j < SlotCount; j++)
			{
				Actor player = (Actor)Slots2.GetAt(j);
				if (player.Team != GameBootstrap.Connection.Team && player.Team != -1)
				{
					pItems.Add(new DrawCommand(player.ShortName, new KickChoice(player.Team)));
				}
			}
			ShowMenuActions(pItems, 0);
		}

		protected static void ShowSpectatorMenu()
		{
			ObjectList pItems = new ObjectList();
			for (int j = 0; j < SlotCount; j++)
			{
				Actor player = (Actor)Slots2.GetAt(j);
				if (player.Team != GameBootstrap.Connection.Team && player.Team != -1)
				{
					pItems.Add(new DrawCommand(player.Label, new ProfileChoice(player)));
				}
			}
			ShowMenuActions(pItems, 0);
		}

		/// <summary>
		/// The banner is shown before Team is cleared, because ShowBanner finds the actor by team.
		/// After that the slot is marked empty, nameless, scoreless and unready. The order is
		/// rebuilt even when no actor matched.
		/// </summary>
		public void RemovePlayer(int pPlayerId)
		{
			Actor player = FindPlayer(pPlayerId);
			if (player != null)
			{
				ShowBanner(player.Label + StringTable.LeftSuffix, 30, player.Team);
				player.Team = -1;
				player.SetName(StringResources.GetString5());
				player.SetScoreDisplay(0);
				player.IsLocked = false;
			}
			RebuildSlotOrder();
			if (IsPlaying || IsPaused3)
			{
				ApplyLayout();
			}
		}

		/// <summary>
		/// The host is marked ready, so host checks and markers treat it as locked in.
		/// </summary>
		public static void SetHost(int pHostId)
		{
			HostId = pHostId;
			Actor host = FindPlayer(HostId);
			if (host != null)
			{
				host.IsLocked = true;
			}
		}

		/// <summary>
		/// Slots2 is replaced before SetHost because FindPlayer searches Slots2. The initialisation
		/// loop stops at the local player's slot, which becomes LocalSlotIndex. InputMode -1 at the
		/// end enables DrawOverlay.
		/// </summary>
		public virtual void Configure(sbyte pLevelMajor, sbyte pLevelMinor, int pHostId, int pCredits, ObjectList pPlayerList)
		{
			ClearSlotSprites();
			LevelMajor = pLevelMajor;
			LevelMinor = pLevelMinor;
			Credits = pCredits;
			if (Slots2 != null)
			{
				Slots2.Clear();
			}
			Slots2 = pPlayerList;
			SetHost(pHostId);
			for (int i = 0; i < SlotCount; i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				player.Layer = Walker.DefaultLayer;
				player.SetAction(2);
				player.SetAnimFrame(player.State);
				if (player.Team == GameBootstrap.Connection.Team)
				{
					LocalSlotIndex = (sbyte)i;
					break;
				}
			}
			RebuildSlotOrder();
			if (ShopMenu.CurrentMode == ShopMenu.ModeBuy)
			{
				GameScreen.Backdrop.Reset();
			}
			else
			{
				GameScreen.Backdrop.OnRefresh();
			}
			GameScreen.InputMode = -1;
		}

		public void ClearAllReady()
		{
			for (int i = 0; i < SlotCount; i++)
			{
				((Actor)Slots2.GetAt(i)).IsLocked = false;
			}
		}

		/// <summary>
		/// A new credits value clears every ready flag, so all players must ready again.
		/// </summary>
		public void SetCredits(int pCredits)
		{
			Credits = pCredits;
			ClearAllReady();
		}

		/// <summary>
		/// The pose changes only while ReelGame.isReady is false: raised (-8, action 2) when ready,
		/// level (0, action 0) when not.
		/// </summary>
		public void SetPlayerReady(int pPlayerId, bool pReady)
		{
			Actor player = FindPlayer(pPlayerId);
			if (player != null)
			{
				player.IsLocked = pReady;
				if (!ReelGame.isReady)
				{
					if (pReady)
					{
						player.VerticalOffset = -8;
						player.SetAction(2);
						return;
					}
					player.VerticalOffset = 0;
					player.SetAction(0);
				}
			}
		}

		public void Say(string message) { SendChat(message); }

		/// <summary>
		/// A message whose trimmed text equals StringResources.GetString5() is dropped. Otherwise
		/// it is sent and echoed at once over the local player's slot.
		/// </summary>
		public virtual void SendChat(string message)
		{
			if (message.Trim().Equals(StringResources.GetString5()))
			{
				return;
			}
			PacketSender2.GetInstance().SendTextRequest(message);
			ShowPlayerMessage(GameBootstrap.Connection.Team, message);
		}

		/// <summary>
		/// Unknown or empty-slot ids show nothing; otherwise a 50-tick banner attaches to the
		/// player's actor by team.
		/// </summary>
		public static void ShowPlayerMessage(int pPlayerId, string pMessage)
		{
			Actor player = FindPlayer(pPlayerId);
			Actor anchor = new Actor();
			if (player == null)
			{
				return;
			}
			anchor.X = player.X;
			anchor.Y = player.Y;
			anchor.Team = player.Team;
			if (anchor != null && anchor.Team != -1)
			{
				if (IsPlaying || ReelGame.isReady)
				{
					if (ShopMenu.CurrentMode == ShopMenu.ModeNone)
					{
						anchor.X = GameScreen.CenterX;
						if (anchor.Team != GameBootstrap.Connection.Team)
						{
							anchor.Y = 30;
						}
						else
						{
							anchor.Y = GameScreen.ScreenHeight - 40;
						}
					}
				}
				ShowBanner(pMessage, 50, anchor.Team);
			}
		}

		/// <summary>
		/// Icon 0 is ignored. In the lobby the effect goes to the player's seat through SlotOrder;
		/// in play it goes to the actor itself, which must exist.
		/// </summary>
		public static void ShowSlotTooltip(int pPlayerId, int pEffectIcon)
		{
			if (pEffectIcon == 0)
			{
				return;
			}
			int index;
			if (!IsPlaying)
			{
				index = FindPlayerIndex(pPlayerId);
				GameScreen.AddEffect(pEffectIcon, SeatPositions[SlotOrder[index]].X, SeatPositions[SlotOrder[index]].Y, -1, -1, -1, -1);
				return;
			}
			Actor player = FindPlayer(pPlayerId);
			GameScreen.AddEffect(pEffectIcon, player.X, player.Y, -1, -1, -1, -1);
		}

		public static bool IsCurrentSettings(sbyte pLevelMajor, sbyte pLevelMinor)
		{
			return LevelMajor == pLevelMajor && LevelMinor == pLevelMinor;
		}

		public virtual void OnSlotChanged(int pSlot, int pPlayerId)
		{
			RebuildSlotOrder();
		}

		public virtual void OnEvent(int pEventType, sbyte pArg1, sbyte pArg2, int pValue)
		{
		}

		/// <summary>
		/// Id -1 uses the shared centre balloon; any other id uses the matching actor's bubble,
		/// created 65 pixels above it. Existing bubbles only get new text and duration and stay
		/// where they are.
		/// </summary>
		public static void ShowBanner(string pMessage, int pMessageTicks, int pPlayerId)
		{
			if (pPlayerId == -1)
			{
				if (localMessageBalloon == null)
				{
					localMessageBalloon = new Bubble(pMessageTicks, pMessage, 0, -1);
					localMessageBalloon.SetPosition(GameScreen.CenterX, GameScreen.CenterY - 20);
					return;
				}
				localMessageBalloon.SetText(pMessageTicks, pMessage, -1);
				return;
			}
			for (int i = 0; i < Slots2.GetCount(); i++)
			{
				Walker walker = (Walker)Slots2.GetAt(i);
				if (walker.Team == pPlayerId)
				{
					if (walker.Projectile2 == null)
					{
						walker.Projectile2 = new Bubble(pMessageTicks, pMessage, 0, -1);
						walker.Projectile2.SetPosition(walker.X, walker.Y - 65);
					}
					else
					{
						walker.Projectile2.SetText(pMessageTicks, pMessage, -1);
					}
				}
			}
		}

		/// <summary>
		/// Counts seated players and remembers the last seated slot that is not local; every actor
		/// is also reset to action 0. With exactly two seated, local sits at seat 2 (bottom) and
		/// the other at seat 0 (top), and any other slots keep 0. Otherwise seats rotate from the
		/// local slot: with LocalSlotIndex 1, slot 1 gets 2, slot 2 gets 3, slot 3 gets 0 and slot
		/// 0 gets 1.
		/// </summary>
		public void RebuildSlotOrder()
		{
			int num = 0;
			int num2 = 0;
			int[] array;
			int num3;
			for (int a = 0; a < SlotCount; a++)
			{
				Actor player = (Actor)Slots2.GetAt(a);
				player.SetAction(0);
				if (player.Team != -1)
				{
					num++;
					if (player.Team != GameBootstrap.Connection.Team)
					{
						num2 = a;
					}
				}
			}
			array = new int[SlotCount];
			num3 = 2;
			if (num == 2)
			{
				array[LocalSlotIndex] = 2;
				array[num2] = 0;
			}
			else
			{
				for (int j = LocalSlotIndex; j < LocalSlotIndex + SlotCount; j++)
				{
					int num4 = j;
					if (num4 > SlotCount - 1)
					{
						num4 -= SlotCount;
					}
					array[num4] = num3;
					num3++;
					if (num3 >= SlotCount)
					{
						num3 = 0;
					}
				}
			}
			SlotOrder = array;
		}

		/// <summary>
		/// Returns the first slot with that team, or null. An id of -1 matches the first empty
		/// slot.
		/// </summary>
		public static Actor FindPlayer(int pPlayerId)
		{
			for (int i = 0; i < SlotCount; i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (player.Team == pPlayerId)
				{
					return player;
				}
			}
			return null;
		}

		public static int FindPlayerIndex(int pPlayerId)
		{
			for (int i = 0; i < SlotCount; i++)
			{
				if (((Actor)Slots2.GetAt(i)).Team == pPlayerId)
				{
					return i;
				}
			}
			return -1;
		}

		public static int SeatOf(int pPlayerId) { return FindPlayerIndex(pPlayerId); }

		public static int SeatIndexOf(int pPlayerId) { return FindPlayerIndex(pPlayerId); }

		public void UpdateIdle() { UpdateTimer(); }

		/// <summary>
		/// Seats 2 and 3 (bottom, right) get BaseLayer and seats 0 and 1 DefaultLayer. StartX and
		/// StartY are set along with X and Y.
		/// </summary>
		public virtual void ApplyLayout()
		{
			for (int i = 0; i < SlotCount; i++)
			{
				Actor player = (Actor)Slots2.GetAt(i);
				if (player.Team != -1)
				{
					player.VerticalOffset = 0;
					player.SetAction(0);
					player.SetAnimFrame(player.State);
					player.StartX = player.X = SeatPositions[SlotOrder[i]].X;
					player.StartY = player.Y = SeatPositions[SlotOrder[i]].Y;
					if (SlotOrder[i] == 2 || SlotOrder[i] == 3)
					{
						player.Layer = player.SavedFacing = Walker.BaseLayer;
					}
					else
					{
						player.Layer = player.SavedFacing = Walker.DefaultLayer;
					}
				}
			}
		}

		/// <summary>
		/// Shown only when no bonus and no spins are pending.
		/// </summary>
		public void ShowFirstRunTip()
		{
			if (ReelGame.pendingBonus == 0 && ReelGame.pendingSpins == 0)
			{
				GameScreen.ShowDialog(StringTable.FirstRunTip, new FirstRunTipAction(Instance));
			}
		}

		public static int[] SlotOrder = new int[4];
		public static ObjectList Actions = new ObjectList();
		/// <summary>
		/// Must not exceed the four entries in SeatPositions, because SlotOrder values index it.
		/// </summary>
		public static int SlotCount = 4;
		public static ObjectList Positions = new ObjectList();
		public static ObjectList AltPositions = new ObjectList();

		/// <summary>
		/// Refreshes and resets the roster, then leaves play with no highlighted team and
		/// RetryCount back to zero.
		/// </summary>
		private class PromptCallback : IResettable
		{
			public void Execute()
			{
				LobbyScreen.Instance.Refresh();
				LobbyScreen.Instance.ResetPlayers();
				LobbyScreen.IsPlaying = false;
				LobbyScreen.Instance.HighlightedId = -1;
				LobbyScreen.RetryCount = 0;
			}

			public PromptCallback()
			{
			}
		}

		/// <summary>
		/// Clears the timers, sends the level identity and then the level command, closes overlays
		/// and ends with InputMode 0.
		/// </summary>
		private class RetryAction : IResettable
		{
			private LobbyScreen _screen;

			public RetryAction(LobbyScreen a)
			{
				_screen = a;
			}

			public void Execute()
			{
				GameScreen.InputMode = 0;
				_screen.ResetTimers();
				PacketSender2.GetInstance().SendIdentityOnly(LobbyScreen.LevelMajor, LobbyScreen.LevelMinor);
				PacketSender2.GetInstance().SendCommand(LobbyScreen.LevelMajor);
				_screen.RefreshSlots();
				GameScreen.CloseOverlays();
				GameScreen.InputMode = 0;
			}
		}

		/// <summary>
		/// Negative amounts and text that is not an integer send nothing.
		/// </summary>
		private class AmountInputHandler : IMessageSink
		{
			public AmountInputHandler()
			{
			}

			public void Invoke(string pText)
			{
				try
				{
					int num = int.Parse(pText);
					if (num < 0)
					{
						return;
					}
					GameScreen.CloseOverlays();
					PacketSender4.GetInstance().SendSbytePairInt(LobbyScreen.LevelMajor, LobbyScreen.LevelMinor, num);
				}
				catch (Exception)
				{
				}
			}
		}

		private class ColorChoice : IResettable
		{
			private int val;

			public ColorChoice(int a)
			{
				val = a;
			}

			public void Execute()
			{
				PacketSender2.GetInstance().SendIdRequest(val);
			}
		}

		private class TextInputHandler : IMessageSink
		{
			public void Invoke(string pText)
			{
				PacketSender4.GetInstance().SendSbytePairString(LobbyScreen.LevelMajor, LobbyScreen.LevelMinor, pText);
				GameScreen.OpenDialog(StringTable.SentText);
			}

			public TextInputHandler()
			{
			}
		}

		/// <summary>
		/// Kicks by team id within the current level pair.
		/// </summary>
		private class KickChoice : IResettable
		{
			private int val;

			public KickChoice(int a)
			{
				val = a;
			}

			public void Execute()
			{
				PacketSender2.GetInstance().SendNamedInt(LobbyScreen.LevelMajor, LobbyScreen.LevelMinor, val);
			}
		}

		/// <summary>
		/// Keeps the Actor reference itself, so the profile reflects the actor as it is when
		/// Execute runs.
		/// </summary>
		private class ProfileChoice : IResettable
		{
			private Actor pProfile;

			public ProfileChoice(Actor a)
			{
				pProfile = a;
			}

			public void Execute()
			{
				MainScene.GetInstance().ShowProfile(pProfile);
			}
		}

		/// <summary>
		/// Resets timers, overlays and the HUD, sends a heartbeat and then opens the market menu.
		/// </summary>
		private class FirstRunTipAction : IResettable
		{
			private LobbyScreen _screen;

			public FirstRunTipAction(LobbyScreen a)
			{
				_screen = a;
			}

			public void Execute()
			{
				GameScreen.InputMode = 0;
				_screen.ResetTimers();
				_screen.RefreshSlots();
				GameScreen.CloseOverlays();
				GameScreen.InputMode = 0;
				GameScreen.HudPanel.Reset();
				PacketSender2.GetInstance().SendHeartbeat();
				GameScreen.InputMode = 0;
				MarketMenu.GetInstance().OnShow();
			}
		}
	}
}
