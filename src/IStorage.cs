/*
 * Loads storages with InitStorage and looks them up by int type; the diamond-cost and upgrade
 * requests take the same type.
 */
using System.Collections.Generic;

public interface IStorage
{
	// 市场升级
	void InitStorage (List<Storage> storages);

	// 市场信息，用来获得最大数量
	Storage GetStorage (int type);

	// 获取升级水晶数
	void GetRequiredDiamond (int type, LogicEmptyCallback cb);

	// 升级市场
	void Upgrade (int type, LogicCallback cb);
}
