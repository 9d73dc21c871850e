/*
 * Plain totals of count, money, diamond, level and experience.
 */
using UnityEngine;

public class GatherData
{
	public int count;
	public long money;
	public long diamond;
	public int level;
	public int exp;
	public int expUpgrade;
}
