/*
 * Runs the game end to end through a friend's island, the steal record, the collect and global-buy
 * tiles, the general activity and sharing. Each test checks panel labels, module state and the
 * service calls the server recorded. Every test first reaches the lobby through this class's own
 * Lobby, which takes precedence over the imported GameDriver.Lobby and stores how many engine
 * exceptions had been logged by then. Clean then fails the test if any exception was logged after
 * that point. Tests that log in as "poor" check that a diamond shortfall opens the recharge popup
 * and sends no purchase call.
 */
using System.Linq;
using cn.sharesdk.unity3d;
using UnityEngine;
using Xunit;
using static GameDriver;

// Friend lobby, steal record, collect, global buy, general activity, share.
public class FriendLobbyTests
{
    /// <summary>
    /// Engine exception count stored on reaching the lobby; Clean ignores everything logged before
    /// it, so errors from login or from earlier tests in the same process are not counted here.
    /// </summary>
    static int sSeen;

    // Logs in and closes the notice and the check-in, as a person does, to stand in the lobby.
    static void Lobby(string account = "alice")
    {
        // LogIn boots with the default data, restarting the server if an earlier test used another
        // data directory, and clears the recorded calls.
        GameDriver.LogIn(account);
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickBack", "wait 2");
        // Stored after both panels are closed, so exceptions raised while closing them are not
        // counted either.
        sSeen = EngineHost.Exceptions.Count;
    }

    /// <summary>
    /// Returns null when the label is hidden anywhere up its hierarchy, so a test can assert a
    /// label is not shown instead of reading text left on a hidden label.
    /// </summary>
    static string Label(UILabel label) => label.gameObject.activeInHierarchy ? label.text : null;

    /// <summary>
    /// Skip(sSeen) keeps only exceptions logged since Lobby ran; an empty remainder passes.
    /// </summary>
    static void Clean() => Assert.Empty(EngineHost.Exceptions.Skip(sSeen));

    [Fact]
    public void FriendLobbyVisitsStealsFocusesOpensTheChestAndGoesOn()
    {
        Lobby();
        // Opens the friend list and visits the first listed friend, which loads the Friend scene.
        GameDriver.Do("click PanelLobby.OnClickFriend", "wait 2", "click FriendItem#1.OnClickFriend", "wait 3");
        PanelFriendLobby panel = GameDriver.Find<PanelFriendLobby>();
        Assert.Equal("Friend", Application.loadedLevelName);
        Assert.IsType<FriendAnimalMng>(FriendMain.instance.animalMng);
        Assert.Equal("Bob's island", panel.labelName.text);
        Assert.Equal("1", Label(panel.labelPLevel));

        // Tapping the friend's animal steals from it: the produce call's arguments start with
        // 10002, and one steal is used up, leaving 2.
        GameDriver.Do("click AnimalBrain.OnPress", "wait 2");
        Assert.StartsWith("[10002,", Args("animalService", "produce"));
        Assert.Equal("Steals left: 2", panel.labelStealNum.text);

        // Focus is a toggle: the first press changes the focus sprite, and the second sends
        // cancelFocus and switches it back to the grey sprite.
        GameDriver.Do("click PanelFriendLobby.OnClickFocus", "wait 3");
        Assert.Equal("friend_taoxin", panel.spriteFocus.spriteName);
        GameDriver.Do("click PanelFriendLobby.OnClickFocus", "wait 3");
        Assert.Equal("[1]", Args("userLinkService", "cancelFocus"));
        Assert.Equal("friend_tiaoxinhuise", panel.spriteFocus.spriteName);

        // A tap on the scene's chest opens it; it costs 10 diamonds to draw.
        GameDriver.Do("tap Chest", "wait 2");
        // The label shows the draw price; alice holds 120 diamonds, so after the draw the user has
        // 120 - 10 = 110.
        Assert.Equal("10", panel.labelDiamond.text);
        GameDriver.Do("click PanelFriendLobby.OnClickDraw", "wait 1");
        // Ok answers the message box that the draw brings up.
        Ok();
        Assert.Equal("[1]", Args("userLinkService", "draw"));
        Assert.Equal(110, GameDriver.Module<IUser>().user.diamondValue);
        Assert.True(panel.objOpen.activeSelf);

        // Next shows the next friend's privilege (and decorations).
        GameDriver.Do("click PanelFriendLobby.OnClickNext", "wait 2");
        // Next visits the following friend, 10003; that friend's data has no decoration ids, and
        // the privilege level label is hidden.
        Assert.Equal("[10003]", Args("userLinkService", "visit"));
        Assert.Equal("Carol's island", panel.labelName.text);
        Assert.Null(GameDriver.Module<IUserLink>().targetData.decorationIds);
        Assert.Null(Label(panel.labelPLevel));
        Clean();
    }

    [Fact]
    public void APaidChestDrawWithoutTheDiamondsOpensRecharge()
    {
        Lobby("poor");
        GameDriver.Do("click PanelLobby.OnClickFriend", "wait 2", "click FriendItem#1.OnClickFriend", "wait 3");
        GameDriver.Do("tap Chest", "wait 2", "click PanelFriendLobby.OnClickDraw", "wait 2");
        // The popup opens and no draw call reaches the server, so the shortfall is caught in the
        // client.
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Assert.False(GameDriver.Called("userLinkService", "draw"));
    }

    [Fact]
    public void StealRecordListsStealersAndJumpsToOnesIsland()
    {
        Lobby();
        GameDriver.Do("tap Lobby/BT_STEAL", "wait 2");
        // Find counts from zero, so index 1 is the second steal record in the list.
        Assert.Equal("Carol (ID 10003) stole from your island.", GameDriver.Find<StealItem>(1).labelContent.text);
        // Go-to visits the stealer's island with the same visit call that Next uses.
        GameDriver.Do("click StealItem#1.OnClickGoTo", "wait 3");
        Assert.Equal("[10003]", Args("userLinkService", "visit"));
        Assert.Equal("Carol's island", GameDriver.Find<PanelFriendLobby>().labelName.text);
        Clean();
    }

    [Fact]
    public void CollectSubmitsTheCountAndThenHasNothingLeftToHandIn()
    {
        Lobby();
        // Tile 4 of the activity hub is the collect panel.
        Tile(4);
        PanelCollect panel = GameDriver.Find<PanelCollect>();
        Assert.Equal("3", panel.labelPropNum.text);
        // Submit, then confirm; the count of 3 shown on the label is what the server receives.
        GameDriver.Do("click PanelCollect.OnClickSubmit", "click PanelCollect.OnClickTrue", "wait 2");
        Assert.Equal("[3]", Args("gatherService", "submit"));
        // All three of prop 301 were handed in, so none are left and the confirm button is
        // disabled.
        Assert.Equal(0, GameDriver.Module<IProp>().GetProp(301, -1).count);
        Assert.False(panel.ButTrue.isEnabled);
        Clean();
    }

    /// <summary>
    /// Selects one of the three global-buy tabs by switching the other two off and the chosen one
    /// on, then runs SelectPropType, which the prefab calls when a toggle changes.
    /// </summary>
    static void Tab(PanelGlobalBuy panel, UIToggle on)
    {
        // A tab is a toggle whose change (wired in the prefab) calls SelectPropType.
        GameDriver.Switch((panel.togglePersonal, false), (panel.toggleGlobal, false), (panel.toggleOldGlobal, false), (on, true));
        GameDriver.Do("click PanelGlobalBuy.SelectPropType", "wait 2");
    }

    [Fact]
    public void GlobalBuySubmitsDrawsARewardAndShowsTheRounds()
    {
        Lobby();
        // Tile 5 of the activity hub is the global buy.
        Tile(5);
        PanelGlobalBuy panel = GameDriver.Find<PanelGlobalBuy>();
        Tab(panel, panel.togglePersonal);
        // The count is 8 before submitting; a single submit answered with Ok raises it to 9.
        Assert.Equal("8", panel.labelPAlreadySubmitCount.text);
        GameDriver.Do("click PanelGlobalBuy.OnClickSubmit", "wait 2");
        Ok();
        Assert.True(GameDriver.Called("globalBuyService", "submit"));
        Assert.Equal("9", panel.labelPAlreadySubmitCount.text);

        // Picks a gift and claims it: drawReward sends 95, and prop 201 then has 4.
        GameDriver.Do("click GlobalBuyGiftItem.OnClickGift", "click PanelGlobalBuy.OnClickRewardGet", "wait 2");
        Assert.Equal("[95]", Args("globalBuyService", "drawReward"));
        Assert.Equal(4, GameDriver.Module<IProp>().GetProp(201, -1).count);

        Tab(panel, panel.toggleGlobal);
        // The global total is shown with a thousands separator.
        Assert.Equal("1,000", panel.labelGSubmitNum.text);
        // Rows in the grid are named by position; the row FriendGlobalItem002 is Bob's.
        Assert.Equal("Bob", panel.gridItem.transform.Find("FriendGlobalItem002").GetComponent<FriendGlobalItem>().labelName.text);
        Tab(panel, panel.toggleOldGlobal);
        // The old-rounds tab fetches past rounds with getPass and shows the win marker.
        Assert.True(GameDriver.Called("globalBuyService", "getPass"));
        Assert.True(panel.ObjWin.activeSelf);
        Clean();
    }

    [Fact]
    public void GlobalBuyWithoutTheDiamondsOpensRecharge()
    {
        Lobby("poor");
        Tile(5);
        // Here the tab is not picked through Tab; SelectPropType is clicked directly before
        // submitting.
        GameDriver.Do("click PanelGlobalBuy.SelectPropType", "click PanelGlobalBuy.OnClickSubmit", "wait 2");
        Ok();
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Assert.False(GameDriver.Called("globalBuyService", "submit"));
    }

    [Fact]
    public void GeneralActivityBuysAPackAndRefusesOneBeyondTheDiamonds()
    {
        Lobby();
        // Buys the first pack: submit sends [17,87], and the diamonds drop from 120 to 90.
        GameDriver.Do("click PanelLobby.OnClickGeneralActivity", "wait 2", "click GeneralActivityItem.OnClickButtonBuy", "wait 2");
        Assert.Equal("[17,87]", Args("chargeActivityService", "submit"));
        Assert.Equal(90, GameDriver.Module<IUser>().user.diamondValue);
        Assert.False(GameDriver.Find<GeneralActivityItem>().ButBuy.isEnabled);
        // A pack that costs more than the diamonds left sends no second submit and opens recharge
        // instead.
        GameDriver.Do("click GeneralActivityItem#1.OnClickButtonBuy", "wait 2");
        Assert.Single(GameDriver.Server.CallsOf("chargeActivityService").Where(c => c.method == "submit"));
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Clean();
    }

    [Fact]
    public void GeneralActivityChargeButtonOpensRecharge()
    {
        Lobby("poor");
        // The charge button first calls get with 12, then sets the common recharge type, opens the
        // recharge popup and closes the activity panel.
        GameDriver.Do("click PanelLobby.OnClickGeneralActivity", "wait 2", "click GeneralActivityItem.OnClickCharge", "wait 2");
        Assert.Equal("[12]", Args("chargeActivityService", "get"));
        Assert.Equal(RechargeType.RT_COMMON, InstanceMng.instance.uiInfo.rechargeType);
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Assert.Null(GameDriver.Find<PanelGeneralActivity>());
    }

    [Fact]
    public void ShareReachesTheDiaryAndItsToastOnlyOnSuccess()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickIsland", "wait 2", "click PanelIsland.OnClickShare", "wait 2");
        // The share result is set before the share button is pressed, so this first attempt ends
        // cancelled and nothing is reported to the diary service.
        ShareSDK.shareResult = ResponseState.Cancel;
        GameDriver.Do("click PopupShare.OnClickShare objShareSina", "wait 2");
        Assert.False(GameDriver.Called("diaryService", "share"));

        ShareSDK.shareResult = ResponseState.Success;
        // Reopens the share popup, this time with a successful result.
        GameDriver.Do("click PanelIsland.OnClickShare", "wait 2");
        GameDriver.Do("click PopupShare.OnClickShare objShareQZone", "wait 2");
        Assert.True(GameDriver.Called("diaryService", "share"));
        // Only a successful share shows the toast with description 11012.
        Assert.Equal(InstanceMng.instance.GetDesc(11012), PopupMsg.instance.labelContext.text);
        Clean();
    }
}
