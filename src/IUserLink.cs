/*
 * Keeps user links and recommendations keyed by long, and also exposes link reward info, steal
 * panel data and target data. InitUserLink loads links from a list and GetLink looks one up by id.
 * The friend actions (add, accept, focus, cancel focus, delete) report status codes, while Open
 * and Draw hand back display data with a status code.
 */
using System.Collections.Generic;

public interface IUserLink
{
	Dictionary<long, UserLink> userLinks { get; }

	Dictionary<long, UserLink> userLinkRecommends { get; }

	UserLinkRewardInfo linkReward { get; }

	StealPanelData stealData { get; }

	TargetData targetData { get; }

	/// <summary>
	/// Takes a list, whereas userLinks exposes the links as a dictionary keyed by long.
	/// </summary>
	void InitUserLink(List<UserLink> userLinks);

	// 获得某个用户
	UserLink GetLink(long userLinkId);

	// 新的方法，包括了预生成好感度的好友数据
	void GetData(LogicEmptyCallback cb);
	// 加朋友
	void Add(long targetId, LogicCallback cb);
    // 接受加朋友邀请
    void Accept(long mailId, LogicCallback cb);
    // 置顶
    void Focus(long userLinkId, LogicCallback cb);
    // 取消置顶
    void CancelFocus(long userLinkId, LogicCallback cb);
	// 删除朋友
	void Delete(long userLinkId, LogicCallback cb);
	// 访问好友
	void Visit(long targetId, LogicEmptyCallback cb);
    // 打开礼物
    void Open(DisplayDataCallback cb);
    // 领取奖励
    void Draw(DisplayDataCallback cb);
    // 偷吃动物榜
    void ListStealer(LogicEmptyCallback cb);
}
