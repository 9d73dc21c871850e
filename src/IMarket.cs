/*
 * Exposes market items keyed by id, decoration items, the top decoration list and system
 * decorations. GetDecorate, taking an int position, and GetSuit take no callback, while List,
 * Unlock, Buy and BuyDecoration do.
 */
using System.Collections.Generic;

public interface IMarket
{
	// 饥饿动物市场商品
	Dictionary<long, MarketItem> marketItems { get; }

	// 装饰市场商品
	List<MarketItem> decorateItems { get; }

    // 前三宽度列表
    List<MarketItem> decorateList { get; }

    // 系统装饰
    List<Prop> sysDecorate { get; }

	/// <summary>
	/// Takes a position and neither returns a value nor takes a callback.
	/// </summary>
	void GetDecorate (int position);

	void GetSuit ();

	void List (LogicEmptyCallback cb);

	// 解锁
	void Unlock (long marketItemId, LogicCallback cb);

	// 购物
	void Buy (long marketItemId, int count, LogicCallback cb);

	// 装饰之前
	void BuyDecoration (List<long> marketIds, LogicCallback cb);
}
