/*
 * Drives the game UI with GameDriver's scripted commands ("click Type.Method", "tap path", "wait
 * n") and checks panel labels, player values, and the arguments recorded for each server service
 * call. Each test starts from Lobby, sometimes with a named player and data set, walks one
 * feature, and asserts on what the UI shows and what was sent. Toast and Box read the popup and
 * message-box text. PickCrowns is shared by the fusion and poor-player tests.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameDriver;

// Achieve, fusion, privilege, hatch, buyer, decorate. The "later" data is
// alice some time on: charged 100 diamonds, the buyer back with finds, a fusion done, hatching over.
public class FusionPrivilegeTests
{

    /// <summary>
    /// Reads the shared PopupMsg instance's label, so it returns the most recent toast; the tests
    /// read it only after a wait.
    /// </summary>
    static string Toast => PopupMsg.instance.labelContext.text;

    /// <summary>
    /// Uses the single-line label when a MessageBox is found and that label's object is active;
    /// otherwise it returns the multi-line text.
    /// </summary>
    static string Box => Find<MessageBox>() is MessageBox b && b.txtLable.gameObject.activeSelf ? b.txtLable.text : Find<MessageBox>().txtMultiLine.text;

    /// <summary>
    /// Hierarchy prefix for the cloned fusion panel, used to click its toggles by path rather than
    /// by handler name.
    /// </summary>
    const string Fusion = "_UIUtility/uiRoot/CommonScreen/PanelFusion(Clone)/";

    // Fills the three slots with crowns: a slot's button, the crown and level tabs, the crown row.
    static PanelFusion PickCrowns()
    {
        // Opens fusion through the lobby's rank button, so callers must already be at the lobby.
        GameDriver.Do("click PanelLobby.OnClickRank", "wait 2");
        PanelFusion panel = Find<PanelFusion>();
        for (int i = 0; i < 3; i++)
        {
            GameDriver.Do("click PanelFusion.OnClickOpenProp fusionProps[" + i + "].objOther");
            // Tabs are picked only for the first slot; later slots rely on the crown and level
            // choice staying selected.
            if (i == 0)
                GameDriver.Do("click " + Fusion + "toggleJewel", "click " + Fusion + "toggleCrown", "click PanelFusion.SelectPropType",
                    "click PanelFusion.SelectLevelType");
            // Each pass takes the first FusionPropItem in the list for the slot just opened.
            GameDriver.Do("click FusionPropItem", "wait 1");
        }
        return panel;
    }

    [Fact]
    public void AchieveDrawsAReachedTierAndTheServerRefusesAnother()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickAchieve", "wait 2");
        // "10/10" means this tier is reached and can be drawn.
        Assert.Equal("10/10", Find<AchieveItem>().labelProgress.text);
        GameDriver.Do("click AchieveItem.OnClickDraw", "wait 2");
        Assert.Equal("[1,0]", Args("achieveService", "draw"));
        // After drawing, the row moves on to the next tier's goal.
        Assert.Equal("12/50", Find<AchieveItem>().labelProgress.text);
        Assert.Equal(125, Me.diamondValue);
        GameDriver.Do("click AchieveItem#1.OnClickDraw", "wait 2");
        // The second row is not ready; the server's refusal appears as the toast text.
        Assert.Equal(Desc(350026), Toast);
        // Silver claimed on the chest row: only the third-stage label is left showing.
        GameDriver.Do("click AchieveItem#2.OnClickDraw", "wait 2");
        // Recorded arguments for the chest row: row 3, stage 1.
        Assert.Equal("[3,1]", Args("achieveService", "draw"));
        Assert.False(Find<AchieveItem>(2).labelStage2.gameObject.activeSelf);
        Assert.True(Find<AchieveItem>(2).labelStage3.gameObject.activeSelf);
    }

    [Fact]
    public void FusionPreparesCreatesAndExpedites()
    {
        Lobby();
        PanelFusion panel = PickCrowns();
        // One prepare call carries all three slots' prop ids, here 401 each.
        Assert.Equal("[401,401,401]", Args("fusionService", "prepare"));
        Assert.Equal("200", panel.labelEmptyCost.text);
        GameDriver.Do("click PanelFusion.OnClickFusion", "wait 2");
        Assert.True(panel.objProcess.activeSelf);
        // Creating the fusion takes money and consumes props: two of prop 201 are left.
        Assert.Equal(4800, Me.moneyValue);
        Assert.Equal(2, GameDriver.Module<IProp>().GetProp(201).count);
        GameDriver.Do("click PanelFusion.OnClickExpedite", "wait 1");
        // Expediting first asks for confirmation with a diamond cost formatted as 1; Ok accepts
        // it.
        Assert.Equal(string.Format(Desc(40005), 1), Box);
        Ok();
        Assert.True(panel.objDraw.activeSelf);
        Assert.Equal("portrait_panda", panel.texCommon.mainTexture.name);
        // The expedite charge is taken, and the finished fusion adds animal 4.
        Assert.Equal(119, Me.diamondValue);
        Assert.NotNull(GameDriver.Module<IAnimal>().HasAnimal(4));
    }

    [Fact]
    public void PrivilegePagesThroughTheTiers()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickMarket", "wait 2", "click PanelMarket.OnClickPrivilege", "wait 2");
        PanelPrivilege panel = Find<PanelPrivilege>();
        Assert.Equal("60", panel.labelRechargeDiamond.text);
        Assert.Equal(string.Format(Desc(370007), 1, 7, 1), Find<PrivilegeTextItem>().labelDescribe.text);
        // Moves to the next tier and opens its gift tab; the centre label then shows level 2.
        GameDriver.Do("click PanelPrivilege.OnClickNext", "click PanelPrivilege.OnClickGift");
        Assert.Equal("2", panel.labelLevelCenter.text);
        Assert.True(Find<PrivilegeRewardItem>().objRecharge.activeSelf);
    }

    [Fact]
    public void HatchSubmitsExpeditesAndDrawsAMilestone()
    {
        Lobby();
        // Tile 7 opens the hatch panel.
        Tile(7);
        PanelHatch panel = Find<PanelHatch>();
        Assert.Equal("40/100", panel.labelProgress.text);
        // The second task cannot be submitted: the confirm button hides and the buy-food button
        // shows.
        GameDriver.Do("click HatchTaskItem#2.OnClickBtn");
        Assert.False(panel.objTrueBtn.activeSelf);
        Assert.True(panel.objBuyFood.activeSelf);
        GameDriver.Do("click HatchTaskItem.OnClickBtn", "click PanelHatch.OnClickTrue", "wait 2");
        Ok();
        // Submitting task 101 raises progress from 40 to 50, and the task name becomes a countdown
        // starting "00:".
        Assert.Equal("[101]", Args("hatchService", "submit"));
        Assert.Equal("50/100", panel.labelProgress.text);
        Assert.StartsWith("00:", Find<HatchTaskItem>().labelTaskName.text);
        GameDriver.Do("click PanelHatch.OnClickAchieve", "wait 2");
        // The milestone draw sends stage 2 and id 103.
        Assert.Equal("[2,103]", Args("hatchService", "draw"));
        Assert.Equal(Desc(280010), Toast);
        // Clicking the counting-down task again expedites it; after Ok, diamonds fall to 108 and
        // the next egg shows.
        GameDriver.Do("click HatchTaskItem.OnClickBtn", "wait 1");
        Ok();
        Assert.Equal(108, Me.diamondValue);
        Assert.Equal("Small egg", Find<HatchTaskItem>().labelTaskName.text);
    }

    [Fact]
    public void BuyerIsHiredAndSentForAJewel()
    {
        Lobby();
        // The buyer NPC is present in the lobby before being hired.
        Assert.NotNull(LobbyMain.instance.stageEffMng.effTom.transform.Find("npc_tom"));
        Tile(6);
        Assert.Equal(string.Format(Desc(380002), 1), Find<BuyTypeItem>().labelEmployType.text);
        GameDriver.Do("click BuyTypeItem.OnClickHunterBuy", "wait 2", "click PanelBuyer.SelectLevelType",
            "click BuyPropItem#1.OnClickSelect", "click PanelBuyer.OnClickFind", "wait 2");
        // The hunter hire sends 1, and choosing the second prop sends id 202.
        Assert.Equal("[1]", Args("systemSellingService", "buyHunter"));
        Assert.Equal("[202]", Args("systemSellingService", "choose"));
        // Sending the buyer out sets tomLeave and returns to the lobby.
        Assert.True(InstanceMng.instance.uiInfo.tomLeave);
        Assert.NotNull(Find<PanelLobby>());
    }

    [Fact]
    public void DecorateBuysAShipAndTheStageShowsIt()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickDecoration", "wait 2");
        StageMng stage = LobbyMain.instance.stageMng;
        Assert.True(stage.objDecorate.activeSelf);
        // Decorate mode shows frames on the stage itself, so frame0 is tapped by path.
        GameDriver.Do("tap Lobby/stageMng/objDecorate/frame0", "wait 1");
        Assert.Equal("Golden Ship", Find<DecorateItem>().labelName.text);
        Assert.True(Find<DecorateItem>(1).objShadow.activeSelf);
        GameDriver.Do("click DecorateItem.OnClickTry", "click PanelDecorate.OnClickFinish", "wait 1");
        Assert.Equal("30", Find<PanelDecorate>().labelShopExpend.text);
        GameDriver.Do("click PanelDecorate.OnClickBuy", "wait 3");
        // The buy call carries the item's shop id (10); the decorate call carries decoration id
        // 813.
        Assert.Equal("[[10]]", Args("marketService", "buyDecoration"));
        Assert.Equal("[[813]]", Args("decorationService", "decorate"));
        Assert.Equal(Desc(400003), Toast);
        // The new ship's id 813 is added after the existing 812 and 801.
        Assert.Equal(new long[] { 812, 801, 813 }, Me.decorationIds);
        // Reads the private spine resource through reflection to confirm the first stage building
        // now loads the gold ship.
        Assert.Equal("spine/ship_gold/SkeletonAnimation", typeof(DecorateSpine)
            .GetField("mSpineRes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stage.DecorateBuild[0]));
        Assert.False(stage.objDecorate.activeSelf);
    }

    [Fact]
    public void APoorPlayerIsSentToTheShopsInsteadOfBuying()
    {
        Lobby("poor");
        PickCrowns();
        GameDriver.Do("click PanelFusion.OnClickFusion", "wait 1");
        Assert.NotNull(Find<PopupNoMoney>());
        // The poor player gets PopupNoMoney instead, and createFusion is never called.
        Assert.False(GameDriver.Called("fusionService", "createFusion"));
        GameDriver.Do("click PopupNoMoney.OnClickBack", "wait 1", "click PanelFusion.OnClickBack", "wait 2");
        Tile(6);
        GameDriver.Do("click BuyTypeItem.OnClickHunterBuy", "wait 2");
        Assert.NotNull(Find<PopupRecharge>());
        // Hiring without enough funds opens the recharge popup, and buyHunter is never sent.
        Assert.False(GameDriver.Called("systemSellingService", "buyHunter"));
    }

    [Fact]
    public void LaterTheFusionResultBuyerFindsAndVipGiftArrive()
    {
        Lobby("alice", "later");
        GameDriver.Do("wait 5");   // the buyer walks back when he was sent out before
        Assert.True(LobbyMain.instance.stageMng.objTomBack.activeSelf);
        GameDriver.Do("click PanelLobby.OnClickRank", "wait 2");
        // Opening fusion with a fusion already done fetches its result and shows the draw view.
        Assert.True(GameDriver.Called("fusionService", "getResult"));
        Assert.True(Find<PanelFusion>().objDraw.activeSelf);
        GameDriver.Do("click PanelFusion.OnClickBack", "wait 2");
        Tile(6);
        Assert.Equal("60", Find<BuyResultItem>(1).labelPropMoney.text);
        GameDriver.Do("click BuyResultItem#1.OnClickBuy", "wait 2");
        Assert.Equal("[3]", Args("systemSellingService", "buyProp"));
        // Buying the found prop at index 3 charges its listed price from the player's money.
        Assert.Equal(4940, Me.moneyValue);
        GameDriver.Do("click PanelLobby.OnClickMarket", "wait 2", "click PanelMarket.OnClickPrivilege", "wait 2",
            "click PanelPrivilege.OnClickGift", "click PrivilegeRewardItem.OnClickDraw", "wait 2");
        Assert.True(Find<PanelPrivilege>().objDrawGift.activeSelf);
        // Drawing the VIP gift pays out diamonds; a second draw is refused with the toast below.
        Assert.Equal(125, Me.diamondValue);
        GameDriver.Do("click PrivilegeRewardItem#1.OnClickDraw", "wait 2");
        Assert.Equal(Desc(370015), Toast);
    }

    [Fact]
    public void AHatchEventThatIsOverAlertsAndGoesBack()
    {
        Lobby("alice", "later");
        Tile(7);
        // The ended event shows an alert instead of the panel; Ok returns to the lobby.
        Assert.Equal(Desc(340032), Box);
        Ok();
        Assert.Null(Find<PanelHatch>());
        Assert.NotNull(Find<PanelLobby>());
    }
}
