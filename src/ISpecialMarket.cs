/*
 * Exposes fish food items and a request that lists them.
 */
using System.Collections.Generic;

public interface ISpecialMarket
{
    // 常见鱼类食物
    List<SpecialMarket> fishFood { get; }

    //com获得常见鱼类食物数据
	void ListFishFood (LogicEmptyCallback cb);
}
