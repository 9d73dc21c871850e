/*
 * Exposes display data and two callback-free methods that take user data and a drop group.
 */
using System.Collections.Generic;

public interface IReward
{
    List<DisplayData> datas { get; }
    void UpdateUserData (UserData data);

	void GetGiftData (DropGroupData data);
}
