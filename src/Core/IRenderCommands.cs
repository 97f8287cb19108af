/*
 * Declares the painting and UI surface that an implementer must supply in full. Most members take
 * a GuiPainter plus a point or rectangle and return void; the rest take no painter and either
 * return an int, bool or string or act only through the implementer's own state. Several members
 * share the same four DrawCommand parameters, so one command set can be drawn, hit-tested and
 * clicked through matching calls.
 */
using App.Dialogs;
using App.Lobby;
using Network;
namespace Core
{
	public interface IRenderCommands
	{
		/// <summary>
		/// The TextField comes with its rectangle, separate focused and enabled flags, and a
		/// signed-byte style selector.
		/// </summary>
		void DrawPlayerCard(GuiPainter painter, int x, int y, int width, int height, TextField field, bool focused, sbyte style, bool enabled);

		/// <summary>
		/// values, flags and labels arrive alongside count, selected and scroll indexes. scale and
		/// icons are optional, defaulting to 0f and null, so callers may omit them.
		/// </summary>
		void DrawOptionList(GuiPainter painter, int x, int y, int width, int height, int rowHeight, int count, int selected, int scroll, int color, int textColor, int[] values, int[] flags, string title, sbyte mode, sbyte style, bool enabled, bool showTitle, string[] labels, float scale = 0f, TextureImage[][] icons = null);

		/// <summary>
		/// Four DrawCommand slots in a fixed order; HitTestMenu, HandleMenuClick, DrawSlotLabels,
		/// HandleSlotInput, SetCommands and UpdateButtons take the same four-argument shape.
		/// </summary>
		void DrawMenuItems(GuiPainter painter, DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		void SetDefaultSpacing();

		void LoadCellSprites();

		/// <summary>
		/// DrawCell, DrawCellAlt, DrawCellHighlight and DrawCellFlag each take one Tile; only
		/// DrawCellFlag adds a bool.
		/// </summary>
		void DrawCell(GuiPainter painter, Tile tile);

		void DrawCellAlt(GuiPainter painter, Tile tile);

		void DrawCellHighlight(GuiPainter painter, Tile tile);

		void DrawCellFlag(GuiPainter painter, Tile tile, bool flag);

		void DrawTopBar(GuiPainter painter);

		void RecalculateLayout();

		/// <summary>
		/// Same four slots as DrawMenuItems, but with no painter; the answer comes back as an int.
		/// </summary>
		int HitTestMenu(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		/// <summary>
		/// LayoutDialog and SetStage bind this interface to the concrete LoginScreen and
		/// LobbyScreen types from the App namespaces imported above.
		/// </summary>
		void LayoutDialog(LoginScreen screen, int mode);

		void OnMessage(string message, int code);

		void HandleItemsChanged(ObjectList items);

		void TickMessageQueue();

		void OnLoaded();

		void DrawFillRect(GuiPainter painter, int x, int y, int width, int height);

		void DrawCheckbox(GuiPainter painter, int x, int y, int size, bool isChecked);

		void DrawAccentEdge(GuiPainter painter, int x, int y, int width, int height);

		void DrawBadgePair(GuiPainter painter, int x, int y, int width, int height, int first, int second);

		void DrawTextLine(GuiPainter painter, string text, int x, int y, int color, bool centered);

		int MeasureText(string text);

		void DrawAccentRect(GuiPainter painter, int x, int y, int width, int height);

		void DrawFullBackdrop(GuiPainter painter);

		void DrawBackdrop(GuiPainter painter, int x, int y, int width, int height);

		void DrawDpad(GuiPainter painter, int x, int y);

		/// <summary>
		/// Takes the same x, y pair as DrawDpad but returns an int instead of drawing.
		/// </summary>
		int HandleDpadPress(int x, int y);

		void OnSelectionChanged(int index);

		void BuildHudLayout();

		int GetPanelHeight();

		bool TryOpenPopup(int x, int y);

		/// <summary>
		/// Maps a kind and value pair of ints to a string.
		/// </summary>
		string GetStatusText(int kind, int value);

		void HandleMenuClick(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		void UpdateTopBar();

		void DrawIndicator(GuiPainter painter, int x, int y, int width, bool active, int value, int[] levels);

		void InitStringTables();

		void DrawSplash(GuiPainter painter);

		void DrawLogo(GuiPainter painter, int x, int y);

		void DrawTitleScreen(GuiPainter painter, string title, string subtitle, string footer);

		void LoadStatusSprites(int kind);

		void SampleAccentColor();

		void LoadAssets();

		void ReleaseAssets();

		void ApplyLanguage(int language);

		void DrawItemList(GuiPainter painter, ObjectList items, int x, int y);

		void SetStage(int stage, LobbyScreen lobby);

		void DrawSidePanel(GuiPainter painter, int x, int y, int width, int height);

		void HandleSidePanelInput();

		void LoadNoticeSprite();

		void DrawTitleBar(GuiPainter painter, int x, int y, int width, int height, int color, bool highlighted);

		void DrawCenteredText(GuiPainter painter, int x, int y, int width, string text, bool bold);

		void DrawButtonLabel(GuiPainter painter, int x, int y, int width, int height, int color, string text, bool pressed);

		void UnloadCellSprites();

		void DrawNamedRow(GuiPainter painter, int x, int y);

		void DrawStatusBar(GuiPainter painter);

		void DrawSlotLabels(GuiPainter painter, DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		/// <summary>
		/// First of two DrawFrame overloads. This one takes only a rectangle; the later one adds a
		/// color and a highlighted flag, so an implementer must supply both.
		/// </summary>
		void DrawFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawInnerFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawOuterFrame(GuiPainter painter, int x, int y, int width, int height);

		void HandleSlotInput(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		void DrawScrollPanel(GuiPainter painter, int x, int y, int width, int height);

		void UnloadSprites();

		void LoadSprites();

		void DrawCenterBadge(GuiPainter painter, int x, int y, int width, int height);

		void DrawLightFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawDarkFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawMutedFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawGreenFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawGreyFrame(GuiPainter painter, int x, int y, int width, int height);

		void DrawDim(GuiPainter painter);

		/// <summary>
		/// Begin through Paint take only the painter, so any position or size they use comes from
		/// the implementer's own state.
		/// </summary>
		void Begin(GuiPainter painter);

		void Prepare(GuiPainter painter);

		void Erase(GuiPainter painter);

		void DrawShade(GuiPainter painter);

		void DrawBackground(GuiPainter painter);

		void DrawFull(GuiPainter painter);

		void Render(GuiPainter painter);

		void Paint(GuiPainter painter);

		/// <summary>
		/// Draw, the colored DrawPanel and DrawFrame overloads and DrawTitleBar all share one
		/// shape: a rectangle, an int color and a highlighted flag.
		/// </summary>
		void Draw(GuiPainter painter, int x, int y, int width, int height, int color, bool highlighted);

		void DrawPanel(GuiPainter painter, int x, int y, int width, int height, int color, bool highlighted);

		void DrawFrame(GuiPainter painter, int x, int y, int width, int height, int color, bool highlighted);

		/// <summary>
		/// The plain DrawPanel overload, without color or highlight, sits beside the colored one
		/// above.
		/// </summary>
		void DrawPanel(GuiPainter painter, int x, int y, int width, int height);

		void DrawBox(GuiPainter painter, int x, int y, int width, int height);

		void DrawBoxActive(GuiPainter painter, int x, int y, int width, int height);

		void DrawInset(GuiPainter painter, int x, int y, int width, int height);

		void DrawInfoPanel(GuiPainter painter, int x, int y, int width, int height);

		void DrawHighlight(GuiPainter painter, int x, int y, int width, int height);

		void DrawSlot(GuiPainter painter, int x, int y, int width, int height);

		void DrawSlotFrame(GuiPainter painter, int x, int y, int width, int height);

		void SetCommands(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		void UpdateButtons(DrawCommand first, DrawCommand second, DrawCommand third, DrawCommand fourth);

		/// <summary>
		/// OnIndexReset through OnRefresh take no arguments and return void, so their whole effect
		/// lies in implementer state.
		/// </summary>
		void OnIndexReset();

		void OnShow();

		void Refresh();

		void Tick();

		void Update2();

		void Update3();

		void Reset();

		void OnRefresh();

		/// <summary>
		/// Like ApplyLanguage, takes an int parameter named language.
		/// </summary>
		void OnCommand(int language);
	}
}
