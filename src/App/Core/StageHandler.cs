/*
 * Runs a six-entity stage scene from server packets and supplies the widgets that scene shows.
 * Code 1 either builds six BattleActor objects or refreshes the movement lists of PlayScreen's
 * existing Pens. Code 98 opens a ScrollMenu as the active modal, and code 10 stores an InfoPanel
 * as PlayScreen's pending reward. Each BattleActor then advances one step per Activate call by
 * consuming its segment list, and Paint draws it from a five-row sprite sheet. Initialize has to
 * run first so that the dispatcher has this handler as its fallback.
 */
using System;
using App.Dialogs;
using App.Localization;
using Core;
using Game;
using Network;

namespace App.Core {
	public class StageHandler : PacketHandlerBase {
		/// <summary>
		/// A moving entity whose path comes from the parallel SegmentCounts and SegmentKinds
		/// arrays; each kind value is both the step added to X per tick and a selector for the
		/// actor's state and effects.
		/// </summary>
		public class BattleActor : Walker {
			public sbyte Level;

			/// <summary>
			/// A value of 10 means no slot has yet been taken from PlayScreen.Phase, and Activate
			/// assigns one a single time, once the segments run out.
			/// </summary>
			public sbyte QueueIndex = 10;

			/// <summary>
			/// -1 means idle; entering a kind-2 segment sets this to 20, Activate counts it down,
			/// and Paint shows the large tile while it is 0 or more.
			/// </summary>
			public sbyte FlashTimer = -1;

			/// <summary>
			/// This works like FlashTimer but is triggered by kind-5 segments, and while it runs
			/// Paint shows the small tile and the TileFrames animation.
			/// </summary>
			public sbyte AuraTimer = -1;

			public sbyte SegmentIndex;

			public sbyte AnimFrame;

			/// <summary>
			/// The value counts up to 9 and rests there; values 0 to 8 select TileStates[StateFrame
			/// / 3], so the effect plays three images over nine ticks. Starting at 6 means only the
			/// last image shows before the value rests.
			/// </summary>
			public sbyte StateFrame = 6;

			public short SpriteId;

			public short ShadowSpriteId;

			public string Caption = StringResources.GetString5();

			public short[] SegmentCounts;

			public short[] SegmentKinds;

			public int PopupValue;

			/// <summary>
			/// The value cycles through 0 to 5 and lifts the focus arrow by 0 to 2 pixels.
			/// </summary>
			private int bobFrame;

			public BattleActor() { }

			/// <summary>
			/// The animation counters always tick, but the actor moves only while X is below the
			/// end of the current round, (Round + 1) * RoundLength; past that point the effect
			/// timers also freeze.
			/// </summary>
			public override void Activate() {
				AnimFrame++;
				if (AnimFrame >= 10) {
					AnimFrame = 0;
				}
				if (StateFrame < 9) {
					StateFrame++;
				}
				bobFrame++;
				if (bobFrame >= 6) {
					bobFrame = 0;
				}
				Timer++;
				if (Timer == 24) {
					Timer = 0;
				}
				if (X < (GameState.Round + 1) * GameState.RoundLength) {
					// While a segment remains and no bonus timer runs, X advances by the segment's
					// kind. With counts {3, 2} and kinds {4, 0}, three ticks add 4 each in state
					// 1, then two ticks add 0 in state 2.
					if (SegmentCounts != null && SegmentIndex < SegmentCounts.Length && PlayScreen.GetInstance().BonusTimer <= 0) {
						X += SegmentKinds[SegmentIndex];
						if (SegmentKinds[SegmentIndex] == 0) {
							State = 2;
						} else {
							State = 1;
						}
						SegmentCounts[SegmentIndex]--;
						// On entering a new segment at most one effect starts: the state animation
						// for kind 0 if it is resting, otherwise the flash for kind 2, otherwise
						// the aura for kind 5.
						if (SegmentCounts[SegmentIndex] <= 0) {
							SegmentIndex++;
							if (SegmentIndex < SegmentKinds.Length) {
								if (StateFrame == 9 && SegmentKinds[(int)SegmentIndex] == 0) {
									StateFrame = 0;
								} else if (FlashTimer == -1 && SegmentKinds[(int)SegmentIndex] == 2) {
									FlashTimer = 20;
								} else if (AuraTimer == -1 && SegmentKinds[(int)SegmentIndex] == 5) {
									AuraTimer = 20;
								}
							}
						}
					} else {
						// This branch also runs while a bonus timer is active with segments left,
						// and in that case the actor only shows state 0.
						State = 0;
						if (SegmentKinds != null && PlayScreen.GetInstance().BonusTimer <= 0) {
							X += SegmentKinds[SegmentKinds.Length - 1];
						}
						// Once its segments are used up, the actor takes the next Phase value a
						// single time, and QueueIndex stays fixed after that.
						if (QueueIndex == 10 && SegmentCounts != null && SegmentIndex >= SegmentCounts.Length) {
							QueueIndex = PlayScreen.GetInstance().Phase++;
						}
					}
					if (FlashTimer >= 0) {
						FlashTimer--;
					}
					if (AuraTimer >= 0) {
						AuraTimer--;
					}
				}
			}

			/// <summary>
			/// Nothing is drawn when the catalog has no frame (Id -1). The sheet is five rows tall,
			/// and the row comes from CycleTable[State][Timer / 2], where Timer / 2 runs from 0 to
			/// 11.
			/// </summary>
			public override void Paint(GuiPainter painter) {
				SpriteFrame frame = ItemCatalog.GetFrame(SpriteId);
				if (frame.Id != -1) {
					int frameHeight = frame.Height / 5;
					painter.DrawImageAligned(frame.Texture, 0, PlayScreen.CycleTable[(int)State][Timer / 2] * frameHeight, frame.Texture.GetWidth(), frameHeight, 0, X, Y, GuiPainter.AlignCenterX | GuiPainter.AlignBottom);
					// The popup number shows only in bonus mode and only when it is positive.
					if (PlayScreen.GetInstance().IsBonus && PopupValue > 0) {
						Fonts.Tiny.DrawString(painter, "" + PopupValue, X - frame.Texture.GetWidth() / 2 - 12, Y - Controller.FontHeight / 2 - EntityBase.Difficulty, 1);
					}
					if (FlashTimer >= 0) {
						painter.DrawImageAt(PlayScreen.TileLarge, X + frame.Texture.GetWidth() / 2, Y - frameHeight, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
					}
					if (StateFrame < 9) {
						painter.DrawImageAt(PlayScreen.TileStates[StateFrame / 3], X, Y, 3);
					}
					if (AuraTimer >= 0) {
						painter.DrawImageAt(PlayScreen.TileSmall, X + frame.Texture.GetWidth() / 2, Y - frameHeight, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
						painter.DrawImageAt(PlayScreen.TileFrames[AnimFrame / 2], X - frame.Texture.GetWidth() / 2, Y, 3);
					}
					// The arrow marks every actor on the same team as the camera's focus target.
					if (Team == CameraViewport.GetShared().FocusTarget.Team) {
						painter.DrawImageAt(MainScene.FocusArrow, X, Y - frameHeight - bobFrame / 2 - 10, 3);
					}
				}
			}
		}

		/// <summary>
		/// A modal list of icon and label rows with drag, fling, key scrolling and a close button.
		/// scrollY is the drawn offset, and targetScroll is the offset it eases toward on each
		/// Tick.
		/// </summary>
		public class ScrollMenu : PanelBase {
			private short[] itemIcons;

			private string[] itemLabels;

			private int menuWidth;

			private int menuHeight;

			private int rowHeight;

			private int targetScroll;

			private int scrollY;

			/// <summary>
			/// This carries the fraction that the &gt;&gt; 4 in the easing step drops, so that slow
			/// movement still reaches the target.
			/// </summary>
			private int scrollRemainder;

			private int scrollStep;

			private int maxScroll;

			private int dragStartScroll;

			private bool dragging;

			private int velocity;

			private int tickCount;

			private int sampleTick;

			private int sampleY;

			/// <summary>
			/// closeState is 5 while the close button is held and 0 otherwise, and Draw passes
			/// closeState / 3 to the backdrop.
			/// </summary>
			private bool closeArmed;

			private sbyte closeState;

			public override void BuildLayout() { }

			/// <summary>
			/// Each label's width is its measured width plus 40, and a label widens the menu only
			/// if that width exceeds the current menuWidth, which already carries the extra 10. For
			/// example, labels measuring 60 and 65 give a menuWidth of 110. maxScroll is the list
			/// height minus the 130-pixel view, so ten rows of 20 give 70, and shorter lists clamp
			/// to 0.
			/// </summary>
			public ScrollMenu(short[] icons, string[] labels) {
				itemIcons = icons;
				itemLabels = labels;
				menuHeight = 140;
				menuWidth = 0;
				for (int i = 0; i < labels.Length; i++) {
					int width = Fonts.Regular.MeasureWidth(labels[i]) + 40;
					if (width > menuWidth) {
						menuWidth = width + 10;
					}
				}
				rowHeight = Controller.SmallLineHeight + 5;
				maxScroll = icons.Length * rowHeight - (menuHeight - 10);
				if (maxScroll < 0) {
					maxScroll = 0;
				}
			}

			/// <summary>
			/// The steps run in order: close button, drag, keys, fling, then easing. Each step can
			/// change targetScroll before the next one reads it.
			/// </summary>
			public override void Tick() {
				tickCount++;
				bool keyScrolled = false;
				// The close button is a 40 by 40 area at the menu's top-right corner. Touching it
				// arms the button and sliding off disarms it; if GameScreen.IsDragging is set
				// while the button is still armed, the modal closes.
				if (GameScreen.IsTouchBegan && GameScreen.PointInRectInt((GameScreen.ScreenWidth - menuWidth) / 2 + menuWidth - 8, (GameScreen.ViewHeight - menuHeight) / 2 - 24, 40, 40)) {
					GameScreen.IsTouchBegan = false;
					closeState = 5;
					closeArmed = true;
				}
				if (closeArmed) {
					if (closeState == 5 && GameScreen.IsTouchActive && !GameScreen.PointInRectInt((GameScreen.ScreenWidth - menuWidth) / 2 + menuWidth - 8, (GameScreen.ViewHeight - menuHeight) / 2 - 24, 40, 40)) {
						closeState = 0;
					}
					if (GameScreen.IsDragging) {
						if (closeState == 5) {
							closeState = 0;
							GameScreen.ActiveModal = null;
						}
						GameScreen.IsDragging = false;
					}
				}
				if (GameScreen.IsTouchBegan && GameScreen.IsPointInRectInt((GameScreen.ScreenWidth - menuWidth) / 2, (GameScreen.ScreenHeight - menuHeight) / 2, menuWidth, menuHeight)) {
					GameScreen.IsTouchBegan = false;
					if (!dragging) {
						dragStartScroll = scrollY;
						dragging = true;
						velocity = 0;
					}
				}
				// While touched, the list follows the finger, but past either end only half the
				// drag applies. The pointer is sampled every third frame so the fling speed can be
				// measured.
				if (dragging) {
					int dragDelta = GameScreen.GetDragDeltaY();
					if (GameScreen.IsTouchActive) {
						if (GameScreen.FrameCounter % 3 == 0) {
							sampleY = GameScreen.PointerY;
							sampleTick = tickCount;
						}
						targetScroll = dragStartScroll + dragDelta;
						velocity = 0;
						if (targetScroll < 0 || targetScroll > maxScroll) {
							targetScroll = dragStartScroll + dragDelta / 2;
						}
						scrollY = targetScroll;
					}
					// On release, a move of more than 40 pixels since the last sample, within 10
					// ticks and inside the range, becomes a velocity of distance / elapsed * 10,
					// so 60 pixels in 3 ticks give 200. A drag of under 10 pixels settles exactly
					// where it was dropped.
					if (GameScreen.IsDragging) {
						dragging = false;
						int elapsed = tickCount - sampleTick;
						int distance = sampleY - GameScreen.PointerY;
						if (TrigMath.Abs(distance) > 40 && elapsed < 10 && targetScroll > 0 && targetScroll < maxScroll) {
							velocity = distance / elapsed * 10;
						}
						sampleTick = -1;
						if (TrigMath.Abs(dragDelta) < 10) {
							targetScroll = dragStartScroll + dragDelta;
						}
					}
				}
				// Holding KeyHeld index 2 or 8 moves the target by one small line per tick,
				// clamped to the range 0 to maxScroll.
				if (GameScreen.KeyHeld[2]) {
					targetScroll -= Controller.SmallLineHeight;
					keyScrolled = true;
				} else if (GameScreen.KeyHeld[8]) {
					keyScrolled = true;
					targetScroll += Controller.SmallLineHeight;
				}
				if (keyScrolled) {
					if (targetScroll < 0) {
						targetScroll = 0;
					}
					if (targetScroll > maxScroll) {
						targetScroll = maxScroll;
					}
				}
				// In range, the list moves by velocity / 10 each tick and the velocity loses a
				// tenth each tick until it drops below 10, so 200 moves 20 and then 18. Past an
				// end, the velocity decays by a quarter and the overshoot is capped at half the
				// menu height, 70 pixels, where the target and velocity reset.
				if (velocity != 0) {
					if (scrollY < 0 || scrollY > maxScroll) {
						velocity -= velocity / 4;
						scrollY += velocity / 20;
						if (velocity / 10 <= 1) {
							velocity = 0;
						}
					}
					if (scrollY < 0) {
						if (scrollY < -menuHeight / 2) {
							scrollY = -menuHeight / 2;
							targetScroll = 0;
							velocity = 0;
						}
					} else if (scrollY > maxScroll) {
						if (scrollY > maxScroll + menuHeight / 2) {
							scrollY = maxScroll + menuHeight / 2;
							targetScroll = maxScroll;
							velocity = 0;
						}
					} else {
						scrollY += velocity / 10;
					}
					targetScroll = scrollY;
					velocity -= velocity / 10;
					if (velocity / 10 == 0) {
						velocity = 0;
					}
				} else if (scrollY < 0) {
					targetScroll = 0;
				} else if (scrollY > maxScroll) {
					targetScroll = maxScroll;
				}
				// Shift binds more loosely than minus, so the step is (targetScroll - scrollY) *
				// 4, and adding it in 1/16 units moves about a quarter of the gap per tick. A gap
				// of 10 gives a step of 40, moves scrollY by 2 and leaves a remainder of 8. For
				// negative gaps, >> rounds down and & 15 keeps the remainder positive.
				if (scrollY != targetScroll) {
					scrollStep = targetScroll - scrollY << 2;
					scrollRemainder += scrollStep;
					scrollY += scrollRemainder >> 4;
					scrollRemainder &= 15;
				}
				base.Tick();
			}

			/// <summary>
			/// The backdrop is drawn 10 pixels larger than the menu. Drawing is then clipped to y 7
			/// through menuHeight - 3, and rows shift up by scrollY, with row i at y 15 + i *
			/// rowHeight.
			/// </summary>
			public override void Draw(GuiPainter painter) {
				GameScreen.BeginCameraTransform(painter);
				GameScreen.Backdrop.Draw(painter, (GameScreen.ScreenWidth - (menuWidth + 10)) / 2, (GameScreen.ViewHeight - (menuHeight + 10)) / 2, menuWidth + 20, menuHeight + 20, closeState / 3, false);
				painter.Translate((GameScreen.ScreenWidth - menuWidth) / 2, (GameScreen.ViewHeight - menuHeight) / 2);
				painter.SetClip(0, 7, menuWidth, menuHeight - 10);
				painter.Translate(0, -scrollY);
				for (int i = 0; i < itemIcons.Length; i++) {
					ItemCatalog.DrawIcon(painter, itemIcons[i], 15, 15 + i * rowHeight, 3);
					Fonts.Regular.DrawString(painter, itemLabels[i], 30, 15 + i * rowHeight - Controller.SmallLineHeight / 2, 0);
				}
				base.Draw(painter);
			}
		}

		/// <summary>
		/// The result panel is built by packet code 10 and kept as PlayScreen.PendingReward until
		/// it is shown.
		/// </summary>
		public class InfoPanel : Overlay {
			public string Title;

			public sbyte TargetId;

			public sbyte Tier;

			private int panelWidth;

			private int panelHeight;

			public int FirstStat;

			public int SecondStat;

			public int ThirdStat;

			public int FourthStat;

			public InfoPanel() {
				panelWidth = 200;
				panelHeight = (short)(Controller.LineHeight * 11);
				// Command 0 is the close command, and OnPointer handles it.
				ItemDown = new DrawCommand(StringTable.CloseText, 0, this);
			}

			/// <summary>
			/// Closing clears PlayScreen's ItemUp and Pens and the active window.
			/// </summary>
			public override void OnPointer(int command, int arg) {
				if (command == 0) {
					PlayScreen.GetInstance().ItemUp = null;
					PlayScreen.GetInstance().Pens = null;
					GameScreen.ActiveWindow = null;
				}
			}

			public override void Draw(GuiPainter painter) {
				int y = 0;
				// Nothing is drawn while a modal is open.
				if (GameScreen.ActiveModal != null) {
					return;
				}
				GameScreen.Backdrop.Draw(painter, (GameScreen.ScreenWidth - panelWidth) / 2, (GameScreen.ScreenHeight - panelHeight) / 2, panelWidth, panelHeight, -1, false);
				painter.Translate((GameScreen.ScreenWidth - panelWidth) / 2, (GameScreen.ScreenHeight - panelHeight) / 2);
				Fonts.Regular.DrawString(painter, "" + PlayScreen.GetInstance().Countdown, panelWidth / 2, (y += Controller.LineHeight) - Controller.LineHeight / 2 - Controller.Difficulty, 2);
				Fonts.Regular.DrawString(painter, StringResources.GetResultTitle(), panelWidth / 2, (y += Controller.LineHeight) - Controller.LineHeight / 2, 2);
				Fonts.Title.DrawString(painter, Title, panelWidth / 2, y += Controller.LineHeight - 3, 2);
				y += Controller.LineHeight * 2;
				// For each of the first six pens whose Team equals TargetId, the first cycle frame
				// is drawn, centred on the panel.
				for (int i = 0; i < 6; i++) {
					if (TargetId == PlayScreen.GetInstance().Pens[i].Team) {
						SpriteFrame frame = ItemCatalog.GetFrame(PlayScreen.GetInstance().Pens[i].SpriteId);
						if (frame.Id != -1) {
							int frameHeight = frame.Height / 5;
							painter.DrawImageAligned(frame.Texture, 0, PlayScreen.CycleTable[0][0] * frameHeight, frame.Texture.GetWidth(), frameHeight, 0, panelWidth / 2, y + Controller.LineHeight / 2, 3);
						}
					}
				}
				y += Controller.LineHeight / 2;
				// There are four label and value rows: labels sit left at x 10, values are
				// right-aligned at panelWidth - 20, and each row is one line lower than the last.
				Fonts.Regular.DrawString(painter, StringResources.GetFirstStatLabel(), 10, y += Controller.LineHeight, 0);
				Fonts.Regular.DrawString(painter, FirstStat.ToString(), panelWidth - 20, y, 1);
				Fonts.Regular.DrawString(painter, StringResources.GetSecondStatLabel(), 10, y += Controller.LineHeight, 0);
				Fonts.Regular.DrawString(painter, SecondStat.ToString(), panelWidth - 20, y, 1);
				Fonts.Regular.DrawString(painter, StringResources.GetThirdStatLabel(), 10, y += Controller.LineHeight, 0);
				Fonts.Regular.DrawString(painter, ThirdStat.ToString(), panelWidth - 20, y, 1);
				Fonts.Regular.DrawString(painter, StringResources.GetFourthStatLabel(), 10, y += Controller.LineHeight, 0);
				Fonts.Regular.DrawString(painter, FourthStat.ToString(), panelWidth - 20, y, 1);
				base.Draw(painter);
			}
		}

		public static StageHandler Instance;

		/// <summary>
		/// The handler is created only once, but it is registered again as the dispatcher fallback
		/// on every call.
		/// </summary>
		public static void Initialize() {
			if (Instance == null) {
				Instance = new StageHandler();
			}
			PacketDispatcher.GetInstance().Fallback = Instance;
		}

		public override void OnPacket(Packet packet) { HandlePacket(packet); }
		/// <summary>
		/// Unlike the table handlers, this one reads no room or table prefix, and any failure
		/// abandons the rest of the packet.
		/// </summary>
		public void HandlePacket(Packet packet) {
			try {
				switch (packet.Code) {
					case 1: {
						sbyte mode = packet.GetPayload().ReadSByte();
						// Mode 0 carries six actors, each with team, level, sprite and shadow
						// sprite, followed by the stage id.
						if (mode == 0) {
							BattleActor[] actors = new BattleActor[6];
							for (int i = 0; i < 6; i++) {
								actors[i] = new BattleActor();
								actors[i].PopupValue = 0;
								actors[i].Team = packet.GetPayload().ReadSByte();
								actors[i].Level = packet.GetPayload().ReadSByte();
								actors[i].SpriteId = packet.GetPayload().ReadShort();
								actors[i].ShadowSpriteId = packet.GetPayload().ReadShort();
							}
							short stageId = packet.GetPayload().ReadShort();
							PlayScreen.GetInstance().BeginFishing(actors, stageId, false, true);
						} else if (!packet.GetPayload().ReadBool()) {
							BattleActor[] racers = new BattleActor[6];
							for (int i = 0; i < 6; i++) {
								racers[i] = new BattleActor();
								racers[i].PopupValue = 0;
								racers[i].Team = packet.GetPayload().ReadSByte();
								racers[i].SpriteId = packet.GetPayload().ReadShort();
								sbyte segmentCount = packet.GetPayload().ReadSByte();
								racers[i].SegmentCounts = new short[segmentCount];
								racers[i].SegmentKinds = new short[segmentCount];
								for (int j = 0; j < segmentCount; j++) {
									racers[i].SegmentCounts[j] = packet.GetPayload().ReadShort();
									racers[i].SegmentKinds[j] = packet.GetPayload().ReadShort();
								}
							}
							short stageId = packet.GetPayload().ReadShort();
							PlayScreen.GetInstance().Countdown = packet.GetPayload().ReadShort();
							PlayScreen.GetInstance().LastCountdownTick = Environment.TickCount;
							PlayScreen.GetInstance().BeginFishing(racers, stageId, false, false);
						} else {
							for (int i = 0; i < 6; i++) {
								sbyte segmentCount = packet.GetPayload().ReadSByte();
								PlayScreen.GetInstance().Pens[i].SegmentCounts = new short[segmentCount];
								PlayScreen.GetInstance().Pens[i].SegmentKinds = new short[segmentCount];
								for (int k = 0; k < segmentCount; k++) {
									PlayScreen.GetInstance().Pens[i].SegmentCounts[k] = packet.GetPayload().ReadShort();
									PlayScreen.GetInstance().Pens[i].SegmentKinds[k] = packet.GetPayload().ReadShort();
								}
							}
							short stageId = packet.GetPayload().ReadShort();
							PlayScreen.GetInstance().Countdown = packet.GetPayload().ReadShort();
							PlayScreen.GetInstance().LastCountdownTick = Environment.TickCount;
							PlayScreen.GetInstance().BeginFishing(null, stageId, true, false);
						}
						break;
					}
					case 98: {
						sbyte count = packet.GetPayload().ReadSByte();
						short[] icons = new short[count];
						string[] labels = new string[count];
						for (int k = 0; k < count; k++) {
							icons[k] = packet.GetPayload().ReadShort();
							labels[k] = packet.GetPayload().ReadUTF();
						}
						// A zero count closes overlays instead of opening an empty menu, and a
						// negative count throws on allocation, so the packet is dropped.
						if (count > 0) {
							GameScreen.ActiveModal = new ScrollMenu(icons, labels);
						} else {
							GameScreen.CloseOverlays();
						}
						break;
					}
					case 2: {
						short infoId = packet.GetPayload().ReadShort();
						string text = packet.GetPayload().ReadUTF();
						short infoValue = packet.GetPayload().ReadShort();
						sbyte first = packet.GetPayload().ReadSByte();
						sbyte second = packet.GetPayload().ReadSByte();
						sbyte third = packet.GetPayload().ReadSByte();
						PlayScreen.GetInstance().SetInfo(infoId, text, infoValue, first, second, third);
						break;
					}
					case 5: {
						sbyte team = packet.GetPayload().ReadSByte();
						int popup = packet.GetPayload().ReadInt();
						// Only the first pen on the team receives the popup and becomes PenIndex;
						// if no pen matches, both stay as they were, but overlays still close.
						for (int i = 0; i < PlayScreen.GetInstance().Pens.Length; i++) {
							if (team == PlayScreen.GetInstance().Pens[i].Team) {
								PlayScreen.GetInstance().Pens[i].PopupValue = popup;
								PlayScreen.GetInstance().PenIndex = (sbyte)i;
								break;
							}
						}
						GameScreen.CloseOverlays();
						break;
					}
					case 99: {
						string speech = packet.GetPayload().ReadUTF();
						PlayScreen.GetInstance().AttachSpeech(speech);
						break;
					}
					// The panel is stored before its fields are read, so a short payload leaves it
					// holding only the fields read so far.
					case 10:
						GameScreen.ActiveModal = null;
						PlayScreen.GetInstance().PendingReward = new InfoPanel();
						PlayScreen.GetInstance().PendingReward.TargetId = packet.GetPayload().ReadSByte();
						PlayScreen.GetInstance().PendingReward.Title = packet.GetPayload().ReadUTF();
						PlayScreen.GetInstance().PendingReward.Tier = packet.GetPayload().ReadSByte();
						PlayScreen.GetInstance().PendingReward.FirstStat = packet.GetPayload().ReadInt();
						PlayScreen.GetInstance().PendingReward.SecondStat = packet.GetPayload().ReadInt();
						PlayScreen.GetInstance().PendingReward.ThirdStat = packet.GetPayload().ReadInt();
						PlayScreen.GetInstance().PendingReward.FourthStat = packet.GetPayload().ReadInt();
						break;
				}
			} catch (Exception) { }
		}
	}
}
