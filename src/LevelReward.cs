/*
 * Level reward entries and the draw reply, which pairs the remaining rewards with granted drop
 * data; DRAW_TYPE_ALL and DRAW_TYPE_ONE are instance fields holding 1 and 0.
 */
using System.Collections.Generic;
public class LevelReward
{
    public int DRAW_TYPE_ALL = 1;
    public int DRAW_TYPE_ONE;
    public long id;
    public int level; //等级
    public int drawType; //Tips1（只能领取一种）  Tips2（领取所有）
    public string description; //文本描述
    public DropGroup dropGroup;
    public string md5;
    public string backGround;
}

public class LevelRewardDrawData
{
    public List<LevelReward> levelRewards;
    public DropGroupData dropGroupData;
}
