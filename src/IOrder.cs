/// <summary>
/// Declares one GetOrderLock request whose SimpleCall callback receives one object, together with a
/// param that is passed in.
/// </summary>
public interface IOrder
{
	// 去服务器获取数据
	void GetOrderLock (SimpleCall cb, object param);
}
