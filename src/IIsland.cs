/// <summary>
/// type picks the entrance or the exit when upgrading the island's capacity.
/// </summary>
public interface IIsland
{
	// 小岛详细
	Island island { get; set; }

	//k入口和出口 小岛扩建
	void UpgradeCapacity (int type, LogicCallback cb);
}
