/// <summary>
/// A server endpoint; port is a ushort as NetWrapper.SetServerAddress takes it.
/// </summary>
public class AddressInfo
{
	public string address;
	public ushort port;
}
