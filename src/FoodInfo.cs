/// <summary>
/// Counts dropped items of a food prop; each dropCount change raises BagCountChangeEvent with
/// userProp.count minus dropCount, e.g. 5 owned and 2 dropped gives 3.
/// </summary>
public class FoodInfo
{
    public UserProp userProp;
    private int mDropCount = 0;

    public event VoidIntDelegate BagCountChangeEvent;

    public FoodInfo(UserProp _userProp)
    {
        this.userProp = _userProp;
    }

    public int dropCount
    {
        get
        {
            return mDropCount; 
        }
        set
        {
            if (mDropCount != value)
            {
                mDropCount = value;

                if (BagCountChangeEvent != null)
                    BagCountChangeEvent(userProp.count - mDropCount);
            }
        }
    }
}
