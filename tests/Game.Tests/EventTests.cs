/*
 * Plays the restaurant, daily diary, shipping, level reward, forenotice and climb tower events
 * through GameDriver. Most tests reach their screen from the diary through Daily, and the rest
 * through the lobby or the activity hub. After each click, assertions read labels, alerts, module
 * state, and the args of the last call to an event's service. Confirmation alerts are checked
 * before Ok, so the tests show which requests wait for the player's answer.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

// Restaurant, daily, shipping, level reward, forenotice, climb tower.
public class EventTests
{

    // Logs in as alice and closes the notice and check-in that come first.
    static void Lobby(string dataDir = null)
    {
        GameDriver.LogIn("alice", dataDir);
        // Unlike the booth tests' helper, both popups are closed without checking, so this helper
        // expects a login that shows the notice and then the check-in.
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickBack", "wait 2");
    }

    // Opens the daily diary and goes on through the row's button.
    static void Daily(int row)
    {
        Lobby();
        // The row number picks the DailyItem whose OnClickConduct opens an event: 2 the
        // restaurant, 3 the climb tower, 4 the shipping.
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click DailyItem#" + row + ".OnClickConduct", "wait 2");
    }

    [Fact]
    public void RestaurantCooksServesExchangesAndDraws()
    {
        Daily(2);
        PanelRestaurant shop = Find<PanelRestaurant>();
        Assert.Equal("30 points", shop.labelValue.text);
        GameDriver.Do("click PanelRestaurant.OnClickProduce", "wait 2");
        // Producing costs 4 diamonds and asks first. After Ok the product is named and diamonds
        // read 116.
        Assert.Equal("Spend 4 diamonds?", Alert());
        Ok();
        Assert.Equal("Strawberry sundae", shop.labelProName.text);
        Assert.Equal(116, User.mainUser.diamondValue);
        GameDriver.Do("click PanelRestaurant.OnClickMake", "wait 2");
        Assert.Equal("Strawberry sundae is ready! Points: 30", shop.labelProSuccessDescript.text);

        GameDriver.Do("click PanelRestaurant.OnClickConvertibility", "wait 2", "click ChangeItem#2.OnClickBuy");
        // The first Ok accepts the exchange. The points check then raises its own alert, and the
        // second Ok closes it with no buy sent.
        Ok();
        Assert.Equal("Not enough points.", Alert());
        Ok();
        Assert.False(GameDriver.Called("iceShopService", "buy"));
        GameDriver.Do("click ChangeItem#1.OnClickBuy");
        Ok();
        // The affordable first exchange sends 41 and leaves 10 points.
        Assert.Equal("[41]", GameDriver.Server.CallsOf("iceShopService").Last().args);
        Assert.Equal("Points: 10", shop.labelConvertPoint.text);

        GameDriver.Do("click PanelRestaurant.OnClickDrawDays", "click PanelRestaurant.OnClickRewardsClose", "wait 2");
        // Drawing the days' reward sends 1 and switches spriteChange01 on.
        Assert.Equal("[1]", GameDriver.Server.CallsOf("iceShopService").Last().args);
        Assert.True(shop.spriteChange01.gameObject.activeSelf);
        GameDriver.Do("click PanelRestaurant.OnClickRank", "wait 2");
        Assert.Equal("2", shop.labelPersonRank.text);
    }

    [Fact]
    public void DailySubmitsDrawsOnceAndJumps()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2");
        PanelDaily daily = Find<PanelDaily>();
        Assert.Equal("0/2", Find<DailyItem>(1).labelLimit.text);
        GameDriver.Do("click DailyItem#1.OnClickSubmit", "wait 2");
        Assert.Equal("[62]", GameDriver.Server.CallsOf("diaryService").Last().args);
        // Submitting the second row sends 62 and fills its limit from 0/2 to 2/2, with progress at
        // 40.
        Assert.Equal("2/2", Find<DailyItem>(1).labelLimit.text);
        Assert.Equal("40", daily.labelProgress.text);

        GameDriver.Do("click PanelDaily.OnClickGift01", "click PanelDaily.OnClickDraw", "wait 2");
        Assert.Equal("[63]", GameDriver.Server.CallsOf("diaryService").Last().args);
        Assert.Equal(1, GameDriver.Module<IDaily>().recordData.drawState);
        // The draw sends 63 and sets drawState to 1, but progress stays 40.
        Assert.Equal("40", daily.labelProgress.text);
        // The claimed chest offers only the way back.
        GameDriver.Do("click PanelDaily.OnClickGift01");
        Assert.False(daily.BtnDraw.gameObject.activeSelf);
        Assert.True(daily.BtnReturn.gameObject.activeSelf);

        Assert.Equal("icon_32", daily.spriteCommon00.spriteName);
        // The icon00 shortcut, whose sprite is icon_32, opens the booth.
        GameDriver.Do("click PanelDaily.OnClickIcon00", "wait 2");
        Assert.NotNull(Find<PanelBooth>());
    }

    [Fact]
    public void ShippingAsksHelpFillsBuysAndSails()
    {
        Daily(4);
        PanelShipping ship = Find<PanelShipping>();
        // The first box is selected before asking for help. The help request sends 1, the count
        // reaches 2/2, and the help button turns off.
        GameDriver.Do("click _UIUtility/uiRoot/CommonScreen/PanelShipping(Clone)/shippingItems0", "click PanelShipping.OnClickHelp", "wait 2");
        Assert.Equal("[1]", GameDriver.Server.CallsOf("shippingService").Last().args);
        Assert.Equal("2/2", ship.labelHelpCount.text);
        Assert.False(ship.btnHelp.isEnabled);
        GameDriver.Do("click PanelShipping.OnClickSubmit", "wait 2");
        // Filling the selected box sends 10001 and 1 and marks box 0 completed.
        Assert.Equal("[10001,1]", GameDriver.Server.CallsOf("shippingService").Last().args);
        Assert.True(ship.shippingItems[0].data.completed);

        GameDriver.Do("click PanelShipping.OnClickMarket", "wait 2", "click ShippingMarketItem.OnClickBuy", "wait 2");
        // A market buy leaves 20 in the currency label, and the rank list shows the player's own
        // value of 640.
        Assert.Equal("20", ship.labelCurrency.text);
        GameDriver.Do("click PanelShipping.OnClickRank", "wait 2");
        Assert.Equal("640", ship.selfItem.labelValue.text);

        // Empty boxes left: sailing asks first.
        GameDriver.Do("click PanelShipping.OnClickSail", "wait 1");
        Assert.Equal("Some boxes are still empty. Set sail anyway?", Alert());
        Assert.False(GameDriver.Called("shippingService", "sail"));
        Ok();
        Assert.True(GameDriver.Called("shippingService", "sail"));
        Assert.Null(Find<PanelShipping>());
        Assert.NotNull(Find<PanelLobby>());
    }

    [Fact]
    public void ShippingGivesHelpOnAFriendsShip()
    {
        Lobby();
        // The friend island's dock building, on a visit to Bob.
        GameDriver.Do("click PanelLobby.OnClickFriend", "wait 2", "click FriendItem#1.OnClickFriend", "wait 3", "tap Friend/BT_FRIEND_SHIPPING",
            "wait 2", "click _UIUtility/uiRoot/CommonScreen/PanelShipping(Clone)/shippingItems0", "click PanelShipping.OnClickSubmit", "wait 2");
        Assert.Equal("[10002,11]", GameDriver.Server.CallsOf("shippingService").Last().args);
        Assert.Equal("Spend 4 diamonds?", Alert());
        Ok();
        ShippingBox box = Find<PanelShipping>().shippingItems[0].data;
        Assert.True(box.completed);
        // The filled box on Bob's ship records Alice, the helper, as its name.
        Assert.Equal("Alice", box.name);
    }

    [Fact]
    public void LevelRewardWantsAChoiceThenDraws()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickLevelReward", "wait 2", "click PanelLevelReward.SelectPropType", "click PanelLevelReward.OnClickDraw");
        // Drawing without a choice shows a message and no draw request is sent.
        Assert.Equal("Please choose a reward first.", PopupMsg.instance.labelContext.text);
        Assert.False(GameDriver.Called("levelRewardService", "draw"));
        GameDriver.Do("click TwoRewardItem#1.OnClickProduce", "click PanelLevelReward.OnClickDraw", "wait 2");
        // After the second item is chosen, the draw sends 5 and 4. The next level becomes 10 and
        // coins 5100.
        Assert.Equal("[5,4]", GameDriver.Server.CallsOf("levelRewardService").Last().args);
        Assert.Equal("10", Find<PanelLevelReward>().labelLevel01.text);
        Assert.Equal(10, GameDriver.Module<ILevelReward>().nextLevel);
        Assert.Equal(5100, User.mainUser.moneyValue);
    }

    /// <summary>
    /// Tile 9 of the activity hub, the forenotice.
    /// </summary>
    const string ForenoticeTile = "click _UIUtility/uiRoot/CommonScreen/PanelActivity(Clone)/actItems9";

    [Fact]
    public void ForenoticePagesAndDraws()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickActivity", "wait 2", ForenoticeTile, "wait 2", "click PanelForenotice.OnClickRight");
        Assert.Equal("Open the chest twice.", Find<ForenoticeItem>().labelDescription.text);
        // Drawing and then collecting sends the draw, closes the panel and leaves prop 201 at 4.
        GameDriver.Do("click PanelForenotice.OnClickDraw", "click PanelForenotice.OnClickGet", "wait 2");
        Assert.True(GameDriver.Called("forenoticeService", "draw"));
        Assert.Null(Find<PanelForenotice>());
        Assert.Equal(4, GameDriver.Module<IProp>().GetProp(201).count);
    }

    [Fact]
    public void AMissingForenoticeShowsTheAlertAndGoesBack()
    {
        Lobby("noforenotice");
        GameDriver.Do("click PanelLobby.OnClickActivity", "wait 2", ForenoticeTile, "wait 2");
        // With the noforenotice data the panel is never shown. Ok on the alert closes the activity
        // hub too, back to the lobby.
        Assert.Equal("This event has ended.", Alert());
        Assert.Null(Find<PanelForenotice>());
        Ok();
        Assert.Null(Find<PanelActivity>());
        Assert.NotNull(Find<PanelLobby>());
    }

    [Fact]
    public void ClimbTowerClimbsBuysStrengthAndRanks()
    {
        Daily(3);
        PanelClimbTower tower = Find<PanelClimbTower>();
        Assert.Equal("Power: 5/10", tower.labelPower.text);
        GameDriver.Do("click PanelClimbTower.OnClickGoahead", "click PanelClimbTower.OnClickSubmit", "wait 2");
        // One climb sends 202, pays 300 coins and spends one power, 5 to 4.
        Assert.Equal("[202]", GameDriver.Server.CallsOf("climbTowerService").Last().args);
        Assert.Equal("Coins x300", tower.labelRewardsDescription.text);
        Assert.Equal("Power: 4/10", tower.labelPower.text);

        // 120 diamonds at 20 a point: the count stops at 6.
        GameDriver.Do("click PanelClimbTower.OnCLickBuyPower");
        // Eight adds go past the cap: at 20 diamonds a point, 6 points cost the 120 owned, so the
        // label stops at x120 and the buy request carries 6.
        for (int i = 0; i < 8; i++) GameDriver.Do("click PanelClimbTower.OnClickAddPower");
        Assert.Equal("x120", tower.labelBuyPowerMoney.text);
        GameDriver.Do("click PanelClimbTower.OcClickBuy", "wait 2");
        Assert.Equal("[6]", GameDriver.Server.CallsOf("climbTowerService").Last().args);
        Assert.Equal("Power: 6/10", tower.labelPower.text);

        GameDriver.Do("click CTMarketItem.OnClickMarket", "click PanelClimbTower.OnClickBuyOfDiscount", "wait 2");
        // The discount buy sends 203 and 0, leaving diamonds at 114. The rank list then shows the
        // player at 2 and Carol in the first row.
        Assert.Equal("[203,0]", GameDriver.Server.CallsOf("climbTowerService").Last().args);
        Assert.Equal(114, User.mainUser.diamondValue);
        GameDriver.Do("click PanelClimbTower.OnClickRankList", "wait 2");
        Assert.Equal("2", tower.labelActivityMyRanks.text);
        Assert.Equal("Carol", Find<CTRankItem>().labelName.text);
    }
}
