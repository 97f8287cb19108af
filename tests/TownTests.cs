using App.Core;
using App.Dialogs;
using Core;
using Game;
using Gameplay;
using Network;
using System.Reflection;
using Xunit;

// The town/farm (TownScreen, ServerPacketHandler3 answering PacketSender3), from the world's menu, against town.txt.
public class TownTests : IDisposable
{
    public TownTests() { GameHost.EnterWorld(); }

    // the town's home button (the header's first icon) asks for the world again (-1 [8]); the server sends it (80)
    public void Dispose()
    {
        if (GameScreen.CurrentScene != TownScreen.GetInstance()) return;
        int worlds = GameHost.ServerLog.Split("recv -1 ").Length;
        GameHost.Run("tap 23 18");
        // both sessions ask (-1 goes to both) and both get the world
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Split("recv -1 ").Length == worlds + 2, 3000));
        GameHost.Run("wait 5");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == MainScene.GetInstance(), 3000));
    }

    static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(owner)!;

    // taps the middle of a label the last frame drew, as the player taps a command's text
    static void Tap(string label) => ScreenTests.Tap(label);

    // the world's Menu soft key, then Farm; the server asks (102) and OK lets the player into the town
    static void EnterTown()
    {
        if (GameScreen.CurrentScene == TownScreen.GetInstance()) return;
        Tap("Menu");
        Tap(StringTable.Text269);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Go into your farm?"), 3000));
        Tap("Yes, I accept");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == TownScreen.GetInstance() && TownScreen.mapCells.GetCount() > 0, 5000));
    }

    [Fact]
    public void TheWorldMenusFarmAsksThenOpensThePlayersTownWithTheCityTheServerSends()
    {
        Tap("Menu");
        Tap(StringTable.Text269);
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Go into your farm?"), 3000));
        Tap("Yes, I accept");
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == TownScreen.GetInstance(), 5000));
        GameHost.Run("wait 5");
        Assert.Equal(Game.GameBootstrap.Connection.Team, TownScreen.activeCityId);
        Assert.Equal(4, TownScreen.mapCells.GetCount());
        Assert.False(TownScreen.isBattleMode);
        // the fields stand where the town's places (71) put them, on the tiles 74 brought
        TileOverlay first = (TileOverlay)TownScreen.mapCells.GetAt(0);
        Assert.Equal((2, 3), (first.TileX, first.TileY));
        Assert.Contains("recv 102 (2 bytes): byte 1, byte 0", GameHost.ServerLog);
        Assert.Contains("recv 69 (4 bytes): int 1", GameHost.ServerLog);
    }

    // the middle of item i of the popup action bar (ItemMenu), in screen pixels
    static string BarTap(int i)
    {
        var bar = ItemMenu.GetInstance();
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        return $"tap {(int)((bar.left + Controller.Lives / 4 + i * bar.itemWidth + bar.itemWidth / 2) * scale)} {(int)((bar.listTop + bar.height / 2 + GameScreen.TopOffset) * scale)}";
    }

    // a town field in screen pixels
    static string FieldTap(TileOverlay field)
    {
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth * Controller.Scale;
        return $"tap {(int)((field.X - CameraViewport.GetShared().ViewX) * scale)} {(int)((field.Y - CameraViewport.GetShared().ViewY) * scale)}";
    }

    // a tap on a field opens its action bar
    static void OpenBar(TileOverlay field)
    {
        GameHost.Run("wait 30"); // the camera settles on the town
        GameHost.Run(FieldTap(field));
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == ItemMenu.GetInstance(), 3000));
        GameHost.Run("wait 8");
    }

    [Fact]
    public void AFieldIsPlantedTendedAndHarvestedThroughItsActionBar()
    {
        EnterTown();
        var field = (TileOverlay)TownScreen.mapCells.GetAt(0);
        // an empty field's bar: the warehouse (the seeds), then a seed, then the fields to sow; 66 [1 0 1] plants it
        OpenBar(field);
        GameHost.Run(BarTap(0), "wait 10");
        Assert.Contains("Wheat (3)", GameHost.Labels);
        GameHost.Run(BarTap(0), "wait 10", FieldTap(field), "wait 10");
        Assert.True(GameHost.RunUntil(() => field.EventId == 1, 3000));
        Assert.Equal(2, ((Template)TownScreen.inventory.GetAt(0)).Value);
        // a notice for when it is ripe (an hour less five minutes)
        Assert.True(Unity.Notifications.Android.AndroidNotificationCenter.Scheduled.ContainsKey(1));
        // 100: an hour on the field is ripe and has weeds
        Assert.True(GameHost.RunUntil(() => field.Variant == 5 && field.HasLeftIcon, 3000));
        Tap(StringTable.Text248);

        // a planted field's bar ends with the tools in store: the watering can (65 [1 0 101]) is used up by one
        var can = Template.FindById(TownScreen.storage, 101);
        OpenBar(field);
        GameHost.Run(BarTap(6), "wait 10");
        Assert.True(GameHost.RunUntil(() => can.Value == 1, 3000));
        Assert.Contains("recv 65 (12 bytes): int 1, int 0, int 101", GameHost.ServerLog);

        // Harvest (the bar's fifth) picks the ripe fields to collect: 64 [1 0]; 64/4 crops go to the stock, the field is free again
        Assert.True(GameHost.RunUntil(() => TownScreen.pendingAction == -1, 3000));
        OpenBar(field);
        GameHost.Run(BarTap(4), "wait 10", FieldTap(field), "wait 10");
        Assert.True(GameHost.RunUntil(() => field.EventId == -1, 3000));
        Assert.Contains("recv 64 (8 bytes): int 1, int 0", GameHost.ServerLog);
        Assert.Equal(4, TownScreen.FindStockById(1).Value);
        Tap(StringTable.Text248);
    }

    // a point of the town's map (pixels) in screen pixels
    static string MapTap(int x, int y)
    {
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth * Controller.Scale;
        return $"tap {(int)((x - CameraViewport.GetShared().ViewX) * scale)} {(int)((y - CameraViewport.GetShared().ViewY) * scale)}";
    }

    // a tap just above an animal's feet opens its bar (ItemMenu): the medicine first, then the feed, then selling it
    static void OpenAnimalBar(CreatureUnit cow)
    {
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == null && TownScreen.pendingAction == -1, 3000));
        GameHost.Run(MapTap(cow.X, cow.Y - 10));
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == ItemMenu.GetInstance() && ItemMenu.GetInstance().isHorizontal, 3000));
    }

    [Fact]
    public void AnAnimalIsFedAndHealedFromItsBarAndItsPensSignCollectsItsProducts()
    {
        EnterTown();
        GameHost.Run("wait 30");
        var cow = (CreatureUnit)TownScreen.units.GetAt(0);
        Assert.Equal((50, 50, true), (cow.UnitType, cow.HealthPercent, cow.CanPursue));

        // the player walks to open ground (a tap on the floor); a tap on the cow opens its bar: the medicine, the feed, selling
        // it; the feed is thrown before the player, the hungry cow walks to it and eats it (65 [1 0 105]); 101: fed
        var player = GameBootstrap.Connection;
        GameHost.Run(MapTap(240, 168));
        Assert.True(GameHost.RunUntil(() => System.Math.Abs(player.X - 240) <= 2 && System.Math.Abs(player.Y - 168) <= 2 && player.State == 0, 5000));
        OpenAnimalBar(cow);
        Assert.Equal("Medicine (1)", ((DrawCommand)ItemMenu.GetInstance().items.GetAt(0)).Label);
        Assert.Equal("Cow feed (4)", ((DrawCommand)ItemMenu.GetInstance().items.GetAt(1)).Label);
        GameHost.Run(BarTap(1), "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 65 (12 bytes): int 1, int 0, int 105"), 40000));
        Assert.True(GameHost.RunUntil(() => !cow.CanPursue && Template.FindById(TownScreen.storage, 105).Value == 3, 3000));
        // the other feed thrown stays on the ground: the cow, hungry again when the town is next loaded, would eat it and the
        // server's 101 closes any dialog then open (Network2.EndRequest), so the tests after this one go on without it
        TownScreen.Drops[0].Clear();
        TownScreen.Drops[1].Clear();

        // the medicine (the bar's first): 65 [1 0 106] uses it up; 101 brings the cow back to health
        OpenAnimalBar(cow);
        GameHost.Run(BarTap(0), "wait 5");
        Assert.True(GameHost.RunUntil(() => cow.HealthPercent == 100, 3000));
        Assert.Contains("recv 65 (12 bytes): int 1, int 0, int 106", GameHost.ServerLog);
        Assert.Null(Template.FindById(TownScreen.storage, 106));

        // its pen's sign (tile 87 where the town's places put the first pen): a tap walks there and collects (54 [1 0]); 54
        // brings its 3 products to the goods
        var sign = (GridPoint)TownScreen.leftPanel.GetAt(0);
        GameHost.Run(MapTap(sign.X + 12, sign.Y + 12));
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 54 (8 bytes): int 1, int 0"), 10000));
        Assert.True(GameHost.RunUntil(() => Template.FindById(TownScreen.shopGoods, 50) is Template milk && milk.Value == 3, 3000));
    }

    [Fact]
    public void TheMarketStallShowsItsSlotsCollectsASoldOneListsAnItemAndCloses()
    {
        EnterTown();
        GameHost.Run("tap 23 18", "wait 5");
        Dispose();
        OpenStallPrompt(1);
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == ItemBoxWindow.GetInstance(), 3000));
        var stall = ItemBoxWindow.GetInstance();
        var slots = Field<ObjectList>(stall, "items");
        Assert.Contains("Wheat", GameHost.Labels);
        Assert.Contains("Fertiliser", GameHost.Labels);
        // 103/0 sends 'sold' first and 'expired' only for a slot not sold: the sold one is locked, the other marked
        var sold = (ItemBoxWindow.ItemSlot)slots.GetAt(0);
        var expired = (ItemBoxWindow.ItemSlot)slots.GetAt(1);
        Assert.True(sold.IsLocked && !sold.IsMarked);
        Assert.True(expired.IsMarked && !expired.IsLocked);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 103 (1 bytes): byte 8"), 3000));

        // the sold slot, picked as the window opens, collects at a tap (103 [int 0]); 103/4 empties it
        GameHost.Run("tap 160 100", "wait 3");
        Assert.True(GameHost.RunUntil(() => slots.GetAt(0) == null, 3000));
        Assert.Contains("recv 103 (4 bytes): int 0", GameHost.ServerLog);
        // the expired slot (a tap picks it, the next one uses it) takes its item back (103 [int 1]); 103/4 empties it
        GameHost.Run(SlotTap(1), "wait 3", SlotTap(1), "wait 3");
        Assert.True(GameHost.RunUntil(() => slots.GetAt(1) == null, 3000));

        // an empty slot opens the sale window on the first of the goods, with that item's limits (6 owned, price up to 10,
        // starting at 5)
        // (the first tap on a slot picks it, the next one uses it)
        GameHost.Run("tap 170 150", "wait 3", "tap 170 150", "wait 3");
        var sale = TradeWindow.GetInstance();
        Assert.Same(sale, GameScreen.ActiveModal);
        Assert.Equal(6, Field<int[]>(sale, "maxValues")[0]);
        Assert.Equal((10, 5), (Field<int[]>(sale, "maxValues")[1], Field<int[]>(sale, "values")[1]));
        Tap(StringTable.ConfirmLabel);
        Tap(StringTable.ConfirmLabel);
        Assert.True(GameHost.RunUntil(() => slots.GetAt(2) is ItemBoxWindow.ItemSlot listed && listed.ItemId == 1, 3000));
        Assert.Contains("recv 103 (11 bytes): byte 2, short 1", GameHost.ServerLog);

        // a tap outside closes the stall
        GameHost.Run("tap 20 300", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    // a point of the workshop's slot row (row -1) or recipe grid (rows 0, 1), as CraftingPanel lays them out
    static string CraftTap(int row, int column)
    {
        int left = GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth * 5 / 6 / 2 + 15, top = GameScreen.ViewHeight / 2 - GameScreen.ViewHeight * 7 / 8 / 2 + Fonts.HeaderFont.LineHeight();
        int w = Gameplay.Hud.SlotFrames[0].TileWidth(), h = Gameplay.Hud.SlotFrames[0].TileHeight();
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        return $"tap {(int)((left + (w + 5) * column + w / 2) * scale)} {(int)(((row < 0 ? top + 15 : top + h + 32 + (h + 5) * row) + h / 2) * scale)}";
    }

    [Fact]
    public void TheWorkshopCraftsInAFreeSlotCancelsAndCollectsAFinishedJob()
    {
        EnterTown();
        Dispose();
        Tap("Menu");
        GameHost.Run("drag 400 380 400 180 5", "wait 10"); // the menu's last entries
        Tap(StringTable.PanelTitle);
        var workshop = CraftingPanel.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == workshop, 3000));
        // 91/0 sends a row's needed count before the owned one
        var row = (CraftingPanel.IngredientRow)Field<ObjectList>(workshop, "ingredients").GetAt(0);
        Assert.Equal((2, 6), (row.required, row.owned));

        // the first slot, then the bread recipe: Craft sends 91 [2 0 5]; 91/1 queues it for a second, with a notice for when it is done
        GameHost.Run(CraftTap(-1, 0), "wait 3", CraftTap(0, 0), "wait 3");
        Tap(StringTable.CraftLabel);
        Assert.True(GameHost.RunUntil(() => ((CraftingPanel.SlotData)Field<ObjectList>(workshop, "slots").GetAt(0)).RecipeId == 5, 3000));
        Assert.Contains("recv 91 (4 bytes): byte 2, byte 0, short 5", GameHost.ServerLog);
        Assert.True(Unity.Notifications.Android.AndroidNotificationCenter.Scheduled.ContainsKey(5));

        // the busy slot shows its progress (91 [0 0]) and Cancel (91 [2 0 -1]) frees it
        Tap(StringTable.CancelLabel);
        Tap(StringTable.YesText);
        Assert.True(GameHost.RunUntil(() => ((CraftingPanel.SlotData)Field<ObjectList>(workshop, "slots").GetAt(0)).RecipeId == -1, 3000));

        // crafted again and left to finish, a tap on the slot collects it (91 [4 0] -> 91/2)
        GameHost.Run(CraftTap(-1, 0), "wait 3", CraftTap(0, 0), "wait 3");
        Tap(StringTable.CraftLabel);
        Assert.True(GameHost.RunUntil(() => ((CraftingPanel.SlotData)Field<ObjectList>(workshop, "slots").GetAt(0)).IsComplete, 5000));
        GameHost.Run(CraftTap(-1, 0), "wait 3");
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 91 (2 bytes): byte 4, byte 0"), 3000));
        Assert.True(GameHost.RunUntil(() => ((CraftingPanel.SlotData)Field<ObjectList>(workshop, "slots").GetAt(0)).RecipeId == -1, 3000));

        // a tap outside closes it
        GameHost.Run("tap 790 240", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheTownsEventWindowCountsDownAndCloses()
    {
        EnterTown();
        // 95 as the server announces an event: two countdowns (1 and 2 minutes) and Join
        var payload = new ByteWriter();
        foreach (int value in new[] { 1, 2, 10, 5, 1 }) payload.WriteInt32(value);
        payload.WriteUtf8String("Harvest festival: bring your best crops to the town square and win seeds, tools and gold");
        PacketDispatcher.GetInstance().HandleMessage(new Packet(95, payload.ToArray()));
        var window = Gameplay.MessageWindow.GetInstance();
        Assert.Same(window, GameScreen.ActiveWindow);
        Assert.Equal(new[] { 60, 120 }, Gameplay.MessageWindow.Timers);
        GameHost.Run("wait 5");
        Assert.Contains(GameHost.Labels, l => l.Contains("Harvest festival"));
        Assert.True(GameHost.RunUntil(() => Gameplay.MessageWindow.Timers[0] == 59, 3000));
        // its close button (the top right corner) closes it
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        GameHost.Run($"tap {(int)((GameScreen.ScreenWidth - 25) * scale)} {(int)((30 + GameScreen.TopOffset) * scale)}", "wait 5");
        Assert.Null(GameScreen.ActiveWindow);
    }

    // ---- round 2 (16b): the market, an extra stall slot, the weather, the town's event icon ----

    // the world menu's stall opens its prompt (ItemBoxWindow.ShowPrompt, a row of icons): 0 the market, 1 the player's own stall
    static void OpenStallPrompt(int icon)
    {
        Tap("Menu");
        Tap(StringTable.ItemBoxTitles[0]);
        var prompt = ScrollableListMenu.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.OverlayScreen == prompt && prompt.isExpanded, 3000));
        int size = Field<int>(prompt, "itemSize"), x = Field<int>(prompt, "menuX") - size - 5 + icon * (size + 5) + size / 2;
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        GameHost.Run($"tap {(int)(x * scale)} {(int)((Field<int>(prompt, "menuY") + GameScreen.TopOffset) * scale)}", "wait 10");
    }

    // slot i of the stall's or the market's grid (two a row), in screen pixels
    static string SlotTap(int i)
    {
        var box = ItemBoxWindow.GetInstance();
        var image = Field<TextureImage>(box, "slotImage");
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        int x = Field<int>(box, "listX") + 5 + i % 2 * (image.TileWidth() + 5) + image.TileWidth() / 2;
        int y = Field<int>(box, "listY") + 5 + i / 2 * (image.TileHeight() + 5) + image.TileHeight() / 2;
        return $"tap {(int)(x * scale)} {(int)((y + GameScreen.TopOffset) * scale)}";
    }

    // a button of the window's header: the refresh (right) or the back arrow (left), 23 pixels each
    static string HeaderTap(bool refresh)
    {
        var box = ItemBoxWindow.GetInstance();
        int centerX = Field<int>(box, "centerX"), top = Field<int>(box, "centerY") - Field<int>(box, "height") / 2, width = Field<int>(box, "width");
        int x = refresh ? centerX + width / 2 - 15 - 23 + 11 : centerX - width / 2 + 10 + 11;
        int y = refresh ? top + Fonts.TitleFont.GetHeight() + 10 + 11 : top + 7 + 11;
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        return $"tap {(int)(x * scale)} {(int)((y + GameScreen.TopOffset) * scale)}";
    }


    [Fact]
    public void TheMarketListsItemsShowsAnItemsOffersBuysOneGoesBackAndRefreshes()
    {
        EnterTown(); // the catalogue
        Dispose();
        // the prompt's first icon: the market (103 [1 0]), its items with the time to its next refresh
        OpenStallPrompt(0);
        var market = ItemBoxWindow.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == market && Field<string>(market, "title") == StringTable.ItemBoxTitles[1], 3000));
        Assert.Contains("recv 103 (2 bytes): byte 1, byte 0", GameHost.ServerLog);
        Assert.InRange(Field<int>(market, "remainingSeconds"), 85, 90);
        GameHost.Run("wait 3");
        Assert.Contains("Wheat", GameHost.Labels);
        Assert.Contains("Fertiliser", GameHost.Labels);

        // an item (a tap picks it, the next one uses it) asks its offers (103 [1 1 short 1]): the window takes its name
        int offers = GameHost.Count("recv 103 (4 bytes): byte 1, byte 1, byte 0 | rest 01");
        GameHost.Run(SlotTap(0), "wait 3", SlotTap(0), "wait 3");
        Assert.True(GameHost.RunUntil(() => Field<string>(market, "title") == "WHEAT", 3000));
        var offer = (ItemBoxWindow.ItemSlot)Field<ObjectList>(market, "items").GetAt(0);
        Assert.Equal((7, (short)1, 2, 4), (offer.Kind, offer.ItemId, offer.Quantity, offer.UnitPrice));

        // an offer asks to buy its 2 for 8 gold; OK sends 103 [int offer, short slot]; 103/5 asks the item's offers again
        GameHost.Run(SlotTap(0), "wait 3", SlotTap(0), "wait 3");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Any(l => l.Contains("total of 8")), 3000));
        Tap(StringTable.ConfirmLabel);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 103 (6 bytes): int 7 | rest 0003"), 3000));
        Assert.True(GameHost.RunUntil(() => GameHost.Count("recv 103 (4 bytes): byte 1, byte 1, byte 0 | rest 01") == offers + 2, 3000));

        // the back arrow: the market again (103 [1 0]); its refresh, paid, sends 103 [7]; 103/7 asks the market again
        int lists = GameHost.Count("recv 103 (2 bytes): byte 1, byte 0");
        GameHost.Run("wait 5", HeaderTap(false), "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.Count("recv 103 (2 bytes): byte 1, byte 0") == lists + 1 && Field<string>(market, "title") == StringTable.ItemBoxTitles[1], 3000));
        GameHost.Run("wait 5", HeaderTap(true), "wait 5");
        Tap(StringTable.ConfirmLabel);
        Assert.True(GameHost.RunUntil(() => GameHost.ServerLog.Contains("recv 103 (1 bytes): byte 7"), 3000));
        Assert.True(GameHost.RunUntil(() => GameHost.Count("recv 103 (2 bytes): byte 1, byte 0") == lists + 2, 3000));
        Assert.False(Field<bool>(market, "canRefresh"));

        GameHost.Run("tap 20 300", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheStallsLastSlotBuysAnExtraSlotAtThePriceTheServerAsks()
    {
        EnterTown();
        Dispose();
        OpenStallPrompt(1);
        var stall = ItemBoxWindow.GetInstance();
        Assert.True(GameHost.RunUntil(() => GameScreen.CurrentScene == stall && stall.IsSelectMode, 3000));
        // after the four slots, the one to buy (the stall's 103/0 said there are more) asks its price (103 [2 0]): 50 gold;
        // OK buys it (103 [2 1]); 103 [2 1 5 false]: five slots, none more to buy
        GameHost.Run("wait 5", SlotTap(4), "wait 3", SlotTap(4), "wait 3");
        Assert.True(GameHost.RunUntil(() => GameScreen.MessageBox.IsOpen && GameHost.Labels.Any(l => l.Contains(" 50")), 3000));
        Tap(StringTable.ConfirmLabel);
        Assert.True(GameHost.RunUntil(() => stall.EnabledSlots == 5 && !Field<bool>(stall, "canExpand"), 3000));
        GameHost.Run("tap 20 300", "wait 3");
        Assert.Same(MainScene.GetInstance(), GameScreen.CurrentScene);
    }

    [Fact]
    public void TheTownsWeatherFromTheServerBlowsLeavesOverIt()
    {
        // 70's weather (1): the town's Show registers the leaves (EnemyWave kind 4)
        EnterTown();
        Assert.Equal(1, GameState.imw);
        bool leaves = false;
        for (int i = 0; i < GameScreen.Actors.GetCount(); i++)
        {
            leaves |= GameScreen.Actors.GetAt(i) is EnemyWave wave && Field<sbyte>(wave, "particleKind") == 4;
        }
        Assert.True(leaves);
    }

    // the town header's fourth icon (TownScreen 17) asks 95; its answer opens the window, counting down; Join sends 96 [0],
    // which the server answers with erin's town (96 [1][true][short gold][utf][the city as 69]): a visit (its owner among
    // the players Visit Friends brought), her cow in it, for 5 gold, its soft keys Next > (Join again), Return, Steal.
    // Return (80 [25 0]) lets the player into his own town again (102 [1]: 69), with his own cow, and no wait left open
    [Fact]
    public void TheTownsEventIconOpensTheEventWhoseJoinVisitsAFriendsTownAndReturnBringsBackTheOwn()
    {
        Tap(StringTable.Text002);
        Tap(StringTable.Text291);
        Tap(StringTable.Text291);
        Assert.True(GameHost.RunUntil(() => Resources2.ihs(9) != null && (GameScreen.CurrentScene == Resources2.ihl() || GameHost.Labels.Contains(StringTable.Text288)), 3000));
        if (GameHost.Labels.Contains(StringTable.Text288)) Tap("OK");
        GameHost.EnterWorld();
        EnterTown();
        GameHost.Run("wait 10");
        int events = GameHost.Count("recv 95 (0 bytes)"), gold = GameBootstrap.Connection.Stats[1];
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        GameHost.Run($"tap {(int)((23 + (HudRenderer.HeaderIconA.TileWidth() + 5) * 3) * scale)} {(int)((18 + GameScreen.HintAlpha + GameScreen.TopOffset) * scale)}");
        Assert.True(GameHost.RunUntil(() => GameScreen.ActiveWindow == Gameplay.MessageWindow.GetInstance(), 3000));
        Assert.Equal(events + 1, GameHost.Count("recv 95 (0 bytes)"));
        Assert.InRange(Gameplay.MessageWindow.Timers[1], 110, 120);
        GameHost.Run("wait 2"); // each countdown drawn after its line (MessageWindow.Draw: the lines 95 starts with "0")
        Assert.Contains(GameHost.Labels, l => l.StartsWith(StringTable.EventRunning + " ") && l.Contains(':'));
        Tap(StringTable.ToTitleCaseText(StringTable.JoinLabel));
        var town = TownScreen.GetInstance();
        Assert.True(GameHost.RunUntil(() => TownScreen.activeCityId == 9 && TownScreen.units.GetCount() == 1, 3000));
        Assert.Equal(100, ((CreatureUnit)TownScreen.units.GetAt(0)).HealthPercent);
        Assert.True(TownScreen.isBattleMode);
        Assert.Equal(gold - 5, GameBootstrap.Connection.Stats[1]);
        GameHost.Run("wait 5");
        Assert.Equal((town.moveButton, town.repairButton, town.sellButton), (town.ItemUp, town.ItemLeft, town.ItemDown));
        Assert.Contains("erin", GameHost.Labels);
        Tap(StringTable.Text003);
        Assert.True(GameHost.RunUntil(() => TownScreen.activeCityId == GameBootstrap.Connection.Team && TownScreen.units.GetCount() == 1 && GameScreen.ActiveModal == null, 3000));
        Assert.Equal(50, ((CreatureUnit)TownScreen.units.GetAt(0)).HealthPercent);
        Assert.False(TownScreen.isBattleMode);
        Assert.Contains("recv 80 (6 bytes): byte 25, byte 0", GameHost.ServerLog);
        Assert.Null(town.ItemLeft);
    }

    // ===== selling an animal, the trade list, a visit to another player's town (town.txt's last section) =====

    // the index of a command on the open action bar (ItemMenu)
    static int BarIndex(string label)
    {
        var items = ItemMenu.GetInstance().items;
        for (int i = 0; i < items.GetCount(); i++) if (((DrawCommand)items.GetAt(i)).Label == label) return i;
        return -1;
    }

    // the cow's bar ends with Sell (TownScreen.OnPointer 3): 52 [1 0]; the server asks (52) and OK answers 53 [1 code]; 53
    // takes the cow away, sets the player's gold and opens the trade list on the animals left; a tap outside closes it
    [Fact]
    public void TheCowsBarSellsItOnceTheServerAsksAndTheTradeListShowsWhatIsLeft()
    {
        EnterTown();
        GameHost.Run("wait 30");
        var cow = (CreatureUnit)TownScreen.units.GetAt(0);
        // the player stands still on open ground first (the end of a walk lets go of the animal picked)
        var player = GameBootstrap.Connection;
        GameHost.Run(MapTap(240, 168));
        Assert.True(GameHost.RunUntil(() => System.Math.Abs(player.X - 240) <= 2 && System.Math.Abs(player.Y - 168) <= 2 && player.State == 0, 5000));
        OpenAnimalBar(cow);
        GameHost.Run(BarTap(BarIndex(StringTable.Text137)), "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Sell the cow for 60 gold?"), 3000));
        Assert.Contains("recv 52 (8 bytes): int 1, int 0", GameHost.ServerLog);
        Tap(StringTable.Text014);
        Assert.True(GameHost.RunUntil(() => TownScreen.units.GetCount() == 0, 3000));
        Assert.Contains("recv 53 (5 bytes): int 1, byte 1", GameHost.ServerLog);
        Assert.Equal(560, GameBootstrap.Connection.Stats[1]);
        Assert.Contains("+60", GameHost.Labels);
        var town = TownScreen.GetInstance();
        Assert.True(town.isTradeOpen);
        Assert.Equal(0, town.tradeOffers.GetCount());
        GameHost.Run("tap 10 240", "wait 3");
        Assert.False(town.isTradeOpen);
    }

    // the town's header (HudRenderer: home, Auto build, the trade list) drawn around y 18: its third icon opens the trade list
    // (TownScreen.OpenTradeAction, "Trade with other towns"): a row for each animal, whose gold button sells it (52 [1 0]: the
    // server asks, Cancel keeps it); each kind's icon above the rows picks the kinds shown; a tap outside closes the list
    [Fact]
    public void TheHeadersTradeIconListsTheAnimalsWhoseRowSellsAndWhoseKindIconsFilter()
    {
        EnterTown();
        GameHost.Run("wait 30");
        var town = TownScreen.GetInstance();
        float scale = UnityEngine.Screen.width / (float)GameScreen.ScreenWidth;
        int icon = Game.HudRenderer.HeaderIconA.TileWidth();
        GameHost.Run($"tap {(int)((33 + icon * 2) * scale)} {(int)((18 + GameScreen.HintAlpha) * scale)}", "wait 5");
        Assert.True(town.isTradeOpen);
        Assert.Same(TownScreen.units.GetAt(0), town.tradeOffers.GetAt(0));

        // the first kind's icon: only the cow's kind is shown
        int left = GameScreen.ScreenWidth / 2 - GameScreen.ScreenWidth / 3, top = GameScreen.ScreenHeight / 2 - GameScreen.ScreenHeight * 2 / 5 + Fonts.TitleFont.GetLineHeight();
        GameHost.Run($"tap {(int)((left + 11 + 6 + 8) * scale)} {(int)((top + 3 + 20 + 8) * scale)}", "wait 5");
        Assert.True(TownScreen.selectedFlags[0]);
        Assert.Equal(1, town.filteredOffers.GetCount());

        // the row's gold button
        int row = top + 8 + 16 + 21 + 5;
        GameHost.Run($"tap {(int)((GameScreen.ScreenWidth / 2 + (GameScreen.ScreenWidth * 2 / 3 - 22) / 2 - 25) * scale)} {(int)((row + 25) * scale)}", "wait 5");
        Assert.True(GameHost.RunUntil(() => GameHost.Labels.Contains("Sell the cow for 60 gold?"), 3000));
        Tap(StringTable.Text015);
        Assert.Equal(1, TownScreen.units.GetCount());
        GameHost.Run($"tap {(int)((left + 11 + 6 + 8) * scale)} {(int)((top + 3 + 20 + 8) * scale)}", "wait 5");
        GameHost.Run("tap 10 240", "wait 3");
        Assert.False(town.isTradeOpen);
    }
}
