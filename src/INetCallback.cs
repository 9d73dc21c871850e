/// <summary>
/// Declares three hooks: OnBegin, OnFail with the failed RequestInfo, and OnComplete.
/// </summary>
public interface INetCallback
{
	void OnBegin ();

	void OnFail (RequestInfo req);

	void OnComplete ();
}
