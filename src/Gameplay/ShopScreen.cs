/*
 * A shop-style overlay screen, kept as a single shared instance, drawn on top of a parent screen.
 * It shows a gold bar with six milestones, two grids of entries read from server packets, a small
 * message box with an action button, and a level counter. Touches in Tick invoke DrawCommands
 * whose numbers 0 to 3 are the same values OnPointer switches on, and those cases send requests
 * through PacketSender4. HandleServerPacket decodes state and passes it to ApplyServerState. That
 * method must run SetMessage, SetInventory, SetSellList and UpdateScroller in that order, because
 * each step reads positions the one before it sets.
 */
using UnityEngine;
using App.Core;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Network;

using System;

namespace Gameplay
{
	/// <summary>
	/// Draw and Update2 call into parentScreen, so Attach must set it before the screen runs. The
	/// static images are reassigned every time the constructor runs.
	/// </summary>
	public class ShopScreen: BaseScreen
	{
		public const sbyte ModeNone = -1;
		public const sbyte ModeIdle = 0;
		public const sbyte ModeBuy = 1;
		public const sbyte ModeSell = 2;
		public const sbyte TabItems = 0;
		public const sbyte TabWeapons = 1;
		public const sbyte TabArmor = 2;
		public const sbyte TabPotions = 3;
		public const sbyte TabMisc = 4;
		public const sbyte TabSpecial = 5;
		/// <summary>
		/// Created on the first GetInstance call and returned on every later call.
		/// </summary>
		private static ShopScreen instance;
		
		/// <summary>
		/// Set by Attach. Update2 and Draw forward to it each frame, and OnPointer case 1 shows it
		/// again.
		/// </summary>
		private BaseScreen parentScreen;
		/// <summary>
		/// Pixel layout set in InitializeLayout from the screen size and image sizes. The panel is
		/// the outer frame and the bar holds the gold track. The content area is the inner panel,
		/// and the list is the area that holds both grids and is clipped while the scroller exists.
		/// </summary>
		private int panelX;
		private int panelY;
		private int panelWidth;
		private int panelHeight;
		private int barX;
		private int barY;
		private int barWidth;
		private int barHeight;
		private int contentX;
		private int contentY;
		private int contentWidth;
		private int contentHeight;
		private int listX;
		private int listY;
		private int listWidth;
		private int listHeight;
		private int rowX;
		/// <summary>
		/// Y of the first grid's header line. rewardsY sits below the first grid's rows, so
		/// SetInventory moves it whenever that grid's row count changes.
		/// </summary>
		private int requirementsY;
		private int rewardsY;
		private int requirementItemsY;
		private int rewardItemsY;
		private int actionButtonX;
		private int actionButtonY;
		/// <summary>
		/// The right edge of the grids and the x of the message icon. It depends on the pixel width
		/// of messageId's text, so SetMessage recomputes it.
		/// </summary>
		private int messageIconX;
		/// <summary>
		/// Milestones 1 through selectedIndex are paused by SelectItem. Only the milestone at
		/// selectedIndex + 1 can start moving in UpdateMilestones.
		/// </summary>
		public int selectedIndex;
		/// <summary>
		/// currentGold is the target and displayedGold eases toward it in AnimateGold. maxGold is
		/// the value at which the bar is full and the message box hides.
		/// </summary>
		public int currentGold;
		public int displayedGold;
		public int maxGold;
		/// <summary>
		/// -1 hides the message box. 0 shows the localized free label, 1 shows the weapon icon with
		/// messageId, and 2 shows the potion icon with messageId.
		/// </summary>
		public int messageKind;
		public int messageId;
		public int playerLevel;
		/// <summary>
		/// Six MoveAgents along the gold bar. Index 0 is the left cap that shows the gold count,
		/// the last is the right cap, and indices 1 to 4 sit at 20 percent steps.
		/// </summary>
		private ObjectList milestones;
		/// <summary>
		/// Both grids reuse MoveAgent as a record. Speed carries an id, Label the caption, IsPaused
		/// the selection marker, and Level (sell grid only) the kind of entry.
		/// </summary>
		private ObjectList inventoryItems;
		private ObjectList shopItems;
		public static TextureImage barLeftImage;
		public static TextureImage coinImage;
		public static TextureImage barRightImage;
		public static TextureImage barMiddleImage;
		public static TextureImage scrollTrackLeftImage;
		public static TextureImage scrollTrackMidImage;
		public static TextureImage scrollTrackRightImage;
		public static TextureImage fillLeftImage;
		public static TextureImage fillMidImage;
		public static TextureImage fillRightImage;
		public static TextureImage rowLabelImage;
		public static TextureImage tabImage;
		public static TextureImage slotImage;
		public static TextureImage weaponIconImage;
		public static TextureImage armorIconImage;
		public static TextureImage potionIconImage;
		public static TextureImage miscIconImage;
		public static TextureImage closeButtonImage;
		public static TextureImage panelImage;
		public static TextureImage highlightImage;
		public static TextureImage shadowImage;
		public static TextureImage cursorImage;
		public static TextureImage cursorShadowImage;
		public static TextureImage selectMarkerImage;
		public static TileSheet animatedGoldIcon;
		/// <summary>
		/// Vertical scroller for the list area. It exists only when UpdateScroller finds more than
		/// one row in either grid; otherwise it is null and the grids draw without clip or offset.
		/// </summary>
		public GridScroller tooltip;
		/// <summary>
		/// The numbers 0 to 3 given to these commands are the same values OnPointer switches on: 0
		/// leave, 1 close back to the parent, 2 help, 3 inventory.
		/// </summary>
		private DrawCommand refreshButton;
		private DrawCommand helpButton;
		private DrawCommand leaveButton;
		private DrawCommand inventoryButton;
		/// <summary>
		/// Set when a touch lands on the action button and cleared when the drag ends. While it is
		/// set, DrawMessageBox draws the button one pixel down and right.
		/// </summary>
		private bool actionPressed;
		/// <summary>
		/// Tick after which AnimateGold starts easing. SetGoldTarget puts it 500 ticks after the
		/// moment it is called.
		/// </summary>
		private long animationTime;
		public const sbyte KindNone = 0;
		public const sbyte KindBuy = 1;
		public const sbyte KindSell = 2;
		public const sbyte KindInfo = 3;
		/// <summary>
		/// The first call runs the constructor, which loads every image and builds the layout
		/// before the instance is returned.
		/// </summary>
		public static ShopScreen GetInstance()
		{
			if(instance != null)
			{
				return instance;
			}
			return instance = new ShopScreen();
		}
		/// <summary>
		/// Recomputes the scroller before showing, so the list height matches the current grids.
		/// </summary>
		public void Attach(BaseScreen screen)
		{
			parentScreen = screen;
			UpdateScroller();
			base.Show();
		}
		/// <summary>
		/// columns is recomputed by SetInventory and SetSellList. requirementRows and rewardRows
		/// are the row counts of the two grids, and rowSpacing is the vertical gap between grid
		/// rows.
		/// </summary>
		private int columns = 4;
		private int requirementRows = 1;
		private int rewardRows = 1;
		private int rowSpacing = 7;
		/// <summary>
		/// Start as the GetString5 value. Draw replaces each with the upper-cased localized label
		/// whenever they differ, so a language change shows on the next frame.
		/// </summary>
		private string titleText = StringResources.GetString5();
		private string requirementsText = StringResources.GetString5();
		private string rewardsText = StringResources.GetString5();
		private string buttonText = StringResources.GetString5();
		/// <summary>
		/// Images load first, each path built from the default label plus a resource path.
		/// InitializeLayout must come last because it reads the tile sizes of these images.
		/// </summary>
		public ShopScreen()
		{
			selectMarkerImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.SelectMarkerPath());
			panelImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.PanelPath());
			barLeftImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.BarLeftPath());
			coinImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CoinPath());
			barRightImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.BarRightPath());
			barMiddleImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.BarMiddlePath());
			scrollTrackLeftImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.ScrollTrackLeftPath());
			scrollTrackMidImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.ScrollTrackMidPath());
			scrollTrackRightImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.ScrollTrackRightPath());
			fillLeftImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.FillLeftPath());
			fillMidImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.FillMidPath());
			fillRightImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.FillRightPath());
			rowLabelImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.RowLabelPath());
			highlightImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.HighlightPath());
			shadowImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.ShadowPath());
			cursorImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CursorPath());
			cursorShadowImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CursorShadowPath());
			tabImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.TabPath());
			slotImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.SlotPath());
			weaponIconImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.WeaponIconPath());
			armorIconImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.ArmorIconPath());
			potionIconImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.PotionIconPath());
			miscIconImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.MiscIconPath());
			closeButtonImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.CloseButtonPath());
			animatedGoldIcon = new TileSheet(TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.AnimatedGoldPath()), 79, 67);
			InitializeLayout();
		}
		/// <summary>
		/// The scroller's content height is the list height plus the distance from the last sell
		/// entry's bottom (plus 5) to the list bottom. Example: list bottom 300, last entry Y 280,
		/// slot height 40, spacing 7 gives 280+47+5−300 = 32, so the content is 32 pixels taller
		/// than the view. It needs shopItems to be non-null.
		/// </summary>
		private void UpdateScroller()
		{
			if((requirementRows > 1 || rewardRows > 1) && shopItems.GetCount() > 0)
			{
				tooltip = new GridScroller();
				int overflow = TrigMath.Abs(((MoveAgent)shopItems.GetAt(shopItems.GetCount() - 1)).Y + (slotImage.TileHeight() + rowSpacing) + 5 - (listY + listHeight));
				tooltip.SetupAndLog(listX, listY, 1, 1, listWidth, listHeight + overflow, listWidth, listHeight, 1);
				return;
			}
			tooltip = null;
		}
		/// <summary>
		/// Resets gold, message and level to defaults and recomputes every position. It fills both
		/// grids with four entries whose labels and ids come from TrigMath.RandomBelow. OnPointer
		/// case 1 calls it again, so closing resets the screen.
		/// </summary>
		public void InitializeLayout()
		{
			maxGold = 100;
			currentGold = displayedGold = 0;
			SetGoldTarget(0);
			SetMessage(0, 2320);
			playerLevel = 10;
			leaveButton = new DrawCommand(StringTable.OkLabel, 0, this);
			refreshButton = new DrawCommand(StringTable.CloseLabel, 1, this);
			helpButton = new DrawCommand(StringTable.OkLabel, 2, this);
			inventoryButton = new DrawCommand(StringTable.OkLabel, 3, this);
			panelX = 40;
			panelY = 10;
			// Margins are symmetric; for example, a screen 800 wide gives a panel 800 − 80 = 720
			// wide.
			panelWidth = GameScreen.ScreenWidth - panelX * 2;
			panelHeight = GameScreen.ScreenHeight - panelY * 2;
			int barMargin = 20;
			// barX begins after the left cap's width, so the left cap milestone, placed at barX
			// minus that width plus the inset, sits left of the track start.
			barX = panelX + barMargin + barLeftImage.TileWidth();
			barY = panelY + 60;
			barWidth = panelWidth - barMargin * 2 - barLeftImage.TileWidth() - barRightImage.TileWidth();
			barHeight = 38;
			milestones = new ObjectList();
			{
				// Middle milestones use X = index·20·barWidth/100 + barX. For barWidth 500, index
				// 2 sits at barX + 200. Multiplying before dividing keeps the integer result from
				// truncating early.
				int milestoneCount = 6;
				int index = 0;
				while(index < milestoneCount)
				{
					MoveAgent milestone = new MoveAgent();
					int inset = 5;
					milestone.Y = barY;
					milestone.IsPaused = false;
					if(index == 0)
					{
						milestone.FrontImage = barLeftImage;
						milestone.X = barX - barLeftImage.TileWidth() + inset;
						milestone.Y += 5;
						milestone.StartDistance = GuiPainter.AlignCenterY;
					}
					else
					{
						if(index == milestoneCount - 1)
						{
							milestone.FrontImage = barRightImage;
							milestone.BackImage = highlightImage;
							milestone.ShadowImage = shadowImage;
							milestone.X = barX + barWidth - inset;
							milestone.StartDistance = GuiPainter.AlignCenterY;
						}
						else
						{
							milestone.FrontImage = barMiddleImage;
							milestone.BackImage = cursorShadowImage;
							milestone.ShadowImage = cursorImage;
							milestone.X = index * 20 * barWidth / 100 + barX;
							milestone.StartDistance = GuiPainter.AlignCenterY | GuiPainter.AlignCenterX;
						}
					}
					milestones.Add(milestone);
					++index;
				}
			}
			int contentMargin = 15;
			contentX = panelX + contentMargin;
			contentWidth = panelWidth - contentMargin * 2;
			// The content panel starts 8 pixels below the bar.
			contentY = barY + barHeight + 8;
			contentHeight = panelY + panelHeight - contentY - contentMargin;
			int listPadding = 5;
			int sideWidth = 55;
			// The grids start sideWidth pixels right of the content edge. Draw uses that left
			// strip for the connection overlay at contentX + 30.
			listX = contentX + sideWidth + listPadding;
			listY = contentY + listPadding;
			listWidth = contentWidth - sideWidth - listPadding * 2;
			listHeight = contentHeight - listPadding * 2;
			int buttonMargin = 5;
			// The leave button sits at the bottom-right of the list. It becomes ItemDown, whose
			// visibility ReadInventoryItems and ApplyServerState toggle, and Draw rebuilds it at
			// the same spot.
			leaveButton.OffsetX = listX + listWidth - ListMenu.reserveA / 2 - buttonMargin;
			leaveButton.OffsetY = listY + listHeight - Controller.Stage - buttonMargin;
			ItemDown = leaveButton;
			rowX = listX + rowSpacing;
			requirementsY = listY + rowSpacing;
			requirementItemsY = requirementsY + tabImage.TileHeight() + rowSpacing;
			actionButtonX = listX + listWidth - closeButtonImage.TileWidth() - 10;
			actionButtonY = requirementsY + 5;
			// Recomputed here because the earlier SetMessage call ran before actionButtonX had its
			// value.
			messageIconX = actionButtonX - 5 - weaponIconImage.TileWidth() - Fonts.SmallFont.MeasureWidth(messageId.ToString());
			ObjectList requirements = new ObjectList();
			int requirementIndex = 0;
			// Each entry gets a random label, a random id below 40 in Speed, and a random IsPaused
			// marker.
			for( ; requirementIndex < 4; ++requirementIndex)
			{
				MoveAgent requirement = new MoveAgent();
				requirement.Label = TrigMath.RandomBelow(100).ToString();
				requirement.Speed = (short) TrigMath.RandomBelow(40);
				requirement.IsPaused = TrigMath.RandomBelow(4) % 2 == 0;
				requirements.Add(requirement);
			}
			ObjectList rewards = new ObjectList();
			for(int rewardIndex = 0; rewardIndex < 4; ++rewardIndex)
			{
				MoveAgent reward = new MoveAgent();
				reward.Label = TrigMath.RandomBelow(100).ToString();
				reward.Speed = (short) TrigMath.RandomBelow(40);
				rewards.Add(reward);
			}
			// SetInventory moves rewardsY and rewardItemsY below the first grid. SetSellList reads
			// rewardItemsY, so it must run after.
			SetInventory(requirements);
			rewardsY = requirementItemsY + (slotImage.TileHeight() + rowSpacing) * requirementRows;
			rewardItemsY = rewardsY + tabImage.TileHeight() + rowSpacing;
			SetSellList(rewards);
			UpdateScroller();
		}
		/// <summary>
		/// The value argument is not used. Case 1 shows the parent and then resets this screen's
		/// state and layout.
		/// </summary>
		public override void OnPointer(int action, int value)
		{
			switch(action)
			{
				case 0:
					LeaveShop();
					break;
				case 1:
					parentScreen.Show();
					InitializeLayout();
					break;
				case 2:
					Logger.LogDebug(StringResources.HelpLog());
					ShowHelp();
					break;
				case 3:
					OpenInventory();
					break;
			}
		}
		/// <summary>
		/// Updates the parent first so the screen underneath keeps running, then milestone state,
		/// gold easing and scroller motion.
		/// </summary>
		public override void Update2()
		{
			parentScreen.Update2();
			UpdateMilestones();
			AnimateGold();
			if(tooltip != null)
			{
				tooltip.AnimateAlt();
			}
		}
		/// <summary>
		/// Only the milestone right after selectedIndex is changed. It moves once displayedGold
		/// reaches index·20. With selectedIndex 1, milestone 2 starts moving when displayedGold
		/// reaches 40. A paused milestone is never changed.
		/// </summary>
		private void UpdateMilestones()
		{
			for(int index = 0; index < milestones.GetCount(); ++index)
			{
				MoveAgent milestone = (MoveAgent) milestones.GetAt(index);
				if(milestone != null && !milestone.IsPaused && index == selectedIndex + 1)
				{
					if(displayedGold >= index * 20)
					{
						milestone.IsMoving = true;
					}
					else
					{
						milestone.IsMoving = false;
					}
				}
			}
		}
		/// <summary>
		/// The drag flag marks a released touch and the touch flag marks a press. Each is cleared
		/// once read, so one event is handled once.
		/// </summary>
		public override void Tick()
		{
			base.Tick();
			if(tooltip != null)
			{
				tooltip.UpdateAlt();
			}
			int padding = 3;
			if(GameScreen.IsDragging)
			{
				actionPressed = false;
				GameScreen.IsDragging = false;
				// A release outside the panel's horizontal span, at any height, invokes the close
				// command.
				if(!GameScreen.PointInRectInt(panelX, 0, panelWidth, GameScreen.ScreenHeight))
				{
					refreshButton.Invoke();
				}
				else
				{
					// The action button is live under the same condition DrawMessageBox uses to
					// draw it. The 3-pixel padding widens the hit box on every side.
					if(messageKind != -1 && currentGold < maxGold && GameScreen.PointInRectInt(actionButtonX - padding, actionButtonY - padding, closeButtonImage.TileWidth() + 2 * padding, closeButtonImage.TileHeight() + 2 * padding))
					{
						helpButton.Invoke();
					}
					// The left cap at index 0 is skipped. Only moving, unpaused milestones
					// respond, and a hit on any of them invokes the inventory command.
					for(int index = 0; index < milestones.GetCount(); ++index)
					{
						if(index > 0)
						{
							MoveAgent milestone = (MoveAgent) milestones.GetAt(index);
							if(milestone != null && milestone.IsMoving && !milestone.IsPaused)
							{
								// The right cap is drawn with its left edge at X, but middle
								// milestones are centered on X, so their hit box starts half a
								// width to the left.
								if(index == milestones.GetCount() - 1)
								{
									if(GameScreen.PointInRectInt(milestone.X, milestone.Y - milestone.FrontImage.TileHeight() / 2, milestone.FrontImage.TileWidth(), milestone.FrontImage.TileHeight()))
									{
										inventoryButton.Invoke();
									}
								}
								else
								{
									if(GameScreen.PointInRectInt(milestone.X - milestone.FrontImage.TileWidth() / 2, milestone.Y - milestone.FrontImage.TileHeight() / 2, milestone.FrontImage.TileWidth(), milestone.FrontImage.TileHeight()))
									{
										inventoryButton.Invoke();
									}
								}
							}
						}
					}
				}
			}
			if(GameScreen.IsTouchActive)
			{
				GameScreen.IsTouchActive = false;
				if(GameScreen.PointInRectInt(actionButtonX - padding, actionButtonY - padding, closeButtonImage.TileWidth() + 2 * padding, closeButtonImage.TileHeight() + 2 * padding))
				{
					actionPressed = true;
				}
			}
		}
		/// <summary>
		/// The labels are refreshed first. Drawing then goes in order: parent content, panel frame,
		/// title, gold bar, content panel, list inset and connection overlay. The grids and message
		/// box come next, inside the scroller clip when it exists, and the base draw comes last.
		/// </summary>
		public override void Draw(GuiPainter g)
		{
			if(titleText != StringTable.ShopTitle.ToUpper())
			{
				titleText = StringTable.ShopTitle.ToUpper();
			}
			if(requirementsText != StringTable.RequirementsLabel.ToUpper())
			{
				requirementsText = StringTable.RequirementsLabel.ToUpper();
			}
			if(rewardsText != StringTable.RewardsLabel.ToUpper())
			{
				rewardsText = StringTable.RewardsLabel.ToUpper();
			}
			if(buttonText != StringTable.OkLabel.ToUpper())
			{
				buttonText = StringTable.OkLabel.ToUpper();
				// The caption is fixed when a DrawCommand is built, so a new label needs a new
				// command. This value carries the old command's visibility over to it.
				bool disabled = ItemDown != null && ItemDown.IsVisible;
				leaveButton = new DrawCommand(buttonText, 0, this);
				leaveButton.IsVisible = disabled;
				int buttonMargin = 5;
				leaveButton.OffsetX = listX + listWidth - ListMenu.reserveA / 2 - buttonMargin;
				leaveButton.OffsetY = listY + listHeight - Controller.Stage - buttonMargin;
				ItemDown = leaveButton;
			}
			parentScreen.DrawContent(g);
			GameScreen.BeginCameraTransform(g);
			GameScreen.Backdrop.Prepare(g);
			GameScreen.Backdrop.DrawFrame(g, panelX, panelY, panelWidth, panelHeight, -1, false);
			Fonts.TitleFont.DrawText(g, titleText, (float)(GameScreen.ScreenWidth / 2), (float)(panelY + 20), 2);
			DrawGoldBar(g, barX, barY, barWidth, scrollTrackLeftImage.TileHeight());
			GameScreen.Backdrop.DrawPanel(g, contentX, contentY, contentWidth, contentHeight);
			GameScreen.Backdrop.DrawInset(g, listX, listY, listWidth, listHeight);
			GameBootstrap.Connection.Layer = Walker.DefaultLayer;
			GameBootstrap.Connection.DrawOverlay(g, contentX + 30, contentY + 60, false);
			// The clip is set to the list area and drawing is shifted up by the scroll amount, so
			// grid entries below the list scroll into view.
			if(tooltip != null)
			{
				g.SetClip(listX, listY, listWidth, listHeight);
				g.Translate(0, -tooltip.AltHorizontalScroll);
			}
			int lineInset = 18;
			g.SetColor(13822198);
			g.DrawOutline((float)rowX, (float)requirementsY, (float)(listWidth - lineInset), 1f);
			g.DrawOutline((float)rowX, (float)rewardsY, (float)(listWidth - lineInset), 1f);
			int textOffsetX = 3;
			int textOffsetY = 2;
			g.DrawImageTopLeft(tabImage, rowX, requirementsY);
			g.DrawImageTopLeft(tabImage, rowX + 4, requirementsY);
			Fonts.LabelFont.DrawText(g, requirementsText, (float)(rowX + textOffsetX), (float)(requirementsY + textOffsetY), 0);
			g.DrawImageTopLeft(tabImage, rowX, rewardsY);
			g.DrawImageTopLeft(tabImage, rowX + 14, rewardsY);
			Fonts.LabelFont.DrawText(g, rewardsText, (float)(rowX + textOffsetX), (float)(rewardsY + textOffsetY), 0);
			DrawInventoryItems(g);
			DrawShopItems(g);
			DrawMessageBox(g);
			GameScreen.BeginCameraTransform(g);
			base.Draw(g);
		}
		/// <summary>
		/// The action button, its icon and its text are shown only while messageKind is not -1 and
		/// gold is below maxGold. A kind outside 0 to 2 draws the button with the GetString5 text
		/// and no icon. The coin with playerLevel is always drawn, just above the second grid's
		/// header line.
		/// </summary>
		public void DrawMessageBox(GuiPainter g)
		{
			if(messageKind != -1 && currentGold < maxGold)
			{
				int buttonX = actionButtonX;
				int buttonY = actionButtonY;
				if(actionPressed)
				{
					++buttonX;
					++buttonY;
				}
				g.DrawImageTopLeft(closeButtonImage, buttonX, buttonY);
				TextureImage icon = null;
				string text = StringResources.GetString5();
				if(messageKind == 1)
				{
					icon = weaponIconImage;
					text = messageId.ToString();
				}
				else
				{
					if(messageKind == 2)
					{
						icon = potionIconImage;
						text = messageId.ToString();
					}
					else
					{
						if(messageKind == 0)
						{
							text = StringTable.ToTitleCaseText(StringTable.FreeLabel);
						}
					}
				}
				if(icon != null)
				{
					// The icon sits at messageIconX, which SetMessage placed one icon width plus
					// the text width plus 5 pixels left of the button.
					g.DrawImageTopLeft(icon, messageIconX, actionButtonY);
				}
				Fonts.SmallFont.DrawText(g, text, (float)(actionButtonX - 5), (float)(actionButtonY + 3), 1);
			}
			int levelY = rewardsY - coinImage.TileHeight() - 3;
			int levelX = actionButtonX + closeButtonImage.TileWidth() - coinImage.TileWidth();
			g.DrawImageTopLeft(coinImage, levelX, levelY);
			Fonts.NumberFont.DrawText(g, playerLevel.ToString(), (float)(levelX - 1), (float)(levelY - 4), 1);
		}
		/// <summary>
		/// The drawing path depends on Level. Level 4 and 5 draw the ItemCatalog element with id
		/// Speed through two Draw overloads. Levels 0 to 3 draw a fixed icon, and any other level
		/// shows only the slot and label. Each caption is drawn 9 pixels below the slot center.
		/// </summary>
		public void DrawShopItems(GuiPainter g)
		{
			for(int index = 0; index < shopItems.GetCount(); ++index)
			{
				MoveAgent item = (MoveAgent) shopItems.GetAt(index);
				if(item != null)
				{
					g.DrawImageTopLeft(slotImage, item.X, item.Y);
					int centerX = item.X + slotImage.TileWidth() / 2;
					int centerY = item.Y + slotImage.TileHeight() / 2;
					if(item.Level == 4)
					{
						ItemCatalog.GetElement(item.Speed).Draw(g, centerX, centerY, 0, 3);
					}
					else
					{
						if(item.Level == 5)
						{
							ItemCatalog.GetElement(item.Speed).Draw(g, centerX, centerY, 3);
						}
						else
						{
							TextureImage icon = null;
							if(item.Level == 0)
							{
								icon = weaponIconImage;
							}
							else
							{
								if(item.Level == 1)
								{
									icon = armorIconImage;
								}
								else
								{
									if(item.Level == 2)
									{
										icon = potionIconImage;
									}
									else
									{
										if(item.Level == 3)
										{
											icon = miscIconImage;
										}
									}
								}
							}
							if(icon != null)
							{
								g.DrawImageAt(icon, (float)centerX, (float)centerY, 3);
							}
						}
					}
					Fonts.ItemFont.DrawText(g, item.Label, (float)(item.X + slotImage.TileWidth() / 2), (float)(item.Y + slotImage.TileHeight() / 2 + 9), 2);
				}
			}
		}
		/// <summary>
		/// Speed picks the icon source. Below 50 it is the effect with that id. From 50 to 99 it is
		/// the icon of the unit type's PrimaryTarget; for example, Speed 75 looks up unit type 75.
		/// At 100 and above it is the item definition's ImageId. Paused entries get the select
		/// marker, offset one pixel up and left.
		/// </summary>
		public void DrawInventoryItems(GuiPainter g)
		{
			for(int index = 0; index < inventoryItems.GetCount(); ++index)
			{
				MoveAgent item = (MoveAgent) inventoryItems.GetAt(index);
				if(item != null)
				{
					g.DrawImageTopLeft(slotImage, item.X, item.Y);
					int centerX = item.X + slotImage.TileWidth() / 2;
					int centerY = item.Y + slotImage.TileHeight() / 2;
					if(item.Speed < 50)
					{
						Events.GetEffect((int)item.Speed).Draw(g, 7, centerX, centerY, 3);
					}
					else
					{
						if(item.Speed < 100)
						{
							UnitTypeData unitType = Events.GetUnitType((int)item.Speed);
							ItemCatalog.DrawIcon(g, (int)unitType.PrimaryTarget, centerX, centerY, 3);
						}
						else
						{
							Item itemDef = TownScreen.FindItemDef((int)item.Speed);
							Events.DrawIcon(g, (int)itemDef.ImageId, centerX, centerY, 3);
						}
					}
					Fonts.ItemFont.DrawText(g, item.Label, (float)(item.X + slotImage.TileWidth() / 2), (float)(item.Y + slotImage.TileHeight() / 2 + 9), 2);
					if(item.IsPaused)
					{
						g.DrawImageTopLeft(selectMarkerImage, item.X - 1, item.Y - 1);
					}
				}
			}
		}
		/// <summary>
		/// The track has a left cap, ceil(middleWidth / tile width) middle tiles, and a right cap.
		/// For barWidth 500, caps 20 each and tile 64, middleWidth is 460, giving 7 remainder 12,
		/// so 8 tiles. The fill repeats that layout, clipped to a width proportional to
		/// displayedGold.
		/// </summary>
		public void DrawGoldBar(GuiPainter g, int x, int y, int fillLimit, int height)
		{
			int fillWidth = 0;
			int middleWidth = barWidth - scrollTrackLeftImage.TileWidth() - scrollTrackRightImage.TileWidth();
			int pieces = middleWidth / scrollTrackMidImage.TileWidth();
			if(middleWidth % scrollTrackMidImage.TileWidth() != 0)
			{
				++pieces;
			}
			g.DrawImageAt(scrollTrackLeftImage, (float)x, (float)y, 0);
			for(int piece = 0; piece < pieces; ++piece)
			{
				if(piece < pieces - 1)
				{
					g.DrawImageAt(scrollTrackMidImage, (float)(x + scrollTrackLeftImage.TileWidth() + piece * scrollTrackMidImage.TileWidth()), (float)y, 0);
				}
				else
				{
					g.DrawImageAt(scrollTrackMidImage, (float)(x + barWidth - scrollTrackRightImage.TileWidth() - scrollTrackLeftImage.TileWidth()), (float)y, 0);
				}
			}
			g.DrawImageAt(scrollTrackRightImage, (float)(x + barWidth - scrollTrackRightImage.TileWidth()), (float)y, 0);
			if(displayedGold > 0)
			{
				if(maxGold > 0)
				{
					// For example, displayedGold 40, fillLimit 500 and maxGold 100 give a fill 200
					// wide. Results are then clamped to between 1 and fillLimit, so any positive
					// gold shows at least one pixel.
					fillWidth = displayedGold * fillLimit / maxGold;
				}
				if(fillWidth <= 0)
				{
					fillWidth = 1;
				}
				else
				{
					if(fillWidth > fillLimit)
					{
						fillWidth = fillLimit;
					}
				}
				g.SetClip(barX, 0, fillWidth, GameScreen.ScreenHeight);
				g.DrawImageAt(fillLeftImage, (float)x, (float)y, 0);
				for(int piece = 0; piece < pieces; ++piece)
				{
					if(piece < pieces - 1)
					{
						g.DrawImageAt(fillMidImage, (float)(x + fillLeftImage.TileWidth() + piece * fillMidImage.TileWidth()), (float)y, 0);
					}
					else
					{
						g.DrawImageAt(fillMidImage, (float)(x + barWidth - fillRightImage.TileWidth() - fillLeftImage.TileWidth()), (float)y, 0);
					}
				}
				g.DrawImageAt(fillRightImage, (float)(x + barWidth - fillRightImage.TileWidth()), (float)y, 0);
				GameScreen.BeginCameraTransform(g);
			}
			// The layers depend on state. Paused milestones draw the back image and the shadow
			// image. Unpaused milestones that are not moving draw the back image. The moving last
			// milestone also shows the animated gold icon, advancing one frame every 4 frames.
			// Index 0 shows the coin and gold count, and the others show their threshold index·20.
			for(int index = 0; index < milestones.GetCount(); ++index)
			{
				MoveAgent milestone = (MoveAgent) milestones.GetAt(index);
				if(milestone != null)
				{
					if(!milestone.IsPaused && milestone.IsMoving && index == milestones.GetCount() - 1)
					{
						animatedGoldIcon.DrawTileScaled(GameScreen.FrameCounter / 4 % animatedGoldIcon.TileCount, (float)(milestone.X + milestone.FrontImage.TileWidth() / 2 - animatedGoldIcon.TileWidth / 2), (float)milestone.Y, 0, milestone.StartDistance, g);
					}
					g.DrawImageAtRotated(milestone.FrontImage, (float)milestone.X, (float)milestone.Y, 0, milestone.StartDistance);
					if(!milestone.IsMoving && !milestone.IsPaused)
					{
						g.DrawImageAtRotated(milestone.BackImage, (float)milestone.X, (float)milestone.Y, 0, milestone.StartDistance);
					}
					if(milestone.IsPaused)
					{
						g.DrawImageAtRotated(milestone.BackImage, (float)milestone.X, (float)milestone.Y, 0, milestone.StartDistance);
						g.DrawImageAtRotated(milestone.ShadowImage, (float)milestone.X, (float)milestone.Y, 0, milestone.StartDistance);
					}
					if(index == 0)
					{
						g.DrawImageAtRotated(coinImage, (float)(milestone.X + milestone.FrontImage.TileWidth() / 2 - coinImage.TileWidth() / 2), (float)(milestone.Y + 8), 0, milestone.StartDistance);
						Fonts.TitleFont.DrawText(g, displayedGold.ToString(), (float)(milestone.X + milestone.FrontImage.TileWidth() / 2), (float)(milestone.Y - 10), 2);
					}
					else
					{
						if(index == milestones.GetCount() - 1)
						{
							int labelX = milestone.X + milestone.FrontImage.TileWidth() / 2;
							int labelOffset = 24;
							g.DrawImageAtRotated(rowLabelImage, (float)labelX, (float)(milestone.Y + rowLabelImage.TileHeight() + labelOffset), 0, 33);
							Fonts.TickFont.DrawText(g, (index * 20).ToString(), (float)(labelX - 4), (float)(milestone.Y + labelOffset - 1), 2);
						}
						else
						{
							int labelX = milestone.X;
							int labelOffset = 24;
							g.DrawImageAtRotated(rowLabelImage, (float)labelX, (float)(milestone.Y + rowLabelImage.TileHeight() + labelOffset), 0, 33);
							Fonts.TickFont.DrawText(g, (index * 20).ToString(), (float)(labelX - 4), (float)(milestone.Y + labelOffset - 1), 2);
						}
					}
				}
			}
		}
		/// <summary>
		/// Once animationTime has passed, each call halves the gap to the target and snaps when the
		/// gap is under 2. From 0 toward 100: 50, 75, 87, 93, 96, 98, 99, then 100.
		/// </summary>
		private void AnimateGold()
		{
			if(GameScreen.GetTicks() - animationTime > 0L)
			{
				displayedGold = (currentGold + displayedGold) / 2;
				if(TrigMath.Abs(displayedGold - currentGold) < 2)
				{
					displayedGold = currentGold;
				}
			}
		}
		/// <summary>
		/// Negative targets become 0. There is no upper clamp here; DrawGoldBar limits the fill
		/// width instead.
		/// </summary>
		public void SetGoldTarget(int value)
		{
			if(value < 0)
			{
				value = 0;
			}
			animationTime = GameScreen.GetTicks() + 500L;
			currentGold = value;
		}
		/// <summary>
		/// The icon position depends on the rendered width of the id text, so it is recomputed on
		/// every change.
		/// </summary>
		public void SetMessage(int kind, int id)
		{
			messageKind = kind;
			messageId = id;
			messageIconX = actionButtonX - 5 - weaponIconImage.TileWidth() - Fonts.SmallFont.MeasureWidth(messageId.ToString());
		}
		/// <summary>
		/// Sends request value 2 and opens the wait box. The help dialog's command sends 1,
		/// OpenInventory sends 3, and the reward handler sends 0.
		/// </summary>
		public void LeaveShop()
		{
			PacketSender4.GetInstance().SendIntTg(2);
			GameScreen.OpenWaitBox();
		}
		public void ShowHelp()
		{
			GameScreen.OpenDialogWith(StringTable.HelpText, new HelpCommand());
		}
		public void OpenInventory()
		{
			Logger.LogInfo(StringResources.InventoryLog());
			PacketSender4.GetInstance().SendIntTg(3);
			GameScreen.OpenWaitBox();
		}
		/// <summary>
		/// A null list is ignored and the old grid stays. Columns are the span from rowX to
		/// messageIconX divided by slot width plus 5. Example: a 408-pixel span with 40-pixel slots
		/// gives 9 columns, so 20 entries take 3 rows. The span must hold at least one slot,
		/// because columns is then used as a divisor.
		/// </summary>
		public void SetInventory(ObjectList items)
		{
			if(items != null)
			{
				inventoryItems = new ObjectList();
				inventoryItems = items;
				columns = TrigMath.Abs(rowX - messageIconX) / (slotImage.TileWidth() + 5);
				requirementRows = inventoryItems.GetCount() / columns;
				if(inventoryItems.GetCount() % columns > 0)
				{
					++requirementRows;
				}
				for(int index = 0; index < inventoryItems.GetCount(); ++index)
				{
					MoveAgent item = (MoveAgent) inventoryItems.GetAt(index);
					// Entries are laid out row-major. The entry at index i goes to column i %
					// columns and row i / columns.
					item.X = rowX + index % columns * (slotImage.TileWidth() + 5);
					item.Y = requirementItemsY + index / columns * (slotImage.TileHeight() + rowSpacing);
				}
				rewardsY = requirementItemsY + (slotImage.TileHeight() + rowSpacing) * requirementRows;
				rewardItemsY = rewardsY + tabImage.TileHeight() + rowSpacing;
			}
		}
		/// <summary>
		/// Lays out entries from rewardItemsY, so SetInventory must run first. UpdateScroller must
		/// run after, because it reads the last entry's Y.
		/// </summary>
		public void SetSellList(ObjectList items)
		{
			if(items != null)
			{
				shopItems = new ObjectList();
				shopItems = items;
				columns = TrigMath.Abs(rowX - messageIconX) / (slotImage.TileWidth() + 5);
				rewardRows = shopItems.GetCount() / columns;
				if(shopItems.GetCount() % columns > 0)
				{
					++rewardRows;
				}
				for(int index = 0; index < shopItems.GetCount(); ++index)
				{
					MoveAgent item = (MoveAgent) shopItems.GetAt(index);
					item.X = rowX + index % columns * (slotImage.TileWidth() + 5);
					item.Y = rewardItemsY + index / columns * (slotImage.TileHeight() + rowSpacing);
				}
			}
		}
		/// <summary>
		/// Milestones 1 through index are paused and the rest unpaused; index 0 is never changed.
		/// For index 2, milestones 1 and 2 pause and 3 to 5 do not. A negative index pauses none.
		/// </summary>
		public void SelectItem(int index)
		{
			selectedIndex = index;
			Logger.LogDebug(StringResources.SelectedIndexLog() + selectedIndex);
			for(int milestoneIndex = 1; milestoneIndex < milestones.GetCount(); ++milestoneIndex)
			{
				MoveAgent milestone = (MoveAgent) milestones.GetAt(milestoneIndex);
				if(milestone != null)
				{
					if(milestoneIndex <= selectedIndex)
					{
						milestone.IsPaused = true;
					}
					else
					{
						milestone.IsPaused = false;
					}
					Logger.LogDebug(milestoneIndex + StringResources.MilestoneLog() + selectedIndex + StringResources.PausedLog() + milestone.IsPaused.ToString());
				}
			}
		}
		/// <summary>
		/// Reads an sbyte count, then a short id and an int required amount for each entry. A shop
		/// or stock definition whose Value covers the amount marks the entry and labels it with the
		/// amount; otherwise the label is Value, separator, amount. When both definitions exist,
		/// the stock result wins. With no definition, the label becomes the missing prefix plus the
		/// amount.
		/// </summary>
		public ObjectList ReadInventoryItems(Packet packet)
		{
			ObjectList items = new ObjectList();
			bool allAvailable = true;
			sbyte count = packet.GetPayload().ReadSByte();
			Logger.LogDebug(StringResources.RequirementCountLog() + count + StringResources.GetString225() + packet.GetPayload().Available());
			for(int index = 0; index < count; ++index)
			{
				MoveAgent item = new MoveAgent();
				item.Speed = packet.GetPayload().ReadShort();
				Logger.LogDebug(index + StringResources.RequirementIdLog() + item.Speed + StringResources.GetString225() + packet.GetPayload().Available());
				int required = packet.GetPayload().ReadInt();
				Logger.LogDebug(index + StringResources.RequirementAmountLog() + required + StringResources.GetString225() + packet.GetPayload().Available());
				item.IsPaused = false;
				item.Label = StringResources.GetString5();
				Template shopDef = TownScreen.FindShopById((int)item.Speed);
				if(shopDef != null)
				{
					if(shopDef.Value >= required)
					{
						item.IsPaused = true;
						item.Label = required.ToString();
					}
					else
					{
						item.Label = shopDef.Value + StringResources.CountSeparator() + required;
						allAvailable = false;
					}
				}
				Template stockDef = TownScreen.FindStockById((int)item.Speed);
				if(stockDef != null)
				{
					if(stockDef.Value >= required)
					{
						item.IsPaused = true;
						item.Label = required.ToString();
					}
					else
					{
						item.Label = stockDef.Value + StringResources.CountSeparator() + required;
						allAvailable = false;
					}
				}
				if(item.Label.Equals(StringResources.GetString5()))
				{
					item.Label = StringResources.MissingPrefix() + required;
					allAvailable = false;
				}
				// allAvailable never returns to true once an entry falls short, so the visibility
				// left after the last entry reflects every entry. A count of 0 leaves ItemDown
				// unchanged.
				if(allAvailable)
				{
					ItemDown.IsVisible = false;
				}
				else
				{
					ItemDown.IsVisible = true;
				}
				items.Add(item);
			}
			return items;
		}
		/// <summary>
		/// Reads an sbyte count, then an sbyte Level for each entry. Levels 4 and 5 carry a short
		/// id in Speed before an int amount; every other level carries only the amount. The reads
		/// must stay in this order to match the packet.
		/// </summary>
		public ObjectList ReadSellItems(Packet packet)
		{
			ObjectList items = new ObjectList();
			int count = packet.GetPayload().ReadSByte();
			Logger.LogDebug(StringResources.RewardCountLog() + count + StringResources.GetString225() + packet.GetPayload().Available());
			for(int index = 0; index < count; ++index)
			{
				MoveAgent item = new MoveAgent();
				item.Level = packet.GetPayload().ReadSByte();
				Logger.LogDebug(index + StringResources.RewardTypeLog() + item.Level + StringResources.GetString225() + packet.GetPayload().Available());
				if(item.Level == 4 || item.Level == 5)
				{
					item.Speed = packet.GetPayload().ReadShort();
					Logger.LogDebug(index + StringResources.RewardIdLog() + item.Level + StringResources.RewardIdSuffix() + packet.GetPayload().Available());
					int amount = packet.GetPayload().ReadInt();
					Logger.LogDebug(index + StringResources.RewardAmountLog() + amount + StringResources.GetString225() + packet.GetPayload().Available());
					if(item.Level == 4)
					{
						item.Label = amount + StringResources.GetString78() + StringTable.DaysSuffix;
					}
					else
					{
						if(item.Level == 5)
						{
							item.Label = amount.ToString();
						}
					}
				}
				else
				{
					int amount = packet.GetPayload().ReadInt();
					Logger.LogDebug(index + StringResources.RewardAmountLog() + amount + StringResources.GetString225() + packet.GetPayload().Available());
					item.Label = amount.ToString();
				}
				items.Add(item);
			}
			return items;
		}
		/// <summary>
		/// Overlays close before the action byte is read. Action 0 reads, in order: gold, selected
		/// index, first grid block, level, second grid block, message kind, and an int id only when
		/// the kind is above 0.
		/// </summary>
		public void HandleServerPacket(Packet packet)
		{
			GameScreen.CloseOverlays();
			sbyte action = packet.GetPayload().ReadSByte();
			Logger.LogDebug(StringResources.ActionLog() + action);
			if(action == 0)
			{
				int gold = packet.GetPayload().ReadInt();
				Logger.LogDebug(StringResources.GoldLog() + gold + StringResources.GetString225() + packet.GetPayload().Available());
				sbyte selected = packet.GetPayload().ReadSByte();
				SelectItem(selected);
				ObjectList inventory = ReadInventoryItems(packet);
				int level = packet.GetPayload().ReadInt();
				Logger.LogDebug(StringResources.LevelLog() + level + StringResources.GetString225() + packet.GetPayload().Available());
				ObjectList sellItems = ReadSellItems(packet);
				sbyte kind = packet.GetPayload().ReadSByte();
				Logger.LogDebug(StringResources.MessageKindLog() + kind);
				int id = 0;
				if(kind > 0)
				{
					id = packet.GetPayload().ReadInt();
				}
				Logger.LogDebug(StringResources.MessageIdLog() + id);
				ApplyServerState(gold, kind, id, level, inventory, sellItems);
				return;
			}
			if(action == 2)
			{
				// Each reward's kind and id pick its sprite, and its amount is kept in Cooldown.
				// Kind 4 checks the element's spriteId above 2000. Kind 5 checks the id itself at
				// 2000 or more, and an id of -1 leaves no image.
				ObjectList rewards = new ObjectList();
				int count = packet.GetPayload().ReadSByte();
				Logger.LogInfo(StringResources.ClaimCountLog() + count);
				for(int index = 0; index < count; ++index)
				{
					MoveAgent reward = new MoveAgent();
					int kind = packet.GetPayload().ReadSByte();
					Logger.LogInfo(StringResources.ClaimTypeLog() + kind);
					if(kind == 4 || kind == 5)
					{
						short id = packet.GetPayload().ReadShort();
						reward.Cooldown = packet.GetPayload().ReadInt();
						if(kind == 4)
						{
							DrawableElement element = ItemCatalog.GetElement(id);
							SpriteFrame frame = new SpriteFrame();
							CardInfo card = new CardInfo();
							if(element.spriteId > 2000)
							{
								frame = ItemCatalog.GetSpriteFrame(element.tileIndex);
								reward.FrontImage = frame.Image;
							}
							else
							{
								card = ItemCatalog.SpriteFrames[(int)element.tileIndex];
								reward.FrontImage = card.GetImage(-1);
							}
						}
						else
						{
							if(kind == 5)
							{
								ItemCatalog.GetElement(id);
								if(id != -1)
								{
									if(id >= 2000)
									{
										SpriteFrame frame = ItemCatalog.GetSpriteFrame(id);
										reward.FrontImage = frame.Image;
									}
									else
									{
										if(ItemCatalog.SpriteFrames[(int)id].Variant == -1)
										{
											reward.FrontImage = ItemCatalog.GetElement((int)ItemCatalog.SpriteFrames[(int)id].ElementId).Image;
										}
										else
										{
											reward.FrontImage = ItemCatalog.SpriteFrames[(int)id].GetImage(-1);
										}
									}
								}
							}
						}
					}
					else
					{
						reward.Cooldown = packet.GetPayload().ReadInt();
						if(kind == 0)
						{
							reward.FrontImage = weaponIconImage;
						}
						else
						{
							if(kind == 1)
							{
								reward.FrontImage = armorIconImage;
							}
							else
							{
								if(kind == 2)
								{
									reward.FrontImage = potionIconImage;
								}
								else
								{
									if(kind == 3)
									{
										reward.FrontImage = miscIconImage;
									}
								}
							}
						}
					}
					rewards.Add(reward);
				}
				// Effects start at the content area offset by the camera view, so they appear at a
				// fixed spot on screen. The last argument grows by 35 per reward.
				for(int index = 0; index < rewards.GetCount(); ++index)
				{
					MoveAgent reward = (MoveAgent) rewards.GetAt(index);
					if(reward != null)
					{
						GameScreen.AddEffectWithSprite(reward.Cooldown, (int)(CameraViewport.GetShared().ViewX + contentX + 30f), (int)(CameraViewport.GetShared().ViewY + contentY + 100f), -1, reward.FrontImage, index * 35);
					}
				}
				PacketSender4.GetInstance().SendIntTg(0);
				return;
			}
			// selected must be a valid milestone index, 0 to 5, because it indexes milestones
			// directly.
			if(action == 3)
			{
				sbyte selected = packet.GetPayload().ReadSByte();
				SelectItem(selected);
				MoveAgent milestone = (MoveAgent) milestones.GetAt((int)selected);
				GameScreen.AddEffectWithSprite(0, (int)(CameraViewport.GetShared().ViewX + milestone.X), (int)(CameraViewport.GetShared().ViewY + milestone.Y), -1, milestone.FrontImage, 0);
			}
		}
		/// <summary>
		/// maxGold is reset to 100 on every update. The screen attaches itself when it is not the
		/// current scene. At full gold, ItemDown is forced visible after the grid read has set it.
		/// </summary>
		public void ApplyServerState(int gold, int kind, int id, int level, ObjectList inventory, ObjectList sellList)
		{
			maxGold = 100;
			playerLevel = level;
			SetGoldTarget(gold);
			SetMessage(kind, id);
			SetInventory(inventory);
			SetSellList(sellList);
			UpdateScroller();
			if(GameScreen.CurrentScene != GetInstance())
			{
				Attach(GameScreen.CurrentScene);
			}
			if(ItemDown != null && currentGold >= maxGold)
			{
				ItemDown.IsVisible = true;
			}
		}
		/// <summary>
		/// The dialog runs Execute, which sends request value 1 and opens the wait box.
		/// </summary>
		private class HelpCommand : IResettable
		{
			public void Execute()
			{
				PacketSender4.GetInstance().SendIntTg(1);
				GameScreen.OpenWaitBox();
			}
			public HelpCommand()
			{
			}
		}
	}
}
