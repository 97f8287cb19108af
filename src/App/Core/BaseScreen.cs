/*
 * Gives the game's screens a shared base on top of Controller, with static layout, palette, scroll
 * and selection state that every screen reads and writes. Draw skips the controller's own drawing
 * while a modal, a window or EventBus.gie is active, and then adds connection status text and a
 * scene-specific footer message. Enter makes the screen the current scene. Show only calls Enter,
 * so a subclass that overrides Enter, as BattlePreviewScreen does to remember the prior screen,
 * also runs its logic when shown. The empty virtual hooks let subclasses pick which key, command
 * and lifecycle events they handle.
 */
using App.Dialogs;
using App.Localization;
using Core;
using Network;
using UnityEngine;
namespace App.Core;

public abstract class BaseScreen : Controller
{
	public static int BorderSize = 20;

	public static TextureImage CursorImage;

	public static TileSheet IconStrip;

	public int Index;

	public static int OffsetX = 0;

	public static int TopBarHeight = 20;

	public static int SlotSize = 0;

	public static int Padding;

	public static int Scroll = 0;

	public static int Spacing;

	public static Color AccentColor;

	public static int SelectionIndex = 0;

	public static int BackgroundColor = 8705740;

	public static int[] PrimaryPalette = new int[2] { 4802889, 3092271 };

	public static int[] SecondaryPalette = new int[2] { 14400144, 12689526 };

	public static float FadeX = 0f;

	public static float FadeY = 0f;

	public static sbyte Mode = 0;

	/// <summary>
	/// Only Draw reads this footer text. Draw also clears it whenever the footer scene condition
	/// does not hold.
	/// </summary>
	public static string Message = StringResources.GetString5();

	public override void Draw(GuiPainter painter)
	{
		// While an overlay screen is set, nothing from this method draws, not even the status
		// text.
		if (GameScreen.OverlayScreen != null)
		{
			return;
		}
		// When a modal, window or gie flag is active, the controller's drawing is skipped. The
		// camera transform is still begun, so the text drawn below uses the same coordinates
		// either way.
		if (GameScreen.ActiveModal == null && GameScreen.ActiveWindow == null && !EventBus.gie)
		{
			base.Draw(painter);
		}
		else
		{
			GameScreen.BeginCameraTransform(painter);
		}
		// If both sessions are disconnected, or the loading or login scene is current, a status
		// string is drawn at the selected slot position.
		if ((!Main.sessionGame.IsConnected() && !Main.sessionData.IsConnected()) || GameScreen.CurrentScene == LoadingScreen.GetInstance() || GameScreen.CurrentScene == LoginScreen.GetInstance())
		{
			Fonts.Default.DrawText(painter, StringResources.ray(), GameScreen.SelectedSlot.X, GameScreen.SelectedSlot.Y, GameScreen.SelectedSlot.Z);
		}
		else if (GameScreen.CurrentScene == ScrollScreen.Instance)
		{
			// On the scroll screen, the game and data session strings are stacked one font line
			// apart. Each falls back to StringResources.GetString5() when null.
			Fonts.Default.DrawText(painter, Main.sessionGame.fbo ?? StringResources.GetString5(), GameScreen.SelectedSlot.X, GameScreen.SelectedSlot.Y, GameScreen.SelectedSlot.Z);
			Fonts.Default.DrawText(painter, Main.sessionData.fbo ?? StringResources.GetString5(), GameScreen.SelectedSlot.X, GameScreen.SelectedSlot.Y + Fonts.Default.GetLineHeight(), GameScreen.SelectedSlot.Z);
		}
		// The footer message sits 5 px from the left edge and 5 px above the bottom, one line
		// high. It shows only on the MainScene.jaw() scene while pendingSceneId is 29, so any text
		// set elsewhere is dropped on the first frame outside that state.
		if (GameScreen.CurrentScene == MainScene.jaw() && MainScene.pendingSceneId == 29)
		{
			Fonts.Default.DrawText(painter, Message, 5f, GameScreen.ScreenHeight - 5 - Fonts.Default.GetLineHeight(), 0);
		}
		else
		{
			Message = StringResources.GetString5();
		}
	}

	public override void OnKey(int key)
	{
	}

	public override void OnCommand(int command)
	{
	}

	public override void OnKeyUp(int key)
	{
	}

	public virtual void OnCommand(string command)
	{
	}

	public abstract void Update2();

	/// <summary>
	/// Stores the index. The flag argument is not used here.
	/// </summary>
	public virtual void SetIndex(int index, bool flag)
	{
		Index = index;
	}

	public virtual void OnIndexChanged(int index)
	{
	}

	public virtual void OnIndexReset()
	{
	}

	public virtual void OnHide()
	{
	}

	public virtual void OnShow()
	{
	}

	public virtual void OnClose()
	{
	}

	/// <summary>
	/// Screen height minus the top bar and a 4 px allowance. For example, 480 - 20 - 4 = 456.
	/// </summary>
	public static int ContentHeight()
	{
		return GameScreen.ScreenHeight - TopBarHeight - 4;
	}

	public void Reset2()
	{
	}

	public virtual void SetPaused(bool paused)
	{
		IsPaused = paused;
	}

	public virtual void Enter()
	{
		// Screens become active by assigning themselves here. Subclasses that need the outgoing
		// scene must read it before calling this base method.
		GameScreen.CurrentScene = this;
	}

	public virtual void Show()
	{
		Enter();
	}

	public virtual void OnLoaded()
	{
	}

	public virtual void DrawContent(GuiPainter painter)
	{
	}

	static BaseScreen()
	{
	}
}
