/*
 * Loads and submits a charge activity of a given type on chargeActivityService. Get caches the
 * reply, sorts the activity's items by step and copies the gift rewards of steps 0 to 6 into seven
 * lists, one per step. Each Get reply clears and rebuilds those lists, so callers should read them
 * inside the Get callback. Submit sends the type and an item id; on success it may set the user's
 * diamond balance from the reply.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// 充值活动数据结构
/// </summary>
public class ChargeActivityData
{
	/// <summary>
	/// Its items are split by step into the reward lists.
	/// </summary>
	public Activity activity;
	public int drawState;
	/// <summary>
	/// The submit reply copies this into the user's diamonds when the UI activity type is 17 or 18.
	/// </summary>
	public long diamond;
	public long target;
}

/// <summary>
/// 充值砸金蛋
/// </summary>
public class GeneralActivityModule : ModuleBase, IGeneralActivity
{
	private const string SERVICE_NAME = "chargeActivityService";
	private int mActivityType = 0;
	
	private ActivityItem mActivityItem = new ActivityItem();
	private Activity mActivity = new Activity();
	
	/// <summary>
	/// Each Get reply replaces this. Because the reply is cast with as, a reply of another type
	/// leaves it null.
	/// </summary>
	private ChargeActivityData mGeneralActivity = new ChargeActivityData();
	public ChargeActivityData generalActivity{get{return mGeneralActivity;}}

	/// <summary>
	/// 充值砸金蛋项
	/// </summary>
	public ActivityItem activityItem{get{return mActivityItem;}}
	
	/// <summary>
	/// 充值砸金活动数据
	/// </summary>
	public Activity activity{get{return mActivity;}}

	/// <summary>
	/// 充值砸金活动类型
	/// </summary>
	public int activityType{get{return mActivityType;}}
	
	/// <summary>
	/// Holds copies of the gift rewards of items whose step is 0. The digit in each list's name
	/// matches the step that fills it: rewards01 holds step 1, and so on up to rewards06.
	/// </summary>
	private List<DropGroupItem> mRewards00 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards00{get{return mRewards00;}}
	
	private List<DropGroupItem> mRewards01 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards01{get{return mRewards01;}}
	
	private List<DropGroupItem> mRewards02 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards02{get{return mRewards02;}}
	
	private List<DropGroupItem> mRewards03 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards03{get{return mRewards03;}}
	
	private List<DropGroupItem> mRewards04 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards04{get{return mRewards04;}}
	
	private List<DropGroupItem> mRewards05 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards05{get{return mRewards05;}}
	
	private List<DropGroupItem> mRewards06 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(6次)
	/// </summary>
	public List<DropGroupItem> rewards06{get{return mRewards06;}}
		
	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="modmgr">Modmgr.</param>
	public GeneralActivityModule (ModuleManager modmgr) : base (modmgr)
	{
	}
	
	/// <summary>
	/// 获取充值砸蛋数据
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void Get(int type, LogicEmptyCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "get";
	    info.args = new object[]{type};
	    info.type = typeof(ChargeActivityData);
	    info.cb = new ReplyDelegate(ReplyGeneralActivityType);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGeneralActivityType(object data, object param){
		// If this is null or has no activity, the handler only clears the lists and calls back.
		mGeneralActivity = data as ChargeActivityData;
		// Clearing before the null checks means a reply with no activity leaves all seven lists
		// empty instead of keeping old rewards.
		mRewards00.Clear();
		mRewards01.Clear();
		mRewards02.Clear();
		mRewards03.Clear();
		mRewards04.Clear();	
		mRewards05.Clear();	
		mRewards06.Clear();	
		if(mGeneralActivity != null && mGeneralActivity.activity != null)
		{
			// This sorts the reply's own item list in place by ascending step. List.Sort is not
			// stable, so the order of items with equal steps is not guaranteed.
			mGeneralActivity.activity.items.Sort(delegate(ActivityItem x, ActivityItem y){
				return x.step.CompareTo(y.step);
			}
			);
			List<ActivityItem>items = mGeneralActivity.activity.items;
			// Example: items with steps 2, 0, 7 sort to 0, 2, 7. Step 0 rewards go to rewards00
			// and step 2 rewards to rewards02. Step 7 matches no branch and is dropped. Several
			// items with the same step append to the same list.
			for(int i = 0; i < items.Count; i++)
			{
				if(items[i].step == 0)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						// Each reward is copied into a new DropGroupItem through UpdateData, so
						// the lists hold their own objects rather than the reply's.
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards00.Add(dItem);
					}
				}else if(items[i].step == 1)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards01.Add(dItem);
					}	
				}else if(items[i].step == 2)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards02.Add(dItem);
					}	
				}else if(items[i].step == 3)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards03.Add(dItem);
					}
				}else if(items[i].step == 4)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards04.Add(dItem);
					}	
				}else if(items[i].step == 5)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards05.Add(dItem);
					}	
				}else if(items[i].step == 6)
				{
					List<DropGroupItem> rewardItems = items[i].gift.dropGroupItems;
					for(int j = 0; j < rewardItems.Count; j++)
					{
						DropGroupItem  dItem= new DropGroupItem();
						dItem.UpdateData(rewardItems[j]);
						mRewards06.Add(dItem);
					}	
				}
			}
		}
		
		// The callback runs even when the reply was null. Callers should check generalActivity
		// before using it.
		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if(cb != null)
		{
			cb();
		}
	}
	
	/// <summary>
	/// 充值砸金蛋
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void Submit(int type, long activityItemId, LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "submit";
	    info.args = new object[]{type, activityItemId};
	    info.type = typeof(InvokeResult<ChargeActivityData>);
	    info.cb = new ReplyDelegate(ReplyActivityGeneralActivitySubmit);
	    // The callback sits at index 0 and the type at index 1. The reply handler reads only index
	    // 0.
	    info.param = new object[] {cb, type};
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyActivityGeneralActivitySubmit(object data, object param){
		object[] p = param as object[];
		// statusCode is read directly, so the reply must be this InvokeResult type.
		InvokeResult<ChargeActivityData>  r = data as InvokeResult<ChargeActivityData>;
		if(r.statusCode == 0)
		{
			IUser user = GetModule<IUser>();
			User u = user.user;
			// The range is checked on the global UI activity type, not on the type that was
			// submitted. Only 17 and 18 update diamonds; any other success leaves the balance as
			// it was.
			if(InstanceMng.instance.uiInfo.activityType >= 17 && InstanceMng.instance.uiInfo.activityType <= 18){
				u.diamondValue = r.data.diamond;
			}
		}
		// The callback gets the status code whether or not the submit succeeded.
		LogicCallback cb = p[0] as LogicCallback;
		if(cb != null){
			cb(r.statusCode);
		}
	}
}
