/*
 * Exposes level rewards, four reward lists that the comments map to levels 1, 3, 5 and 7, and a
 * settable next level. Draw takes both a level and a drop group item id and reports a status code.
 */
using System.Collections.Generic;

public interface ILevelReward
{

    // 通用等级发奖
    List<LevelReward> levelReward { get; }

    // 1级奖励列表
    List<DropGroupItem> reward01 { get; }

    // 3级奖励列表
    List<DropGroupItem> reward02 { get; }

    // 5级奖励列表
    List<DropGroupItem> reward03 { get; }

    // 7级奖励列表
    List<DropGroupItem> reward04 { get; }

    // 下一等级奖励
    int nextLevel { get; set; }

    // 获得数据，如果服务器中有新数据，则会提示
    void List(LogicEmptyCallback cb);

    // 领取奖励
    void Draw(int level,long dropGroupItemId, LogicCallback cb);
}
