/*
 * Plain data for one activity access entry: its type, sort position, picture with checksum, and a
 * title value. ActivityModule sorts these entries by position. The TYPE constants enumerate the
 * values that type can hold, and the TITLE constants give the values of title: none, hot and
 * upcoming.
 */
using UnityEngine;

public class ActivityAccessItem
{
	public int type;
	public int position;
	public string pic;
	public string md5;
	public int title;
	
	public const int TYPE_GROUPBUY = 1;
	public const int TYPE_CHECKIN = 2;
	public const int TYPE_QUEST = 3;
	public const int TYPE_MARKET = 4;
	public const int TYPE_CHEST = 5;
	public const int TYPE_PROPMIX = 6;
	public const int TYPE_INFO = 7;
	/// <summary>
	/// No constant in this list uses the value 8, so the numbering skips from TYPE_INFO to
	/// TYPE_COLLECT.
	/// </summary>
	public const int TYPE_COLLECT = 9;
	public const int TYPE_GLOBALBUY = 10;
	public const int TYPE_GETMONEY = 11;
	public const int TYPE_CHARGE = 12;
	public const int TYPE_LEVEL = 13;
	public const int TYPE_EXPENDDIAMOND = 14;
	public const int TYPE_EXPENDMONEY = 15;
	public const int TYPE_FIRSTCHARGE = 16;
	public const int TYPE_PURCHASE = 17;
	public const int TYPE_INVESTMENT = 18;
	public const int TYPE_DAILY = 19;
	public const int TYPE_RESTAURANT = 20;
	public const int TYPE_FORENOTICE = 21;
	public const int TYPE_CLIMBTOWER = 22;
	public const int TYPE_FUSION = 23;
	public const int TYPE_SHIPPING = 24;
	public const int TYPE_BUYER = 25;
	public const int TYPE_HATCH = 26;
	public const int TYPE_BOOK = 27;
	public const int TYPE_FISHING = 28;

	public const int TITLE_NO = 0;
	public const int TITLE_HOT = 1;
	public const int TITLE_UPCOMING = 2;
}
