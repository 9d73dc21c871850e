/*
 * The full startup payload: user, island, storages, check-in and level-reward state, level-up
 * tips, function levels and hidden functions, charges, and the lists of animals, animal
 * definitions and categories, props, links, mix rules and quests.
 */
using System.Collections.Generic;

public class StartupData
{
    public User user;

    public Island island;

    public List<Storage> storages;

    public bool checkin;

    public int levelReward;

    public List<LevelUpTip> levelUpTips;

    public List<AnimalCategory> animalCategories;

    public List<UserProp> userProps;

    public List<Animal> animals;

    public List<AnimalDef> animalDefs;

    public List<UserLink> userLinks;

    public List<FunctionLevelData> functionLevelDatas;

    /// <summary>
    /// 充值情况
    /// </summary>
    public List<Charge> charges;

    public List<PropMixRule> propMixRules;

    /// <summary>
    /// 功能是否隐藏
    /// </summary>
    public List<int> functionHidden;


    /// <summary>
    /// 任务
    /// </summary>
    public List<UserQuest> userQuests;
}
