/*
 * Runs a singleton pop-up panel tied to an on-screen button that shows up to three tabbed grids of
 * frame animations and turns a tapped cell into a text token. Open records the button position and
 * runs InitLayout, which creates the button images and the list array that Tick dereferences, so
 * Open must be called before Tick or Draw. Each Tick reads the shared GameScreen touch flags to
 * open or close the panel, pick a cell, switch tabs, or drag the grid and tab strip.
 * UpdateScrollPhysics then eases the scroll offsets, and RefreshGrid rebuilds the grid once a
 * freshly loaded list is ready. FindEntry and ParseMarkup map tokens in text back to the matching
 * animations.
 */
using System;
using Core;
using Network;
using App.Localization;
using Gameplay;
using UnityEngine;
namespace App.Core{
public class ScrollPanel: Controller{

	public ScrollPanel(){}



	/// <summary>
	/// Maximum number of animations LoadList will load for each list, indexed by list number.
	/// </summary>
	private int[] listSizes = new int[] { 54,43,28 };
	private int listCount = 3;   // size of listSizes
	public static ScrollPanel Instance;
	public const  sbyte ModeIdle  = 0;
	public const  sbyte ModeBusy = 1;
	
	/// <summary>
	/// Lazily creates the shared instance on first call; later calls return the same object.
	/// </summary>
	public static ScrollPanel GetInstance(){
		if( Instance == null ) return ( Instance = new ScrollPanel() );
		return Instance;
	}
	//button position and panel size
	private int buttonX;
	private int buttonY;
	private int panelWidth;
	private int panelHeight;
	//button frame, size and pos of content area
	private int buttonFrame;
	private int contentX;
	private int contentY;
	private int contentWidth;
	private int contentHeight;
	
	//grid and panel layout
	private int columns;
	private int rows;
	private int panelX;
	private int panelY;
	private int tabWidth;
	private int tabHeight;
	//tab layout
	private int visibleTabs;
	private int tabStride;
	private int pressedTab;
	/// <summary>
	/// Set to 1 when a touch begins outside the open panel; the panel closes only if the release
	/// also lands outside it.
	/// </summary>
	private int pendingClose;
	/// <summary>
	/// Counts tokens inserted from list 0 since the last Open; insertion stops at 5.
	/// </summary>
	private int insertCount;
	private ObjectList items;
	private TextureImage[] buttonImages;
	
	private bool isOpen;
	private bool isShown;
	private bool tapSelected;
	private bool verticalDrag;
	/// <summary>
	/// Set by LoadList and cleared by RefreshGrid once the current list's last animation has a
	/// frame.
	/// </summary>
	private bool layoutDirty;
	
	//for horizontal tabs
	//position offset for scrolling
	private int tabScrollTarget;
	private int tabScroll;
	//motion
	private int tabScrollRemainder;
	private int tabScrollStep;
	
	//for touch screen
	private int tabScrollMax;
	private int lastX;
	private int tabVelocity;
	private int dragOrigin;
	private int flickX;
	private int tabOverscroll;
	private int dragStartFrame;
	
	
	private int dragFrames;
	private int flickFrame;
	private int selectedIndex;
	private int currentList;
	private int scrollTarget;
	private int scroll;
	private int scrollRemainder;
	private int scrollStep;
	//end of touch screen variables
	

	private int scrollMax;
	private int lastY;
	private int scrollVelocity;
	private int flickY;
	private int overscroll;
	
	private FrameAnimationController[] animations;
	private ObjectList[] lists;
	private TextureImage[][] tabIcons;
	
	private BaseScreen listener; //the messenger
	
	bool allLoaded;
	int cellWidth;
	int cellHeight;
	/// <summary>
	/// Associates an id with the sprite ids that SetItems uses to size the grid.
	/// </summary>
	public class PageData{
		public PageData(){}

		public int Id;
		public int[] SpriteIds;
	}
	/// <summary>
	/// Derives every layout value from the button position, then loads shared images only on the
	/// first call. Worked example: tabStride is 57, so visibleTabs is 300/57 = 5, the content area
	/// is 278 wide and 150-55-20 = 75 high.
	/// </summary>
	public void InitLayout(){
		panelWidth = 300;
		panelHeight = 150;
		panelX =  buttonX - panelWidth;
		panelY =  buttonY - EventBus.gio().gid.Height/2 - panelHeight - 10;
		tabWidth = 55;
		tabHeight = 55;
		
		tabStride = tabWidth +2;
		visibleTabs = panelWidth / tabStride;
		contentX = panelX + 11;
		contentY = panelY + tabHeight + 10;
		contentWidth = panelWidth - 22;
		contentHeight = panelHeight - tabHeight - 20;
	
		
		if( buttonImages == null ){
			buttonImages = new TextureImage[2];
			for( int i = 0; i < buttonImages.Length; i++ ){
				// Loads two button images: index 0 is drawn normally and index 1 while the button
				// is held.
				buttonImages[i] = TextureImage.LoadResource( StringTable.GetDefaultLabel() + StringResources.ram() + i );
			}
		}
		//animation lists
		if( lists == null ) lists = new ObjectList[listCount];
	
		// Each tab gets two icon slots that hold the same image.
		if( tabIcons == null ){
			tabIcons = new TextureImage[listCount][];

			tabIcons[0] = new TextureImage[2];
			tabIcons[0][0] = tabIcons[0][1] = TextureImage.LoadResource( StringTable.GetDefaultLabel() + StringResources.ran() );

			tabIcons[1] = new TextureImage[2];
			tabIcons[1][0] = tabIcons[1][1] = TextureImage.LoadResource( StringTable.GetDefaultLabel() + StringResources.rao() );

			tabIcons[2] = new TextureImage[2];
			tabIcons[2][0] = tabIcons[2][1] = TextureImage.LoadResource( StringTable.GetDefaultLabel() + StringResources.rap() );
		}
		
		
		ListMenu.GetInstance().SetLabels( new string[]{ StringResources.GetString5() } );
	}
	
	


	/// <summary>
	/// Marks the layout dirty and, on the first call for a list, loads numbered animations starting
	/// at 1. It stops at the first animation whose player is not in the Loading state right after
	/// LoadPath, and that animation is not added, or stops once listSizes[list] entries are added.
	/// </summary>
	public void LoadList( int list ){
		layoutDirty = true;
		if( lists[list] == null ){
			lists[list] = new ObjectList();
			for( int index = 0; true; ){
				 FrameAnimationController animation = new FrameAnimationController();
				 string name = StringResources.GetString5();
				 
				if ( list == 0 ){
					name = StringResources.raq();
				}else if ( list == 1 ){
					name = StringResources.rar();
				}else if ( list == 2 ){
					name = StringResources.ras();	
				}
				 
				 animation.LoadPath( StringTable.GetDefaultLabel() + StringResources.rat() + name  + ( index + 1 ), true );
				
				index++;
				
				if( animation.Player.State != FrameAnimation.PlaybackState.Loading ){
					 break;
				}
				
				lists[list].Add( animation );		
				//stop once the list is full
				if( index == listSizes[list]) break;	
				
			}//end for
			
		}
		
	}
	
	/// <summary>
	/// Loads and advances lists in order and calls Tick after each one. It returns early while
	/// layoutDirty is still set, so allLoaded becomes true only on a call where every list passes
	/// without leaving the layout dirty.
	/// </summary>
	public void LoadAllLists(){
		if( allLoaded ) return;
		for( int list = 0; list < lists.Length; list++ ){
			LoadList( list );
			if( lists[list] != null ) for ( int i = 0; i < lists[list].GetCount(); i++ ){
				((FrameAnimationController)lists[list].GetAt( i )).Advance();
			}
			Tick();
			if( layoutDirty){
				return;
			}
		}
		allLoaded = true;
	}
	
	/// <summary>
	/// Shows the closed button at the given position, resets the tab and the per-open insert count,
	/// and rebuilds the layout. The screen, if given, receives selections instead of the chat and
	/// text field.
	/// </summary>
	public void Open( int x, int y, BaseScreen screen = null ){
		buttonX = x;
		buttonY = y;
		listener = screen;
		isShown = true;
		isOpen = false;
		buttonFrame = 0;
		currentList = 0;
		insertCount = 0;
		
		InitLayout();

	}
	/// <summary>
	/// Sizes the grid from the first page's first sprite. Worked example: a frame 300 high gives
	/// rows 300/150 = 2, and 10 sprite ids give columns 5. The horizontal scroll range is the total
	/// sprite width minus the panel width, clamped at 0. RefreshGrid later overwrites rows and
	/// columns.
	/// </summary>
	public void SetItems( ObjectList list ){
		items = list;
		currentList = 0;
		rows = PathWalker.LoadSprite( (short)((PageData) list.GetAt( currentList )).SpriteIds[0] ).FrameHeight / panelHeight;
		columns = ((PageData) list.GetAt( currentList )).SpriteIds.Length / rows;
		
		//for touch screen
		tabOverscroll = panelWidth - 5;
		tabScrollMax = ((PathWalker.LoadSprite( (short)((PageData) list.GetAt( currentList )).SpriteIds[0] ).FrameWidth * columns) - panelWidth);
		if( tabScrollMax < 0) tabScrollMax = 0;
		tabScroll = tabScrollTarget = 0;
		
	}
	/// <summary>
	/// Always draws the button; the tab strip and grid are drawn only while the panel is open.
	/// </summary>
	public void Draw( GuiPainter painter, int x, int y ){

		if( isShown ){
			
			if( buttonImages != null ){
				painter.DrawImageAt( buttonImages[ buttonFrame ], x, y, 3 );
	
			}
		
			if( isOpen ){
				GameScreen.Backdrop.DrawOptionList( painter, panelX, panelY, panelHeight , panelWidth , currentList, 70, tabWidth, tabHeight, lists.Length, visibleTabs, null, null, StringResources.GetString5(), -1, -1, false, false, null, 0f, tabIcons );
					
				// Clips to the content area so cells scrolled past its edges are hidden.
				painter.SetClip( contentX, contentY, contentWidth , contentHeight );
					
				// The grid is shifted by the vertical scroll only while no tab is pressed, and the
				// same test undoes the shift afterwards so later drawing is not offset.
				if( pressedTab == -1 ){
					painter.Translate( 0, -scroll );
				}
				
				if( lists != null && lists[currentList] != null ){
					for( int i = 0; i < lists[currentList].GetCount(); i++ ){
						FrameAnimationController animation = (FrameAnimationController) lists[currentList].GetAt( i );
						if( animation.Player.CurrentFrame != null && columns != 0 ){
							// Places cells row by row. Worked example: with 10 columns, item 23
							// goes to column 3 of row 2.
							animation.Draw( painter, contentX + i % columns * cellWidth, contentY + i / columns * cellHeight, 0 );
						}
					}
				}
				if( pressedTab == -1 ){
					painter.Translate( 0, +scroll );
				}
			}
		}
		
	}//end of paint
	
	
	
	/// <summary>
	/// Processes touch input in three phases: press, while held, and release. It then runs scroll
	/// physics, advances the current list's animations, and refreshes the grid if a list was
	/// loaded.
	/// </summary>
	public override void Tick() {//update
		
		// Holding the button shows its pressed frame and locks input to this panel.
		if( GameScreen.IsTouchActive && GameScreen.PointInRectInt( (buttonX-buttonImages[0].TileWidth()/2), buttonY-buttonImages[0].TileHeight()/2, buttonImages[0].TileWidth(), buttonImages[0].TileHeight() )){
			GameScreen.IsTouchActive = false;
			IsLocked = true;
			buttonFrame = 1;
		}
		
		if( GameScreen.IsTouchBegan ){
			//if touching outside the panel, close it
			if( !GameScreen.PointInRectInt( panelX, panelY, panelWidth, panelHeight ) && isOpen){
				GameScreen.IsTouchBegan = false;
				IsLocked = true;
				pendingClose = 1;//should close later
			}
		
		 
			// A touch inside the grid starts a vertical drag measured from the current scroll
			// target.
			if( isOpen && GameScreen.PointInRectInt( contentX, contentY, contentWidth, contentHeight ) ){
				IsLocked = true;
				GameScreen.IsTouchBegan = false;
				
				lastX = GameScreen.PointerX;//current x position
				lastY = GameScreen.PointerY;//current y position
				dragOrigin = scrollTarget;//current scroll position
				dragStartFrame = dragFrames;
				verticalDrag = true;
			}
			
			//if touching a tab, remember it
			if( lists != null ){
				for( int tab = 0; tab < lists.Length; tab++ ){
					// Tab hit boxes start half a stride in from the panel edge and move with the
					// horizontal tab scroll.
					if( GameScreen.PointInRectInt( panelX + tabStride/2 + tab*tabStride - tabScroll, panelY, tabStride, tabHeight ) ){
						GameScreen.IsTouchBegan = false;
						lastX = GameScreen.PointerStartX; //current x
						dragOrigin = tabScrollTarget; //current tab scroll position
						dragStartFrame = dragFrames;
						IsLocked = true;
						pressedTab = tab;
						break;
					}
				}
			}
		}
		//if dragging
		if( IsLocked ) {
			if( GameScreen.IsTouchActive ) {
				int deltaX = lastX - GameScreen.PointerX;//change width
				int deltaY = lastY - GameScreen.PointerY;//change height
				lastX = GameScreen.PointerX;//update x
				lastY = GameScreen.PointerY;//update y
				dragFrames++;
				
				if( isOpen && verticalDrag){//if the panel is open and scrolling vertically
					// A touch counts as a tap only if it lasted under 5 frames and moved under 2
					// pixels vertically; otherwise it is a drag.
					long elapsed = dragFrames - dragStartFrame;
					// Every second frame the pointer position and frame number are sampled as the
					// reference point for measuring a flick.
					if( dragFrames % 2 == 0 ){
						flickY = GameScreen.PointerY;
						flickFrame = dragFrames;
					}
					
					scrollVelocity = 0;
					//if not dragging too much, then select an item
					if( elapsed < 5 && UnityEngine.Mathf.Abs( deltaY ) < 2 ){
						int row;
						int column;
						row = (scrollTarget+GameScreen.PointerY-contentY)/cellWidth;
						column = (GameScreen.PointerX-contentX)/cellWidth;
						// Converts the pointer to a grid index. An index outside the current list
						// becomes -1, so releasing selects nothing.
						selectedIndex = row*columns+column;
						
						if( selectedIndex < 0 ) selectedIndex = 0;
						
						if( selectedIndex >= 0 && selectedIndex < lists[currentList].GetCount() ){
							
						}else{//used for dragging
							selectedIndex = -1;
						}
						tapSelected = true;
					}else{	//else, dragging
						tapSelected = false;
					}
					//vertical scroll parameters
					if( scrollTarget < 0 || scrollTarget > scrollMax ) {
						scrollTarget = dragOrigin + deltaY/2;
						dragOrigin = scrollTarget;
					}else{
						// The scroll target follows half the finger movement. Worked example:
						// moving the finger up 10 pixels scrolls the grid 5 pixels further.
						scrollTarget = dragOrigin + deltaY/2;
						dragOrigin = scrollTarget;
					}
					scroll = scrollTarget;
					
				}
				if( pressedTab != -1 && (GameScreen.PointInRectInt( panelX, panelY, visibleTabs*tabStride, tabHeight ))) {
	
					
					if( dragFrames % 2 == 0 ) {
						flickX = GameScreen.PointerX;
						flickFrame = dragFrames;
					}
					
					if( tabScrollTarget < 0 || tabScrollTarget > tabScrollMax ) {
						tabScrollTarget = dragOrigin+deltaX/2;
						dragOrigin = tabScrollTarget;
					}else{
						tabScrollTarget = dragOrigin+deltaX/2;
						dragOrigin = tabScrollTarget;
					}
					tabScroll = tabScrollTarget;
				}
			}
			//when finishing dragging
			if ( GameScreen.IsDragging ) {
				IsLocked = false;
				verticalDrag = false;
	

				//         All touch input is handled here
				if( GameScreen.PointInRectInt( buttonX - buttonImages[0].TileWidth()/2, buttonY - buttonImages[0].TileHeight()/2, buttonImages[0].TileWidth(), buttonImages[0].TileHeight() ) ){
					GameScreen.IsDragging = false;
					buttonFrame = 0;
					isOpen = true;
					if( TouchScreenKeyboard.visible){
						TouchKeyboard.Close();
					}
					LoadList( currentList );
				}else if( !GameScreen.PointInRectInt( panelX, panelY, panelWidth, panelHeight ) && isOpen && pendingClose == 1){
						 
					isOpen = false;
					currentList = 0;
					GameScreen.IsDragging = false;
					pendingClose = 0;
				}
				// A tap on a valid cell sends a token. For list 0 it appends a marked token to the
				// text field or passes it to the listener, up to five per Open. For other lists it
				// sends a list prefix plus the index. The panel then closes in every case and all
				// animations stop.
				if( tapSelected ){
					if ( selectedIndex < lists[currentList].GetCount() && selectedIndex != -1 ){
						if ( currentList != 0 ){
							
							string prefix = StringResources.GetString5();
							if( currentList == 1 ){
								prefix = StringResources.rau();
							}
							else if ( currentList == 2 ){
								prefix = StringResources.rav();
							}
							if( listener == null ){
								EventBus.gic.gif.Say( prefix + selectedIndex );
							}else{
								listener.OnIndexChanged( 1 );
								listener.OnCommand( prefix + selectedIndex );
							}
						}else if( insertCount < 5 ){
							if( listener == null ){
								EventBus.gic.gid.SetText( EventBus.gic.gid.GetText() + StringResources.ovc() + selectedIndex + StringResources.GetString78() );
							}else{
								listener.OnIndexChanged( 0 );
								listener.OnCommand( StringResources.ovc() + selectedIndex + StringResources.GetString78() );
							}	
							insertCount++;
						}
						
					}
					//and close the panel
					isOpen = false;
					GameScreen.IsDragging = false;
					tapSelected = false;
					currentList = 0;
					StopAll();
				}

				if( pressedTab != -1 ){//if we are changing to a different tab
					int frames = dragFrames - flickFrame;//for velocity control
					int distance = flickX - GameScreen.PointerX;
					// A flick longer than 40 pixels within 10 frames, while the tab scroll is
					// strictly inside its range, starts momentum. Worked example: 60 pixels over 3
					// frames gives a velocity of 200, which moves the strip 20 pixels on the next
					// tick.
					if( TrigMath.Abs( distance ) > 40 && frames < 10 && tabScrollTarget > 0 && tabScrollTarget < tabScrollMax ){
						tabVelocity = distance/frames * 10;
					}
					flickFrame = -1;
					
					// The tab switches only if the total horizontal drag stayed under 10 pixels,
					// so a swipe across the tabs just scrolls them.
					if( TrigMath.Abs( GameScreen.GetDragDeltaX() ) < 10 ){
						if( pressedTab != currentList ) LoadList( pressedTab );	
						currentList = pressedTab;
					}
					pressedTab = -1;
				}
				
				if( buttonFrame == 1 ) buttonFrame = 0;
				
				dragFrames = 0;    
			}     
		}
		
		UpdateScrollPhysics();
		
		if( lists[currentList] != null ){
			for( int i = 0; i < lists[currentList].GetCount(); i++ ){
				((FrameAnimationController)lists[currentList].GetAt( i )).Advance();
			}
		}
		
		if( layoutDirty ){
			RefreshGrid();
		}
		
	}//end of update
	
	/// <summary>
	/// Waits until the current list's last animation has a frame, then sizes cells from the second
	/// animation. Worked example: a 16-pixel tile uses a gap of 13, so cells are 29 wide and
	/// columns = 278/29 + 1 = 10. With 54 items that gives 5 rows, and a scrollMax of 29*5 - 75 +
	/// 29 = 99. The scroll is reset to the top.
	/// </summary>
	private void RefreshGrid(){
		if( lists[currentList] == null || lists[currentList].GetCount() == 0 || ((FrameAnimationController)lists[currentList].GetAt( lists[currentList].GetCount() -1)).Player.CurrentFrame==null ) return;
		StopAll();
		int gap = ((FrameAnimationController)lists[currentList].GetAt(1)).Player.CurrentFrame.TileWidth() == 16 ? 13:11;
		cellWidth = ((FrameAnimationController)lists[currentList].GetAt(1)).Player.CurrentFrame.TileWidth() + gap;
		cellHeight = ((FrameAnimationController)lists[currentList].GetAt(1)).Player.CurrentFrame.TileHeight() + gap;
		columns = contentWidth/cellWidth+1;
		rows = lists[currentList].GetCount() / columns;
		overscroll = contentHeight - 5;
		scroll = scrollTarget = 0;
		scrollMax = cellHeight*rows-contentHeight+cellHeight;
		if( scrollMax < 0){
			scrollMax = 0;
		}
		layoutDirty = false;
	}
	
	/// <summary>
	/// Stops every animation in every loaded list, not only the current one.
	/// </summary>
	private void StopAll(){
		for( int list = 0; list < lists.Length; list++ ){
				for( int i = 0; lists[list] != null && i < lists[list].GetCount(); i++ ){
					((FrameAnimationController)lists[list].GetAt( i )).Stop();
				}
			}	
	}
	
	/// <summary>
	/// Returns null for the empty marker, a token that cannot be parsed, an index out of range, or
	/// an unrecognised list name. The first character selects the form. One form holds a plain
	/// index into list 0. The other holds a name followed by digits, where the name chooses list 1
	/// or 2 and the digits give the index. Lists are loaded on demand.
	/// </summary>
	public FrameAnimationController FindEntry( string key ){
		if ( key.Equals( StringResources.GetString5() ) ){
			return null;
		}
		string prefix = key.Substring(0, 1);
		key = key.Substring( 1, key.Length - 1 );
		if( prefix.Equals( StringResources.ovc() ) ){
			if( lists[0] == null ){
				LoadList( 0 );
			}
			int index;
			if( !int.TryParse( key, out index ) || index < 0 || index >= lists[0].GetCount() ) return null;
			return (FrameAnimationController)lists[0].GetAt( index );
		}else if ( prefix.Equals( StringResources.GetString519() ) ){
			int number = 0;
			int digitAt = 0;
			// Skips characters until the first digit; the text before it is the list name and
			// everything after it must parse as a number.
			while ( digitAt < key.Length && int.TryParse( key.Substring( digitAt , 1 ),out number ) == false ){
				digitAt++;
			}
			if( digitAt >= key.Length ) return null;
			string name = key.Substring( 0, digitAt );			
			if( !int.TryParse( key.Substring( digitAt , key.Length - digitAt ), out number ) ) return null;
			int list = -1;//-1  unsupported list type
			if( name.IndexOf( StringResources.raw() ) != -1 ) {
				list = 1;
			}else if ( name.IndexOf( StringResources.rax() ) != -1 ){
				list = 2;
			}
			if( list != -1){
				if( lists[list] == null ){
					LoadList( list );
				}
				if( number < 0 || number >= lists[list].GetCount() ) return null;
				return (FrameAnimationController)lists[list].GetAt( number );
			}
		}
		return null;
	}
	
	/// <summary>
	/// Splits the text around tokens. parts[0] receives each preceding text run followed by a
	/// placeholder string, and parts[1] receives each token's animation. A list-0 marker is taken
	/// whenever one exists anywhere in the remaining text, even if the other marker appears
	/// earlier. At most 5 tokens are handled. If a token has no match, the method returns at once
	/// without adding the rest of the text.
	/// </summary>
	public bool ParseMarkup( string source, ObjectList[] parts ) {
		
		string text = source;
		bool found = false;
		int count = 0;
		
		while(true) {
			int start;
			if( text.IndexOf( StringResources.ovc() ) != -1 ) start = text.IndexOf( StringResources.ovc() );
			else if( text.IndexOf( StringResources.GetString519() ) != -1 ) start = text.IndexOf( StringResources.GetString519() );
			else break;
			if( count >= 5 ) break;
			
			found = true;
			string rest = text.Substring( start, text.Length - start );
			
			// A token runs up to the terminator string or to the end of the text; the remaining
			// text resumes at the terminator.
			int end = rest.IndexOf( StringResources.GetString78() ) != -1 ? rest.IndexOf( StringResources.GetString78() ) : rest.Length;
			string token = rest.Substring(0, end);
			parts[0].Add( ( text.Substring( 0, start) ) );
			parts[0].Add( ( StringResources.ovb() ) );
			text = text.Substring( end + start, text.Length - end - start );
			FrameAnimationController entry = GetInstance().FindEntry( token );
			count++;
			if( entry == null ) return found;
			parts[1].Add( entry );

		}
		
		parts[0].Add( ( text ) );
		return found;
	}


	public override void Update() {
		isOpen = false;
	}
	
	public bool IsPanelOpen(){
		return isOpen;
	}
	/// <summary>
	/// Eases both scroll offsets toward their targets. Momentum decays by a tenth per tick and
	/// stops once it falls below 10; past either end it also loses a quarter and moves at half
	/// speed. Once released, an offset beyond its range is pulled back inside.
	/// </summary>
	public void UpdateScrollPhysics(){
		if( scrollVelocity != 0 ){
			if( scroll < 0 || scroll > scrollMax ){
				scrollVelocity -= scrollVelocity / 4;
				scroll += ( scrollVelocity / 20 );
				if ( scrollVelocity / 10 <= 1 )
					scrollVelocity = 0;
			}
			
			if( scroll < 0 ){
				if( scroll < -overscroll / 2 ){
					scroll = - overscroll / 2;
					scrollTarget = 0;
					scrollVelocity = 0;
				}
			}
			else if( scroll > scrollMax ){
				if( scroll > scrollMax + overscroll / 2 ){
					scroll = scrollMax + overscroll / 2;
					scrollTarget = scrollMax;
					scrollVelocity = 0;
				}
			}
			else
				scroll += ( scrollVelocity / 10 );
			scrollTarget = scroll;
			
			scrollVelocity -= scrollVelocity / 10;
			if (scrollVelocity / 10 == 0 )
				scrollVelocity = 0;
		}
		else if( !IsLocked ){
			if( scroll < 0 ){
				scrollTarget = -3;
			}
			else if( scroll > scrollMax ){
				scrollTarget = scrollMax;
			}
		}
		if( scroll != scrollTarget ){
			// Moves a quarter of the remaining gap per tick and keeps fractions in the low 4 bits.
			// Worked example: a gap of 3 adds 12, which moves nothing yet; the next tick reaches
			// 24, moves 1 and keeps 8.
			scrollStep = ( scrollTarget - scroll ) << 2;
			scrollRemainder += scrollStep;
			scroll += ( scrollRemainder >> 4 );
			scrollRemainder &= 15;
		}
		// Applies the same momentum, clamping and easing to the horizontal tab strip.
		if (tabVelocity != 0) {
			if (tabScroll < 0 || tabScroll > tabScrollMax) {
				tabVelocity -= tabVelocity/4;
				tabScroll +=(tabVelocity/20);
				if (tabVelocity/10 <= 1)
					tabVelocity = 0;
			}
			if (tabScroll < 0) {
				if (tabScroll < -tabOverscroll/2) {
					tabScroll = -tabOverscroll/2;
					tabScrollTarget = 0;
					tabVelocity = 0; 
				}
			}
			else if (tabScroll > tabScrollMax) {
				if (tabScroll < tabScrollMax + tabOverscroll/2) {
					tabScroll = tabScrollMax+tabOverscroll/2;
					tabScrollTarget = tabScrollMax;
					tabVelocity = 0; 
				}
			}
			else
				tabScroll +=(tabVelocity/10);
			tabScrollTarget = tabScroll;
			tabVelocity -= tabVelocity/10;
			if (tabVelocity/10 == 0)
				tabVelocity = 0;
		} else if (!IsLocked) {
			if (tabScroll < 0) {
				tabScrollTarget = 0;
			}
			else if (tabScroll > tabScrollMax) {
				tabScrollTarget = tabScrollMax;
			}
		}
		if (tabScroll != tabScrollTarget) {
			tabScrollStep = (tabScrollTarget - tabScroll)<<2;
			tabScrollRemainder += tabScrollStep;
			tabScroll += (tabScrollRemainder >> 4);
			tabScrollRemainder &= 15;
		}
	}
}}
