/*
 * Capacity and upgrade requirements of one storage, for animals or props. CapacityChangeEvent is
 * raised when the capacity changes.
 */
using System.Collections.Generic;

public class Storage {
	public const int TYPE_ANIMAL = 0;
	public const int TYPE_PROP = 1;
	public int type;
	public int capacity;
	public List<PropHolder> requiredProps;
	public int requiredDiamond;
    public event VoidIntDelegate CapacityChangeEvent;

    public int capacityValue
    {
        get { return capacity; }
        set
        {
            // The event fires only on an actual change, carrying the new capacity.
            if (capacity != value)
            {
                capacity = value;
                if (CapacityChangeEvent != null)
                    CapacityChangeEvent(capacity);
            }
        }
    }

    /// <summary>
    /// Copies only requiredProps and capacity, through capacityValue so listeners hear of a change.
    /// type and requiredDiamond keep their values.
    /// </summary>
    public void UpdateData(Storage data)
    {
        requiredProps = data.requiredProps;
        capacityValue = data.capacity;
    }

    public int ownCountVaule
    {
        get
        {
            // Frozen animals are counted for TYPE_ANIMAL; any other type returns the prop count.
            if (type == TYPE_ANIMAL)
            {
                return InstanceMng.instance.GetLogicModule<IAnimal>().freezeAnimals.Count;
            }
            else
            {
                return InstanceMng.instance.GetLogicModule<IProp>().propCount;
            }
        }
    }
}
