/// <summary>
/// Plain data that links a booth item to a user, with a creation time and flags.
/// </summary>
public class Advert
{
    public long userId;
    public BoothItem boothItem;
	public long createTime;
	public bool haveShippingHelp;
	public UserBaseInfo userBaseInfo;
	public bool entered;
}
