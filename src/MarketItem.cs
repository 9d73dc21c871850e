/// <summary>
/// Market entry from marketService. type uses the TYPE constants for animals and props, while
/// MarketModule treats type values 2 and 3 as decoration and suit entries. MarketModule fills in
/// position and Unlock.
/// </summary>
public class MarketItem
{
    public const int TYPE_ANIMAL = 0;
    public const int TYPE_PROP = 1;

    public const int SALETYPE_MONEY = 0;
    public const int SALETYPE_DIAMOND = 1;

    public const int CATEGORY_COMMON = 0;
    public const int CATEGORY_PRIVILEGE = 1;
    public const int CATEGORY_DECORATION = 2;
    public const int CATEGORY_DECORATION_SUIT = 3;

    public long id;
    public int type;//0 animal 1 prop
    public int saleType;
    public bool newone;
    public bool hotsale;
    public Prop prop;
    public int animalDefId;

    public int requiredLevel;
    public int requiredDiamond;

    public int category;
    public long value;
    public bool Unlock;
    public int position;
}
