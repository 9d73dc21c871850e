/*
 * Plain data for one animal category: its animal definitions, two slots of animal, prop and count,
 * and whether each slot was drawn.
 */
using System.Collections.Generic;

public class AnimalCategory
{
    public long id;
	public string name;
	public string discription;

	public List<long> animalDefIds;

	public long animalDefId1;
	public Prop prop1;
	public int count1;

	public long animalDefId2;
	public Prop prop2;
	public int count2;

	public int position;
	public bool firstDrawed;
	public bool secondDrawed;
}
