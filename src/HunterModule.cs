using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Type is TYPE_DAY, where value is a daily count, or TYPE_TIME, where value is an interval.
/// </summary>
public class Hunter
{
    /// <summary>
    /// 每日x次
    /// </summary>
    public const int TYPE_DAY = 1;

    /// <summary>
    /// 每n时间
    /// </summary>
    public const int TYPE_TIME = 2;

    /// <summary>
    /// 猎人ID
    /// </summary>
    public long id;

    /// <summary>
    /// 类型 每日x次 每n时间
    /// </summary>
    public int type;

    /// <summary>
    /// 参数值
    /// </summary>
    public int value;

    /// <summary>
    /// 出租费
    /// </summary>
    public long diamond;

    public Hunter()
    {

    }
}

public class HunterEnterData
{
    public int leftCount;
    public long endTime;

    public HunterEnterData()
    {

    }
}

public class HunterResultData
{
    public int leftCount;
    public long endTime;
    public Prop prop;
    public List<CommonData> datas;

    public HunterResultData()
    {

    }
}

public class HunterBuyData
{
    public List<UserProp> userProps;
    public long money;
    public long nextTime;

    public HunterBuyData()
    {

    }
}

public class CommonData
{
    /// <summary>
    /// 标示
    /// </summary>
    public int mark;

    /// <summary>
    /// 数值
    /// </summary>
    public long value;

    public CommonData()
    {

    }
}
