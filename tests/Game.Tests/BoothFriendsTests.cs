/*
 * Drives the booth, advert board, friend booth, activity hub, group buy and friend list through
 * GameDriver, one xUnit fact per flow, each starting from a fresh login. The Lobby, Booth and
 * Jewels helpers bring the UI to a known screen before each test. Each test clicks handlers by
 * name and then checks labels, module state and the requests the fake server recorded. Because
 * Lobby clears the recorded calls, Called and Args only see requests the test itself caused.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

// Booth, advert board, friend booth, activity hub, group buy, friends.
public class BoothFriendsTests
{
    /// <summary>
    /// Path prefix of the activity hub's tiles: the tests append a tile index to click one tile, so
    /// "3" gives actItems3.
    /// </summary>
    const string Activity = "_UIUtility/uiRoot/CommonScreen/PanelActivity(Clone)/actItems";

    // Logs in and closes the notice and the check-in, as the Player does, to reach the lobby.
    static void Lobby(string account = "alice")
    {
        GameDriver.LogIn(account);
        // Each popup is closed only when it is present, so an account whose login skips the notice
        // or the check-in still reaches the lobby.
        if (GameDriver.Find<PanelNotice>() != null) GameDriver.Do("click PanelNotice.OnClickBack", "wait 2");
        if (GameDriver.Find<PanelCheckin>() != null) GameDriver.Do("click PanelCheckin.OnClickBack", "wait 2");
        // Clearing here drops the login and popup requests, so a later Called or Args check cannot
        // match one of them.
        GameDriver.Server.Calls.Clear();
        // A fresh start: no booth visited yet (the UI state outlives a logout).
        InstanceMng.instance.uiInfo.targetUserId = 0;
    }

    // The booth through the daily report's shortcut.
    static void Booth(string account = "alice")
    {
        Lobby(account);
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon00", "wait 2");
    }

    // The jewel tab of an opened slot's prop list: the toggle, then the handler its prefab wires.
    static void Jewels()
    {
        // The handler is clicked after the switch, so the jewel toggle is already on when
        // SelectPropType runs.
        GameDriver.Switch((GameDriver.Find<PanelBooth>().toggleJewel, true));
        GameDriver.Do("click PanelBooth.SelectPropType");
    }


    /// <summary>
    /// Looks for an active instance of the named prefab. Null roots are skipped, and the false
    /// argument leaves inactive children out, so a closed or hidden panel does not count.
    /// </summary>
    static bool Shows(string name) => EngineHost.Roots.Where(r => r != null && r.activeInHierarchy)
        .SelectMany(r => r.GetComponentsInChildren<Transform>(false)).Any(t => t.name == name + "(Clone)");

    [Fact]
    public void BoothDrawsSellsOpensASlotAndOrders()
    {
        Booth();
        IBooth booth = GameDriver.Module<IBooth>();
        // The first stall's click sends a draw for it, leaves the slot at STATE_NULL and leaves
        // coins at 5120.
        GameDriver.Do("click StallItem.OnClickType", "wait 1");
        Assert.Equal("[1]", Args("draw"));
        Assert.Equal(BoothItem.STATE_NULL, booth.sellItems[0].state);
        Assert.Equal(5120, Me.moneyValue);

        // The same slot, now empty, opens the prop list that the jewel tab then fills.
        GameDriver.Do("click StallItem.OnClickType");
        Jewels();
        // The prefab's sliders set the count (1 of 2 rubies) and the price (the base value) as the prop is chosen.
        GameDriver.Do("click BoothPropItem.OnClickSelect");
        PanelBooth b = GameDriver.Find<PanelBooth>();
        Assert.Equal(("1", "100", "prop_ruby"), (b.labelPropNum.text, b.labelPropPrice.text, b.texProp.texIcon.mainTexture.name));
        GameDriver.Do("click PanelBooth.OnClickAdd", "wait 1");
        // The 100 and the 1 in the request match the price and count labels checked just above.
        Assert.Equal("[4,4,100,1,1,true]", Args("addItem"));
        Assert.Equal(BoothItem.STATE_SELLING, booth.sellItems[0].state);
        Assert.Equal("Ruby", GameDriver.Find<StallItem>().labelName.text);
        // The 4 at the head of the addItem request is also the id that CheckAd then reports true
        // for.
        Assert.True(booth.cfg.CheckAd(4));

        // Slot #1 is locked: its click asks first, Ok accepts, and only then does the open request
        // go out, leaving diamonds at 115.
        GameDriver.Do("click StallItem#1.OnClickType", "wait 1");
        Ok();
        Assert.True(GameDriver.Called("boothService", "open"));
        Assert.Equal(BoothItem.STATE_NULL, booth.sellItems[1].state);
        Assert.Equal(115, Me.diamondValue);

        // A buy order on purchase slot #1 uses the same select-and-add steps. The 5 in the request
        // is shown as X5, and buyItems[1] becomes STATE_BUYING.
        GameDriver.Do("click PurchaseItem#1.OnClickType", "click BoothPropItem.OnClickSelect", "click PanelBooth.OnClickAdd", "wait 1");
        Assert.Equal("[6,4,501,5,2,false]", Args("addItem"));
        Assert.Equal(BoothItem.STATE_BUYING, booth.buyItems[1].state);
        Assert.Equal("X5", GameDriver.Find<PurchaseItem>(1).labelPropNum.text);
    }

    [Fact]
    public void AdvertBoardPagesAndOpensAnAdvertisersBooth()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon01", "wait 2");
        PanelAdvert board = GameDriver.Find<PanelAdvert>();
        GameDriver.Do("click PanelAdvert.OnClickNext", "wait 1");
        Assert.Equal("Page 3", board.labelPageLeft.text);
        // The player's own advert opens nothing.
        GameDriver.Do("click AdvertItem.OnClickAdvert", "wait 1");
        Assert.False(GameDriver.Called("boothService", "list"));
        // Paging back and clicking the first advert now reaches another player: the list request
        // for 10002 opens Bob's booth.
        GameDriver.Do("click PanelAdvert.OnClickLast", "wait 1", "click AdvertItem.OnClickAdvert", "wait 2");
        Assert.Equal("Page 1", board.labelPageLeft.text);
        Assert.Equal("[10002]", Args("list"));
        Assert.Equal("Bob's booth", GameDriver.Find<PanelFriendBooth>().labelName.text);
    }

    [Fact]
    public void FriendBoothBuysFillsAnOrderAndTurnsToTheNextBooth()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon01", "wait 2",
            "click AdvertItem.OnClickAdvert", "wait 2", "click FriendStallItem.OnClickType", "wait 1");
        IBooth booth = GameDriver.Module<IBooth>();
        // The deal carries the booth owner's id, the same 10002 the list request used, and lowers
        // coins to 4910.
        Assert.Equal("[10002,21]", Args("deal"));
        Assert.Equal(BoothItem.STATE_SELLED, booth.sellItems[0].state);
        Assert.Equal(4910, Me.moneyValue);
        GameDriver.Do("click FriendPurchaseItem.OnClickType", "wait 1");
        Assert.Equal("[10002,22]", Args("deal"));
        Assert.Equal(BoothItem.STATE_BOUGHT, booth.buyItems[0].state);

        PanelFriendBooth panel = GameDriver.Find<PanelFriendBooth>();
        // Next goes on to Carol's booth and Last comes back. The last list request is Bob's 10002
        // again, so the return reloads his booth.
        GameDriver.Do("click PanelFriendBooth.OnClickNext", "wait 1");
        Assert.Equal("Carol's booth", panel.labelName.text);
        Assert.Equal("Sapphire", GameDriver.Find<FriendStallItem>().labelName.text);
        GameDriver.Do("click PanelFriendBooth.OnClickLast", "wait 1");
        Assert.Equal("Bob's booth", panel.labelName.text);
        Assert.Equal("[10002]", Args("list"));
    }

    [Fact]
    public void TheMoneyAndDiamondChecksRefuseBeforeAnyRequest()
    {
        // A buy order pays up front: about 100 coins against 50.
        Booth("poor");
        // The poor account puts a buy order in purchase slot #1. The money check shows
        // PopupNoMoney and no addItem request goes out.
        GameDriver.Do("click PurchaseItem#1.OnClickType");
        Jewels();
        GameDriver.Do("click BoothPropItem.OnClickSelect", "click PanelBooth.OnClickAdd", "wait 1");
        Assert.NotNull(GameDriver.Find<PopupNoMoney>());
        Assert.False(GameDriver.Called("boothService", "addItem"));

        // Bob's milk costs 90.
        GameDriver.Do("click PopupNoMoney.OnClickBack", "wait 1", "click PanelBooth.OnClickLast", "wait 2");
        // Closing the popup removes it, so the later NotNull check sees a new popup from the
        // friend booth.
        Assert.Null(GameDriver.Find<PopupNoMoney>());
        GameDriver.Do("click FriendStallItem.OnClickType", "wait 1");
        Assert.Equal("Bob's booth", GameDriver.Find<PanelFriendBooth>().labelName.text);
        Assert.NotNull(GameDriver.Find<PopupNoMoney>());
        // The friend booth is open, yet the buy stops at the client with no deal request.
        Assert.False(GameDriver.Called("boothService", "deal"));

        // One group buy entry costs 5 diamonds against 2.
        Lobby("poor");
        // Tile 3 is the group buy. Joining without enough diamonds opens recharge and no message
        // box.
        GameDriver.Do("click PanelLobby.OnClickActivity", "wait 1", "click " + Activity + "3", "wait 2", "click GroupBuyItem.OnClickJoin", "wait 1");
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Assert.Null(GameDriver.Find<MessageBox>());
    }

    [Fact]
    public void ActivityTilesOpenTheirPanels()
    {
        Lobby();
        string[] panels = { "PanelCheckin", "PanelQuest", "PanelMarket", "PanelGroupBuy", "PanelCollect", "PanelGlobalBuy", "PanelActivity" };
        // Tiles are paired with panels by position: tiles 6 and 7 are not opened, and tile 8 shows
        // the activity panel itself.
        int[] tiles = { 0, 1, 2, 3, 4, 5, 8 };
        for (int i = 0; i < panels.Length; i++)
        {
            GameDriver.Do("click PanelLobby.OnClickActivity", "wait 1", "click " + Activity + tiles[i], "wait 2");
            Assert.True(Shows(panels[i]), panels[i]);
            // Only the first six panels are closed through their own OnClickBack; the last,
            // PanelActivity, is left open as the loop ends.
            if (i < 6) GameDriver.Do("click " + panels[i] + ".OnClickBack");
            GameDriver.Do("wait 1");
        }
        // The test expects one activityService request per tile opened, seven in all.
        Assert.Equal(7, GameDriver.Server.CallsOf("activityService").Count);
    }

    [Fact]
    public void GroupBuyJoinsWithACount()
    {
        Lobby();
        // OnClickAdd raises the count to two entries. At 5 diamonds an entry (the figure the poor
        // test uses), the cost label reads 10 and the join request carries the 2.
        GameDriver.Do("click PanelLobby.OnClickActivity", "wait 1", "click " + Activity + "3", "wait 2", "click GroupBuyItem.OnClickAdd");
        GroupBuyItem item = GameDriver.Find<GroupBuyItem>();
        Assert.Equal("10", item.labelCost.text);
        GameDriver.Do("click GroupBuyItem.OnClickJoin", "wait 1");
        Ok();
        Assert.Equal("[121,2]", Args("join"));
        Assert.Equal(110, Me.diamondValue);
        Assert.Equal("Entries left: 7", item.labelRestNum.text);
        Assert.Equal("39/50", item.labelHoldTotal.text);
    }

    [Fact]
    public void FriendsAddDeleteAndVisit()
    {
        Lobby();
        // A new id sends an add request and the popup confirms it.
        GameDriver.Do("click PanelLobby.OnClickFriend", "wait 2", "click PanelFriend.OnClickAdd",
            "type PanelFriend.inputId 10009", "click PanelFriend.OnSubmit", "wait 1");
        Assert.Equal("[10009]", Args("add"));
        Assert.Equal("Friend request sent.", PopupMsg.instance.labelContext.text);
        // Bob is a friend already: the server's code is shown as its text.
        GameDriver.Do("type PanelFriend.inputId 10002", "click PanelFriend.OnSubmit", "wait 1");
        Assert.Equal("You are already friends.", PopupMsg.instance.labelContext.text);

        // PanelFriend.OnClickDelete comes before the row's delete. Ok confirms, and the row's
        // removal leaves the count at one, padded to three digits as 001/030.
        GameDriver.Do("click PanelFriend.OnClickDelete", "click FriendItem#1.OnClickDelete", "wait 1");
        Ok();
        Assert.Equal("[1]", Args("delete"));
        Assert.Equal("001/030", GameDriver.Find<PanelFriend>().labelNum.text);

        // Clicking a friend sends a visit for 10003 and, after the wait, the Friend scene is
        // loaded.
        GameDriver.Do("click FriendItem.OnClickFriend", "wait 3");
        Assert.Equal("[10003]", Args("visit"));
        Assert.Equal("Friend", Application.loadedLevelName);
    }
}
