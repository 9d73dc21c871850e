/*
 * A reduced startup payload: the user, island, storage, check-in, level and charge fields of
 * StartupData, without the animal, prop, link, mix-rule and quest lists.
 */
using System.Collections.Generic;

public class SimpleStartupData
{
    public User user;

    public Island island;

    public List<Storage> storages;

    public bool checkin;

    public int levelReward;

    public List<LevelUpTip> levelUpTips;

    public List<FunctionLevelData> functionLevelDatas;

    /// <summary>
    /// 充值情况
    /// </summary>
    public List<Charge> charges;

    public List<int> functionHidden;
}
