/*
 * Runs a modal command menu drawn over whatever screen was showing, in one of two layouts: a ring
 * of icon slots around a panel point, or an arranged spread of items around an origin whose
 * GridPoint markers glide into place. SetItems or EnterArrangeMode loads the item list, places the
 * layout and calls Show, which remembers the screen underneath. Update2 animates, Tick turns
 * touches into a chosen slot, and FireSelection, OnCommand and OnKeyUp send that choice to a
 * callback or a numeric code. ResetSelection closes the menu, shows the remembered screen again
 * and clears IsPaused on what was frozen. CommitLayout and ApplyDefaultLayout separately rebuild
 * the HUD's tabbed item lists, with the roster grouped by catalog scale.
 */
using App.Core;
using App.Localization;
using Core;
using App.Dialogs;
using UnityEngine;
using System;
using Gameplay;
using System.Collections.Generic;
using Network;
using Game;

namespace App.Dialogs {

public class FormationEditor : BaseScreen {

	/// <summary>
	/// Created by the first GetInstance call and reused after that, so layout and touch state carry
	/// over from one opening of the menu to the next.
	/// </summary>
	public static FormationEditor instance;
	/// <summary>
	/// Ring slot pressed last. SetItems resets it to 0 when it is past the new item count, and
	/// OnCommand case 1 runs the item at this index.
	/// </summary>
	public int selectedIndex;
	/// <summary>
	/// In ring mode SetItems sets this pair to the left margin and vertical centre of a strip of
	/// slots. In arranged mode EnterArrangeMode sets them to the centre of the spread, in unscaled
	/// coordinates.
	/// </summary>
	public int originX;
	public int originY;
	/// <summary>
	/// Set by SetItems to 40 + (Difficulty - 1) * 30, plus 20 on wide screens at hint level 1;
	/// Difficulty 2 gives 70.
	/// </summary>
	public int radius;
	/// <summary>
	/// The constructor sets 23, or 60 per hint level when that level is positive, so HintLevel 2
	/// gives 120.
	/// </summary>
	public int turnDuration;
	/// <summary>
	/// Width of one strip slot: radius + 2, widened to the widest label plus 10 pixels.
	/// </summary>
	public int slotSize;
	/// <summary>
	/// How many whole slots fit across the screen, for example 320 / 72 = 4.
	/// </summary>
	public int columnCount;
	public int maxDepth;
	public int slotLimit;
	public int columnLimit;
	public bool isPaused;
	/// <summary>
	/// SetItems clears this, so OpenMainMenu sets it again after that call.
	/// </summary>
	public bool justOpened;
	public bool needsReset;
	private ObjectList items;
	public static TileSheet highlightSprite;
	public static TileSheet shadowSprite;
	private BaseScreen previousScreen;
	private DrawCommand defaultCommand;
	public bool isArranged;
	public bool isSettled;
	/// <summary>
	/// Degrees between arranged items, 360 / item count; 5 items give 72, and 7 give 51, which
	/// leaves a 3 degree gap.
	/// </summary>
	private int angleStep;
	/// <summary>
	/// Radius that Tick uses for arranged hit tests. It starts at 5 and grows by 10 per update
	/// while below maxSpread: 5, 15, 25, 35, 45, 55.
	/// </summary>
	private int spread;
	/// <summary>
	/// Radius of the circle that arranged markers move toward, and the margin, together with 17
	/// pixels, that EnterArrangeMode keeps from the screen edges.
	/// </summary>
	private int maxSpread = 50;
	/// <summary>
	/// One GridPoint per arranged item, moved in place by Update2. ResetSelection passes each Z to
	/// GameState.ird to find the actor to unpause.
	/// </summary>
	private ObjectList positions;
	/// <summary>
	/// Null makes the ring centre on GameBootstrap.Connection and label it. Otherwise the ring
	/// centres on GameState.inh and DrawRing shows MainScene.iyh.
	/// </summary>
	public GridPoint activeTarget;
	public static Pickup pendingSelection;
	/// <summary>
	/// scrollTarget is where the strip should rest, scrollPos is where it is drawn now, and
	/// scrollVelocity carries sixteenths of a pixel between frames; see UpdateScroll.
	/// </summary>
	public int scrollTarget;
	public int scrollPos;
	public int scrollVelocity;
	public int scrollDelta;
	/// <summary>
	/// Item count * slotSize - viewWidth. It is 0, or -1 after odd-width rounding, when all slots
	/// fit on screen.
	/// </summary>
	public int maxScroll;
	public int viewWidth;
	public bool pendingPrompt;
	private static TileSheet loadingSheet;
	/// <summary>
	/// Ring slot i sits at 45 * i + 22 degrees, so eight slots, as OpenMainMenu builds, fill the
	/// circle.
	/// </summary>
	public int slotAngle = 45;
	public int panelX;
	public int panelY;
	public int panelHeight;
	/// <summary>
	/// Ring radius in unscaled pixels. SetItems starts it at 20 with ringSpeed 2, and Update2 grows
	/// it until it reaches panelHeight.
	/// </summary>
	private float ringRadius;
	private float ringSpeed = 5f;
	/// <summary>
	/// Item SpriteId that CommitLayout looks for when resumeOnOpen is set, to put the HUD cursor
	/// back on it.
	/// </summary>
	public int targetKey;
	public bool resumeOnOpen;
	public int pendingCount;
	private bool arrangedPressed;
	private bool touchStarted;
	private int spareCounter;
	/// <summary>
	/// Frames left before a quick ring tap fires; Update2 counts it down and calls FireSelection
	/// when it reaches 0.
	/// </summary>
	private int clickDelay;
	private long pressTick;
	/// <summary>
	/// Counts Tick calls. pressTick records the count at touch-down, so hold time is measured in
	/// ticks.
	/// </summary>
	private long tickCount;
	private long spareTick;
	private int scrollMomentum;
	/// <summary>
	/// Index of the arranged item under the finger, or -1. pressedIndex does the same for ring
	/// slots.
	/// </summary>
	private int arrangedIndex = -1;
	private int pressedIndex = -1;

	public static FormationEditor GetInstance () {
		if (instance != null) {
			return instance;
		}
		return instance = new FormationEditor ();
	}
	/// <summary>
	/// previousScreen is only replaced when another screen is current. Showing this screen again
	/// therefore never makes it its own previous screen, which Update2 and Draw would otherwise
	/// call into without end.
	/// </summary>
	public override void Show () {
		if (GameScreen.CurrentScene != this) {
			this.previousScreen = GameScreen.CurrentScene;
		}
		base.Show ();
		// Settled means no slot is highlighted in DrawRing.
		this.isSettled = true;
	}

	public FormationEditor () {
		this.defaultCommand = new DrawCommand (StringTable.Text042, 1);
		this.turnDuration = 23;
		if (GameScreen.HintLevel > 0) {
			this.turnDuration = 60 * GameScreen.HintLevel;
		}
		// Shared 24x24 tile sheet that PetSlot and MonsterSlot draw while their catalog icon is
		// not available. Each construction loads it again.
		FormationEditor.loadingSheet = new TileSheet (TextureImage.LoadResource (StringTable.GetDefaultLabel () + StringResources.rlp ()), 24, 24);
	}

	/// <summary>
	/// Sets the flag and builds a fresh code-1 default command, the same one the constructor
	/// builds.
	/// </summary>
	public void ResetLayout () {
		this.needsReset = true;
		this.defaultCommand = new DrawCommand (StringTable.Text042, 1);
	}

	/// <summary>
	/// Code 0 only closes the menu. Code 1 closes it, then runs the item at selectedIndex: its
	/// Callback if it has one, otherwise its numeric Code through OnKeyUp.
	/// </summary>
	public override void OnCommand (int command) {
		switch (command) {
		case 0:
			this.ResetSelection ();
			return;
		case 1:
			// ResetSelection comes first, so the previous screen is shown and unpaused before the
			// callback runs. A screen the callback shows comes after it and stays on top.
			this.ResetSelection ();
			DrawCommand selected = (DrawCommand)this.items.GetAt (this.selectedIndex);
			if (selected.Callback != null) {
				selected.Callback.Execute ();
				return;
			}
			this.OnKeyUp ((int)selected.Code);
			return;
		}
	}

	/// <summary>
	/// Handles the codes that OpenMainMenu's slots carry (18, 9, 12, 7, 8, 10, 17, 16) plus 3, 6,
	/// 11 and 13. Codes 4, 5, 14, 15 and any others do nothing.
	/// </summary>
	public override void OnKeyUp (int key) {
		switch (key) {
		case 3:
			this.OpenMainMenu ();
			return;
		case 6:
			this.pendingPrompt = false;
			PacketSender4.GetInstance ().SendIntQ (GameBootstrap.Connection.Team);
			return;
		case 7:
			MainScene.jaw ().jbh (MainScene.iyh);
			return;
		case 8:
			PacketSender4.GetInstance ().SendIntS (26);
			GameScreen.OpenWaitBox ();
			return;
		case 9:
			MainScene.jaw ().jbb ();
			return;
		case 10:
			MainScene.jaw ().jbr ();
			return;
		case 11:
			MainScene.jaw ().jbs ();
			return;
		case 12:
			if (MainScene.iyh != null) {
				Hud.jwj ().jwm (MainScene.iyh);
				return;
			}
			return;
		case 13:
			MainScene.jaw ().OnCancel ();
			return;
		// Builds one PetSlot for each MainScene.iyr record whose drg equals 1 and opens them in
		// the scrollable list. With no such records the list opens empty.
		case 16:
			ObjectList pets = new ObjectList ();
			if (MainScene.iyr.GetCount () > 0) {
				for (int index = 0; index < MainScene.iyr.GetCount (); index++) {
					ItemRecord record = (ItemRecord)MainScene.iyr.GetAt (index);
					if (record.drg == 1) {
						pets.Add (new PetSlot (record.dqw, new SelectPetAction (record), record));
					}
				}
			}
			ScrollableListMenu.GetInstance ().OpenWithLayout (pets, true);
			return;
		case 17:
			MainScene.isTutorialShown = true;
			MainScene.jaw ().jbs ();
			return;
		// Only code 18 leaves the switch. It asks for confirmation with MainScene.iyh's label put
		// between two text pieces, and runs ReleaseAction if the player confirms.
		case 18:
			break;
		case 4:
		case 5:
		case 14:
		case 15:
		default:
			return;
		}
		GameScreen.OpenDialogWith (StringTable.Text367 + MainScene.iyh.Label + StringTable.Text368, new ReleaseAction ());
	}

	/// <summary>
	/// Buckets items by the scale of their catalog element and skips items with no element. It
	/// returns one pair per bucket, sorted by ascending scale: [0] is a list holding the bucket
	/// label, and [1] holds the items in their source order. Scales 20, 5, 20 give two buckets, 5
	/// then 20.
	/// </summary>
	private ObjectList[][] GroupItems (ObjectList source) {
		ObjectList[][] groups;
		List<ObjectList> lists = new List<ObjectList> ();
		List<sbyte> keys = new List<sbyte> ();
		List<string> names = new List<string> ();
		for (int k = 0; k < source.GetCount (); k++) {
			SlotMatcher matcher = new SlotMatcher ();
			Item entry = (Item)source.GetAt (k);
			DrawableElement element = ItemCatalog.gdb (entry.SpriteId);
			matcher.slotName = StringResources.GetString5 ();
			ObjectList target = null;
			if (element != null) {
				if (!keys.Contains (element.scale)) {
					// Each known scale maps to its own label. Any other scale gets the fallback
					// label, so several unknown scales end up in one bucket.
					matcher.slotName = (element.scale == -1 ? StringResources.rlq () : (element.scale == 5 ? StringTable.Text208 : (element.scale == 10 ? StringTable.Text097 : (element.scale == 20 ? StringTable.Text098 : (element.scale == 30 ? StringTable.Text203 : (element.scale == 40 ? StringTable.ToTitleCaseText (StringTable.Text100) : (element.scale == 50 ? StringTable.Text099 : (element.scale == 60 ? StringTable.Text204 : (element.scale == 70 ? StringTable.Text410 : (element.scale == 53 ? StringTable.Text207 : (element.scale == 52 ? StringTable.Text209 : StringTable.Text413)))))))))));
					// A label already used by another scale reuses that bucket. The new scale is
					// not added to keys, so later items with it go through this lookup again.
					int found = names.FindIndex (matcher.MatchesName);
					if (found == -1) {
						names.Add (matcher.slotName);
						keys.Add (element.scale);
						lists.Add (new ObjectList ());
						target = lists[lists.Count - 1];
					} else {
						target = lists[found];
					}
				} else {
					int existing = keys.IndexOf (element.scale);
					target = lists[existing];
				}
				target.Add (entry);
			}
		}
		// Selection sort on keys that swaps names and lists in step, so the three parallel lists
		// stay aligned.
		for (int first = 0; first < keys.Count; first++) {
			for (int second = first + 1; second < keys.Count; second++) {
				if (keys[first] > keys[second]) {
					sbyte key = keys[first];
					keys[first] = keys[second];
					keys[second] = key;
					string name = names[first];
					names[first] = names[second];
					names[second] = name;
					ObjectList list = lists[first];
					lists[first] = lists[second];
					lists[second] = list;
				}
			}
		}
		groups = new ObjectList[keys.Count][];
		for (int index = 0; index < groups.Length; index++) {
			groups[index] = new ObjectList[2];
			groups[index][0] = new ObjectList ();
			groups[index][0].Add (names[index]);
			groups[index][1] = lists[index];
		}
		return groups;
	}

	/// <summary>
	/// Rebuilds the HUD with a single roster tab and item commands for tab 0, keeping the page and
	/// row that were selected before.
	/// </summary>
	public void ApplyDefaultLayout () {
		Gameplay.Hud.dnv ().dkw = true;
		int page = Gameplay.Hud.dkg;
		int row = Gameplay.Hud.dko;
		string[] labels = new string[2];
		ObjectList[] lists = new ObjectList[2];
		lists[0] = MainScene.jaw ().ItemCells (GameBootstrap.Connection, 0, true);
		labels[0] = StringTable.Text389;
		lists[1] = MainScene.jaw ().ItemCells (GameBootstrap.Roster, GameBootstrap.Connection.Team, 1, StringTable.Text226, true, false, null);
		labels[1] = StringTable.Text347;
		Gameplay.Hud.dnv ().dnx (new string[] { StringTable.Text218 }, new ObjectList[] { MainScene.jaw ().ItemCells (GameBootstrap.Roster, GameBootstrap.Connection.Team, 1, StringTable.Text226, true, false, null) }, lists[0]);
		Gameplay.Hud.dnv ().dnx (MainScene.jaw ().UseItemCommand (GameBootstrap.Roster, 1, 0, true), 0);
		Gameplay.Hud.dnv ().SetRightCommand (MainScene.jaw ().jbf (GameBootstrap.Roster, 1, 0, true), 0);
		Gameplay.Hud.dnv ().doj (page);
		Gameplay.Hud.dko = row;
		Gameplay.Hud.dnv ().SelectCell (row, false);
		// Scroll offset that brings the selected row into view. The row is taken modulo the HUD's
		// rows per page.
		GridScroller.VerticalTarget = Gameplay.Hud.dka * (row % Gameplay.Hud.dkb) + Gameplay.Hud.dka / 2 - Gameplay.Hud.djy + Gameplay.Hud.dka + 5;
		Gameplay.Hud.dnv ().dkx = true;
		// Only when the HUD is not already showing does it get shown, flagged and given
		// ResetPrompt, so refreshing an open HUD does not reset its state.
		if (GameScreen.CurrentScene != Gameplay.Hud.dnv ()) {
			Gameplay.Hud.dnv ().Show ();
			Gameplay.Hud.dle = true;
			Gameplay.Hud.dnv ().dky = true;
			Gameplay.Hud.dnv ().SetDescribe (false);
			Gameplay.Hud.dnv ().dnk = new ResetPrompt ();
			Gameplay.Hud.dnv ().doc ();
		}
	}
	/// <summary>
	/// Asks for confirmation and, if the player confirms, runs ResetConfirm.
	/// </summary>
	private class ResetPrompt : IResettable {

		public void Execute () {
			GameScreen.OpenDialogWith (StringTable.Text262, new ResetConfirm ());
		}
	}

    /// <summary>
    /// Sends 0 through SendIntU and shows the wait box until a reply arrives.
    /// </summary>
    private class ResetConfirm : IResettable {

		public void Execute () {
			PacketSender4.GetInstance ().SendIntU (0);
			GameScreen.OpenWaitBox ();
		}
    }

    /// <summary>
    /// Sends MainScene's pending scene id and mode through SendTransfer, then shows the wait box.
    /// </summary>
    private class RespawnAction : IResettable {

		public void Execute () {
			NetworkSender.GetInstance ().SendTransfer ((int)MainScene.pendingSceneId, (int)MainScene.pendingMode);
			GameScreen.OpenWaitBox ();
		}
	}

	/// <summary>
	/// Rebuilds the HUD's tabbed lists from the roster: tab 0 holds connection cells, tab 1 the
	/// whole roster, and one tab per GroupItems bucket after that, each with its own use and
	/// right-hand commands.
	/// </summary>
	public void CommitLayout () {
		for (int k = 0; k < GameBootstrap.Roster.GetCount (); k++) {
			Item member = (Item)GameBootstrap.Roster.GetAt (k);
			DrawableElement element = ItemCatalog.gdb (member.SpriteId);
			// Any roster member whose element has spriteId -1 stops the whole rebuild, and the HUD
			// is left as it was.
			if (element != null && element.spriteId == -1) {
				return;
			}
			// Drops members whose catalog lookup by gdc maps their SpriteId to a different id.
			if (ItemCatalog.gdc (member.SpriteId) != member.SpriteId) {
				GameBootstrap.Roster.Remove (member);
			}
		}
		Gameplay.Hud.dnv ().dkw = true;
		int page = Gameplay.Hud.dkg;
		int row = Gameplay.Hud.dko;
		// Finds the row of targetKey on page 1. Members in the QuickBar up to and including it are
		// not counted: roster [A in bar, B, target] gives row 2 - 1 = 1.
		if (GameScreen.CurrentScene == Gameplay.Hud.dnv () && page == 1 && this.resumeOnOpen) {
			int skipped = 0;
			for (int x = 0; x < GameBootstrap.Roster.GetCount (); x++) {
				Item entry = (Item)GameBootstrap.Roster.GetAt (x);
				if (QuickBar.GetInstance ().ContainsItem (entry.SpriteId)) {
					skipped++;
				}
				if (entry.SpriteId == this.targetKey) {
					ItemCatalog.gdb (entry.SpriteId);
					row = x - skipped;
					// Clears resumeOnOpen so the cursor is put back only once.
					this.resumeOnOpen = false;
					break;
				}
			}
		}
		ObjectList[][] groups = this.GroupItems (GameBootstrap.Roster);
		string[] labels = new string[groups.Length + 2];
		ObjectList[] lists = new ObjectList[groups.Length + 2];
		lists[0] = MainScene.jaw ().ItemCells (GameBootstrap.Connection, 0, true);
		labels[0] = StringTable.Text389;
		lists[1] = MainScene.jaw ().ItemCells (GameBootstrap.Roster, GameBootstrap.Connection.Team, 1, StringTable.Text226, true, false, null);
		labels[1] = StringTable.Text347;
		for (int z = 0; z < groups.Length; z++) {
			// The bucket label sits at index 0 of the first list in each GroupItems pair.
			labels[z + 2] = (string)groups[z][0].GetAt (0);
			lists[z + 2] = MainScene.jaw ().ItemCells (groups[z][1], GameBootstrap.Connection.Team, 1, StringTable.Text226, true, false, null);
		}
		Gameplay.Hud.dnv ().dnx (labels, lists, null, null);
		Gameplay.Hud.dnv ().dnx (MainScene.jaw ().UseItemCommand (GameBootstrap.Roster, 1, 0, true), 1);
		Gameplay.Hud.dnv ().SetRightCommand (MainScene.jaw ().jbf (GameBootstrap.Roster, 1, 0, true), 1);
		for (int group = 0; group < groups.Length; group++) {
			Gameplay.Hud.dnv ().dnx (MainScene.jaw ().UseItemCommand (groups[group][1], 1, 0, true), group + 2);
			Gameplay.Hud.dnv ().SetRightCommand (MainScene.jaw ().jbf (groups[group][1], 1, 0, true), group + 2);
		}
		Gameplay.Hud.dnv ().doj (page);
		Gameplay.Hud.dko = row;
		Gameplay.Hud.dnv ().SelectCell (row, false);
		GridScroller.VerticalTarget = Gameplay.Hud.dka * (row % Gameplay.Hud.dkb) + Gameplay.Hud.dka / 2 - Gameplay.Hud.djy + Gameplay.Hud.dka + 5;
		Gameplay.Hud.dnv ().dkx = true;
		if (GameScreen.CurrentScene != Gameplay.Hud.dnv ()) {
			Gameplay.Hud.dnv ().Show ();
			Gameplay.Hud.dle = true;
			Gameplay.Hud.dnv ().dky = true;
			Gameplay.Hud.dnv ().SetDescribe (false);
			Gameplay.Hud.dnv ().dnk = new ResetPrompt ();
			Gameplay.Hud.dnv ().doc ();
		}
		// Clears izr on the MainScene instance after each rebuild that runs to the end.
		MainScene.jaw ().izr = false;
	}
	/// <summary>
	/// Closes the menu. previousScreen must already be set by Show. In arranged mode it clears
	/// IsPaused on the actor behind each marker and drops the markers, otherwise on MainScene.iyh,
	/// then clears press state, pendingSelection, ItemDown and IsLocked.
	/// </summary>
	public void ResetSelection () {
		this.previousScreen.Show ();
		if (this.isArranged) {
			for (int index = 0; index < this.positions.GetCount (); index++) {
				Actor actor = GameState.ird (((GridPoint)this.positions.GetAt (index)).Z);
				if (actor != null) {
					actor.IsPaused = false;
				}
			}
			this.positions = null;
		} else {
			if (MainScene.iyh != null) {
				MainScene.iyh.IsPaused = false;
			}
		}
		this.arrangedIndex = -1;
		this.pressedIndex = -1;
		this.isArranged = false;
		FormationEditor.pendingSelection = null;
		ItemDown = null;
		this.arrangedPressed = false;
		IsLocked = false;
	}

	/// <summary>
	/// Opens ring mode with the given DrawCommands: it sizes the slots, centres the strip, pauses
	/// MainScene.iyh, places and clamps the panel, resets touch flags and shows the screen.
	/// </summary>
	public void SetItems (ObjectList entries) {
		this.items = entries;
		this.radius = 40 + (Controller.Difficulty - 1) * 30;
		if (GameScreen.HintLevel == 1 && GameScreen.ScreenWidth > 300) {
			this.radius += 20;
		}
		this.slotSize = this.radius + 2;
		for (int index = 0; index < entries.GetCount (); index++) {
			DrawCommand command = (DrawCommand)entries.GetAt (index);
			int width = Fonts.CountFont.MeasureWidth (command.Label) + 10;
			if (width > this.slotSize) {
				this.slotSize = width;
			}
		}
		this.originX = 0;
		this.columnCount = GameScreen.ScreenWidth / this.slotSize;
		// Three 72-pixel slots on a 320-pixel screen take 216 pixels, so originX = (320 - 216) / 2
		// = 52. A strip wider than the screen starts 5 pixels in.
		if (entries.GetCount () * this.slotSize < GameScreen.ScreenWidth) {
			this.originX = (GameScreen.ScreenWidth - entries.GetCount () * this.slotSize) / 2;
		} else {
			this.originX = 5;
		}
		if (this.selectedIndex >= entries.GetCount ()) {
			this.selectedIndex = 0;
		}
		this.isArranged = false;
		if (MainScene.iyh != null) {
			MainScene.iyh.IsPaused = true;
		}
		this.originY = GameScreen.ViewHeight - 30 - this.slotSize / 2;
		// The panel point is the target's, or the connection's, world position minus the camera,
		// in unscaled pixels.
		if (this.activeTarget != null && GameState.inh != null) {
			this.panelX = (int)(GameState.inh.X - CameraViewport.GetShared ().ViewX);
			this.panelY = (int)(GameState.inh.Y - CameraViewport.GetShared ().ViewY);
		} else {
			this.panelX = (int)(GameBootstrap.Connection.X - CameraViewport.GetShared ().ViewX);
			this.panelY = (int)(GameBootstrap.Connection.Y - CameraViewport.GetShared ().ViewY);
		}
		// Scale 2 makes 60 + 60 = 120.
		this.panelHeight = 60;
		if (Controller.Scale > 1f) {
			this.panelHeight += (int) (30f * Controller.Scale);
		}
		// Clamps in scaled pixels and then divides back, so the ring plus a 25-pixel margin stays
		// inside the view. With Scale 2, panelHeight 120 and a 480-pixel view, panelY is capped at
		// (480 - 145) / 2 = 167.
		if (this.panelY * Controller.Scale > GameScreen.ViewHeight - this.panelHeight - 25) {
			this.panelY = (int) ((GameScreen.ViewHeight - this.panelHeight - 25) / Controller.Scale);
		}
		if (this.panelX * Controller.Scale < this.panelHeight + 25) {
			this.panelX = (int) ((this.panelHeight + 25) / Controller.Scale);
		} else if (this.panelX * Controller.Scale > GameScreen.ScreenWidth - this.panelHeight - 25) {
			this.panelX = (int) ((GameScreen.ScreenWidth - this.panelHeight - 25) / Controller.Scale);
		}
		this.ringRadius = 20f;
		this.ringSpeed = 2f;
		// Clears touch flags left over from the touch that opened the menu, so it does not count
		// as a press here.
		GameScreen.IsTouchBegan = false;
		GameScreen.IsDragging = false;
		GameScreen.IsTouchActive = false;
		this.Show ();
		if (GameScreen.HintLevel == 0) {
			ItemDown = this.defaultCommand;
		}
		this.justOpened = false;
		// The visible strip width, which sets the overscroll limit in UpdateScroll.
		this.viewWidth = GameScreen.ScreenWidth - this.originX * 2;
		this.maxScroll = entries.GetCount () * this.slotSize - this.viewWidth;
	}

	/// <summary>
	/// Runs once per frame. The screen underneath keeps updating. If anything in the try throws,
	/// the rest of that frame's animation is skipped, but scrolling still runs.
	/// </summary>
	public override void Update2 () {
		try {
			this.previousScreen.Update2 ();
			if (this.clickDelay > 0) {
				this.clickDelay--;
				if (this.clickDelay == 0) {
					this.FireSelection ();
				}
			}
			if (!this.isPaused) {
				if (this.isArranged) {
					for (int index = 0; index < this.positions.GetCount (); index++) {
						GridPoint point = (GridPoint)this.positions.GetAt (index);
						// The >> 10 divides by 1024, so TrigMath's sine and cosine are used as
						// 1024-scaled integers. Y is negated because screen y grows downward.
						int offsetX = this.maxSpread * TrigMath.CosDegrees (TrigMath.WrapAngle (this.angleStep * index)) >> 10;
						int offsetY = - (this.maxSpread * TrigMath.SinDegrees (TrigMath.WrapAngle (this.angleStep * index))) >> 10;
						int targetX = this.originX + offsetX;
						int targetY = this.originY + offsetY;
						// Markers more than 10 pixels from their target step 10 pixels toward it
						// and snap once within 10, so each one moves at a steady speed.
						if (TrigMath.Distance (point.X, point.Y, targetX, targetY) > 10) {
							int angle = TrigMath.Atan2Degrees (targetX - point.X, - (targetY - point.Y));
							int stepX = 10 * TrigMath.CosDegrees (TrigMath.WrapAngle (angle)) >> 10;
							int stepY = - (10 * TrigMath.SinDegrees (TrigMath.WrapAngle (angle))) >> 10;
							point.X += stepX;
							point.Y += stepY;
						} else {
							point.X = targetX;
							point.Y = targetY;
						}
					}
					if (this.spread < this.maxSpread) {
						this.spread += 10;
					}
				} else {
					// The ring speeds up by half each frame. With panelHeight 60 the radius goes
					// 23, 27.5, 34.25, 44.4, 59.6 and then 82.3, where it stops, a little past the
					// limit.
					if (this.ringRadius < this.panelHeight) {
						this.ringSpeed += this.ringSpeed / 2f;
						this.ringRadius += this.ringSpeed;
					}
					// Calls each item's Execute once per frame; PetSlot and MonsterSlot use it to
					// advance their loading animation.
					for (int index = 0; index < this.items.GetCount (); index++) {
						((DrawCommand)this.items.GetAt (index)).Execute ();
					}
				}
			}
		} catch (Exception) {
		}
		this.UpdateScroll ();
	}

	/// <summary>
	/// Momentum decays by a tenth per frame and stops below 10. Outside [0, maxScroll] it decays
	/// faster and moves less, and the strip can overshoot by at most half the view. Once momentum
	/// is gone, an overshoot resets the target to the nearest bound.
	/// </summary>
	public void UpdateScroll () {
		if (this.scrollMomentum != 0) {
			if (this.scrollPos < 0 || this.scrollPos > this.maxScroll) {
				this.scrollMomentum -= this.scrollMomentum / 4;
				this.scrollPos += this.scrollMomentum / 20;
				if (this.scrollMomentum / 10 <= 1) {
					this.scrollMomentum = 0;
				}
			}
			if (this.scrollPos < 0) {
				if (this.scrollPos < -this.viewWidth / 2) {
					this.scrollPos = -this.viewWidth / 2;
					this.scrollTarget = 0;
					this.scrollMomentum = 0;
				}
			} else if (this.scrollPos > this.maxScroll) {
				if (this.scrollPos > this.maxScroll + this.viewWidth / 2) {
					this.scrollPos = this.maxScroll + this.viewWidth / 2;
					this.scrollTarget = this.maxScroll;
					this.scrollMomentum = 0;
				}
			} else {
				this.scrollPos += this.scrollMomentum / 10;
			}
			this.scrollTarget = this.scrollPos;
			this.scrollMomentum -= this.scrollMomentum / 10;
			if (this.scrollMomentum / 10 == 0) {
				this.scrollMomentum = 0;
			}
		} else if (this.scrollPos < 0) {
			this.scrollTarget = 0;
		} else if (this.scrollPos > this.maxScroll) {
			this.scrollTarget = this.maxScroll;
		}
		if (this.scrollPos != this.scrollTarget) {
			// The shift binds after the subtraction, so this is (target - pos) * 4. From pos 0 to
			// target 100, the velocity reaches 400, pos moves by 400 >> 4 = 25, and & 15 keeps the
			// 0 remainder. The next step moves 300 >> 4 = 18 and keeps 12, so each frame covers
			// about a quarter of the remaining gap.
			this.scrollDelta = this.scrollTarget - this.scrollPos << 2;
			this.scrollVelocity += this.scrollDelta;
			this.scrollPos += this.scrollVelocity >> 4;
			this.scrollVelocity &= 15;
		}
	}

	/// <summary>
	/// Handles touch in the current layout. A touch that starts away from every slot closes the
	/// menu when it ends. IsDragging is treated as the touch-end signal, and whichever branch acts
	/// on it clears it.
	/// </summary>
	public override void Tick () {
		this.tickCount++;
		if (this.isArranged) {
			if (GameScreen.IsTouchBegan) {
				GameScreen.IsTouchBegan = false;
				this.touchStarted = true;
				for (int index = 0; index < this.items.GetCount (); index++) {
					int offsetX = this.spread * TrigMath.CosDegrees (TrigMath.WrapAngle (this.angleStep * index)) >> 10;
					int offsetY = - (this.spread * TrigMath.SinDegrees (TrigMath.WrapAngle (this.angleStep * index))) >> 10;
					// Hit box of 40x50 scaled pixels around the item, shifted by the screen's top
					// offset. It uses the current spread, not the markers' positions.
					if (GameScreen.PointInRectInt ((int)((this.originX + offsetX) * Controller.Scale - 20f), (int)((this.originY + offsetY) * Controller.Scale - 30f + GameScreen.TopOffset), 40, 50)) {
						this.arrangedIndex = index;
						this.arrangedPressed = true;
						break;
					}
				}
			}
			if (this.arrangedPressed) {
				if (this.arrangedIndex != -1 && GameScreen.IsTouchActive) {
					int offsetX = this.spread * TrigMath.CosDegrees (TrigMath.WrapAngle (this.angleStep * this.arrangedIndex)) >> 10;
					int offsetY = - (this.spread * TrigMath.SinDegrees (TrigMath.WrapAngle (this.angleStep * this.arrangedIndex))) >> 10;
					// If the finger slides off the pressed item, the press is cancelled, and the
					// release then does nothing.
					if (!GameScreen.PointInRectInt ((int)((this.originX + offsetX) * Controller.Scale - 20f), (int)((this.originY + offsetY) * Controller.Scale - 30f + GameScreen.TopOffset), 40, 50)) {
						this.arrangedIndex = -1;
					}
				}
				if (GameScreen.IsDragging) {
					GameScreen.IsDragging = false;
					this.arrangedPressed = false;
					this.touchStarted = false;
					if (this.arrangedIndex != -1) {
						DrawCommand command = (DrawCommand)this.items.GetAt (this.arrangedIndex);
						// Closes the menu before running the item's callback, for the same reason
						// as in OnCommand.
						this.ResetSelection ();
						command.Callback.Execute ();
					}
				}
			}
			if (this.touchStarted && GameScreen.IsDragging) {
				GameScreen.IsDragging = false;
				this.touchStarted = false;
				this.ResetSelection ();
			}
		} else {
			if (GameScreen.IsTouchBegan) {
				this.touchStarted = true;
				GameScreen.IsTouchBegan = false;
				for (int index = 0; index < this.items.GetCount (); index++) {
					int offsetX = (int) (this.ringRadius * TrigMath.CosDegrees (TrigMath.WrapAngle (this.slotAngle * index + this.slotAngle / 2))) >> 10;
					int offsetY = - (int) (this.ringRadius * TrigMath.SinDegrees (TrigMath.WrapAngle (this.slotAngle * index + this.slotAngle / 2))) >> 10;
					// Ring slots are hit-tested as 30x30 squares. The ring offset is not
					// multiplied by Scale, because the ring is laid out in screen pixels.
					if (GameScreen.IsPointInRectInt ((int)(this.panelX * Controller.Scale + offsetX) - 15, (int)(this.panelY * Controller.Scale + offsetY) - 15, 30, 30)) {
						IsLocked = true;
						this.selectedIndex = index;
						this.pressedIndex = index;
						this.pressTick = this.tickCount;
						break;
					}
				}
			}
			if (IsLocked) {
				long held = this.tickCount - this.pressTick;
				int dragX = GameScreen.GetDragDeltaX ();
				int dragY = GameScreen.GetDragDeltaY ();
				if (GameScreen.IsTouchActive) {
					if (this.pressedIndex != -1) {
						int offsetX = (int) (this.ringRadius * TrigMath.CosDegrees (TrigMath.WrapAngle (this.slotAngle * this.pressedIndex + this.slotAngle / 2))) >> 10;
						int offsetY = - (int) (this.ringRadius * TrigMath.SinDegrees (TrigMath.WrapAngle (this.slotAngle * this.pressedIndex + this.slotAngle / 2))) >> 10;
						if (!GameScreen.IsPointInRectInt ((int)(this.panelX * Controller.Scale + offsetX) - 15, (int)(this.panelY * Controller.Scale + offsetY) - 15, 30, 30)) {
							this.pressedIndex = -1;
						}
					}
					// Moving 10 or more pixels settles the press, which hides the highlight.
					// Holding still for 4 to 7 ticks unsettles it, which shows the highlight.
					if (TrigMath.Abs (dragX) >= 10 || TrigMath.Abs (dragY) > 10) {
						this.isSettled = true;
					} else if (held > 3L && held < 8L) {
						this.isSettled = false;
					}
				}
				if (GameScreen.IsDragging) {
					this.touchStarted = false;
					IsLocked = false;
					if (this.pressedIndex != -1) {
						// A tap of 4 ticks or less flashes the highlight and fires 5 updates later
						// through clickDelay. A longer hold fires at once, but only if the finger
						// did not move away.
						if (held <= 4L) {
							this.isSettled = false;
							this.clickDelay = 5;
						} else if (!this.isSettled) {
							this.FireSelection ();
						}
					}
					GameScreen.IsDragging = false;
				}
			}
			if (this.touchStarted && GameScreen.IsDragging) {
				GameScreen.IsDragging = false;
				this.touchStarted = false;
				this.ResetSelection ();
			}
		}
		base.Tick ();
	}

	/// <summary>
	/// An arranged press runs that item's Invoke. A ring press runs defaultCommand, which carries
	/// code 1, the code OnCommand handles by running the item at selectedIndex. After either, all
	/// press state is cleared and the highlight is hidden.
	/// </summary>
	private void FireSelection () {
		if (this.arrangedIndex != -1) {
			((DrawCommand)this.items.GetAt (this.arrangedIndex)).Invoke ();
		} else if (this.pressedIndex != -1) {
			this.defaultCommand.Invoke ();
		}
		this.pressedIndex = this.arrangedIndex = -1;
		this.arrangedPressed = false;
		this.touchStarted = false;
		this.isSettled = true;
	}

	public override void Draw (GuiPainter painter) {
		// Draws the underlying screen's content first, dims it, then draws the menu on top.
		this.previousScreen.DrawContent (painter);
		GameScreen.BeginFixedTransform (painter);
		GameScreen.Backdrop.DrawDim (painter);
		if (this.isArranged) {
			this.DrawArranged (painter);
		} else {
			this.DrawRing (painter);
		}
		base.Draw (painter);
	}

	private void DrawArranged (GuiPainter painter) {
		// Scales the GUI matrix by Controller.Scale for unscaled coordinates. The inverse scale at
		// the end must stay paired with it, or later drawing keeps the scale.
		GUIUtility.ScaleAroundPivot (new Vector2 (Controller.Scale, Controller.Scale), Vector2.zero);
		int x = 0;
		int y = 0;
		for (int index = 0; index < this.items.GetCount (); index++) {
			DrawCommand command = (DrawCommand)this.items.GetAt (index);
			// Items without a marker are drawn straight at their spread position.
			if (index < this.positions.GetCount ()) {
				GridPoint point = (GridPoint)this.positions.GetAt (index);
				x = point.X;
				y = point.Y;
			} else {
				int offsetX = this.spread * TrigMath.CosDegrees (TrigMath.WrapAngle (this.angleStep * index)) >> 10;
				int offsetY = - (this.spread * TrigMath.SinDegrees (TrigMath.WrapAngle (this.angleStep * index))) >> 10;
				x = this.originX + offsetX;
				y = this.originY + offsetY;
			}
			command.Render (painter, x, y);
		}
		GUIUtility.ScaleAroundPivot (new Vector2 (1f / Controller.Scale, 1f / Controller.Scale), Vector2.zero);
	}

	private void DrawRing (GuiPainter painter) {
		// Except over EffectManager.jwy, the ring centre shows the target's overlay and label:
		// MainScene.iyh when activeTarget is set, the connection when it is null.
		if (this.previousScreen != EffectManager.jwy) {
			GUIUtility.ScaleAroundPivot (new Vector2 (Controller.Scale, Controller.Scale), Vector2.zero);
			if (MainScene.iyh != null && this.activeTarget != null) {
				MainScene.iyh.DrawOverlay (painter, this.panelX, this.panelY + (int)(17f + 5f * Controller.Scale), false);
				Fonts.CountFont.DrawText (painter, MainScene.iyh.Label, (float)(this.panelX), (float)(this.panelY - 17 - Controller.bpa), 2);
			}
			if (this.activeTarget == null) {
				GameBootstrap.Connection.DrawOverlay (painter, this.panelX, this.panelY + 17, false);
				Fonts.CountFont.DrawText (painter, GameBootstrap.Connection.Label, (float)(this.panelX), (float)(this.panelY - 17 - Controller.bpa), 2);
			}
			GUIUtility.ScaleAroundPivot (new Vector2 (1f / Controller.Scale, 1f / Controller.Scale), Vector2.zero);
		}
		GameScreen.BeginFixedTransform (painter);
		for (int index = 0; index < this.items.GetCount (); index++) {
			int offsetX = (int) (this.ringRadius * TrigMath.CosDegrees (TrigMath.WrapAngle (this.slotAngle * index + this.slotAngle / 2))) >> 10;
			int offsetY = - (int) (this.ringRadius * TrigMath.SinDegrees (TrigMath.WrapAngle (this.slotAngle * index + this.slotAngle / 2))) >> 10;
			DrawCommand command = (DrawCommand)this.items.GetAt (index);
			// Tile 1 marks the selected slot while a press is unsettled; every other slot uses
			// tile 0.
			if (!this.isSettled && index == this.selectedIndex) {
				ItemMenu.highlightStyle.DrawTileScaled (1, (int)(this.panelX * Controller.Scale + offsetX), (int)(this.panelY * Controller.Scale + offsetY), 0, 3, painter);
			} else {
				ItemMenu.highlightStyle.DrawTileScaled (0, (int)(this.panelX * Controller.Scale + offsetX), (int)(this.panelY * Controller.Scale + offsetY), 0, 3, painter);
			}
			painter.SetColor (0);
			command.Render (painter, (int)(this.panelX * Controller.Scale + offsetX), (int)(this.panelY * Controller.Scale + offsetY));
		}
	}

	/// <summary>
	/// Opens arranged mode. points must hold one GridPoint per item, and an empty entries list
	/// makes the 360 / count division throw.
	/// </summary>
	public void EnterArrangeMode (ObjectList entries, ObjectList points) {
		this.positions = points;
		this.items = entries;
		this.isArranged = true;
		this.angleStep = 360 / entries.GetCount ();
		this.spread = 5;
		// Centres the spread on GameState.inp's screen position, then clamps it so a circle of
		// maxSpread plus 17 pixels stays on screen.
		this.originX = (int)(GameState.inp.X - CameraViewport.GetShared ().ViewX);
		this.originY = (int)(GameState.inp.Y - CameraViewport.GetShared ().ViewY);
		if (this.originX < this.maxSpread + 17) {
			this.originX = this.maxSpread + 17;
		} else if (this.originX * Controller.Scale > GameScreen.ScreenWidth - this.maxSpread * Controller.Scale - 17f * Controller.Scale) {
			this.originX = (int) ((GameScreen.ScreenWidth - this.maxSpread * Controller.Scale - 17f * Controller.Scale) / Controller.Scale);
		}
		if (this.originY * Controller.Scale < this.maxSpread * Controller.Scale + 17f * Controller.Scale) {
			this.originY = this.maxSpread + 17;
		}
		if (this.originY * Controller.Scale > GameScreen.ViewHeight - this.maxSpread * Controller.Scale - 17f * Controller.Scale) {
			this.originY = (int) ((GameScreen.ViewHeight - this.maxSpread * Controller.Scale - 17f * Controller.Scale) / Controller.Scale);
		}
		this.Show ();
	}

	/// <summary>
	/// Does nothing without MainScene.iyh or when its Direction is 1. If GameState.inh has
	/// Direction 0 and Team -100, it offers RespawnAction instead. Otherwise it opens the
	/// eight-slot ring, each slot pairing an OnKeyUp code with an icon index.
	/// </summary>
	public void OpenMainMenu () {
		if (MainScene.iyh == null || MainScene.iyh.Direction == 1) {
			return;
		}
		if (GameState.inh != null && GameState.inh.Direction == 0 && ((Actor)GameState.inh).Team == -100) {
			GameScreen.OpenDialogWith (StringResources.rlr (), new RespawnAction ());
			return;
		}
		this.isArranged = false;
		ObjectList menu = new ObjectList ();
		menu.Add (this.MakeSlot (StringResources.qid (), 18, 23));
		menu.Add (this.MakeSlot (StringTable.Text182, 9, 13));
		menu.Add (this.MakeSlot (StringTable.Text185, 12, 2));
		menu.Add (this.MakeSlot (StringTable.Text024, 7, 11));
		menu.Add (this.MakeSlot (StringTable.Text181, 8, 12));
		menu.Add (this.MakeSlot (StringTable.Text183, 10, 21));
		menu.Add (this.MakeSlot (StringTable.Text230, 17, 19));
		menu.Add (this.MakeSlot (StringTable.Text413, 16, 6));
		this.SetItems (menu);
		this.justOpened = true;
	}

	/// <summary>
	/// Builds a two-slot ring, but opens nothing while a tutorial page is visible or while the HUD
	/// is the current screen.
	/// </summary>
	public void OpenSecondaryMenu () {
		if (GameScreen.Tutorial != null && IntroScreen.PageVisible) {
			return;
		}
		ObjectList menu = new ObjectList ();
		DrawCommand first = this.MakeSlot (StringTable.Text247, 19, 4);
		menu.Add (first);
		DrawCommand second = this.MakeSlot (StringTable.Text064, 21, 23);
		menu.Add (second);
		if (GameScreen.CurrentScene == Gameplay.Hud.dnv ()) {
			return;
		}
		this.SetItems (menu);
		this.activeTarget = null;
	}
	/// <summary>
	/// Sends the record's drb with MainScene.iyh's team, or -1 when there is none.
	/// </summary>
	private class SelectPetAction : IResettable {

		private ItemRecord item;

		public SelectPetAction (ItemRecord record) {
			this.item = record;
		}

		public void Execute () {
			PacketSender4.GetInstance ().SendIntPairAlt (this.item.drb, MainScene.iyh != null ? MainScene.iyh.Team : -1);
		}
	}

	private class PetSlot : DrawCommand {

		private ItemRecord item;
		private sbyte frame;

		public PetSlot (string label, SelectPetAction action, ItemRecord record) : base (label, action) {
			this.item = record;
		}

		/// <summary>
		/// Draws the catalog icon for the record's dra once that entry's LastUsed is not -1. Until
		/// then it draws the loading sheet, where tiles 0 to 2 each last three frames.
		/// </summary>
		public override void Render (GuiPainter painter, int x, int y) {
			if (ItemCatalog.gde ((short)this.item.dra).LastUsed != -1) {
				ItemCatalog.gcy (painter, this.item.dra, x, y, 3);
				return;
			}
			FormationEditor.loadingSheet.DrawTileScaled (this.frame / 3, x, y, 0, 3, painter);
		}

		public override void Execute () {
			this.frame++;
			if (this.frame >= 9) {
				this.frame = 0;
			}
		}
	}

	private class MonsterSlot : DrawCommand {

		private ItemRecord item;
		private sbyte frame;

		public MonsterSlot (string label, SlotAction action, ItemRecord record) : base (label, action) {
			this.item = record;
		}

		public override void Render (GuiPainter painter, int x, int y) {
			if (ItemCatalog.gde ((short)this.item.dra).LastUsed != -1) {
				ItemCatalog.gcy (painter, this.item.dra, x, y, 3);
				return;
			}
			FormationEditor.loadingSheet.DrawTileScaled (this.frame / 3, x, y, 0, 3, painter);
		}

		public override void Execute () {
			this.frame++;
			if (this.frame >= 9) {
				this.frame = 0;
			}
		}
	}

    /// <summary>
    /// Predicate for List.FindIndex in GroupItems; the string comparison is exact and ordinal.
    /// </summary>
    private sealed class SlotMatcher {

		public string slotName;

		internal bool MatchesName (string name) {
			if (name == this.slotName) {
				return true;
			}
			return false;
		}
    }

	private class SlotAction : IResettable {

		private int slotId;
		private int mode;
		private readonly ItemRecord item;

		public SlotAction (int id, int actionMode, ItemRecord record) {
			this.slotId = id;
			this.item = record;
			this.mode = actionMode;
		}

		/// <summary>
		/// Mode 0 sends only the slot id. Any other mode sends the record's drb with
		/// MainScene.iyh's team, or -1.
		/// </summary>
		public void Execute () {
			if (this.mode == 0) {
				PacketSender4.GetInstance ().SendIntMarkDirty (this.slotId);
				return;
			}
			PacketSender4.GetInstance ().SendIntPairAlt (this.item.drb, MainScene.iyh != null ? MainScene.iyh.Team : -1);
		}
	}

	private class TextSlot : DrawCommand {

		private int iconIndex;

		public TextSlot (string label, int code, int icon) : base (label, code) {
			this.iconIndex = icon;
		}

		public TextSlot (string label, IResettable action, int icon) : base (label, action) {
			this.iconIndex = icon;
		}

		/// <summary>
		/// Icon indices past the sheet's tile count go to row 1: with 20 tiles, icon 23 draws row
		/// 1, column 3. The label is drawn one tile height plus 10 pixels above the icon's point.
		/// </summary>
		public override void Render (GuiPainter painter, int x, int y) {
			int row = 0;
			int column = this.iconIndex;
			if (this.iconIndex >= ItemMenu.cursorStyle.TileCount) {
				row = 1;
				column = this.iconIndex % ItemMenu.cursorStyle.TileCount;
			}
			ItemMenu.cursorStyle.DrawTileIndexed (row, column, x, y, 3, painter);
			Fonts.ValueFont.DrawText (painter, this.Label, (float)(x), (float)(y - ItemMenu.cursorStyle.TileHeight - 10), 2);
		}
	}

	/// <summary>
	/// Slot with a numeric code and no callback, so OnCommand sends its code on to OnKeyUp.
	/// </summary>
	public DrawCommand MakeSlot (string label, int code, int icon) {
		return new TextSlot (label, code, icon);
	}

	/// <summary>
	/// Slot with a callback, which OnCommand runs instead of a code.
	/// </summary>
	public DrawCommand MakeSlotWithAction (string label, IResettable action, int icon) {
		return new TextSlot (label, action, icon);
	}

	private class ActionWrapper : IResettable {

		private IResettable inner;

		public ActionWrapper (IResettable action) {
			this.inner = action;
		}

		public void Execute () {
			this.inner.Execute ();
		}
	}

	private class ReleaseAction : IResettable {

		/// <summary>
		/// Needs MainScene.iyh to be set: sends its team, shows a notice, then passes its label to
		/// ItemCatalog.gda.
		/// </summary>
		public void Execute () {
			PacketSender4.GetInstance ().SendIntV (MainScene.iyh.Team);
			GameScreen.OpenDialog (StringTable.Text371);
			ItemCatalog.gda (MainScene.iyh.Label);
		}
	}

}
}
