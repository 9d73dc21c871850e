/// <summary>
/// Exposes fusion data, tip data and a GetLastResult string. Prepare and CreateFusion take the same
/// three prop ids, and GetResult is the polling step, per its comment.
/// </summary>
public interface IFusion
{
	// 玼彩扭蛋机数据
	FusionData fusionData { get; }

	// 玼彩扭蛋机消耗提示数据
	FusionTipData fusionTipData { get; }

	string GetLastResult ();

	// 初始化玼彩扭蛋机
	void InitData (LogicEmptyCallback cb);

	// 催化
	void Expdite (LogicCallback cb);

	// 准备数据
	void Prepare (long propId1, long propId2, long propId3, LogicEmptyCallback cb);

	// 请求玼彩扭蛋
	void CreateFusion (long propId1, long propId2, long propId3, LogicCallback cb);

	// polling
	void GetResult (LogicCallback cb);
}
