/// <summary>
/// Holds the counters and time window of one activity item, plus what to display for its reward.
/// UpdateData copies id, target, limit, step and the start and end times from an ActivityItem. It
/// then resets the display to the default type, with count as the amount, and checks prop, gift,
/// animal definition, money, diamond and exp in that order. Only the first of these that is set
/// changes the display.
/// </summary>
public class ActivitySub
{
	public long id;
	public int target;
	public int limit;
	public int step;

	public long startTime;
	public long endTime;

	public DisplayData displayData = new DisplayData();

	public void UpdateData(ActivityItem item)
	{
		this.id = item.id;
		this.target = item.target;
		this.limit = item.limit;
		this.step = item.step;
		
		this.startTime = item.startTime;
		this.endTime = item.endTime;

		this.displayData.type = DisplayData.TYPE_DEFAULT;
		this.displayData.value = item.count;

		if (null != item.prop)
		{
			if (item.prop.type == Prop.TYPE_FRAGMENT)
				displayData.type = DisplayData.TYPE_FRAGMENT;
			displayData.icon = item.prop.icon;
		}
		else if (null != item.gift)
		{
			displayData.icon = item.gift.icon;
			// A gift always shows an amount of one, whatever count holds.
			displayData.value = 1;
		}
		else if (0 != item.animalDefId)
		{
			AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(item.animalDefId);
			displayData.icon = animalDef.portrait;
		}
		else if (0 != item.money)
		{
			displayData.type = DisplayData.TYPE_MONEY;
			displayData.value = item.money;
		}
		else if (0 != item.diamond)
		{
			displayData.type = DisplayData.TYPE_DIAMOND;
			displayData.value = item.diamond;
		}
		else if (0 != item.exp)
		{
			displayData.type = DisplayData.TYPE_EXP;
			displayData.value = item.exp;
		}
	}
}
