/*
 * Covers the path from the login screen to the lobby: the contact form, loading, the comic a new
 * player sees, the notice and check-in panels, the lobby's labels, feeding, production, animal
 * growth, every lobby button and building, and replaying the example script. The helpers search
 * only the engine's active roots, so Shows, Animals and GameDriver.Find see only objects active in
 * the hierarchy. Most tests log in with GameDriver.LogIn and close the notice and check-in
 * themselves through ToLobby, so the panels shown before the lobby can be asserted on. Scene
 * checks read only the levels loaded after the most recent Login.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

// Contact form, loading, notice, check-in, lobby, and the README's example script.
public class LobbyTests
{

    /// <summary>
    /// Text of the toast popup; it is read right after an action.
    /// </summary>
    static string Toast() => PopupMsg.instance.labelContext.text;

    /// <summary>
    /// The same closing steps GameDriver.Lobby takes after logging in, kept apart for tests that
    /// must look at the notice or check-in first.
    /// </summary>
    static void ToLobby() => GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickBack", "wait 2");

    /// <summary>
    /// Order follows the roots and then each hierarchy; "tap AnimalBrain#" is given an index into
    /// this array.
    /// </summary>
    static AnimalBrain[] Animals() => EngineHost.Roots.Where(r => r != null && r.activeInHierarchy)
        .SelectMany(r => r.GetComponentsInChildren<AnimalBrain>(false)).ToArray();

    /// <summary>
    /// First throws if no active animal has the id.
    /// </summary>
    static AnimalBrain Animal(long id) => Animals().First(b => b.animal.id == id);

    /// <summary>
    /// Compares type names, so any PanelLogic, popups such as PopupRecharge included, can be named
    /// by a string.
    /// </summary>
    static bool Shows(string panel) => EngineHost.Roots.Where(r => r != null && r.activeInHierarchy)
        .SelectMany(r => r.GetComponentsInChildren<PanelLogic>(false)).Any(p => p.GetType().Name == panel);

    [Fact]
    public void ContactFormRefusesAnEmptyTitleAndSendsAFilledOne()
    {
        // Boot does not clear recorded calls (LogIn does), so they are cleared here and the Single
        // below sees only this test's call.
        GameDriver.Boot();
        GameDriver.Server.Calls.Clear();
        // The title is typed as empty; submitting is refused with description 310007 and no call
        // is sent.
        GameDriver.Do("click PanelLogin.OnClickContact", "type PanelLogin.inputContactTile ", "type PanelLogin.inputContactContent Hello",
            "click PanelLogin.OnClickSubmit");
        Assert.Equal(Desc(310007), Toast());
        Assert.False(GameDriver.Called("contactService", "quest"));
        // Reopening keeps the content typed before: "Hello" still reaches the server with the new
        // title.
        GameDriver.Do("click PanelLogin.OnClickContact", "type PanelLogin.inputContactTile Bug", "click PanelLogin.OnClickSubmit", "wait 1");
        Assert.Equal(Desc(310006), Toast());
        // Single proves the refused attempt sent nothing.
        Assert.Contains("\"name\":\"Bug\",\"value\":\"Hello\",\"version\":\"7\"", GameDriver.Server.CallsOf("contactService").Single().args);
        // Checks for exceptions logged since Boot.
        GameDriver.NoExceptions();

        // Logs in from the same login screen after using the form.
        GameDriver.Do("type PanelLogin.input alice", "click PanelLogin.OnClickLogin", "wait 10");
        ToLobby();
        GameDriver.Do("click PanelLobby.OnClickSet", "wait 1", "click PanelSet.OnClickContact", "type PanelSet.inputContactTile Hi",
            "type PanelSet.inputContactContent Nice game", "click PanelSet.OnClickSubmit", "wait 1");
        // A contact sent from settings carries alice's session id, and the lobby stays open.
        Assert.Equal("sid-alice", GameDriver.Server.CallsOf("contactService").Last().sid);
        Assert.True(Shows("PanelLobby"));
    }

    [Fact]
    public void LoadingFillsTheModulesAndGoesToTheLobby()
    {
        GameDriver.LogIn("alice");
        // Each entry is "service.method"; the entry is the failure message, so a missing call is
        // named.
        foreach (string m in new[] { "systemService.getSystemTime", "animalService.checkAnimalDef", "animalService.list", "userPropService.listByType",
            "userPropService.listUserProps", "propMixService.list", "userQuestService.list", "animalCategoryService.listCategory", "userLinkService.listDatas",
            "marketService.list", "privilegeService.list", "systemService.initMainPanel", "specialMarketService.listByType" })
            Assert.True(GameDriver.Called(m.Split('.')[0], m.Split('.')[1]), m);
        // Loading filled the animal module with both of alice's animals, 1001 and 1002.
        Assert.Equal(new long[] { 1001, 1002 }, GameDriver.Module<IAnimal>().animals.Keys.OrderBy(k => k));
        Assert.Equal(2, GameDriver.Module<IProp>().jewelDefs.Count);
        Assert.Equal(6, GameDriver.Module<IProp>().decorateDefs.Count);
        Assert.Equal(20, GameDriver.Module<IProp>().GetProp(101, (int)Prop.TYPE_FOOD).count);
        Assert.All(new System.Collections.IEnumerable[] { GameDriver.Module<IMix>().rules, GameDriver.Module<IQuest>().userQuests,
            GameDriver.Module<IAnimalCategory>().animalCategorys, GameDriver.Module<IUserLink>().userLinks, GameDriver.Module<IMarket>().marketItems,
            GameDriver.Module<IPrivilege>().privilegeData.privileges, GameDriver.Module<ISpecialMarket>().fishFood }, Assert.NotEmpty);
        Assert.Equal(2, GameDriver.Module<ISystem>().mainPanelData.mailCount);
        // LastIndexOf finds the most recent Login; if there is none it returns -1, and Skip(0)
        // then takes the whole list.
        Assert.Equal(new[] { "Loading", "Lobby" }, EngineHost.LoadedLevels.Skip(EngineHost.LoadedLevels.LastIndexOf("Login") + 1));
    }

    [Fact]
    public void ANewPlayerSeesTheComicBeforeTheLobby()
    {
        GameDriver.LogIn("newbie");
        // A new player passes through the Comic scene between Loading and Lobby.
        Assert.Equal(new[] { "Loading", "Comic", "Lobby" }, EngineHost.LoadedLevels.Skip(EngineHost.LoadedLevels.LastIndexOf("Login") + 1));
        Assert.True(Shows("PanelNotice"));
    }

    [Fact]
    public void NoticeShowsTheServerNoticesAndBackGoesToCheckinUntilCheckedIn()
    {
        GameDriver.LogIn("alice");
        // Compares the i-th notice item's title for each notice, so both the text and the order
        // are checked.
        Assert.Equal(new[] { "Island festival", "Welcome to the island" },
            GameDriver.Module<INotice>().notices.Select((n, i) => GameDriver.Find<NoticeItem>(i).labelTitle.text));
        // Before checking in, back from the notice leads to the check-in.
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2");
        Assert.True(Shows("PanelCheckin"));
        // After checking in, a notice opened from mail returns to the lobby instead.
        GameDriver.Do("click PanelCheckin.OnClickCheckin", "wait 1", "click PopupGift.OnClickBack", "click PanelCheckin.OnClickBack", "wait 2",
            "click PanelLobby.OnClickMail", "wait 1", "click PanelMail.OnClickNotice", "wait 1", "click PanelNotice.OnClickBack", "wait 2");
        Assert.True(Shows("PanelLobby"));
    }

    [Fact]
    public void CheckinCountsTheDayAndMakeUpSpendsDiamonds()
    {
        GameDriver.LogIn("alice");
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickCheckin", "wait 1");
        PanelCheckin panel = GameDriver.Find<PanelCheckin>();
        // The day count reaches 3 and the button is disabled; money goes from 5000 to 5100.
        Assert.Equal("3", panel.labelCheckinCount.text);
        Assert.False(panel.btnCheckin.isEnabled);
        Assert.Equal("general_06", GameDriver.Find<PopupGift>().icons[2].spriteCommon.spriteName);
        Assert.Equal(5100, GameDriver.Module<IUser>().user.moneyValue);
        // Making up a missed day costs 5 diamonds, as the message states.
        GameDriver.Do("click PopupGift.OnClickBack", "click PanelCheckin.OnClickComplete", "wait 1");
        Assert.Equal(string.Format(Desc(40005), 5), GameDriver.Find<MessageBox>().txtLable.text);
        Ok();
        Assert.True(GameDriver.Called("checkinService", "makeup"));
        // The count reaches 4 and diamonds drop from 120 to 115; money is unchanged.
        Assert.Equal("4", panel.labelCheckinCount.text);
        Assert.Equal(string.Format(Desc(160001), 0), panel.labelComplete.text);
        Assert.Equal(115, GameDriver.Module<IUser>().user.diamondValue);
        Assert.Equal(5100, GameDriver.Module<IUser>().user.moneyValue);
    }

    [Fact]
    public void MakeUpWithTooFewDiamondsOpensRecharge()
    {
        // The poor account cannot pay for the make-up: Ok leads to recharge and no makeup call is
        // sent.
        GameDriver.LogIn("poor");
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickComplete", "wait 1");
        Ok();
        Assert.False(GameDriver.Called("checkinService", "makeup"));
        Assert.True(Shows("PopupRecharge"));
    }

    [Fact]
    public void LobbyShowsTheUserAndFeedsAHungryAnimal()
    {
        GameDriver.LogIn("alice");
        ToLobby();
        PanelLobby lobby = GameDriver.Find<PanelLobby>();
        // Level, money, diamonds and mail count, in that order.
        Assert.Equal(new[] { "10", "5000", "120", "2" }, new[] { lobby.labelLevel, lobby.labelMoney, lobby.labelDiamond, lobby.labelMailNum }.Select(l => l.text));
        AnimalBrain cow = Animal(1002);
        // The cow starts hungry, so feeding it has an effect.
        Assert.True(cow.CheckHungry());

        GameDriver.Do("click PanelLobby.OnClickFeed", "wait 1");
        // Find indexes 1 and 2 skip the first feed item; the second label keeps its trailing
        // space.
        Assert.Equal(new[] { "20", "5 " }, new[] { 1, 2 }.Select(i => GameDriver.Find<FeedItem>(i).labelNum.text));
        // Picking FeedItem2 sets the feed button to the grass texture.
        GameDriver.Do("click _UIUtility/uiRoot/CommonScreen/PanelLobby(Clone)/tfFeedGroup/FeedItem2", "wait 0.5");
        Assert.Equal("prop_grass", lobby.texFeedBtn.mainTexture.name);
        // A touch on the island in feed state drops the food there (LobbyControl.ProcessFeed).
        Vector3 at = LobbyMain.instance.lobbyControl.currentCamera.WorldToScreenPoint(cow.transform.position + new Vector3(0.3f, 0.3f, 0));
        GameDriver.Do(FormattableString.Invariant($"touch {at.x} {at.y}"));
        // The label drops from 20 to 19 at once, before the server is told.
        Assert.Equal("19", lobby.labelFeedNum.text);
        // Feeding is reported later, so this polls up to 20 times, 0.5 s apiece, until the feed
        // call appears.
        for (int i = 0; i < 20 && !GameDriver.Called("animalService", "feed"); i++) GameDriver.Do("wait 0.5");
        GameDriver.Do("wait 1");
        // Spaces are removed before matching, so the check holds however the arguments are spaced.
        Assert.Contains("[1002,1,1]", GameDriver.Server.CallsOf("animalService").Last(c => c.method == "feed").args.Replace(" ", ""));
        // The cow's calories and the food count now reflect the single feeding.
        Assert.Equal(2200, cow.animal.curCalories);
        Assert.Equal(19, GameDriver.Module<IProp>().GetProp(101, (int)Prop.TYPE_FOOD).count);
    }

    [Fact]
    public void TappingAReadyAnimalProducesAndExpediteSpendsDiamonds()
    {
        GameDriver.LogIn("alice");
        ToLobby();
        AnimalBrain sheep = Animal(1001);
        // The first tap on the ready sheep produces: prop 301 reaches 4 and a wool drop appears.
        GameDriver.Do("tap AnimalBrain#" + Array.IndexOf(Animals(), sheep), "wait 0.5");
        Assert.Equal(4, GameDriver.Module<IProp>().GetProp(301).count);
        EffDrop drop = GameDriver.Find<EffDrop>();
        Assert.Equal("prop_wool", drop.spriteProp.sprite.texture.name);

        // A second tap shows the sheep's info, with production not yet ready.
        GameDriver.Do("tap AnimalBrain#" + Array.IndexOf(Animals(), sheep), "wait 0.5");
        PanelLobby lobby = GameDriver.Find<PanelLobby>();
        Assert.Equal("Dolly", lobby.labelAnimalName.text);
        Assert.Equal(Desc(40010), lobby.labelProduce.text);
        // Expediting costs 1 diamond, so 120 becomes 119 after Ok.
        GameDriver.Do("click PanelLobby.OnClickExpediteProduce", "wait 0.5");
        Assert.Equal(string.Format(Desc(40002), 1), Alert());
        Ok();
        Assert.True(GameDriver.Called("animalService", "produceByDiamond"));
        Assert.Equal("119", lobby.labelDiamond.text);
    }

    [Fact]
    public void TheGrowUpTimerGrowsTheCow()
    {
        GameDriver.LogIn("alice");
        ToLobby();
        AnimalBrain cow = Animal(1002);
        // Scale before growing up; once grown it becomes 1.
        Assert.Equal(0.65f, cow.skeAnm.transform.localScale.x);
        // The game times growth by the wall clock (the stand-in's cow grows 30 s after the list), so this waits in real time.
        var clock = Stopwatch.StartNew();
        // Polls every 250 ms of real time, for at most 45 s, until growUp is sent.
        while (!GameDriver.Called("animalService", "growUp") && clock.Elapsed.TotalSeconds < 45)
        {
            System.Threading.Thread.Sleep(250);
            GameDriver.Do("wait 0.25");
        }
        // One more second so the reply is applied before age and scale are read.
        GameDriver.Do("wait 1");
        Assert.Equal(1, cow.animal.age);
        Assert.Equal(1f, cow.skeAnm.transform.localScale.x);
    }

    [Fact]
    public void LobbyButtonsAndBuildingsOpenTheirPanels()
    {
        GameDriver.LogIn("alice");
        ToLobby();
        // The Lobby scene's buildings (BT_*) carry BuildHandler; a tap on one opens its screen.
        foreach (string pair in new[] { "Graze PanelStore", "Activity PanelActivity", "Friend PanelFriend", "Mail PanelMail", "Market PanelMarket",
            "GeneralActivity PanelGeneralActivity", "Daily PanelDaily", "LevelReward PanelLevelReward", "Decoration PanelDecorate",
            "Island PanelIsland", "Mix PanelMix", "Book PanelBook", "Set PanelSet", "Achieve PanelAchieve", "Diamond PopupRecharge",
            "FirstRecharge PanelFirstRecharge", "BT_CHEST PanelChest", "BT_QUEST PanelQuest", "BT_ADVERT PanelAdvert", "BT_BOOTH PanelBooth",
            "BT_STEAL PanelSteal", "BT_SHIPPING PanelShipping", "BT_BUYER PanelBuyer" })
        {
            string[] p = pair.Split(' ');
            // Names starting with BT_ are scene buildings tapped under Lobby; the rest are lobby
            // buttons clicked as OnClick plus the name.
            GameDriver.Do(p[0].StartsWith("BT_") ? "tap Lobby/" + p[0] : "click PanelLobby.OnClick" + p[0], "wait 1");
            // The pair is the failure message, so a panel that did not open is named.
            Assert.True(Shows(p[1]), pair);
            // The decoration panel closes with OnClickFinish; every other panel closes with
            // OnClickBack.
            GameDriver.Do("click " + p[1] + (p[1] == "PanelDecorate" ? ".OnClickFinish" : ".OnClickBack"), "wait 1");
        }
        // Check-in is opened last, and the test ends on it.
        GameDriver.Do("click PanelLobby.OnClickCheckin", "wait 1");
        Assert.True(Shows("PanelCheckin"));
    }

    [Fact]
    public void ExampleScriptReachesTheLobby()
    {
        // Climbs from the test binaries' folder through parent folders until the example script is
        // found.
        string dir = System.AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs/Player/example.txt"))) dir = Path.GetDirectoryName(dir);
        GameDriver.Boot();
        // Skips blank lines, lines starting with '#', and the quit and screen commands; the screen
        // is read below instead.
        foreach (string line in File.ReadLines(Path.Combine(dir, "stubs/Player/example.txt")).Select(l => l.Trim()))
            if (line.Length > 0 && !line.StartsWith("#") && line != "quit" && line != "screen") GameDriver.Do(line);
        // The screen dump must show alice's lobby money and diamonds.
        string screen = GameDriver.Screen();
        Assert.Contains("labelMoney label=\"5000\"", screen);
        Assert.Contains("labelDiamond label=\"120\"", screen);
    }
}
