/*
 * Covers the animal card, store, market, quest board and mix screens, logging in through the
 * unqualified Lobby helper and driving clicks with Do. Tab stands in for the toggle group, and
 * each test then clicks the tab's handler itself. Assertions read labels, module state and the
 * fake server's calls. The "poor" and "full" logins pick data where money, diamonds or storage run
 * short, so the refusal paths open popups instead of sending a request.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

// Animal card, store, market, quest, mix. A toggle's change handler (a tab) is
// clicked as its prefab wires it; Tab turns a tab on and the previous one off, as the toggle group does.
public class CardStoreMarketTests
{

    /// <summary>
    /// Both toggles are set in one Switch call, so no moment has two tabs on or none on.
    /// </summary>
    static void Tab(UIToggle from, UIToggle to) => GameDriver.Switch((from, false), (to, true));

    [Fact]
    public void TheCardRenamesExpeditesFreezesAndShares()
    {
        Lobby();
        // The second graze item's detail opens the card of the cow.
        Do("click PanelLobby.OnClickGraze", "wait 1", "click PanelStore.EnterGraze", "click GrazeItem#1.OnClickDetail", "wait 1");
        PanelCard card = GameDriver.Find<PanelCard>();
        Assert.Equal("Cow", card.labelName.text);
        Do("click PanelCard.OnClickRename", "type PanelCard.inputName Daisy Belle", "click PanelCard.OnSubmit", "wait 1");
        // The space typed into the name does not survive: "Daisy Belle" comes back as DaisyBelle.
        Assert.Equal("DaisyBelle", card.labelName.text);
        Do("click PanelCard.OnClickQuicken", "wait 1");
        // The alert text is description 40001 formatted with 1. Ok accepts it, and the expedite
        // charges diamonds, leaving 117.
        Assert.Equal(string.Format(InstanceMng.instance.GetDesc(40001), 1), Alert());
        Ok();
        Assert.Equal(117, Me.diamondValue);
        Assert.Equal("pokedex_chengsebianjiao", card.spriteAge.spriteName);
        Do("click PanelCard.OnClickFreeze", "wait 1", "click PanelStore.EnterGraze");
        // The freeze request carries 1002, the IAnimal module lists it as frozen, and the graze
        // count on the same login drops from the 2/10 the store test reads to 1/10.
        Assert.Equal("[1002]", Args("freeze"));
        Assert.True(GameDriver.Module<IAnimal>().freezeAnimals.ContainsKey(1002));
        Assert.Equal("1/10", GameDriver.Find<PanelStore>().labelCapacity.text);

        // A card opened from the market's sale list shows the market's animal, the sheep.
        Do("click PanelStore.OnClickBack", "wait 1", "click PanelLobby.OnClickMarket", "wait 1", "click PanelMarket.SelectType", "click SaleItem.OnClickCard", "wait 1");
        Assert.Equal("Sheep", GameDriver.Find<PanelCard>().labelName.text);
        // The card goes back to the tab it was opened from, the hot-sale tab.
        Do("click PanelCard.OnClickBack", "wait 1", "click PanelMarket.SelectType");
        Assert.True(GameDriver.Find<PanelMarket>().toggleHot.value);
        Assert.Equal("Sheep", GameDriver.Find<SaleItem>().labelName.text);
        Do("click SaleItem.OnClickCard", "wait 1");
        Do("click PanelCard.OnClickShare", "wait 1");
        Assert.NotNull(GameDriver.Find<PopupShare>());
    }

    [Fact]
    public void TheStoreReleasesAndUpgradesStorageAndIsland()
    {
        Lobby();
        Do("click PanelLobby.OnClickGraze", "wait 1", "click PanelStore.EnterGraze");
        PanelStore store = GameDriver.Find<PanelStore>();
        Assert.Equal("2/10", store.labelCapacity.text);
        Do("click PanelStore.OnClickOpenUpgrade");
        Assert.True(store.btnGrazeUpgrade.isEnabled);
        // The capacity upgrade raises the limit from 10 to 15, with the count unchanged, and
        // leaves coins at 3000.
        Do("click PanelStore.OnClickUpgradeCapacity", "wait 1");
        Assert.Equal("2/15", store.labelCapacity.text);
        Assert.Equal(3000, Me.moneyValue);

        Tab(store.toggleGraze, store.toggleAnimal);
        Do("click PanelStore.EnterAnimal", "click AnimalItem.OnClickSelect", "click PanelStore.OnClickRelease", "wait 1");
        Ok();
        Assert.Equal("[1003]", Args("release"));
        // On the animal tab the same label shows the animal store. After releasing 1003 it reads
        // 0/10, not the graze store's 2/15.
        Assert.Equal("0/10", store.labelCapacity.text);
        Do("click PanelStore.OnClickOpenUpgrade", "wait 1");
        // The animal store's upgrade is priced in diamonds, 20 here. Ok confirms it, and the limit
        // goes from 10 to 12.
        Assert.Equal("20", GameDriver.Find<PopupStorageUpgrade>().labelDiamond.text);
        Do("click PopupStorageUpgrade.OnClickUpgradeStorage", "wait 1");
        Ok();
        Assert.Equal("[0]", Args("upgrade"));
        Assert.Equal("0/12", store.labelCapacity.text);
        Assert.Null(GameDriver.Find<PopupStorageUpgrade>());
    }

    // The "full" data: no island room but the privilege's 2, and one animal slot, taken by the rabbit.
    [Fact]
    public void FullStorageAndIslandRefuseWhileThePrivilegeBonusCounts()
    {
        Lobby("alice", "full");
        Do("click PanelLobby.OnClickGraze", "wait 1", "click PanelStore.EnterGraze");
        PanelStore store = GameDriver.Find<PanelStore>();
        // The +2 is the privilege bonus from the data described above.
        Assert.Equal("+2", store.labelIncrement.text);
        Tab(store.toggleGraze, store.toggleAnimal);
        Do("click PanelStore.EnterAnimal", "click AnimalItem.OnClickSelect", "click PanelStore.OnClickUnfreeze", "wait 1");
        // Unfreezing with no island room is refused with the alert for description 102.
        Assert.Equal(InstanceMng.instance.GetDesc(102), Alert());
        Ok();

        Tab(store.toggleAnimal, store.toggleGraze);
        Do("click PanelStore.EnterGraze", "click GrazeItem#1.OnClickDetail", "wait 1", "click PanelCard.OnClickFreeze", "wait 1");
        Assert.False(GameDriver.Called("animalService", "freeze"));
        // Freezing from the card with the animal slot full sends no freeze. It asks
        // getRequiredDiamond and shows PopupStorageFull instead.
        Assert.Equal("[0]", Args("getRequiredDiamond"));
        Do("click PopupStorageFull.OnClickBack", "wait 1");
        Assert.Null(GameDriver.Find<PopupStorageFull>());

        Do("click PanelCard.OnClickRelease", "wait 1");
        Ok();
        Assert.Equal("[1002]", Args("release"));
        // The store panel is looked up again after the card closes, and the tabs are switched on
        // the panel found then.
        store = GameDriver.Find<PanelStore>();
        Tab(store.toggleGraze, store.toggleAnimal);
        Do("click PanelStore.EnterAnimal", "click AnimalItem.OnClickSelect", "click PanelStore.OnClickUnfreeze", "wait 1");
        Assert.Equal("[1003]", Args("unfreeze"));
        // Releasing 1002 drops the island's graze count from the privilege's 2 to 1, so the
        // unfreeze of 1003 goes through and brings it back to 2.
        Assert.Equal(2, GameDriver.Module<IIsland>().island.grazeCountVaule);
    }

    [Fact]
    public void TheMarketSwitchesTabsBuysUnlocksAndSendsPrivilegeItemsToPrivilege()
    {
        Lobby();
        Do("click PanelLobby.OnClickMarket", "wait 1", "click PanelMarket.SelectType");
        PanelMarket market = GameDriver.Find<PanelMarket>();
        Tab(market.toggleHot, market.toggleAnimal);
        // SelectLevelType runs after SelectType, so the animal list is filled before it is sorted
        // by level. Only then is the third item the rabbit.
        Do("click PanelMarket.SelectType", "click PanelMarket.SelectLevelType");
        Assert.Equal("Rabbit", GameDriver.Find<SaleItem>(2).labelName.text);
        Do("click SaleItem.OnClickBuy", "click PanelMarket.OnClickAddAnimal", "click PanelMarket.OnClickAddAnimal", "click PanelMarket.OnClickSubtractAnimal");
        // The two adds and one subtract leave the total at 1000. The second subtract before buying
        // brings the request to [1,1].
        Assert.Equal("1000", market.labelAnimalPriceTotal.text);
        Do("click PanelMarket.OnClickSubtractAnimal", "click PanelMarket.OnClickBuy", "wait 1");
        Assert.Equal("[1,1]", Args("buy"));
        Assert.Equal("3/10", market.labelCapacity.text);
        Assert.Equal("4500", market.labelMoney.text);
        // After the buy, the confirmation text is description 70004 with the animal's name, here
        // the sheep.
        Assert.Equal(string.Format(InstanceMng.instance.GetDesc(70004), "Sheep"), market.labelEnsure.text);

        Do("click PanelMarket.OnClickEnsureBack", "click SaleItem#2.OnClickBuy");
        // The third item is locked, so buying it sends an unlock for 3 instead of a buy. The item
        // then reads unlocked, and the diamond label drops to 110.
        Assert.Equal(("Locked", "Locked"), (market.labelAnimalType.text, market.labelAnimalUnlock.text));
        Do("click PanelMarket.OnClickBuy", "wait 1");
        Assert.Equal("[3]", Args("unlock"));
        Assert.False(GameDriver.Find<SaleItem>(2).isLock);
        Assert.Equal("110", market.labelDiamond.text);

        Tab(market.toggleAnimal, market.togglePrivilege);
        Do("click PanelMarket.SelectType", "click SaleItem#1.OnClickBuy", "click PanelMarket.OnClickBuy", "wait 1");
        Assert.NotNull(GameDriver.Find<PanelPrivilege>());
        // The privilege item opens PanelPrivilege. The single marketService buy is the earlier
        // sheep, so this item sent no buy.
        Assert.Single(GameDriver.Server.CallsOf("marketService"), c => c.method == "buy");
    }

    [Fact]
    public void TooLittleMoneyOpensTheNoMoneyPopup()
    {
        Lobby("poor");
        Do("click PanelLobby.OnClickMarket", "wait 1", "click PanelMarket.SelectType", "click SaleItem.OnClickBuy", "click PanelMarket.OnClickBuy", "wait 1");
        Assert.NotNull(GameDriver.Find<PopupNoMoney>());
        // The poor account is stopped by the money check before any marketService buy.
        Assert.False(GameDriver.Called("marketService", "buy"));
    }

    // The quest board is a building of the lobby scene.
    static void OpenQuest() => Do("tap Lobby/BT_QUEST", "wait 1");

    [Fact]
    public void TheQuestBoardExpeditesResetsSubmitsAndTheLobbyPlaysTheQuestEffect()
    {
        Lobby();
        OpenQuest();
        PanelQuest quest = GameDriver.Find<PanelQuest>();
        // The board opens on the first quest, the wool order.
        Assert.Equal("Wool order", quest.labelName.text);
        Do("click QuestItem#2");
        Assert.True(quest.objReset.activeSelf);
        // Expediting the third quest's reset asks first. Ok accepts, the request carries 3, and
        // diamonds fall to 115.
        Do("click PanelQuest.OnClickQuicken");
        Ok();
        Assert.Equal("[3]", Args("expediteReset"));
        Assert.True(quest.objUnreset.activeSelf);
        Assert.Equal(115, Me.diamondValue);

        Do("click QuestItem#1");
        // Clicking the first prop count of the second quest puts description 50005 in the desc
        // label.
        Do("click PanelQuest.OnClickProp labelPropNums[0]");
        Assert.Equal(InstanceMng.instance.GetDesc(50005), quest.labelDesc.text);
        Do("click PanelQuest.OnClickReset", "wait 1");
        Assert.Equal("[2]", Args("reset"));
        Assert.True(quest.objReset.activeSelf);

        Do("click QuestItem#0");
        // Submitting the first quest returns to the lobby after the wait. The lobby starts the
        // quest animation, and questFinished reads false afterwards.
        Do("click PanelQuest.OnClickSubmit", "wait 3");
        Assert.Equal("[1]", Args("submit"));
        Assert.NotNull(GameDriver.Find<PanelLobby>());
        Assert.True(LobbyMain.instance.stageEffMng.effQuest.anmQuest.enabled);
        Assert.False(InstanceMng.instance.uiInfo.questFinished);
    }

    [Fact]
    public void ASubmitNeedingMoreDiamondsThanOwnedOpensRecharge()
    {
        Lobby("poor");
        OpenQuest();
        PanelQuest quest = GameDriver.Find<PanelQuest>();
        Do("click QuestItem#1");
        Do("click PanelQuest.OnClickSubmit", "wait 1");
        // For the poor account, submitting the second quest asks the server for the diamonds
        // required. Ok on the shortfall opens recharge and no submit is sent.
        Assert.Equal("[2]", Args("getRequiredDiamond"));
        Ok();
        Assert.NotNull(GameDriver.Find<PopupRecharge>());
        Assert.False(GameDriver.Called("userQuestService", "submit"));
    }

    [Fact]
    public void TheMixMixesARuleAndFragmentsAndSendsToAMissingAnimalsSource()
    {
        Lobby();
        // The second graze animal is released before the mix screen is opened.
        Do("click PanelLobby.OnClickGraze", "wait 1", "click PanelStore.EnterGraze", "click GrazeItem#1.OnClickDetail", "wait 1", "click PanelCard.OnClickRelease", "wait 1");
        Ok();
        Do("click PanelStore.OnClickBack", "wait 1", "click PanelLobby.OnClickMix", "wait 1", "click PanelMix.SelectType", "click MixItem.OnClickMix", "wait 1");
        PanelMix mix = GameDriver.Find<PanelMix>();
        // The rule mix sends 2, and the test then checks the prop counts after it: 202 at 1, food
        // 101 at 20, 401 at 6.
        Assert.Equal("[2]", Args("mix"));
        Assert.Equal(1, GameDriver.Module<IProp>().GetProp(202).count);
        Assert.Equal(20, GameDriver.Module<IProp>().GetProp(101, (int)Prop.TYPE_FOOD).count);
        Assert.Equal(6, GameDriver.Module<IProp>().GetProp(401).count);
        Assert.True(mix.objDraw.activeSelf);

        Do("click PanelMix.OnClickClose");
        Tab(mix.toggleAble, mix.toggleFragment);
        Do("click PanelMix.SelectType", "click FragmentMixItem.OnClickMix", "wait 1");
        Assert.Equal("[1]", Args("mix"));
        // The fragment mix sends 1 and yields animal 4. The item's mix button is then disabled.
        Assert.NotNull(GameDriver.Module<IAnimal>().HasAnimal(4));
        Assert.False(GameDriver.Find<FragmentMixItem>().btnMix.isEnabled);

        Do("click PanelMix.OnClickClose");
        Tab(mix.toggleFragment, mix.toggleJewel);
        Do("click PanelMix.SelectType");
        Do("click MixItem#1.OnClickProp labelPropNums[1]");
        Assert.Equal(InstanceMng.instance.GetDesc(50002), mix.labelBtn.text);
        // The jewel rule's second prop points at a missing animal, so the button reads description
        // 50002. OnClickAnimal sets marketAnimalDefId to 2 and opens the market on its animal tab.
        Do("click PanelMix.OnClickAnimal", "wait 1");
        Assert.Equal(2, InstanceMng.instance.uiInfo.marketAnimalDefId);
        Assert.True(GameDriver.Find<PanelMarket>().toggleAnimal.value);
    }
}
