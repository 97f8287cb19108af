/*
 * Decodes server packets that reach this handler as the dispatcher's fallback, reading each
 * payload field in a fixed order and pushing the values into the town screen, event data, crafting
 * panel, item box and connection state. Register installs one shared instance as the fallback, and
 * OnPacket forwards every packet to HandlePacket, which switches on the packet code. Many cases
 * finish by calling Network2.EndRequest or Network2.EndUpdate. ReadMapState, ReadUnitState and
 * ReadTargetState parse tile and creature records for more than one code. The nested callbacks
 * send the player's answer to a dialog back to the server.
 */
using System;
using Network;
using Core;
using App.Localization;
using App.Core;
using App.Dialogs;
using Gameplay;
using Game.Enemies;
using Game.Screens;
using MessageWindow = Gameplay.MessageWindow;
namespace Game
{
	public class ServerPacketHandler3 : PacketHandlerBase
	{
		/// <summary>
		/// Created lazily by Register and then reused, so waveRequestHandled keeps its value across
		/// repeated registrations.
		/// </summary>
		private static ServerPacketHandler3 instance;

		/// <summary>
		/// Starts at 0 and is set to 1 once a code 94 packet has been handled; after that this
		/// instance ignores code 94 without reading its payload. Nothing in this class sets it back
		/// to 0.
		/// </summary>
		private int waveRequestHandled = 0;

		/// <summary>
		/// Calling this again keeps the existing instance and only reassigns it as the dispatcher's
		/// fallback.
		/// </summary>
		public static void Register()
		{
			if (ServerPacketHandler3.instance == null)
			{
				ServerPacketHandler3.instance = new ServerPacketHandler3();
			}
			PacketDispatcher.GetInstance().Fallback = ServerPacketHandler3.instance;
		}

		public override void OnPacket(Packet packet) { HandlePacket(packet); }
		/// <summary>
		/// Every case reads fields in exactly the order the server wrote them, so reading one field
		/// too many or too few shifts all later reads. Codes not listed do nothing. Any exception
		/// is caught and dropped, and whatever state was changed before the failing read stays
		/// applied.
		/// </summary>
		public void HandlePacket(Packet packet)
		{
			try
			{
				sbyte code = packet.Code;
				switch (code)
				{
				// Building record: a byte id, then position, a byte level, value, and start and
				// end ints, in that order. EndRequest then closes the pending request.
				case 51:
					Template building = new Template();
					building.Id = packet.GetPayload().ReadSByte();
					int buildingPosition = packet.GetPayload().ReadInt();
					sbyte buildingLevel = packet.GetPayload().ReadSByte();
					int buildingValue = packet.GetPayload().ReadInt();
					int buildingStart = packet.GetPayload().ReadInt();
					int buildingEnd = packet.GetPayload().ReadInt();
					TownScreen.GetInstance().SetBuilding(building, buildingPosition, buildingLevel, buildingValue, buildingStart, buildingEnd);
					Network2.EndRequest();
					break;

				case 52:
					// Status has a byte type followed by a UTF string and closes no request.
					sbyte statusType = packet.GetPayload().ReadSByte();
					string statusText = packet.GetPayload().ReadUTF();
					TownScreen.GetInstance().ShowStatus(statusType, statusText);
					break;

				case 53:
					// The state is read as one signed byte and widened to int, between the id and
					// amount ints.
					int tradeId = packet.GetPayload().ReadInt();
					int tradeState = packet.GetPayload().ReadSByte();
					int tradeAmount = packet.GetPayload().ReadInt();
					TownScreen.GetInstance().UpdateTrade(tradeId, tradeState, tradeAmount);
					// Whenever Audio.CurrentMusic is non-null, the trade offers are cleared and
					// the trade is marked closed after the update.
					if (Audio.CurrentMusic != null)
					{
						TownScreen.GetInstance().tradeOffers = null;
						TownScreen.GetInstance().isTradeOpen = false;
					}
					Network2.EndRequest();
					break;

				case 54:
					// Cell index is a byte and its value a short, unlike code 64's item read from
					// the same layout.
					int cellIndex = packet.GetPayload().ReadSByte();
					int cellValue = packet.GetPayload().ReadShort();
					TownScreen.GetInstance().SetCellState(cellIndex, cellValue);
					Network2.EndRequest();
					break;

				case 55:
					// The second resource comes first as a byte, ahead of the gold int, and goes
					// straight into Resources[1].
					int secondResource = (int)packet.GetPayload().ReadSByte();
					int gold = packet.GetPayload().ReadInt();
					GameBootstrap.Connection.SetGold(gold);
					GameBootstrap.Connection.Resources[1] = secondResource;
					break;

				case 56:
					PacketDispatcher.HandleCounterUpdate(packet);
					break;

				case 60:
					// Visitor record: id, target, a byte kind, a UTF name, then reward, start and
					// end ints.
					int visitorId = packet.GetPayload().ReadInt();
					int visitorTarget = packet.GetPayload().ReadInt();
					sbyte visitorKind = packet.GetPayload().ReadSByte();
					string visitorName = packet.GetPayload().ReadUTF();
					int visitorReward = packet.GetPayload().ReadInt();
					int visitorStart = packet.GetPayload().ReadInt();
					int visitorEnd = packet.GetPayload().ReadInt();
					TownScreen.GetInstance().ShowVisitor(visitorId, visitorTarget, visitorKind, visitorName, visitorReward, visitorStart, visitorEnd);
					break;

				case 61:
					string dialogName = packet.GetPayload().ReadUTF();
					TownScreen.GetInstance().ShowNamedDialog(dialogName);
					break;

				case 63:
					// Cases 64 to 68 close with EndUpdate instead of EndRequest.
					int countdown = packet.GetPayload().ReadInt();
					TownScreen.GetInstance().SetCountdown(countdown);
					break;

				case 64:
					int markedCell = packet.GetPayload().ReadSByte();
					int markedItem = packet.GetPayload().ReadShort();
					TownScreen.GetInstance().UpdateCell(markedCell, markedItem);
					Network2.EndUpdate();
					break;

				case 65:
					// The leading byte is read only to move past it.
					packet.GetPayload().ReadSByte();
					int removedItemId = packet.GetPayload().ReadShort();
					// Only for a known item id, the matching storage entry loses one unit. For
					// example, Value 3 becomes 2 and stays; Value 1 becomes 0 and the entry is
					// removed.
					if (TownScreen.FindItemDef(removedItemId) != null)
					{
						Template storedTemplate = Template.FindById(TownScreen.storage, removedItemId);
						if (storedTemplate != null)
						{
							storedTemplate.Value--;
							if (storedTemplate.Value <= 0)
							{
								TownScreen.storage.Remove(storedTemplate);
							}
						}
					}
					Network2.EndUpdate();
					break;

				case 66:
				{
					// Building id, then column and row as bytes widened to int.
					int buildingId = packet.GetPayload().ReadInt();
					int buildingColumn = (int)packet.GetPayload().ReadSByte();
					int buildingRow = (int)packet.GetPayload().ReadSByte();
					TownScreen.GetInstance().UpdateBuilding(buildingId, buildingColumn, buildingRow);
					Network2.EndUpdate();
					break;
				}
				case 67:
				{
					// Move record: two ints, a short slot, then an int value, and no request is
					// closed.
					int moveId = packet.GetPayload().ReadInt();
					int moveTarget = packet.GetPayload().ReadInt();
					short moveSlot = packet.GetPayload().ReadShort();
					int moveValue = packet.GetPayload().ReadInt();
					TownScreen.GetInstance().MoveBuilding(moveId, moveTarget, moveSlot, moveValue);
					break;
				}
				case 68:
				{
					// Same layout as code 51 except the id is a short and a byte count goes into
					// Value before the six shared fields.
					Template placed = new Template();
					placed.Id = packet.GetPayload().ReadShort();
					placed.Value = (int)packet.GetPayload().ReadSByte();
					int placedPosition = packet.GetPayload().ReadInt();
					sbyte placedLevel = packet.GetPayload().ReadSByte();
					int placedValue = packet.GetPayload().ReadInt();
					int placedStart = packet.GetPayload().ReadInt();
					int placedEnd = packet.GetPayload().ReadInt();
					TownScreen.GetInstance().SetBuilding(placed, placedPosition, placedLevel, placedValue, placedStart, placedEnd);
					Network2.EndUpdate();
					break;
				}
				case 69:
					ReadMapState(packet);
					break;

				case 70:
				{
					// Four item lists follow, each a byte count then pairs of a short id and an
					// int value.
					sbyte storageCount = packet.GetPayload().ReadSByte();
					ObjectList lowItems = new ObjectList();
					ObjectList highItems = new ObjectList();
					for (int storageIndex = 0; storageIndex < (int)storageCount; storageIndex++)
					{
						Template storedItem = new Template();
						storedItem.Id = packet.GetPayload().ReadShort();
						storedItem.Value = packet.GetPayload().ReadInt();
						// The first list is split at id 100: id 101 goes to highItems, while id
						// 100 and below go to lowItems.
						if (storedItem.Id > 100)
						{
							highItems.Add(storedItem);
						}
						else
						{
							lowItems.Add(storedItem);
						}
					}
					sbyte secondCount = packet.GetPayload().ReadSByte();
					ObjectList secondItems = new ObjectList();
					for (int secondIndex = 0; secondIndex < (int)secondCount; secondIndex++)
					{
						Template secondItem = new Template();
						secondItem.Id = packet.GetPayload().ReadShort();
						secondItem.Value = packet.GetPayload().ReadInt();
						secondItems.Add(secondItem);
					}
					sbyte thirdCount = packet.GetPayload().ReadSByte();
					ObjectList thirdItems = new ObjectList();
					for (int thirdIndex = 0; thirdIndex < (int)thirdCount; thirdIndex++)
					{
						Template thirdItem = new Template();
						thirdItem.Id = packet.GetPayload().ReadShort();
						thirdItem.Value = packet.GetPayload().ReadInt();
						thirdItems.Add(thirdItem);
					}
					sbyte fourthCount = packet.GetPayload().ReadSByte();
					ObjectList fourthItems = new ObjectList();
					for (int fourthIndex = 0; fourthIndex < (int)fourthCount; fourthIndex++)
					{
						Template fourthItem = new Template();
						fourthItem.Id = packet.GetPayload().ReadShort();
						fourthItem.Value = packet.GetPayload().ReadInt();
						fourthItems.Add(fourthItem);
					}
					// After the lists come Resources[1], Score as a short, Rank as a byte, then
					// the inventory flag and value.
					GameBootstrap.Connection.Resources[1] = packet.GetPayload().ReadInt();
					GameBootstrap.Connection.Score = packet.GetPayload().ReadShort();
					GameBootstrap.Connection.Rank = (int)packet.GetPayload().ReadSByte();
					sbyte inventoryFlag = packet.GetPayload().ReadSByte();
					int inventoryValue = packet.GetPayload().ReadInt();
					// The argument order differs from the read order: low, third, high, second,
					// then fourth list.
					TownScreen.GetInstance().LoadInventory(lowItems, thirdItems, highItems, secondItems, fourthItems, inventoryFlag, inventoryValue);
					// First entry into the city: only when events are uninitialized and the screen
					// is not 24, 53 or 25, events are set up, location 25 is sent, stock is
					// cleared and the city is entered with false.
					if (Events.InitState == 0 && GameState.CurrentScreen != 24 && GameState.CurrentScreen != 53 && GameState.CurrentScreen != 25)
					{
						Events.Initialize();
						NetworkSender.GetInstance().SendLocation(25, 0);
						TownScreen.ClearStock();
						TownScreen.GetInstance().EnterCity(GameBootstrap.Connection.Team, false);
					}
					break;
				}
				case 71:
				{
					// X and Y are kept in parallel arrays, so point i is (pointsX[i], pointsY[i]);
					// map width and height follow the points.
					sbyte pointCount = packet.GetPayload().ReadSByte();
					short[] pointsX = new short[(int)pointCount];
					short[] pointsY = new short[(int)pointCount];
					for (int pointIndex = 0; pointIndex < (int)pointCount; pointIndex++)
					{
						pointsX[pointIndex] = packet.GetPayload().ReadShort();
						pointsY[pointIndex] = packet.GetPayload().ReadShort();
					}
					int mapWidth = packet.GetPayload().ReadInt();
					int mapHeight = packet.GetPayload().ReadInt();
					Events.LoadMap(pointCount, pointsX, pointsY, mapWidth, mapHeight);
					break;
				}
				case 74:
				{
					short tileColumns = packet.GetPayload().ReadShort();
					short tileRows = packet.GetPayload().ReadShort();
					// The byte count is an unsigned short, up to 65535, and is read separately
					// from the column and row counts.
					int tileCount = (int)packet.GetPayload().ReadUnsignedShort();
					sbyte[] tileData = new sbyte[tileCount];
					for (int tileIndex2 = 0; tileIndex2 < tileCount; tileIndex2++)
					{
						tileData[tileIndex2] = packet.GetPayload().ReadSByte();
					}
					Events.LoadTiles(tileColumns, tileRows, tileData);
					break;
				}
				case 75:
				{
					// Sizing the buffer from Available makes the card data consume every remaining
					// payload byte.
					sbyte[] cardData = new sbyte[(int)packet.GetPayload().Available()];
					packet.GetPayload().ReadFully(ref cardData);
					Events.LoadCardData(cardData);
					break;
				}
				case 76:
				{
					sbyte[] objectData = new sbyte[(int)packet.GetPayload().Available()];
					packet.GetPayload().ReadFully(ref objectData);
					Events.LoadObjects(objectData);
					break;
				}
				case 77:
					PacketDispatcher.HandleNamedUpdate(packet);
					break;

				case 81:
					// Byte 0 opens an Accept/Cancel prompt whose callbacks send answer 0 or 1. Any
					// other value skips a byte and an int, sets InputMode to 1, re-enters the city
					// with true and marks the town loaded.
					if (packet.GetPayload().ReadSByte() == 0)
					{
						string confirmText = packet.GetPayload().ReadUTF();
						GameScreen.MessageBox.Open(confirmText, new DrawCommand(StringTable.Accept, new ServerPacketHandler3.ConfirmCallback(0)), new DrawCommand(StringTable.Cancel, new ServerPacketHandler3.ConfirmCallback(1)), GameScreen.CloseAction);
					}
					else
					{
						packet.GetPayload().ReadSByte();
						packet.GetPayload().ReadInt();
						GameScreen.InputMode = 1;
						TownScreen.GetInstance().EnterCity(GameBootstrap.Connection.Team, true);
						TownScreen.isLoaded = true;
					}
					// The three resource ints are optional and are applied in either branch
					// whenever bytes remain.
					if (packet.GetPayload().Available() > 0)
					{
						int enterFirst = packet.GetPayload().ReadInt();
						int enterSecond = packet.GetPayload().ReadInt();
						int enterThird = packet.GetPayload().ReadInt();
						GameBootstrap.Connection.SetResources(enterFirst, enterSecond, enterThird);
					}
					break;

				case 82:
				{
					// Sprite: short id, short length, then that many bytes. The sprite is stored
					// under the id as a decimal string, so id 12 becomes key "12".
					short spriteId = packet.GetPayload().ReadShort();
					sbyte[] spriteData = new sbyte[(int)packet.GetPayload().ReadShort()];
					packet.GetPayload().ReadFully(ref spriteData);
					SpriteFrame sprite = new SpriteFrame(TrigMath.ToAd(ByteConverter.ToBytes(spriteData)));
					Events.Sprites.Set(spriteId + string.Empty, sprite);
					break;
				}
				case 83:
					// Only when the flag is set is the selected id replaced and the resource
					// state's Revision incremented.
					if (packet.GetPayload().ReadFlag())
					{
						ResourceInfo.SelectedId = packet.GetPayload().ReadShort();
						TownScreen.resourceState.Revision++;
					}
					break;

				case 90:
					// Byte 0 shows an upgrade prompt whose buttons send commands 9 and 10 to the
					// town screen.
					if (packet.GetPayload().ReadSByte() == 0)
					{
						string upgradeText = packet.GetPayload().ReadUTF();
						GameScreen.MessageBox.Open(upgradeText, new DrawCommand(StringTable.Accept, 9, TownScreen.Instance), new DrawCommand(StringTable.Cancel, 10, TownScreen.Instance), GameScreen.CloseAction);
					}
					else
					{
						packet.GetPayload().ReadSByte();
						packet.GetPayload().ReadInt();
						// Success path: after a skipped byte and int, a cell index and a dialog
						// text follow. That cell's Number is incremented, Resources[0] is kept
						// while the other two are replaced, and the town is reloaded with its
						// currently stored fields.
						sbyte upgradedCell = packet.GetPayload().ReadSByte();
						GameScreen.OpenDialog(packet.GetPayload().ReadUTF());
						((TileOverlay)TownScreen.mapCells.GetAt((int)upgradedCell)).Number++;
						int upgradeSecond = packet.GetPayload().ReadInt();
						int upgradeThird = packet.GetPayload().ReadInt();
						GameBootstrap.Connection.SetResources(GameBootstrap.Connection.Resources[0], upgradeSecond, upgradeThird);
						TownScreen.GetInstance().LoadTown(TownScreen.activeCityId, TownScreen.mapCells, TownScreen.units, TownScreen.columnOffset, TownScreen.rowOffset, TownScreen.levelId, TownScreen.remainingSeconds);
					}
					break;

				case 91:
				{
					// Sub-action 0 lists recipes, 1 queues, 2 completes, 3 sets unlocked slots, 4
					// reports a result and 5 shows the basic panel.
					sbyte craftAction = packet.GetPayload().ReadSByte();
					if (craftAction == 0)
					{
						sbyte slotCount = packet.GetPayload().ReadSByte();
						ObjectList slots = new ObjectList();
						ObjectList ingredients = new ObjectList();
						for (int slotIndex = 0; slotIndex < (int)slotCount; slotIndex++)
						{
							// An item id of -1 marks an empty slot with no amount field on the
							// wire, so its amount stays 0.
							short slotItem = packet.GetPayload().ReadShort();
							int slotAmount = 0;
							if (slotItem != -1)
							{
								slotAmount = packet.GetPayload().ReadInt();
							}
							slots.Add(new CraftingPanel.SlotData(slotItem, slotAmount));
						}
						sbyte ingredientCount = packet.GetPayload().ReadSByte();
						for (int ingredientIndex = 0; ingredientIndex < (int)ingredientCount; ingredientIndex++)
						{
							short ingredientId = packet.GetPayload().ReadShort();
							int ingredientNeeded = packet.GetPayload().ReadInt();
							int ingredientOwned = packet.GetPayload().ReadInt();
							// The wire order is needed then owned, but the row constructor takes
							// owned before needed.
							ingredients.Add(new CraftingPanel.IngredientRow(ingredientId, ingredientOwned, ingredientNeeded));
						}
						// Two filter booleans follow the ingredient list and are applied before
						// the recipes are shown.
						bool firstFilter = packet.GetPayload().ReadBool();
						bool secondFilter = packet.GetPayload().ReadBool();
						CraftingPanel.GetInstance().SetFilters(firstFilter, secondFilter);
						CraftingPanel.GetInstance().ShowRecipes(slots, ingredients);
						CraftingPanel.GetInstance().Show();
					}
					else if (craftAction == 1)
					{
						sbyte queueSlot = packet.GetPayload().ReadSByte();
						short queueItem = packet.GetPayload().ReadShort();
						int queueTime = packet.GetPayload().ReadInt();
						CraftingPanel.GetInstance().AddToQueue(queueSlot, queueItem, queueTime);
					}
					else if (craftAction == 2)
					{
						sbyte doneSlot = packet.GetPayload().ReadSByte();
						short doneItem = packet.GetPayload().ReadShort();
						CraftingPanel.GetInstance().CompleteQueued(doneSlot, doneItem);
					}
					else if (craftAction == 3)
					{
						sbyte unlocked = packet.GetPayload().ReadSByte();
						CraftingPanel.GetInstance().unlockedSlots = unlocked;
						// After the unlocked slot count is stored, a code 91 request is sent back.
						PacketSender3.GetInstance().SendZeroCode91();
					}
					else if (craftAction == 4)
					{
						// Result type 0 updates a displayed amount. Type 1 completes a queued slot
						// exactly as sub-action 2 does.
						sbyte resultType = packet.GetPayload().ReadSByte();
						if (resultType == 0)
						{
							sbyte amountSlot = packet.GetPayload().ReadSByte();
							int amount = packet.GetPayload().ReadInt();
							CraftingPanel.GetInstance().SetDisplayedAmount(amountSlot, amount);
						}
						else if (resultType == 1)
						{
							sbyte finishedSlot = packet.GetPayload().ReadSByte();
							short finishedItem = packet.GetPayload().ReadShort();
							CraftingPanel.GetInstance().CompleteQueued(finishedSlot, finishedItem);
						}
					}
					else if (craftAction == 5)
					{
						CraftingPanel.GetInstance().ShowBasicOnly();
					}
					// Runs after every code 91 packet, including unrecognized sub-actions.
					GameScreen.CloseOverlays();
					break;
				}
				case 92:
				{
					// Reads nothing from the payload. The reward comes from the object for
					// TownScreen.levelId, whose Y is the item id. An existing bonus stock entry
					// gains one, otherwise a new entry with Value 1 is added, and levelId is reset
					// to 0 afterwards.
					ObjectData rewardObject = Events.GetObjectData(TownScreen.levelId);
					Item bonusItem = TownScreen.FindItemDef((int)rewardObject.Y);
					Template bonus = TownScreen.FindStockById((int)rewardObject.Y);
					if (bonus != null)
					{
						bonus.Value++;
					}
					else
					{
						bonus = new Template();
						bonus.Id = rewardObject.Y;
						bonus.Value = 1;
						TownScreen.bonusStock.Add(bonus);
					}
					GameScreen.AddEffect(0, TownScreen.reserveCount, TownScreen.reserveLimit, -1, 0, (int)bonusItem.ImageId, -1);
					TownScreen.levelId = 0;
					break;
				}
				case 93:
					// Byte 0 shows a dialog bound to command 11. Otherwise a skipped int is
					// followed by the two resources that replace Resources[1] and [2], and
					// remaining seconds drop to 0. EndUpdate runs in both branches.
					if (packet.GetPayload().ReadSByte() == 0)
					{
						string rushText = packet.GetPayload().ReadUTF();
						GameScreen.OpenDialogWithData(rushText, 11, TownScreen.Instance);
					}
					else
					{
						packet.GetPayload().ReadInt();
						TownScreen.remainingSeconds = 0;
						int rushSecond = packet.GetPayload().ReadInt();
						int rushThird = packet.GetPayload().ReadInt();
						GameBootstrap.Connection.SetResources(GameBootstrap.Connection.Resources[0], rushSecond, rushThird);
					}
					Network2.EndUpdate();
					break;

				case 94:
					// Only the first code 94 packet seen by this instance is processed.
					if (this.waveRequestHandled != 1)
					{
						if (packet.GetPayload().ReadSByte() == 0)
						{
							string waveText = packet.GetPayload().ReadUTF();
							// The prompt's buttons send commands 13 and 14 to the town screen.
							GameScreen.MessageBox.Open(waveText, new DrawCommand(StringTable.Accept, 13, TownScreen.Instance), new DrawCommand(StringTable.Cancel, 14, TownScreen.Instance), GameScreen.CloseAction);
						}
						else
						{
							// Cost type 1 is taken from Resources[1] and any other type from
							// Resources[2]. For example, type 1 with cost 50 turns 300 into 250.
							sbyte costType = packet.GetPayload().ReadSByte();
							int cost = packet.GetPayload().ReadInt();
							if (costType == 1)
							{
								GameBootstrap.Connection.Resources[1] -= cost;
							}
							else
							{
								GameBootstrap.Connection.Resources[2] -= cost;
							}
							// The new wave index is stored before the dialog opens and the town
							// reloads.
							TownScreen.waveIndex = packet.GetPayload().ReadInt();
							GameScreen.OpenDialog(packet.GetPayload().ReadUTF());
							TownScreen.GetInstance().LoadTown(TownScreen.activeCityId, TownScreen.mapCells, TownScreen.units, TownScreen.columnOffset, TownScreen.rowOffset, TownScreen.levelId, TownScreen.remainingSeconds);
						}
						this.waveRequestHandled = 1;
					}
					break;

				case 95:
				{
					// Both times are scaled by 60 on read, so 5 becomes 300.
					int startTime = packet.GetPayload().ReadInt() * 60;
					int endTime = packet.GetPayload().ReadInt() * 60;
					int eventCost = packet.GetPayload().ReadInt();
					int eventLimit = packet.GetPayload().ReadInt();
					int eventCount = packet.GetPayload().ReadInt();
					string eventDescription = packet.GetPayload().ReadUTF();
					string info = StringResources.GetString5();
					info = info + StringTable.EventTimeLabel + StringResources.GetString81();
					MessageWindow.Timers = new int[2];
					// A zero time is turned into -1 before it is stored in Timers. Only a positive
					// start picks the running label; 0, now -1, picks the ended label.
					if (startTime == 0)
					{
						startTime = -1;
					}
					MessageWindow.Timers[0] = startTime;
					if (startTime > 0)
					{
						info = info + StringResources.GetIndent() + StringTable.EventRunning + StringResources.GetString81();
					}
					else
					{
						info = info + StringResources.GetIndent() + StringTable.EventEnded + StringResources.GetString81();
					}
					// The end time follows the same rule: positive shows the reward-running line,
					// otherwise the none line.
					if (endTime == 0)
					{
						endTime = -1;
					}
					MessageWindow.Timers[1] = endTime;
					info = info + StringTable.EventRewardLabel + StringResources.GetString81();
					if (endTime > 0)
					{
						info = info + StringResources.GetIndent() + StringTable.EventRewardRunning + StringResources.GetString81();
					}
					else
					{
						info += StringResources.GetNoneLine();
					}
					// The object[] overload of Concat formats the cost, limit and count ints as
					// text.
					info = string.Concat(new object[]
					{
						info,
						StringTable.EventCostLabel,
						eventCost,
						StringResources.GetString81()
					});
					info = string.Concat(new object[]
					{
						info,
						StringTable.EventLimitLabel,
						eventLimit,
						StringResources.GetString81()
					});
					info = string.Concat(new object[]
					{
						info,
						StringTable.EventCountLabel,
						eventCount,
						StringResources.GetString81()
					});
					info = info + StringTable.EventDescriptionLabel + eventDescription;
					MessageWindow.Instance = null;
					MessageWindow.GetInstance().Open(new HashStore(), StringTable.EventTitle, info, -1, false);
					// The join button sends command 21 to the town screen.
					MessageWindow.GetInstance().ItemDown = new DrawCommand(StringTable.ToTitleCaseText(StringTable.JoinLabel), 21, TownScreen.GetInstance());
					MessageWindow.GetInstance().Show();
					break;
				}
				case 96:
					// Byte 0 opens a dialog whose callback sends code 96 with 1 and shows a wait
					// box. Otherwise a false flag shows plain text, and a true flag reads pending
					// gold and empty text, switches to battle mode and parses a full map state
					// from the rest of the packet.
					if (packet.GetPayload().ReadSByte() == 0)
					{
						GameScreen.OpenDialogWith(packet.GetPayload().ReadUTF(), new ServerPacketHandler3.ClearCallback());
					}
					else if (!packet.GetPayload().ReadFlag())
					{
						GameScreen.OpenDialog(packet.GetPayload().ReadUTF());
					}
					else
					{
						TownScreen.pendingGold = packet.GetPayload().ReadShort();
						TownScreen.emptyText = packet.GetPayload().ReadUTF();
						TownScreen.isBattleMode = true;
						ReadMapState(packet);
					}
					break;

				case 97:
				{
					// Id -1 means nothing was found and no amount follows. Ids below 50 are card
					// rewards, 50 to 99 unit types, and 100 or more items; for example 42 is a
					// card, 75 a unit and 120 an item.
					short rewardId = packet.GetPayload().ReadShort();
					if (rewardId == -1)
					{
						GameScreen.OpenDialog(StringTable.NothingFound);
					}
					else
					{
						int rewardAmount = (int)packet.GetPayload().ReadShort();
						if (rewardId < 50)
						{
							FrameSequence sequence = Events.GetFrameSequence((int)rewardId);
							// FrameIndices[5] of the reward's frame sequence selects which card
							// supplies the sprite region.
							CardInfo card = Events.Cards[(int)sequence.FrameIndices[5]];
							// The effect is drawn at the player's X and at Y minus PosX.
							GameScreen.AddEffectWithSprite(rewardAmount, GameBootstrap.Connection.X, GameBootstrap.Connection.Y - GameBootstrap.Connection.PosX, -1, TrigMath.ExtractRegion((int)card.SourceX, (int)card.SourceY, (int)card.Width, (int)card.Height, Events.CardImages[(int)card.ImageIndex]), -1);
							TownScreen.ApplyReward(sequence, rewardAmount);
						}
						else if (rewardId < 100)
						{
							UnitTypeData unitType = Events.GetUnitType((int)rewardId);
							TownScreen.ApplyReward(unitType, rewardAmount);
							GameScreen.AddEffect(rewardAmount, GameBootstrap.Connection.X, GameBootstrap.Connection.Y - GameBootstrap.Connection.PosX, -1, 0, -1, (int)unitType.PrimaryTarget);
						}
						else
						{
							Item rewardItem = TownScreen.FindItemDef((int)rewardId);
							GameScreen.AddEffect(rewardAmount, GameBootstrap.Connection.X, GameBootstrap.Connection.Y - GameBootstrap.Connection.PosX, -1, 0, (int)rewardItem.ImageId, -1);
						}
						GameScreen.CloseOverlays();
					}
					break;
				}
				case 100:
					// Tile updates apply only on screens 24 or 53; elsewhere the payload is left
					// unread.
					if (GameState.CurrentScreen == 24 || GameState.CurrentScreen == 53)
					{
						sbyte tileIndex = packet.GetPayload().ReadSByte();
						TileOverlay tile = (TileOverlay)TownScreen.mapCells.GetAt((int)tileIndex);
						tile.EventId = packet.GetPayload().ReadSByte();
						ServerPacketHandler3.ReadUnitState(tile, packet);
						TownScreen.GetInstance().RefreshTile((int)tileIndex);
					}
					break;

				case 101:
					if (GameState.CurrentScreen == 24 || GameState.CurrentScreen == 53)
					{
						sbyte unitIndex = packet.GetPayload().ReadSByte();
						sbyte unitTypeId = packet.GetPayload().ReadSByte();
						// Type -1 leaves the unit untouched, but EndRequest still runs on every
						// path.
						if (unitTypeId != -1)
						{
							CreatureUnit unit = TownScreen.FindUnitById((int)unitIndex);
							unit.UnitType = unitTypeId;
							ServerPacketHandler3.ReadTargetState(unit, packet);
							TownScreen.GetInstance().RefreshUnitStatus();
						}
					}
					Network2.EndRequest();
					break;

				case 102:
					// Works like code 81, except the prompt's callbacks answer through code 102.
					if (packet.GetPayload().ReadSByte() == 0)
					{
						string choiceText = packet.GetPayload().ReadUTF();
						GameScreen.MessageBox.Open(choiceText, new DrawCommand(StringTable.Accept, new ServerPacketHandler3.ChoiceCallback(0)), new DrawCommand(StringTable.Cancel, new ServerPacketHandler3.ChoiceCallback(1)), GameScreen.CloseAction);
					}
					else
					{
						packet.GetPayload().ReadSByte();
						packet.GetPayload().ReadInt();
						GameScreen.InputMode = 1;
						TownScreen.GetInstance().EnterCity(GameBootstrap.Connection.Team, true);
						TownScreen.isLoaded = true;
					}
					if (packet.GetPayload().Available() > 0)
					{
						int choiceFirst = packet.GetPayload().ReadInt();
						int choiceSecond = packet.GetPayload().ReadInt();
						int choiceThird = packet.GetPayload().ReadInt();
						GameBootstrap.Connection.SetResources(choiceFirst, choiceSecond, choiceThird);
					}
					break;

				case 103:
				{
					// Sub-actions 0 to 8 drive the item box and trade windows; any other value
					// does nothing.
					sbyte boxAction = packet.GetPayload().ReadSByte();
					if (boxAction == 0)
					{
						sbyte boxSize = packet.GetPayload().ReadSByte();
						ObjectList boxSlots = new ObjectList();
						for (int boxIndex = 0; boxIndex < (int)boxSize; boxIndex++)
						{
							short boxItemId = packet.GetPayload().ReadShort();
							// A negative id is an empty slot added as null with no further fields.
							// For locked items the marked flag is not on the wire and stays false.
							if (boxItemId >= 0)
							{
								int boxItemCount = packet.GetPayload().ReadInt();
								int boxItemValue = packet.GetPayload().ReadInt();
								bool boxItemLocked = packet.GetPayload().ReadBool();
								bool boxItemMarked = false;
								if (!boxItemLocked)
								{
									boxItemMarked = packet.GetPayload().ReadBool();
								}
								boxSlots.Add(new ItemBoxWindow.ItemSlot(boxItemId, boxItemCount, boxItemValue, boxItemMarked, boxItemLocked));
							}
							else
							{
								boxSlots.Add(null);
							}
						}
						bool boxSelectable = packet.GetPayload().ReadBool();
						// After the box opens in select mode and is shown, a code 103 request with
						// eight is sent.
						ItemBoxWindow.GetInstance().Open(boxSlots, (int)boxSize, boxSelectable);
						ItemBoxWindow.GetInstance().IsSelectMode = true;
						ItemBoxWindow.GetInstance().Show();
						PacketSender3.GetInstance().SendCode103Eight();
					}
					else if (boxAction == 1)
					{
						sbyte listType = packet.GetPayload().ReadSByte();
						short listCount = packet.GetPayload().ReadShort();
						ObjectList listItems = new ObjectList();
						// List type 0 holds short id and int count entries followed by a
						// countdown. Type 1 holds int id, short item, short count, price and time
						// entries, and an empty type 1 list sends a follow-up request.
						if (listType == 0)
						{
							for (int listIndex = 0; listIndex < (int)listCount; listIndex++)
							{
								short listItemId = packet.GetPayload().ReadShort();
								int listItemCount = packet.GetPayload().ReadInt();
								listItems.Add(new ItemBoxWindow.ItemSlot(listItemId, -1, listItemCount, false, false));
							}
							int countdownStart = packet.GetPayload().ReadInt();
							int countdownEnd = packet.GetPayload().ReadInt();
							ItemBoxWindow.GetInstance().SetCountdown(countdownStart, countdownEnd);
						}
						else if (listType == 1)
						{
							for (int entryIndex = 0; entryIndex < (int)listCount; entryIndex++)
							{
								int entryId = packet.GetPayload().ReadInt();
								short entryItem = packet.GetPayload().ReadShort();
								short entryCount = packet.GetPayload().ReadShort();
								int entryPrice = packet.GetPayload().ReadInt();
								int entryTime = packet.GetPayload().ReadInt();
								listItems.Add(new ItemBoxWindow.ItemSlot(entryId, entryItem, entryCount, entryPrice, entryTime));
							}
							if (listCount == 0)
							{
								PacketSender3.GetInstance().SendOptionalCode103(1, 0, -1);
							}
						}
						// Any other list type reads no entries, so the window opens with an empty
						// list but with the listCount that was read.
						ItemBoxWindow.GetInstance().Open(listItems, (int)listCount, false);
						ItemBoxWindow.GetInstance().Show();
					}
					else if (boxAction == 2)
					{
						sbyte resultMode = packet.GetPayload().ReadSByte();
						sbyte resultCode = packet.GetPayload().ReadSByte();
						int resultValue = packet.GetPayload().ReadInt();
						// Mode 0 shows a result code and value. Mode 1 reads a slot total and a
						// flag for the slot layout.
						if (resultMode == 0)
						{
							ItemBoxWindow.GetInstance().ShowResult(resultCode, resultValue);
						}
						else if (resultMode == 1)
						{
							sbyte slotTotal = packet.GetPayload().ReadSByte();
							bool slotFlag = packet.GetPayload().ReadBool();
							ItemBoxWindow.GetInstance().SetSlots((int)slotTotal, slotFlag);
						}
					}
					else if (boxAction == 3)
					{
						sbyte addSlot = packet.GetPayload().ReadSByte();
						short addItem = packet.GetPayload().ReadShort();
						int addCount = packet.GetPayload().ReadInt();
						int addValue = packet.GetPayload().ReadInt();
						// After the item is added, a code 70 request is sent.
						ItemBoxWindow.GetInstance().AddItem((int)addSlot, addItem, addCount, addValue);
						PacketSender3.GetInstance().SendCode70();
					}
					else if (boxAction == 4)
					{
						sbyte removedSlot = packet.GetPayload().ReadSByte();
						sbyte removedType = packet.GetPayload().ReadSByte();
						// Type 0 shows an amount effect at screen center. Type 1 shows the item
						// effect and sends code 70. The slot is removed whatever the type.
						if (removedType == 0)
						{
							int removedAmount = packet.GetPayload().ReadInt();
							GameScreen.AddEffect(removedAmount, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight / 2, -1, -1, -1, -1);
						}
						else if (removedType == 1)
						{
							short removedItem = packet.GetPayload().ReadShort();
							int removedCount = packet.GetPayload().ReadInt();
							GameScreen.AddEffectAt(removedCount, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight / 2, -1, -1, (int)removedItem);
							PacketSender3.GetInstance().SendCode70();
						}
						ItemBoxWindow.GetInstance().RemoveItem(removedSlot);
					}
					else if (boxAction == 5)
					{
						short claimedItem = packet.GetPayload().ReadShort();
						int claimedCount = packet.GetPayload().ReadInt();
						// The claim is acknowledged with code 103 before the effect is shown at
						// screen center.
						PacketSender3.GetInstance().SendOptionalCode103(1, 1, claimedItem);
						GameScreen.AddEffectAt(claimedCount, GameScreen.ScreenWidth / 2, GameScreen.ViewHeight / 2, -1, -1, (int)claimedItem);
					}
					else if (boxAction == 6 || boxAction == 7)
					{
						ItemBoxWindow.GetInstance().ConfirmSelection();
					}
					else if (boxAction == 8)
					{
						short offerCount = packet.GetPayload().ReadShort();
						ObjectList offers = new ObjectList();
						for (int offerIndex = 0; offerIndex < (int)offerCount; offerIndex++)
						{
							// Object initializer assignments run in source order, so each entry
							// reads item id, quantity and price in wire order.
							offers.Add(new TradeWindow.TradeEntry
							{
								ItemId = packet.GetPayload().ReadShort(),
								Quantity = packet.GetPayload().ReadInt(),
								Price = packet.GetPayload().ReadInt()
							});
						}
						TradeWindow.GetInstance().SetPriceTable(offers);
					}
					break;
				}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The elapsed short is scaled by 60 into StartTick, so 3 gives 180. UpdateProgress gets
		/// the old BarFill and the new fill before the field is overwritten, then the completion
		/// byte and three flags follow.
		/// </summary>
		public static void ReadUnitState(TileOverlay overlay, Packet packet)
		{
			short elapsed = (short)packet.GetPayload().ReadShort();
			overlay.ElapsedTime = elapsed;
			overlay.StartTick = overlay.ElapsedTime * 60;
			sbyte fill = packet.GetPayload().ReadSByte();
			TownScreen.UpdateProgress((int)overlay.BarFill, (int)fill, overlay, null);
			overlay.BarFill = fill;
			overlay.CompletionPercent = packet.GetPayload().ReadSByte();
			overlay.IsSelected = packet.GetPayload().ReadFlag();
			overlay.HasLeftIcon = packet.GetPayload().ReadFlag();
			overlay.HasRightIcon = packet.GetPayload().ReadFlag();
		}

		/// <summary>
		/// Same pattern for units: elapsed is an int, and UpdateProgress gets the old and new
		/// health before HealthPercent is replaced. The spawn offset, reward and three flags
		/// follow.
		/// </summary>
		public static void ReadTargetState(CreatureUnit unit, Packet packet)
		{
			unit.ElapsedTime = packet.GetPayload().ReadInt();
			sbyte health = packet.GetPayload().ReadSByte();
			TownScreen.UpdateProgress(unit.HealthPercent, (int)health, null, unit);
			unit.HealthPercent = health;
			unit.SpawnOffsetY = packet.GetPayload().ReadSByte();
			unit.Reward = (int)packet.GetPayload().ReadSByte();
			unit.CanPursue = packet.GetPayload().ReadFlag();
			unit.StatusIcons[0] = packet.GetPayload().ReadFlag();
			unit.StatusIcons[1] = packet.GetPayload().ReadFlag();
		}

		/// <summary>
		/// Layout: city id, tiles and creatures when the id is not -1, two offset bytes, seven
		/// skipped shorts, one Number byte per tile, then optional level, seconds and pending-job
		/// fields. Exceptions are caught here, so a failed parse skips LoadTown.
		/// </summary>
		public static void ReadMapState(Packet packet)
		{
			try
			{
				int cityId = packet.GetPayload().ReadInt();
				ObjectList tiles = new ObjectList();
				ObjectList creatures = new ObjectList();
				short tileCount = 0;
				// For city -1, tileCount stays 0, so no tile records or Number bytes are read, but
				// the offsets and skipped shorts still are.
				if (cityId != -1)
				{
					tileCount = (short)packet.GetPayload().ReadSByte();
					for (int i = 0; i < (int)tileCount; i++)
					{
						TileOverlay tile = new TileOverlay();
						tile.EventId = (int)packet.GetPayload().ReadSByte();
						// EventId -1 marks an empty tile with no state record after it.
						if (tile.EventId == -1)
						{
							tiles.Add(tile);
						}
						else
						{
							ServerPacketHandler3.ReadUnitState(tile, packet);
							tiles.Add(tile);
						}
					}
					short creatureCount = (short)packet.GetPayload().ReadSByte();
					// Creature counters and the unit list reset unless the screen is 24 and the
					// team matches this city.
					if (GameState.CurrentScreen != 24 || GameBootstrap.Connection.Team != cityId)
					{
						Chaser.SpawnCount = 0;
						Guard.Level = 0;
						Wanderer2.Created = 0;
						TownScreen.units.Clear();
					}
					for (int j = 0; j < (int)creatureCount; j++)
					{
						CreatureUnit creature = null;
						sbyte typeId = packet.GetPayload().ReadSByte();
						int existingCount = TownScreen.units.GetCount();
						// On screen 24, with a nonzero unit count equal to the incoming count,
						// existing units are reused by position j instead of being created.
						if (GameState.CurrentScreen == 24 && existingCount != 0 && existingCount == (int)creatureCount)
						{
							creature = TownScreen.FindUnitById(j);
							creature = (CreatureUnit)TownScreen.units.GetAt(j);
						}
						else
						{
							UnitTypeData unitType = Events.GetUnitType((int)typeId);
							if (typeId != -1)
							{
								// RenderFlags 1 to 4 choose the creature class. Any other value
								// leaves creature null, and no state record is read for it.
								switch (unitType.RenderFlags)
								{
								case 1:
									creature = new Wanderer2(j, typeId, 0);
									break;

								case 2:
									creature = new Chaser(j, typeId);
									break;

								case 3:
									creature = new Guard(j, typeId);
									break;

								case 4:
									creature = new Wanderer(j, typeId, 0);
									break;
								}
							}
						}
						if (typeId != -1 && creature != null)
						{
							creature.UnitType = typeId;
							ServerPacketHandler3.ReadTargetState(creature, packet);
							creatures.Add(creature);
						}
					}
				}
				sbyte columnOffset = packet.GetPayload().ReadSByte();
				sbyte rowOffset = packet.GetPayload().ReadSByte();
				// These seven shorts are read only to move past them.
				packet.GetPayload().ReadShort();
				packet.GetPayload().ReadShort();
				packet.GetPayload().ReadShort();
				packet.GetPayload().ReadShort();
				packet.GetPayload().ReadShort();
				packet.GetPayload().ReadShort();
				packet.GetPayload().ReadShort();
				for (int k = 0; k < (int)tileCount; k++)
				{
					((TileOverlay)tiles.GetAt(k)).Number = packet.GetPayload().ReadSByte();
				}
				short level = 0;
				int seconds = 0;
				// Level and seconds (scaled by 60) are read only when bytes remain. The
				// pending-job short is likewise optional, and only the value 1 sets it true.
				if (packet.GetPayload().Available() > 0)
				{
					level = packet.GetPayload().ReadShort();
					seconds = packet.GetPayload().ReadShort() * 60;
				}
				if (packet.GetPayload().Available() > 0)
				{
					CraftingPanel.GetInstance().hasPendingJob = (packet.GetPayload().ReadShort() == 1);
				}
				TownScreen.GetInstance().LoadTown(cityId, tiles, creatures, columnOffset, rowOffset, level, seconds);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Dialog callback for code 96: sends code 96 with 1 and opens a wait box.
		/// </summary>
		private class ClearCallback : IResettable
		{
			public void Execute()
			{
				PacketSender3.GetInstance().SendIntCode96(1);
				GameScreen.OpenWaitBox();
			}
		}

		/// <summary>
		/// Holds 0 for Accept or 1 for Cancel and sends it with code 102.
		/// </summary>
		private class ChoiceCallback : IResettable
		{
			private int choice;

			public ChoiceCallback(int choice)
			{
				this.choice = choice;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendOptionalPairCode102(1, this.choice);
			}
		}

		/// <summary>
		/// Holds 0 for Accept or 1 for Cancel and sends it with code 81.
		/// </summary>
		private class ConfirmCallback : IResettable
		{
			private int answer;

			public ConfirmCallback(int answer)
			{
				this.answer = answer;
			}

			public void Execute()
			{
				PacketSender3.GetInstance().SendOptionalPairCode81(1, this.answer);
			}
		}
	}
}
