/*
 * Exercises recharge, the first-charge gift, fishing, the new-player guide, the level-up popup,
 * common popups and the sound settings, reaching the lobby through the imported GameDriver.Lobby.
 * Passing a data directory to Lobby restarts the server on that data, which is how the "charged"
 * and "levelup" cases are set up. Payments are completed by calling the SDK wrapper's success
 * callback directly, and most checks read the calls the server recorded. The fishing test waits in
 * real time because the bite countdown runs on the wall clock. The sound test restores both
 * switches in a finally block, because the game process and its settings outlive a single test.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static GameDriver;

// Recharge, fishing, guide, level-up, common popups, sound and music.
public class GuidePopupTests
{
    /// <summary>
    /// Path prefix of the activity hub's tiles; a tile index is appended, as GameDriver.Tile does,
    /// so Acts + "12" is the fishing tile.
    /// </summary>
    const string Acts = "_UIUtility/uiRoot/CommonScreen/PanelActivity(Clone)/actItems";

    /// <summary>
    /// Counts the calls to one method of a service, so a test can assert a call was sent exactly
    /// once, which Called cannot tell.
    /// </summary>
    static int Count(string service, string method) => GameDriver.Server.CallsOf(service).Count(c => c.method == method);

    [Fact]
    public void RechargeGoesThroughTheSdkAndChargesOnlyAReportedPayment()
    {
        Lobby("alice");
        GameDriver.Do("click PanelLobby.OnClickDiamond", "wait 1");
        // Find skips one match, so this is the second recharge row.
        Assert.Equal("300 Diamonds", GameDriver.Find<RechargeItem>(1).labelName.text);
        GameDriver.Do("click RechargeItem#1.OnClickBuy", "wait 2");
        // Buying first asks the server for a charge id; this row sends id 2.
        Assert.Equal("[2]", Args("chargeService", "getChargeId"));
        // The 9game stand-in answers unpaid: nothing is charged.
        Assert.Equal(0, Count("chargeService", "charge"));

        // Reports a payment by invoking the wrapper's success callback with a receipt; only after
        // this does the client send charge.
        GameDriver.Find<SDKWrapper>()._BuySuccess("receipt-1");
        GameDriver.Do("wait 2");
        // The charge carries the id from getChargeId, the receipt and a further value of 4.
        Assert.Equal("[2,\"receipt-1\",4]", Args("chargeService", "charge"));
        Assert.Equal(Desc(20008), PopupMsg.instance.labelContext.text);
        Assert.Equal(120, User.mainUser.diamondValue);

        // A mobile row charges its own charge id.
        GameDriver.Do("click PopupRecharge.OnClickBack", "click PanelLobby.OnClickMMDiamond", "wait 1", "click MobileRechargeItem#2.OnClickBuy", "wait 2");
        // A second receipt, so the charge checked below cannot be the earlier one.
        GameDriver.Find<SDKWrapper>()._BuySuccess("receipt-2");
        GameDriver.Do("wait 2");
        // The charge id is 3, not 2: the mobile row charges its own id.
        Assert.Equal("[3,\"receipt-2\",4]", Args("chargeService", "charge"));
    }

    [Fact]
    public void FirstRechargeGiftNeedsACharge()
    {
        Lobby("alice");
        // Without a charge on record, drawing opens recharge and no reward call is sent.
        GameDriver.Do("click PanelLobby.OnClickFirstRecharge", "wait 1", "click PanelFirstRecharge.OnClickDraw", "wait 1");
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Assert.False(GameDriver.Called("privilegeService", "drawChargeReward"));

        // The "charged" data directory differs from the default, so Boot restarts the server on it
        // before logging in.
        Lobby("alice", "charged");
        PanelLobby lobby = GameDriver.Find<PanelLobby>();
        Assert.True(lobby.objBtnFirstRecharge.activeSelf);
        GameDriver.Do("click PanelLobby.OnClickFirstRecharge", "wait 1", "click PanelFirstRecharge.OnClickDraw", "wait 2");
        Assert.True(GameDriver.Called("privilegeService", "drawChargeReward"));
        Assert.Null(GameDriver.Find<PanelFirstRecharge>());
        // The lobby found before the draw is still the live panel, and its first-recharge button
        // is now hidden.
        Assert.False(lobby.objBtnFirstRecharge.activeSelf);
    }

    [Fact]
    public void FishingDrawsAndBuysBuffsUpToThreeThenCastsAndCatches()
    {
        Lobby("alice");
        GameDriver.Do("click PanelLobby.OnClickActivity", "wait 2", "click " + Acts + "12", "wait 3");
        PanelFishing p = GameDriver.Find<PanelFishing>();
        // The player starts with five fish food.
        Assert.Equal("x5", p.labelFoodCount.text);

        // The draw plays out before the buff value appears, hence the long wait.
        GameDriver.Do("click PanelFishing.OnClickErnie", "wait 8");
        Assert.Equal("5s", p.labelBuffValue.text);
        // Closes the draw result, opens the buff market and buys a row; Ok answers the message
        // box, buyBuff sends 3, and the user now holds three buffs.
        GameDriver.Do("click PanelFishing.OnClickOk", "click PanelFishing.OnClickBuff", "wait 1", "click FishBuffMarketItem#1.OnClickBuy", "wait 1");
        Ok();
        Assert.Equal("[3]", Args("fishingService", "buyBuff"));
        Assert.Equal(3, GameDriver.Module<IFishing>().userBuffs.Count);
        // A fourth buff is refused before the draw is sent.
        GameDriver.Do("click PanelFishing.CloseBuff", "click PanelFishing.OnClickErnie", "wait 1");
        // The refusal shows description 410013, and drawReward was still sent only once, so the
        // client refuses the draw without asking the server.
        Assert.Equal(Desc(410013), GameDriver.Find<MessageBox>().txtLable.text);
        Assert.Equal(1, Count("fishingService", "drawReward"));
        Ok();

        GameDriver.Do("click PanelFishing.OnClickFish", "wait 1");
        // Casting uses one food: x5 becomes x4.
        Assert.Equal("x4", p.labelFoodCount.text);
        // The bite countdown runs on the wall clock (LogicTime), so real time has to pass.
        for (int i = 0; i < 60 && !p.labelFishTime.text.StartsWith("Pull"); i++)
        {
            // Each round sleeps 200 ms of real time and advances 0.6 s of game time, for at most
            // 60 rounds (about 12 s of real time), until the label reads "Pull".
            Thread.Sleep(200);
            GameDriver.Do("wait 0.6");
        }
        // The second press pulls the line, which requests the result; the red count then reads 3.
        GameDriver.Do("click PanelFishing.OnClickFish", "wait 1");
        Assert.True(GameDriver.Called("fishingService", "getResult"));
        Assert.Equal("3", p.labelRedCount.text);
    }

    [Fact]
    public void GuideLeadsANewPlayerAndReportsItsSteps()
    {
        // The newbie account starts inside the feeding guide.
        Lobby("newbie");
        Assert.IsType<GHandleFeed>(GuideHandlerBase.current);
        Assert.Equal(Desc(170001), PanelGuide.instance.labelTalk.text);
        // Each press advances the guide's talk to the next description, 170001, then 170002, and
        // so on.
        GameDriver.Do("click PanelGuide.OnClickGuide", "wait 2");
        Assert.Equal(Desc(170002), PanelGuide.instance.labelTalk.text);
        GameDriver.Do("click PanelGuide.OnClickGuide", "wait 2", "click PanelGuide.OnClickGuide", "wait 2");
        Assert.Equal(Desc(170004), PanelGuide.instance.labelTalk.text);
        // The first steps report updateGuide twice, in this order; each argument is double the
        // last, and the drag below sends the next doubling.
        Assert.Equal(new[] { "[4294967296]", "[8589934592]" }, GameDriver.Server.CallsOf("userService").Where(c => c.method == "updateGuide").Select(c => c.args));
        // Dragging a finger over the island feeds the animal four times, which ends the step.
        GameDriver.Do("drag _UIUtility/uiRoot/GlobalScreen/PanelGuide(Clone)/dragFeedHandler 640 400 300 0", "wait 2");
        Assert.Equal("[17179869184]", Args("userService", "updateGuide"));
        // The talk has moved past step 170004 once the drag ends the step.
        Assert.NotEqual(Desc(170004), PanelGuide.instance.labelTalk.text);
    }

    [Fact]
    public void EveryGuideEntryHasItsHandlerAndTheChestGuideRuns()
    {
        Lobby("alice");
        foreach (GuideHandleEntry e in new[] { GuideHandleEntry.Achieve, GuideHandleEntry.Advert, GuideHandleEntry.Booth, GuideHandleEntry.Activity,
            GuideHandleEntry.Buyer, GuideHandleEntry.Buyer_Again, GuideHandleEntry.Chest, GuideHandleEntry.Book })
        {
            // The handler's type name is "GHandle" plus the entry name up to its first underscore,
            // so Buyer_Again also maps to GHandleBuyer.
            Assert.Equal("GHandle" + e.ToString().Split('_')[0], GuideHandlerBase.CreateHandler(e).GetType().Name);
            // Clears the guide just created before the next entry is tried.
            GuideHandlerBase.DestroyGuide();
        }

        // A player whose chest guide bit is unset, as the lobby triggers it.
        User.mainUser.guide &= ~User.GUIDE_CHEST;
        // With the chest bit cleared, TriggerGuide starts the chest guide, as the lobby would.
        GuideHandlerBase.TriggerGuide();
        GameDriver.Do("wait 5");
        Assert.Equal(Desc(170022), PanelGuide.instance.labelTalk.text);
        GameDriver.Do("click PanelGuide.OnClickGuide", "wait 2");
        // The first press opens the chest panel; the second draws from the chest, reports 64 and
        // ends the guide.
        Assert.NotNull(GameDriver.Find<PanelChest>());
        GameDriver.Do("click PanelGuide.OnClickGuide", "wait 2");
        Assert.True(GameDriver.Called("chestService", "draw"));
        Assert.Equal("[64]", Args("userService", "updateGuide"));
        Assert.Null(GuideHandlerBase.current);
    }

    [Fact]
    public void ALevelChangeShowsTheLevelUpPopup()
    {
        // On the "levelup" data, submitting the quest in tile 1 raises the level, and the popup
        // shows the new level, 11.
        Lobby("alice", "levelup");
        GameDriver.Do("click PanelLobby.OnClickActivity", "wait 2", "click " + Acts + "1", "wait 3", "click PanelQuest.OnClickSubmit", "wait 3");
        Assert.Equal(string.Format(Desc(30001), 11), GameDriver.Find<PopupLevelUp>().labelDesc.text);
        GameDriver.Do("click PopupLevelUp.OnClickBack", "wait 2");
        // Closing the level-up popup requests the tips list.
        Assert.True(GameDriver.Called("userService", "listTips"));
        Assert.Null(GameDriver.Find<PopupLevelUp>());
    }

    [Fact]
    public void CommonPopupsAskWaitGiveAndSendHome()
    {
        GameDriver.LogIn("alice");
        // Completing the check-in asks, through the message box, to make up a missed day for 5
        // diamonds.
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickComplete", "wait 1");
        Assert.Equal(string.Format(Desc(40005), 5), GameDriver.Find<MessageBox>().txtLable.text);
        GameDriver.Do("click MessageBox.OnClickBtn btnOK", "wait 1");
        Assert.True(GameDriver.Called("checkinService", "makeup"));
        PopupGift gift = GameDriver.Find<PopupGift>();
        // The gift popup shows its third icon.
        Assert.True(gift.icons[2].gameObject.activeSelf);
        GameDriver.Do("click PopupGift.OnClickBack", "wait 1");
        Assert.Null(GameDriver.Find<PopupGift>());
        // A busy request shows the wait panel until it completes (a reply usually lands within the frame).
        InstanceMng.instance.mainState.OnBegin();
        Assert.True(PanelWait.instance.objCommon.activeSelf);
        InstanceMng.instance.mainState.OnComplete();
        Assert.False(PanelWait.instance.objCommon.activeSelf);

        // Not enough coins: the market's buy opens the no-money popup, which leads home.
        Lobby("poor");
        // With too few coins, choosing a market item and pressing buy sends no buy call and opens
        // the no-money popup (description 12007), whose lobby button leads back home.
        GameDriver.Do("click PanelLobby.OnClickMarket", "wait 2", "click PanelMarket.SelectType", "click SaleItem.OnClickBuy", "wait 1", "click PanelMarket.OnClickBuy", "wait 1");
        Assert.False(GameDriver.Called("marketService", "buy"));
        Assert.Equal(Desc(12007), GameDriver.Find<PopupNoMoney>().labelDesc.text);
        GameDriver.Do("click PopupNoMoney.OnClickLobby", "wait 2");
        Assert.NotNull(GameDriver.Find<PanelLobby>());
    }

    [Fact]
    public void MusicFollowsTheSceneAndBothSwitchesAreHonoured()
    {
        try
        {
            // Boot alone stops at the Login scene, which plays the login music.
            GameDriver.Boot();
            AudioSource music = InstanceMng.instance.bgmMng.GetComponent<AudioSource>();
            Assert.Equal("login", music.clip.name);
            Lobby("alice");
            // The sound manager's audio source records the last one-shot clip, so a skipped sound
            // leaves the name unchanged.
            AudioSource sound = InstanceMng.instance.soundMng.audio;
            Assert.Equal("lobby", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.Equal("login", sound.lastOneShot.name);

            // Both switches off: the music stops, and cfg_sound is saved as 0 (the read returns 1
            // if the key is missing).
            GameDriver.Do("click PanelLobby.OnClickSet", "wait 1", "click PanelSet.OnClickMusic", "click PanelSet.OnClickSound", "wait 1");
            Assert.False(music.isPlaying);
            Assert.Equal(0, PlayerPrefs.GetInt("cfg_sound", 1));
            GameDriver.Do("click PanelSet.OnClickBack", "wait 1", "click PanelLobby.OnClickActivity", "wait 2", "click " + Acts + "0", "wait 2");
            // With sound off, opening a tile plays nothing, so the last one-shot is still the
            // login clip.
            Assert.Equal("login", sound.lastOneShot.name);

            // Tile 0 opened the check-in; after closing it, both switches are turned back on.
            GameDriver.Do("click PanelCheckin.OnClickBack", "wait 2", "click PanelLobby.OnClickSet", "wait 1", "click PanelSet.OnClickMusic", "click PanelSet.OnClickSound", "wait 1");
            Assert.True(music.isPlaying);
            GameDriver.Do("click PanelSet.OnClickBack", "wait 1", "click PanelLobby.OnClickActivity", "wait 2", "click " + Acts + "0", "wait 2");
            // With sound on again, opening a tile plays the button clip.
            Assert.Equal("button", sound.lastOneShot.name);
        }
        finally
        {
            // Restores both settings even if an assertion failed, so later tests in the same game
            // process still hear music and sound.
            InstanceMng.instance.userCfg.Music = true;
            InstanceMng.instance.userCfg.Sound = true;
        }
    }
}
