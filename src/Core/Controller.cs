/*
 * Holds game-wide static state, such as difficulty, score, per-direction hold counters and font
 * line heights, and is the base for screen controllers that own four menu items. Draw sets the
 * fixed transform and hands the four items to GameScreen.Backdrop. Tick runs each frame: it lets
 * the backdrop process menu clicks and the top bar, then fires the item under a drag. Firing goes
 * through Activate, which routes a command to its callback, its layout or the overridable
 * OnCommand, while subclasses fill the empty virtual hooks.
 */
namespace Core
{
	public class Controller
	{
		public static int Difficulty;
		public static int Lives;
		public static int Score;
		public static int Combo;
		public static int Stage;
		public static int MaxDifficulty;
		public static sbyte Setting0;
		public static sbyte Setting1;
		public static sbyte Setting2;
		public static sbyte Setting3;
		public static sbyte Setting4;
		public static float Scale = 1f;
		/// <summary>
		/// Per-direction counters, indexed like HitTestMenu's results 0 to 3 (up, down, left,
		/// right). An item fires on drag only when its counter equals exactly 4, unless HintLevel
		/// is 0. All four are reset to 0 after any trigger and after every dragging frame.
		/// </summary>
		public static byte HoldFrames0 = 0;
		public static byte HoldFrames1 = 0;
		public static byte HoldFrames2 = 0;
		public static byte HoldFrames3 = 0;
		public DrawCommand ItemUp;
		public DrawCommand ItemDown;
		public DrawCommand ItemLeft;
		public DrawCommand ItemRight;
		public bool IsPaused;
		public bool IsLocked;
		public static bool Active = false;
		public static int CounterA;
		public static int CounterB;
		public static int CounterC;
		public static string PrimaryLabel;
		public static string SecondaryLabel;
		public static string TertiaryLabel;
		// line heights of Fonts.BodyFont, TitleFont, ValueFont and CountFont, set by GameScreen.InitializeSession; the names below read them
		public static sbyte box;
		public static sbyte boy;
		public static sbyte boz;
		public static sbyte bpa;
		/// <summary>
		/// Every alias here returns box except NameOffset, which returns boz, and the last three,
		/// which return bpa. All of them read 0 until those line heights are assigned.
		/// </summary>
		public static int LineHeight { get { return box; } }
		public static int FontHeight { get { return box; } }
		public static int TextHeight { get { return box; } }
		public static int ItemSpacing { get { return box; } }
		public static int TopMargin { get { return box; } }
		public static int RowHeight { get { return box; } }
		public static int NameOffset { get { return boz; } }
		public static int BottomMargin { get { return box; } }
		public static int BobOffset { get { return box; } }
		public static int SmallLineHeight { get { return bpa; } }
		public static int LineSpacing { get { return bpa; } }
		public static int TextBaseline { get { return bpa; } }
		/// <summary>
		/// Runs before any static member is first used, so Difficulty and MaxDifficulty start at 2
		/// and the painter scale is set to 2.
		/// </summary>
		static Controller()
		{
			Difficulty = MaxDifficulty = 2;
			GuiPainter.Scale = 2;
		}
		public virtual void OnKey(int key)
		{
		}
		public virtual void Draw(GuiPainter painter)
		{
			GameScreen.BeginFixedTransform(painter);
			GameScreen.Backdrop.DrawMenuItems(painter, ItemUp, ItemDown, ItemLeft, ItemRight);
		}
		public virtual void OnKeyUp(int key)
		{
		}
		public virtual void OnPointer(int x, int y)
		{
		}
		public virtual void OnCommand(int command)
		{
		}
		public virtual void Update()
		{
		}
		public virtual void Reset()
		{
		}
		/// <summary>
		/// Fires only an item whose IsVisible is false. It clears the touch and drag flags and
		/// closes overlays unless the QuickBar modal is the one open. It then activates the item,
		/// plays audio channel 7 and zeroes the hold counters.
		/// </summary>
		private void TriggerItem(DrawCommand item)
		{
			if (item != null && !item.IsVisible)
			{
				GameScreen.IsTouchBegan = false;
				GameScreen.IsDragging = false;
				if (GameScreen.ActiveModal != Gameplay.QuickBar.GetInstance())
				{
					GameScreen.CloseOverlays();
				}
				Activate(item);
				AudioManager.TriggerChannel(7);
				int cleared = 0;
				HoldFrames3 = (byte)cleared;
				HoldFrames0 = (byte)cleared;
				HoldFrames1 = (byte)cleared;
				HoldFrames2 = (byte)cleared;
			}
		}
		public virtual void Tick()
		{
			// Menu clicks are handled when a modal is open, there is no tutorial, the intro page
			// is hidden, or the page shows a mode other than the current scene. In that case the
			// top bar is also updated unless the current scene is Hud.jug.
			if (GameScreen.ActiveModal != null || GameScreen.Tutorial == null || !Game.IntroScreen.PageVisible || Game.IntroScreen.CurrentMode != GameScreen.CurrentScene)
			{
				GameScreen.Backdrop.HandleMenuClick(ItemUp, ItemDown, ItemLeft, ItemRight);
				if (GameScreen.CurrentScene != App.Dialogs.Hud.jug)
				{
					GameScreen.Backdrop.UpdateTopBar();
				}
			}
			else if (GameScreen.CurrentScene != App.Dialogs.Hud.jug)
			{
				if (GameScreen.Tutorial == null || !Game.IntroScreen.PageVisible || Game.IntroScreen.CurrentMode != GameScreen.CurrentScene)
				{
					GameScreen.Backdrop.UpdateTopBar();
				}
			}
			if (GameScreen.IsDragging)
			{
				// A result of 0 to 3 selects up, down, left or right. Any other result fires
				// nothing, but the counters below are still cleared.
				switch (GameScreen.Backdrop.HitTestMenu(ItemUp, ItemDown, ItemLeft, ItemRight))
				{
				case 0:
					if (HoldFrames0 == 4 || GameScreen.HintLevel == 0)
					{
						TriggerItem(ItemUp);
					}
					break;
				case 1:
					if (HoldFrames1 == 4 || GameScreen.HintLevel == 0)
					{
						TriggerItem(ItemDown);
					}
					break;
				case 2:
					if (HoldFrames2 == 4 || GameScreen.HintLevel == 0)
					{
						TriggerItem(ItemLeft);
					}
					break;
				case 3:
					if (HoldFrames3 == 4 || GameScreen.HintLevel == 0)
					{
						TriggerItem(ItemRight);
					}
					break;
				}
				int cleared = 0;
				HoldFrames3 = (byte)cleared;
				HoldFrames0 = (byte)cleared;
				HoldFrames1 = (byte)cleared;
				HoldFrames2 = (byte)cleared;
			}
		}
		/// <summary>
		/// A callback or object action wins. Failing that, a layout receives Code and Argument as
		/// pointer coordinates, and only a bare command reaches OnCommand. Null is ignored.
		/// </summary>
		public void Activate(DrawCommand command)
		{
			if (command != null)
			{
				if (command.Callback != null || command.ObjectAction != null)
				{
					command.Invoke();
				}
				else if (command.Layout != null)
				{
					command.Layout.OnPointer((int)command.Code, (int)command.Argument);
				}
				else
				{
					OnCommand((int)command.Code);
				}
			}
		}
		public Controller()
		{
		}
	}
}
