/// <summary>
/// Definition data for one kind of animal: production, release rewards by age, growth durations,
/// calorie limits, sale prices and display data, plus lightCount, which AnimalCategoryModule fills
/// in. GetReleaseMoney handles AGE_CHILD and AGE_YOUTH and treats every other age, unknown values
/// included, as old. GetAgeDuration returns durationChild for AGE_CHILD and durationYouth for any
/// other age. The LIGHT values act as bit flags tested against drawn-category values, and the
/// SOURCE constants list the values that source takes.
/// </summary>
public class AnimalDef
{
	public const int LIGHT_NONE = 0;
	public const int LIGHT_FIRST = 1;
	public const int LIGHT_SECOND = 2;
	
	public const int SOURCE_MARKET = 0;
	public const int SOURCE_MIX = 1;
	public const int SOURCE_ACTIVITY = 2;
	public const int SOURCE_CHEST = 3;
	public const int SOURCE_CATEGORY = 4;
	public const int SOURCE_MIX_JEWEL = 5;
	public const int SOURCE_MIX_LIMIT = 6;
	public const int SOURCE_MARKET_DIAMOND = 7;
	public const int SOURCE_FUSION = 8;
	public const int SOURCE_FUSION_LIMIT = 9;
	public const int SOURCE_SHIPPING = 10;
	public const int SOURCE_INVITATION = 11;
	public const int SOURCE_DIAMOND_TWO = 12;
	public const int SOURCE_OTHER = 100;

    public long id;
	public string name;
    public long produceDuration;
    public int source;
    public int level;

    public Prop producePropYouth;
    public int produceExpYouth;

    public int releaseMoneyChild;
    public int releaseMoneyYouth;
    public int releaseMoneyOld;
    public int releaseExpOld;
    public Prop releaseProp;
    public int releasePropCount;
    public Prop releaseCrown;
    public int releaseCrownCount;

    public long durationChild;
    public long durationYouth;

    public int caloriesPerSec;
    public int maxCalories;
    public int hungryCalories;

    public int saleMoney;
    public int saleDiamond;

    public string modelRes;
    public string portrait;

    public string birthday;
    public string phrase;
    public string description;
    public int position;

	public int lightCount;

	public int GetReleaseMoney(int age)
	{
		if (Animal.AGE_CHILD == age)
		{
			return releaseMoneyChild;
		}
		else if (Animal.AGE_YOUTH == age)
		{
			return releaseMoneyYouth;
		}
		else
		{
			return releaseMoneyOld;
		}
	}

	public long GetAgeDuration(int age)
	{
		if (Animal.AGE_CHILD == age)
		{
			return durationChild;
		}
		else
		{
			return durationYouth;
		}
	}
}
