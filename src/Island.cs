/// <summary>
/// Island capacity data: IslandCapacityRule pairs a capacity with its money and island level
/// requirements, and Island raises CapacityChangeEvent through capacityVaule.
/// </summary>
public class IslandCapacityRule
{
    public int capacity;
    public int requiredMoney;
    public int requiredIslandLevel;
}

public class Island
{


    public int capacity;
    public IslandCapacityRule capacityRule;

    public event VoidIntsDelegate CapacityChangeEvent;
    /// <summary>
    /// Fires only on a real change, passing the live animal count and the new capacity; writing the
    /// field capacity directly skips the event.
    /// </summary>
    public int capacityVaule
    {
        get
        {
            return capacity;
        }
        set
        {
            if (capacity != value)
            {
                capacity = value;
                if (CapacityChangeEvent != null)
                    CapacityChangeEvent(grazeCountVaule, capacity);
            }
        }
    }


	public int grazeCountVaule
	{
		get
		{
			return InstanceMng.instance.GetLogicModule<IAnimal>().animals.Count;
		}
	}

}
