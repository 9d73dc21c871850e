/*
 * Keeps the player's booth items for sale and bought items, both keyed by int, together with a
 * booth config. Requests to list a given user's booth, add, draw, deal and open an extra slot
 * report through callbacks.
 */
using System.Collections.Generic;

public interface IBooth
{
	// 自己摊位上的商品
	Dictionary<int, BoothItem> sellItems { get; }

	// 自己摊位上的已购买商品
	Dictionary<int, BoothItem> buyItems { get; }

	/// <summary>
	/// Booth configuration object that is exposed read-only next to the two item dictionaries.
	/// </summary>
	BoothCfg cfg { get; }

	// 自己摊位信息
	void List (long userId, LogicEmptyCallback cb);

	// 添加商品
	void AddItem (long boothItemId, long userPropId, int price, int count, int type, bool advert, LogicCallback cb);

	// 领取商品
	void Draw (BoothItem item, LogicCallback cb);

	// 购物
	void Deal (long targetId, BoothItem item, LogicCallback cb);

    // 开启额外栏位
	void Open(LogicCallback cb);
}
