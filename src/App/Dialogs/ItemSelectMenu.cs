/*
 * Shows an image menu of DrawCommand entries inside a framed panel, one row per command, and runs
 * the chosen command. Open loads the row images and makes the menu the overlay screen. Tick turns
 * touches into a highlighted row and, on release, SelectItem clears the overlay and images before
 * invoking the command. A touch that starts outside the frame closes the menu without running
 * anything.
 */
using System;
using App.Core;
using App.Localization;
using Core;
using Network;

namespace App.Dialogs
{
	public class ItemSelectMenu : App.Core.ScreenBase
	{
		public static ItemSelectMenu Instance;

		public ObjectList items;

		private TextureImage frameImage;

		/// <summary>
		/// Per command, index 0 is the normal image and index 1 the highlighted one; Draw picks
		/// between them from selectedIndex.
		/// </summary>
		private TextureImage[][] itemImages;

		private int frameX;

		private int frameY;

		private int frameWidth;

		private int frameHeight;

		private int rowHeight;

		/// <summary>
		/// -1 means no row is highlighted or chosen.
		/// </summary>
		private int selectedIndex = -1;

		private bool isPressed;

		private bool touchStarted;

		private int frameCounter;

		private int touchStartFrame;

		private int selectDelay;

		public static ItemSelectMenu GetInstance()
		{
			if (Instance != null)
			{
				return Instance;
			}
			return Instance = new ItemSelectMenu();
		}

		public ItemSelectMenu()
		{
		}

		public void Open(ObjectList commands)
		{
			// The frame is loaded once and kept until Reset7 drops it, so the first Open after a
			// selection loads it again.
			if (frameImage == null)
			{
				frameImage = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSelectFrameImage());
				frameX = 33 - frameImage.TileWidth() / 2;
				frameY = 28;
				frameWidth = frameImage.TileWidth();
				frameHeight = frameImage.TileHeight() - 11;
			}
			// Rows split the frame height evenly, so commands must not be empty; e.g. a 100 px
			// frame with 4 commands gives 25 px rows.
			rowHeight = frameHeight / commands.GetCount();
			itemImages = new TextureImage[commands.GetCount()][];
			for (int i = 0; i < commands.GetCount(); i++)
			{
				DrawCommand command = (DrawCommand)commands.GetAt(i);
				itemImages[i] = new TextureImage[2];
				itemImages[i][0] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSelectItemPrefix() + command.Flags + StringResources.GetString58());
				itemImages[i][1] = TextureImage.LoadResource(StringTable.GetDefaultLabel() + StringResources.GetSelectItemPrefix() + command.Flags + StringResources.GetString281());
			}
			items = commands;
			selectedIndex = -1;
			frameCounter = 0;
			SetAsCurrent();
		}

		public override void Update3()
		{
			if (selectDelay > 0)
			{
				selectDelay--;
				if (selectDelay == 0)
				{
					this.SelectItem();
				}
			}
		}

		public override void Tick()
		{
			frameCounter++;
			if (GameScreen.IsTouchBegan)
			{
				touchStarted = true;
				GameScreen.IsTouchBegan = false;
				// The frame's hit area is shifted down by GameScreen.HintAlpha, the same offset
				// that the row maths and Draw add.
				if (GameScreen.PointInRectInt(frameX, frameY + GameScreen.HintAlpha, frameWidth, frameHeight))
				{
					isPressed = true;
				}
				touchStartFrame = frameCounter;
			}
			if (isPressed)
			{
				if (GameScreen.IsTouchActive)
				{
					// A press counts as a tap while the drag stays under 10 px on both axes; the
					// highlight appears only once the touch has lasted more than 3 frames.
					if (TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10)
					{
						if (frameCounter - touchStartFrame > 3)
						{
							// Row under the pointer; e.g. 60 px below the frame top with 25 px
							// rows gives row 2.
							int row = (GameScreen.PointerY - (frameY + GameScreen.HintAlpha)) / rowHeight;
							if (row >= 0 && row < items.GetCount())
							{
								selectedIndex = row;
							}
						}
					}
					else if (selectedIndex != -1 && (GameScreen.PointerY - (frameY + GameScreen.HintAlpha)) / rowHeight != selectedIndex)
					{
						// Once the press has moved 10 px or more, the highlight is dropped if the
						// pointer has left its row.
						selectedIndex = -1;
					}
				}
				// IsDragging is treated here as the release: the press ends, a still tap picks the
				// row under the pointer, and any highlighted row is run.
				if (GameScreen.IsDragging)
				{
					isPressed = false;
					if (TrigMath.Abs(GameScreen.GetDragDeltaX()) < 10 && TrigMath.Abs(GameScreen.GetDragDeltaY()) < 10)
					{
						int row = (GameScreen.PointerY - (frameY + GameScreen.HintAlpha)) / rowHeight;
						if (row >= 0 && row < items.GetCount())
						{
							selectedIndex = row;
						}
					}
					if (selectedIndex != -1)
					{
						this.SelectItem();
					}
					// Clearing the flag here keeps the close check below from also treating this
					// release as an outside tap.
					GameScreen.IsDragging = false;
				}
			}
			// Reached only by touches that began outside the frame; they close the menu without
			// running a command.
			if (touchStarted && GameScreen.IsDragging)
			{
				touchStarted = false;
				GameScreen.IsDragging = false;
				GameScreen.OverlayScreen = null;
			}
		}

		private void SelectItem()
		{
			// Clearing the overlay and images before Invoke lets the command reopen this menu,
			// which then reloads its images; items stays set so the lookup below still works.
			this.Reset7();
			DrawCommand command = (DrawCommand)items.GetAt(selectedIndex);
			command.Invoke();
			selectedIndex = -1;
		}

		public void Reset7()
		{
			GameScreen.OverlayScreen = null;
			itemImages = null;
			frameImage = null;
		}

		public override void Draw(GuiPainter painter)
		{
			GameScreen.BeginCameraTransform(painter);
			painter.DrawImageAt(frameImage, (float)frameX, (float)(19 + GameScreen.HintAlpha), 0);
			painter.Translate(frameX, frameY + GameScreen.HintAlpha);
			for (int i = 0; i < items.GetCount(); i++)
			{
				// Each row image is drawn at its row's centre in frame coordinates after the
				// Translate, rows being rowHeight apart.
				painter.DrawImageAt(itemImages[i][(selectedIndex == i) ? 1 : 0], (float)(frameWidth / 2), (float)(rowHeight / 2 + i * rowHeight), 3);
			}
		}
	}
}
