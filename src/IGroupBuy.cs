/*
 * Exposes group-buy stock and a valid diamond count, along with a list request.
 */
using System.Collections.Generic;

public interface IGroupBuy
{
	// 合购库存
	List<GroupBuyData> datas { get; }

	// 有效水晶数
	int validDiamond { get; }

	// 合购榜
	void List (LogicEmptyCallback cb);

    /// <summary>
    /// Joins one group-buy entry with a count and reports a status code.
    /// </summary>
    void Join(GroupBuyData data, int count, LogicCallback cb);
}
