/// <summary>
/// Exposes chest panel data and a CheckPrize method that returns a string; both draw requests pass
/// a status code and a list of display data to their callback.
/// </summary>
public interface IChest
{
	// 宝箱界面数据
	ChestPanelData chestData { get; }

	string CheckPrize ();

	// 获得宝箱界面数据
	void GetPanelData (LogicEmptyCallback cb);

	// 再次领取
	void RepeatDraw (DisplayDataListCallback cb);

	// 领取
	void Draw (DisplayDataListCallback cb);
}
