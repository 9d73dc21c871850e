/*
 * Holds mix rules loaded by InitRules and a callback-free CheckMixAble; Mix returns a status code,
 * a name and an icon.
 */
using System.Collections.Generic;

public interface IMix
{
	// 合购规则
	List<PropMixRule> rules { get; }

	// 初始化合购规则
	void InitRules (List<PropMixRule> rules);

	// 检查合购是否有效
	bool CheckMixAble ();

	//合购规则组
	void List (LogicEmptyCallback cb);

	// 合购
	void Mix (long ruleId, MixCallback cb);
}
