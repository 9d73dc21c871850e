/*
 * Holds one animal's state, age and production timers, and computes how many diamonds are needed
 * to skip the wait for the next age or the next product. UpdateData copies fields from another
 * Animal and raises AnimalChangeEvent only when growup is true and a handler is attached. GetName
 * falls back to the localized name of the animal's definition when no name is set.
 */
using UnityEngine;
using System;

public class Animal
{
	public const int AGE_CHILD = 0;
	public const int AGE_YOUTH = 1;
	public const int AGE_OLD = 2;

	public const int STATE_FEEDING = 1;
	public const int STATE_STORE = 2;

	public const long GROW_DIAMOND_TIME = 10 * 60 * 1000; 		// 10分钟一钻石
	public const long PRODUCE_DIAMOND_TIME = 15 * 60 * 1000;	// 15分钟一钻石

    public long id;
    public int animalDefId;
	public string name;
    public int state;
    public long stateTime;

    public int age;
    public long ageUpTimeNext;

    public bool produceState;
    public long produceTimeNext;

    public long feedTime;
	public int calories;
	public int count;

	public int curCalories = int.MaxValue;
	
	public bool hasOp;

	public AnimalDef animalDef;

	public event OnAnimalChange AnimalChangeEvent;

	public void UpdateData(Animal animal, bool growup = false)
	{
		// Only name, state, age, the age and produce timers, feed time and calories are copied.
		// The id, definition, stateTime, count and curCalories keep their current values.
		name = animal.name;
		state = animal.state;
		age = animal.age;
		ageUpTimeNext = animal.ageUpTimeNext;
		produceState = animal.produceState;
		produceTimeNext = animal.produceTimeNext;
		feedTime = animal.feedTime;
		calories = animal.calories;
		
		if (growup && null != AnimalChangeEvent)
		{
			AnimalChangeEvent();
		}
	}

	public string GetName()
	{
		if (string.IsNullOrEmpty(name))
		{
			return GameTool.GetStringByLanguage(animalDef.name);
		}
		else
		{
			return name;
		}
	}

	// 加速成长所需要钻石
	public int GetExpediteGrowDiamond()
	{
		long deltaTime = ageUpTimeNext - LogicTime.curTime.AsLong();
		if (deltaTime > 0)
		{
			// Partial periods round up. For example, 25 minutes left at one diamond per 10 minutes
			// gives 2.5, which becomes 3 diamonds; no time left gives 0.
			double count = (double)deltaTime / (double)GROW_DIAMOND_TIME;
			return (int)Math.Ceiling(count);
		}
		else
		{
			return 0;
		}
	}

	public int GetExpediteProduceDiamond()
	{
		long deltaTime = produceTimeNext - LogicTime.curTime.AsLong();
		if (deltaTime > 0)
		{
			double count = (double)deltaTime / (double)PRODUCE_DIAMOND_TIME;
			return (int)Math.Ceiling(count);
		}
		else
		{
			return 0;
		}
	}

	public delegate void OnAnimalChange();
}
