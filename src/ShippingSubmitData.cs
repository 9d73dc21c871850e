/// <summary>
/// Reply to a shipping submit: updated base data, prop and reputation.
/// </summary>
public class ShippingSubmitData {
	public UserBaseData baseData;
	public UserProp userProp;
	public int reputation;
}
