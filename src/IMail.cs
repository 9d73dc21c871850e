/*
 * Keeps mails keyed by id. DeleteMail takes no callback, unlike Delete, and Draw reports the
 * status code together with whether a gift came with it.
 */
using System.Collections.Generic;

public interface IMail
{
	// 邮件列表
	Dictionary<long, MailSub> mails { get; }

	// 在ui中取得礼物之后，删除邮件
	void DeleteMail (long mailId);
	// 邮箱
	void List (LogicEmptyCallback cb);

	// 删除邮箱
	void Delete (long mailId, LogicEmptyCallback cb);

	// 领取邮件中的物品
	void Draw (long mailId, LogicGiftCallback cb);

	// 领取邮箱中全部物品
	void DrawAll (LogicEmptyCallback cb);
}
