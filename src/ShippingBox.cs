/// <summary>
/// One shipping box: its required prop and count, rewards, position, completion and help flags, and
/// who filled it.
/// </summary>
public class ShippingBox {
	public const int TYPE_NORMAL = 0;
	public const int TYPE_SPECIAL = 1;
	public long id;
	public Prop prop;
	public int count;
	public int position;
	public int exp;
	public int money;
	public int reputation;
	public bool completed;
	public bool helping;
	public int type;
    public string name;
    public string portrait;
    public int privilegeLevel;
    public int fillDiamond;
}
