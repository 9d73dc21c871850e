/*
 * Exposes forenotice activity data, a gift id and rewards, with a Get request and a
 * status-reporting Draw.
 */
using System.Collections.Generic;

public interface IForenotice
{
	// 预告活动数据
	ChargeActivityData forenotice { get; }

	long giftId { get; }

	// 奖励列表
	List<DropGroupItem> rewards { get; }

	void Get (LogicEmptyCallback cb);

	// 领取奖励
	void Draw (LogicCallback cb);
}
