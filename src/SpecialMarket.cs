/// <summary>
/// One special-market entry. marketType picks a MARKETTYPE_ market and type picks a TYPE_ reward
/// kind, alongside currency, value, count, prop and position.
/// </summary>
public class SpecialMarket {
	public const int MARKETTYPE_SHIPPING = 1;
	public const int MARKETTYPE_FISHING_FOOD = 2;
	public const int TYPE_DEFAULT = 0;
	public const int TYPE_EXP = 1;
	public const int TYPE_DIAMOND = 2;
	public const int TYPE_MONEY = 3;
	public const int TYPE_PROP = 4;
	public const int TYPE_ANIMAL = 5;
	public const int TYPE_FISHING_FOOD = 6;
	public int marketType;
	public long id;
	public int currency;
	public int type;
	public long value;
	public int count;
	public Prop prop;
	public int position;
}
