/*
 * One entry of a drop group, plus what to show for it. UpdateData copies id, type, value, count
 * and point from another item. It then fills displayData according to the item's type.
 */
using UnityEngine;

public class DropGroupItem
{
	public const int TYPE_DEFAULT = 0;
	public const int TYPE_EXP = 1;
	public const int TYPE_DIAMOND = 2;
	public const int TYPE_MONEY = 3;
	public const int TYPE_PROP = 4;
	public const int TYPE_ANIMAL = 5;
	public const int TYPE_ACTIVITY_FRAGMENT = 6;	// 活动碎片

	public long id;
	public int type;	// 0 default 1 exp 2 diamond 3 money 4 prop 5 animal 6 activity fragment
	public long value;

	public Prop prop;
	public int count;
	public int point;

	public DisplayData displayData = new DisplayData();

	public void UpdateData(DropGroupItem item)
	{
		this.id = item.id;
		this.type = item.type;
		this.value = item.value;
		this.count = item.count;
		this.point = item.point;

		// Props and animals show count as the amount. Money, diamond, exp and fragment items
		// replace it with value cast to int, so a money item with value 500 and count 1 shows 500.
		this.displayData.type = DisplayData.TYPE_DEFAULT;
		this.displayData.value = item.count;

		if (DropGroupItem.TYPE_PROP == item.type)
		{
			if (item.prop.type == Prop.TYPE_FRAGMENT)
				displayData.type = DisplayData.TYPE_FRAGMENT;
			displayData.icon = item.prop.icon;
		}
		else if (DropGroupItem.TYPE_ANIMAL == item.type)
		{
			AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(item.value);
			displayData.icon = animalDef.portrait;
		}
		else if (DropGroupItem.TYPE_MONEY == item.type)
		{
			displayData.type = DisplayData.TYPE_MONEY;
			displayData.value = (int)item.value;
		}
		else if (DropGroupItem.TYPE_DIAMOND == item.type)
		{
			displayData.type = DisplayData.TYPE_DIAMOND;
			displayData.value = (int)item.value;
		}
		else if (DropGroupItem.TYPE_EXP == item.type)
		{
			displayData.type = DisplayData.TYPE_EXP;
			displayData.value = (int)item.value;
		}
		else if (DropGroupItem.TYPE_ACTIVITY_FRAGMENT == item.type)
		{
			displayData.type = DisplayData.TYPE_FRAGMENT;
			displayData.value = (int)item.value;
		}
	}
}
