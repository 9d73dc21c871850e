using System.Collections.Generic;

/// <summary>
/// step picks the hatch side and is used the same way in GetProps, Submit, Expedite and Draw.
/// </summary>
public interface IHatch
{
	// 成就列表
	List<ActivityItem> achieveItem { get; }

    // 两步可得的道具
    HatchData hatchData { get; }

    // 可获得水晶数量（购买成就碎片时使用）
    int getDiamond { get; }

    // 两步可得的道具ID列表
    List<DropGroupItem> GetProps(int step);

	// 培育活动主界面
	void Get (LogicEmptyCallback cb);

	// 请求完成所需水晶数
	void GetDiamondRequired (long itemId, LogicEmptyCallback cb);

    // 提交
    void Submit(int step, long itemId, LogicCallback cb);

	// 催化
	void Expedite (int step, long activityItemId, LogicCallback cb);

    /// <summary>
    /// 在购买成就碎片情况下，服务器返回了1个处于已完成状态，未领取difference的孵化结果，
    /// 那么客户端在显示两面，每个面尝试领取服务器中返回的未领取的difference孵化结果。
    /// type：没有过孵化的2个培育孵化阶段都是false，水晶都可以催化，直接领取的type为1，成就兑换的type为2
    /// </summary>
    /// <param name="step"> 哪个面</param>
    /// <param name="type"> 领取方式1直接领取2催化</param>
    /// <param name="itemId">领取的道具id</param>
    /// <param name="cb"></param>
    void Draw(int step, int type, long itemId, LogicCallback cb);
}
