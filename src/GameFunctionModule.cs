/*
 * Field-only classes that carry shop state, menu entries and the payloads of submit, market, buy
 * and draw replies; none of them has behavior, so other modules fill and read their public fields
 * directly.
 */
using System.Collections.Generic;

public class IceShopData
{
    /// <summary>
    /// Four type codes with values 0 to 3, declared out of numeric order, so match on the value
    /// rather than on the place in this list.
    /// </summary>
    public const int TYPE_MENU = 3;
    public const int TYPE_ALLMENU = 0;
    public const int TYPE_ALLDAY = 1;
    public const int TYPE_RANK = 2;

    public Activity activity;
    public int point;
    public long nextTime;
}

public class IceShopMenuData
{
    public string icon;
    public string name;
    public DropGroup menu;
    public bool free;
    public int submitDiamond;
    public int diamond;
}

public class IceShopSubmitData
{
    public int diamond;
    public List<UserProp> userProps;
    public long nextTime;
    public int point;
    public int countTotal;
}

public class IceShopMarketData
{
    public List<DropGroupItem> marketItems;
    public int drawState;
    public int dayCount;
    public int menuCount;
    public int totalDays;
    public int totalMenues;
}

public class IceShopBuyData
{
    public int expUpgrade;
    public int level;
    public int exp;
    public long money;  //冰晶
    public UserProp userProp;  //道具
    public Animal animal;  //动物
    public long diamond;
    public int point;
}

public class IceShopDrawData
{
    public int drawState;
    public DropGroupData data;
}
