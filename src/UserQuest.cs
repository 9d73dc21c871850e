/*
 * Holds one quest's fields and refreshes them from another instance, ordering the required props
 * by their prop position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserQuest
{
	public long id;
	public string name;
	public int position;
	public List<PropHolder> requiredProps;
	public int resetRequiredDiamond;
	public int rewardMoney;
	public int rewardExp;
	public long resetTime;
	public long endTime;
	public int fillDiamond;
	
	public UserQuest()
	{
	}
	
	public void UpdateData(UserQuest data)
	{
		id = data.id;
		name = data.name;
		position = data.position;
		// The list is shared with data rather than copied, so the sort below also reorders data's
		// list.
		requiredProps = data.requiredProps;
		requiredProps.Sort((x, y) => x.prop.position.CompareTo (y.prop.position));
		resetRequiredDiamond = data.resetRequiredDiamond;
		rewardMoney = data.rewardMoney;
		rewardExp = data.rewardExp;
		resetTime = data.resetTime;
		endTime = data.endTime;
	}
}
