/*
 * Applies reward payloads to the user, prop and animal modules, and exposes the display entries of
 * the last gift through datas.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardModule : ModuleBase ,IReward
{
    private List<DisplayData> mDatas = new List<DisplayData>();

    public RewardModule(ModuleManager modmgr)
        : base(modmgr)
    {

    }

    public List<DisplayData> datas { get { return mDatas; } }

    /// <summary>
    /// Money, exp and expUpgrade are written to the user's plain fields, while diamond and level go
    /// through their Value setters. Props are forwarded only when the list has entries.
    /// </summary>
    public void UpdateUserData(UserData data)
    {
        User user = GetModule<IUser>().user;
        user.money = data.money;
        user.exp = data.exp;
        user.diamondValue = data.diamond;
        user.expUpgrade = data.expUpgrade;
        user.levelValue = data.level;
        if(data.userProps != null && data.userProps.Count > 0)
        {
            GetModule<IProp>().UpdateNewProps(data.userProps);
        }
    }

    public void GetGiftData(DropGroupData data)
    {
        User user = GetModule<IUser>().user;
        user.moneyValue = data.money;
        user.diamondValue = data.diamond;
        user.levelValue = data.level;
        user.SetExpInfo(data.exp, data.expUpgrade);

        GetModule<IProp>().UpdateNewProps(data.userProps);
  
        GetModule<IAnimal>().UpdateAnimals(data.animals);

        // The old list is cleared before being replaced, so a reference obtained earlier from
        // datas is emptied too. When displayDatas is null, datas stays as that empty list.
        mDatas.Clear();

        if(data.displayDatas != null)
        {
            mDatas = data.displayDatas;
        }
    }
}
