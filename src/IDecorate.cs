/*
 * Exposes decoration suits, the food index, bought suit props, unbought props and default
 * decoration ids. GetDecorateProp resolves prop ids to a list of Props without a callback, and
 * Decorate sends user decoration ids and decoration ids together.
 */
using System.Collections.Generic;

public interface IDecorate
{
	// 许可证套装列表
	List<DecorationSuit> decorateSuits { get; }

    // 当前食品指数
    int expend { get; }

    //已购买套装小物
    List<UserProp> suitProp { get; }

    // 未购买小物栏位内容
    List<Prop> noneProp { get; }

    // 初始化默认配置
    List<long> defaultDecorationIds { get; }

    // 根据ID获得装饰品
    List<Prop> GetDecorateProp(List<long> decoratePropIds);

	// 许可证套装列表
	void ListSuits(LogicEmptyCallback cb);

	// 布置
    void Decorate(List<long> userDecorateIds, List<long> decorationIds, LogicCallback cb);
}
