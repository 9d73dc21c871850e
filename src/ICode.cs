/*
 * Exposes invitation data and rewards; Convert takes a code string, and Draw claims a reward by
 * invitation id.
 */
using System;
using System.Collections.Generic;

public interface ICode
{
	// 邀请信息
	InvitationData invitation { get; }

	// 奖励列表
	List<DropGroupItem> rewards { get; }

	/// <summary>
	/// Loads data and reports completion only, with no status code.
	/// </summary>
	void Get (LogicEmptyCallback cb);

	// 兑换码兑换
	void Convert (string code, LogicCallback cb);

	// 领取奖励
	void Draw (long invitationId, LogicCallback cb);
}
