/*
 * Exposes the advert list, the advert info and a settable newData flag, along with list, expedite
 * and per-booth-item advert requests that report through callbacks.
 */
using System.Collections.Generic;

public interface IAdvert
{
	// 广告列表
	List<Advert> adverts { get; }

	// 广告信息
	AdvertInfo advertInfo { get; }

	// 是否有新信息，不管是列表，还是信息
	bool newData { get; set; }

	// 获得数据，如果服务器中有新数据，则会提示
	void List (LogicEmptyCallback cb);

	// 催请求
	void Expedite(LogicCallback cb);

	// 获得物品请求
	void Advert (long boothItemId, LogicCallback cb);
}
