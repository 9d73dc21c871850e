using System.Collections.Generic;

public class Gift
{
    /// <summary>
    /// A constant kept in step with the server's data object.
    /// </summary>
    public const long serialVersionUID = 1L;

    public const int TYPE_CODE = 1;

    public string name;

    public string description;
    /// <summary>
    /// 礼包类型
    /// </summary>
    public int type;

    /// <summary>
    /// 礼包图标 
    /// </summary>
    public string icon;
    /// <summary>
    /// 原价
    /// </summary>
    public long normal;

    /// <summary>
    /// 折扣价格
    /// </summary>
    public long discrete;

    /// <summary>
    /// 礼包物品
    /// </summary>
    public List<DropGroupItem> dropGroupItems;
}
