using System;
using System.Collections.Generic;
/// <summary>
/// 孵蛋功能数据
/// </summary>
public class HatchData
{
    /// <summary>
    /// 孵蛋任务(钻石造福天下)
    /// </summary>
	public const int HATCH_TASK = 0;
	
	/// <summary>
	/// 孵蛋任务状态
	/// </summary>
	public Activity activity;
	
	/// <summary>
	/// 总进度
	/// </summary>
	public int point;
	
	/// <summary>
	/// 可兑换领取状态(是否正逐级兑换)；
	/// 0-不能领取(没有领完礼包)
	/// 1-领取中
	/// 2-没有礼包可领
	/// </summary>
	public int drawState;
	
	/// <summary>
	/// 今日领取次数
	/// </summary>
	public int countDay;
	
	/// <summary>
	/// 领取总次数
	/// </summary>
	public int countTotal;
	
	/// <summary>
	/// 可领取时间，每天刷新
	/// </summary>
	public string nextTimes;
	
	/// <summary>
	/// 已领次数
	/// </summary>
	public int drewCount;
	
	/// <summary>
	/// 孵蛋任务时间戳数组
	/// </summary>
	public List<long> timeDatas{get; private set;}
	
	/// <summary>
	/// 解析时间戳字符串
	/// </summary>
	public void Init(){
		// A new list is made on each call, so calling Init again does not add duplicates.
		timeDatas = new List<long>();
		// nextTimes is a list of integers split on ';'. For example, "100;200" gives [100, 200].
		// long.Parse throws on an empty segment, such as one left by a trailing ';'.
		string[] nTimes = nextTimes.Split(new char[]{';'});
		for(int i = 0; i < nTimes.Length; i++){
			timeDatas.Add(long.Parse(nTimes[i]));
		}
	}
}
