/*
 * Tracks the player's props by count and by type, and exposes jewel and decoration definitions.
 * Update methods replace a list, a single prop or only the new props, and UseProp consumes an id
 * and a count. GetProp's type defaults to -1 when omitted. The list requests report completion
 * only.
 */
using System.Collections.Generic;

public interface IProp
{
	// 拥有的小物总数
	int propCount { get; }

	// 宝石设定
	List<Prop> jewelDefs { get; }

	// 小物设定
	List<Prop> decorateDefs { get; }

	// 更新新老小物
	void UpdateProps (List<UserProp> props);

	// 更新小物
	void UpdateProp (UserProp prop);

	// 更新新小物
	void UpdateNewProps (List<UserProp> props);

	// 根据类型获取小物列表
	Dictionary<long, UserProp> GetProps (int type);

	// 根据小物id获取小物UserProp/params（小物类型）获取小物
	UserProp GetProp (long propId, int type = -1);

	// 使用小物
	void UseProp (long id, int count);

	// 请求用户小物清单
	void ListUserProp (LogicEmptyCallback cb);

	// 请求宝石设定
	void ListJewel (LogicEmptyCallback cb);

	// 请求小物设定
	void ListDecorate (LogicEmptyCallback cb);
}
