/// <summary>
/// Declares one Quest operation that takes a Contact and has neither a return value nor a callback.
/// </summary>
public interface IContact
{
	// 任务
	void Quest (Contact contact);
}
