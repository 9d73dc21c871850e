/*
 * Plain data for one drop group: its id, name, type and list of DropGroupItem entries. The TYPE
 * constants name the values 0 to 6 that type takes.
 */
using System.Collections.Generic;

public class DropGroup
{
	public const long serialVersionUID = 1L;

	public const int TYPE_DEFAULT = 0;
	public const int TYPE_USER_LINK_EXPEND = 1;
	public const int TYPE_USER_LINK_FREE = 2;
	public const int TYPE_CHEST_ONE_PRIMARY = 3;
	public const int TYPE_CHEST_ONE_SENIOR = 4;
	public const int TYPE_CHEST_REPEAT_PRIMARY = 5;
	public const int TYPE_CHEST_REPEAT_SENIOR = 6;

	public long id;
	public string name;
	public int type; // 0 默认 1 星系付费推荐 2 星系免费推荐 3 单次开启普通 4单次开启高级 5连环开启普通 6连环开启高级

	public List<DropGroupItem> items;
}
