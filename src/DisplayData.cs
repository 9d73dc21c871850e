/// <summary>
/// Describes one reward item to display, as a type code, an amount and an icon name, and translates
/// the fragment and crown type codes into the matching Prop type codes.
/// </summary>
public class DisplayData
{
    /// <summary>
    /// 类型 经验:1,钻石:2,金币:3,碎片:4
    /// </summary>
    public const int TYPE_NONE = -1;
    public const int TYPE_DEFAULT = 0;
    public const int TYPE_EXP = 1;
    public const int TYPE_DIAMOND = 2;
    public const int TYPE_MONEY = 3;
    public const int TYPE_FRAGMENT = 4;
    public const int TYPE_CROWN = 5;
    public const int TYPE_ACTIVITY_FRAGMENT = 6;
    public int type;

    /// <summary>
    /// 数值
    /// </summary>
    public int value;

    /// <summary>
    /// 图标 
    /// </summary>
    public string icon;
    public int propType
    {
        get
        {
            // Only TYPE_FRAGMENT and TYPE_CROWN have a Prop counterpart; every other type,
            // including TYPE_ACTIVITY_FRAGMENT, yields -1.
            switch (type)
            {
                case TYPE_FRAGMENT:
                    return Prop.TYPE_FRAGMENT;
                case TYPE_CROWN:
                    return Prop.TYPE_CROWM;
                default:
                    return -1;
            }
        }
    }
}
