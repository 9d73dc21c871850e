/*
 * Drives the game through GameDriver scripts of clicks, typed input and waits, then checks panel
 * labels, module state and the calls the driver's server records. Each test first reaches the
 * lobby through Lobby. Lobby logs in and closes the notice and check-in panels. It also notes how
 * many engine exceptions exist at that point, so NoFaults checks only exceptions raised
 * afterwards. Server calls are read by service with CallsOf or Last, and the chest test clears the
 * log so that it can compare the exact sequence of methods.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

// Book, rank, island, code and invitation, settings, chest, mail.
public class BookRankIslandTests
{
    // Logs in and closes the notice and the check-in, as a player reaching the lobby does.
    static void Lobby(string account = "alice")
    {
        GameDriver.LogIn(account);
        // Taken after LogIn and before the closing clicks, so NoFaults ignores faults raised while
        // logging in but counts any raised while dismissing the notice and check-in.
        sSeen = EngineHost.Exceptions.Count;
        GameDriver.Do("click PanelNotice.OnClickBack", "wait 2", "click PanelCheckin.OnClickBack", "wait 2");
    }

    /// <summary>
    /// Enumerable.Last with a predicate throws InvalidOperationException when no call to that
    /// service was recorded, so the test fails there rather than at a comparison.
    /// </summary>
    static string Last(string service) => GameDriver.Server.Calls.Last(c => c.service == service).method;

    static int sSeen;
    /// <summary>
    /// Skip drops the exceptions counted by Lobby. Only tests that call this helper fail on later
    /// engine exceptions; the others do not check for them.
    /// </summary>
    static void NoFaults() => Assert.Empty(EngineHost.Exceptions.Skip(sSeen));

    [Fact]
    public void BookDrawsACompletedSetAndOpensACard()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickBook", "wait 2", "click PanelBook.OnClickFirst", "wait 1");
        PanelBook book = GameDriver.Find<PanelBook>();
        Assert.Equal("02/02", book.labelLightNum.text);
        GameDriver.Do("click PanelBook.OnClickDraw", "wait 2");
        // Comparing the recorded args string checks exactly what the draw sent to
        // animalCategoryService, and the next lines check the client-side result of the same draw.
        Assert.Equal("[1,0]", GameDriver.Server.CallsOf("animalCategoryService").Last().args);
        Assert.True(GameDriver.Module<IAnimalCategory>().animalCategorys[0].firstDrawed);
        Assert.False(book.objDraw.activeSelf);
        Assert.Equal(7, GameDriver.Module<IProp>().GetProp(401, -1).count);
        // An animal not yet obtained shows where it comes from; an obtained one opens its card.
        GameDriver.Do("click PanelBook.OnClickNext", "wait 1", "click BookItem#0.OnClickBook", "wait 1");
        Assert.Equal("Found at: The market", book.labelAnimalFrom.text);
        GameDriver.Do("click PanelBook.OnClickLast", "wait 1", "click BookItem#0.OnClickBook", "wait 2");
        Assert.Equal("Sheep", GameDriver.Find<PanelCard>().labelName.text);
    }

    [Fact]
    public void RankListsTheBoardAndVisitsARankedUser()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon02", "wait 2");
        Assert.Equal(2, GameDriver.Module<IRank>().selfRank.index);
        Assert.Equal("Alice", GameDriver.Find<PanelRank>().selfItem.labelName.text);
        Assert.Equal(new[] { "Carol", "Alice", "Bob" }, GameDriver.Find<PanelRank>().gridItem.GetComponentsInChildren<RankItem>().Select(r => r.labelName.text));
        // The player's own row goes back instead of visiting.
        GameDriver.Do("click RankItem#2.OnClickUser", "wait 1");
        Assert.Null(GameDriver.Find<PanelRank>());
        // Still one userRankService call, the one made when the board opened, so clicking the
        // player's own row only closed the panel and asked the server for nothing.
        Assert.Equal(1, GameDriver.Server.CallsOf("userRankService").Count);
        // The panel has to be opened again because the own-row click closed it, as checked just
        // above.
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon02", "wait 2", "click RankItem#3.OnClickUser", "wait 6");
        Assert.Equal("[10002]", GameDriver.Server.CallsOf("userLinkService").Last().args);
        Assert.Equal("Friend", Application.loadedLevelName);
        Assert.Equal("Bob's island", GameDriver.Find<PanelFriendLobby>().labelName.text);
        NoFaults();
    }

    [Fact]
    public void IslandShowsTheProfile()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickIsland", "wait 2");
        PanelIsland island = GameDriver.Find<PanelIsland>();
        // The five labels are gathered into one array so that a single comparison shows every
        // mismatch at once.
        Assert.Equal(new[] { "Alice", "10001", "10", "ALICE10", "Next unlock at level 11" },
            new[] { island.labelName.text, island.labelId.text, island.labelLevel.text, island.labelCode.text, island.labelUnlock.text });
        // The third argument compares to 3 decimal places, so a float slider value close to 0.35
        // still passes.
        Assert.Equal(0.35f, island.sliderExp.value, 3);
        Assert.Equal(new[] { "tip_quest", "tip_booth" }, island.texCommons.Take(2).Select(t => t.mainTexture.name));
        // Only the first two common textures are named; the check on the third slot shows that
        // unused slots are hidden rather than left blank.
        Assert.False(island.texCommons[2].gameObject.activeSelf);
        // No head image: the default face; privilege level 0: no level on the crown.
        Assert.True(island.objDefault.activeSelf);
        Assert.False(island.texUser.gameObject.activeSelf);
        Assert.False(island.labelPLevel.gameObject.activeSelf);
    }

    [Fact]
    public void CodesAreRedeemedOrRefusedAndTheInvitationRewardIsDrawn()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickIsland", "wait 2", "click PanelIsland.OnClickAdd",
            "type PanelIsland.inputCode GIFT2024", "click PanelIsland.OnSubmit", "wait 1");
        PanelIsland island = GameDriver.Find<PanelIsland>();
        Assert.Equal("Code redeemed!", GameDriver.Find<PopupMsg>().labelContext.text);
        Assert.False(island.objAdd.activeSelf);
        // OnClickAdd is clicked again because the successful redemption hid the add area (objAdd).
        GameDriver.Do("click PanelIsland.OnClickAdd", "type PanelIsland.inputCode WRONG", "click PanelIsland.OnSubmit", "wait 1");
        // The expected text comes from the game's own description for ACTIVITY_NO_CODE, so a
        // changed wording does not break the test.
        Assert.Equal(InstanceMng.instance.GetDesc(StatusCode.ACTIVITY_NO_CODE), GameDriver.Find<PopupMsg>().labelContext.text);

        GameDriver.Do("click PanelIsland.OnClickInvite", "wait 1");
        Assert.Equal("Completed: 3/3", island.labelInviteLimit.text);
        GameDriver.Do("click PanelIsland.OnClickBtn", "wait 2");
        Assert.Equal("[1]", GameDriver.Server.CallsOf("codeService").Last().args);
        Assert.Equal(5200, GameDriver.Module<IUser>().user.moneyValue);
        Assert.Equal(new[] { "X200", "X2" }, new[] { island.icons01[0].labelCount.text, island.icons01[2].labelCount.text });
        GameDriver.Do("click PanelIsland.OnClickTrue", "wait 1");
        Assert.Equal("get", Last("codeService"));
        NoFaults();
    }

    [Fact]
    public void SettingsSwitchMusicAndSoundAndShowHelpAndCredits()
    {
        Lobby();
        AudioSource music = InstanceMng.instance.bgmMng.GetComponent<AudioSource>();
        AudioSource sound = InstanceMng.instance.soundMng.audio;
        Assert.True(music.isPlaying);
        SoundMng.Play("audio/sound/login");
        GameDriver.Do("click PanelLobby.OnClickSet", "wait 1", "click PanelSet.OnClickMusic", "click PanelSet.OnClickSound", "wait 1");
        Assert.False(music.isPlaying);
        // The default of 1 passed to GetInt means a key that was never written reads as 1 and
        // fails the check, so both switches must have stored 0.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("cfg_music", 1), PlayerPrefs.GetInt("cfg_sound", 1)));
        Assert.False(GameDriver.Find<PanelSet>().checkMusic.isOn);
        SoundMng.Play("audio/sound/button");
        // Sound is off at this point, so the button sound is not played and lastOneShot still
        // names the login clip played before the switches. This shows the play was suppressed
        // rather than just silent.
        Assert.Equal("login", sound.lastOneShot.name);
        GameDriver.Do("click PanelSet.OnClickMusic", "click PanelSet.OnClickSound", "wait 1");
        Assert.True(music.isPlaying && InstanceMng.instance.userCfg.Sound);
        SoundMng.Play("audio/sound/button");
        // With sound back on, the same call now replaces the clip, which confirms the switch
        // really re-enabled playing.
        Assert.Equal("button", sound.lastOneShot.name);

        PanelSet set = GameDriver.Find<PanelSet>();
        GameDriver.Do("click PanelSet.OnClickHelp");
        Assert.True(set.objHelp.activeSelf && !set.objMain.activeSelf);
        GameDriver.Do("click PanelSet.OnClickCloseHelp", "click PanelSet.OnClickProducer", "wait 2.5");
        Assert.True(set.objLeft.activeSelf && set.objRight.activeSelf);
        GameDriver.Do("click PanelSet.OnClickCloseProducer");
        Assert.True(set.objMain.activeSelf && !set.objProducer.activeSelf);
    }

    [Fact]
    public void ChestDrawsOnceFreeAndTenTimesEachBehindTheOrderLock()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon03", "wait 2");
        PanelChest chest = GameDriver.Find<PanelChest>();
        // The log is cleared after the chest panel opens, so the sequence checked below holds only
        // the two draws. Each draw is preceded by its getOrderLock call.
        GameDriver.Server.Calls.Clear();
        GameDriver.Do("click PanelChest.OnClickOne", "wait 3");
        Assert.Equal("prop_ruby", chest.chestOne.texOut.texIcon.mainTexture.name);
        Assert.Equal("20", chest.labelOne.text);
        GameDriver.Do("click PanelChest.OnClickOneClose", "wait 2", "click PanelChest.OnClickTen", "wait 4");
        Assert.Equal(new[] { "getOrderLock", "draw", "getOrderLock", "repeatDraw" }, GameDriver.Server.Calls.Select(c => c.method));
        // After the free single draw and the ten-draw, the diamond balance reads 20. This is
        // checked together with the slot label to tie the server result to the display.
        Assert.Equal(20, GameDriver.Module<IUser>().user.diamondValue);
        Assert.Equal("X5", chest.chestFive[7].texOut.labelCount.text);
        NoFaults();
    }

    [Fact]
    public void TenChestDrawsWithoutTheDiamondsOpenRecharge()
    {
        Lobby("poor");
        GameDriver.Do("click PanelLobby.OnClickDaily", "wait 2", "click PanelDaily.OnClickIcon03", "wait 2", "click PanelChest.OnClickTen", "wait 2");
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        // Neither the lock nor the repeat draw was called, so the shortage is caught on the client
        // and the recharge popup opens before any server request.
        Assert.False(GameDriver.Called("chestService", "repeatDraw") || GameDriver.Called("orderLockService", "getOrderLock"));
    }

    [Fact]
    public void MailIsClaimedDeletedAcceptedAndClaimAllMeetsAFullStorage()
    {
        Lobby();
        GameDriver.Do("click PanelLobby.OnClickMail", "wait 2");
        PanelMail mail = GameDriver.Find<PanelMail>();
        IMail mails = GameDriver.Module<IMail>();
        GameDriver.Do("click MailItem#1.OnClickLeft", "wait 1");
        Assert.Equal("Thanks for playing! Here is a gift.", mail.labelDesc.text);
        GameDriver.Do("click PanelMail.OnClickDraw", "wait 2");
        Assert.Equal("[1]", GameDriver.Server.CallsOf("mailService").Last().args);
        Assert.NotNull(GameDriver.Find<PopupGift>());
        // Claiming mail 1 removes it from the module, leaving mails 2 and 3.
        Assert.Equal(new long[] { 2, 3 }, mails.mails.Keys.OrderBy(k => k));
        // Deleting a mail that still holds its attachment asks first.
        GameDriver.Do("click MailItem#1.OnClickRight", "wait 1");
        // No delete has been sent yet, because the mail still holds its attachment and a
        // confirmation box is waiting.
        Assert.False(GameDriver.Called("mailService", "delete"));
        GameDriver.Do("click MessageBox.OnClickBtn btnOK", "wait 1", "click MailItem#0.OnClickLeft", "wait 1");
        Assert.Equal("[2]", GameDriver.Server.CallsOf("userLinkService").Last().args);
        // After the confirmed delete and the accept through userLinkService, no mail is left, and
        // the panel shows its empty marker.
        Assert.Empty(mails.mails);
        Assert.True(mail.objEmpty.activeSelf);

        // Reopening the panel reloads the list before claim-all is tried.
        GameDriver.Do("click PanelMail.OnClickBack", "wait 1", "click PanelLobby.OnClickMail", "wait 2", "click PanelMail.OnClickDrawAll", "wait 2");
        Assert.Equal("[1]", GameDriver.Server.CallsOf("storageService").Last().args);
        Assert.NotNull(GameDriver.Find<PopupStorageFull>());
        // Claim-all sends storageService the args "[1]", meets a full storage and opens
        // PopupStorageFull, while mails 1 and 2 stay in the module.
        Assert.Equal(new long[] { 1, 2 }, mails.mails.Keys.OrderBy(k => k));
    }
}
