/*
 * Exposes streak rewards and check-in info; both Checkin and Makeup report a status code and
 * whether a gift was given.
 */
using System.Collections.Generic;

public interface ICheckin
{
	// 连续签到奖励
	List<ActivitySub> rewards { get; }

	// 签到信息
	CheckinInfo checkinInfo { get; }

	// 获得签到数据
	void GetData (LogicEmptyCallback cb);

	// 签到
	void Checkin (LogicGiftCallback cb);

	// 补签
	void Makeup (LogicGiftCallback cb);
}
