/*
 * Talks to globalBuyService for a group-purchase activity. Get and GetPass load the current and
 * past rounds. Each reply replaces its cached GlobalBuyData and rebuilds the derived lists: ranks
 * with the last entry split off as the user's own, the activity-wide gift, four tiered lists for
 * type 1 items by limit 0 to 3, and, for the current round only, personal rewards for type 0
 * items. Submit buys, patches progress and ranks into the current cache and sets the user's
 * balances. GetDiamondRequired caches a single int. DrawReward claims an item and pushes the
 * resources it returns to the user, prop and pet modules. The derived lists change only when the
 * matching reply arrives, so callers read them in the callback.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// 全民抢购活动数据
/// </summary>
public class GlobalBuyData
{
	/// <summary>
	/// 个人购买数量
	/// </summary>
	public int selfTarget;
	/// <summary>
	/// 全服购买数量
	/// </summary>
	public int globalTarget;
	
	/// <summary>
	/// 活动信息
	/// </summary>
	public Activity activity;
	
	/// <summary>
	/// 排名
	/// </summary>
	public List<UserRank> userRanks;
	/// <summary>
	/// Of the fields from here down, the submit reply reads money, exp, diamond, level, expUpgrade
	/// and userProp. DrawReward uses DropGroupData instead.
	/// </summary>
	public int selfRank;
	public UserProp userProp;
	public long money;
	public int exp;
	public long diamond;
	public int drawState;
	public bool isSuccessful;
	public int level;
	public int expUpgrade;
}

public class GlobalBuyModule : ModuleBase, IGlobalBuy
{
	private const string SERVICE_NAME = "globalBuyService";
	
	/// <summary>
	/// Replaced by each Get reply. The Submit reply patches its globalTarget, selfTarget and
	/// userRanks in place.
	/// </summary>
	private GlobalBuyData mGlobalBuyItem = new GlobalBuyData();
	/// <summary>
	/// 全民抢购数据
	/// </summary>
	public GlobalBuyData globalBuyPersonalItem{get{return mGlobalBuyItem;}}
	
	/// <summary>
	/// Filled only by the GetPass reply. Submit and DrawReward do not touch it.
	/// </summary>
	private GlobalBuyData mGlobalBuyPassItem = new GlobalBuyData();
	/// <summary>
	/// 全民抢购往期数据
	/// </summary>
	public GlobalBuyData globalBuyPassItem{get{return mGlobalBuyPassItem;}}
	
	private InvokeResult<DropGroupData> mGlobalReward = new InvokeResult<DropGroupData>();
	/// <summary>
	/// 全民抢购奖励
	/// </summary>
	public InvokeResult<DropGroupData> globalReward{get{return mGlobalReward;}}
	
	/// <summary>
	/// Holds copies of the gift rewards of type 1 items. The list number is one higher than the
	/// item's limit: rewards01 holds limit 0 and rewards04 holds limit 3. Type 1 items with any
	/// other limit are not collected.
	/// </summary>
	private List<DropGroupItem> mRewards01 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> rewards01{get{return mRewards01;}}
	
	private List<DropGroupItem> mRewards02 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> rewards02{get{return mRewards02;}}
	
	private List<DropGroupItem> mRewards03 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> rewards03{get{return mRewards03;}}
	
	private List<DropGroupItem> mRewards04 = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> rewards04{get{return mRewards04;}}

	/// <summary>
	/// Holds the same tiers for the past round, filled by GetPass with the same offset:
	/// oldRewards01 holds limit 0.
	/// </summary>
	private List<DropGroupItem> mOldRewards01 = new List<DropGroupItem>();
	/// <summary>
	/// 往期可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> oldRewards01{get{return mOldRewards01;}}
	
	private List<DropGroupItem> mOldRewards02 = new List<DropGroupItem>();
	/// <summary>
	/// 往期可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> oldRewards02{get{return mOldRewards02;}}
	
	private List<DropGroupItem> mOldRewards03 = new List<DropGroupItem>();
	/// <summary>
	/// 往期可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> oldRewards03{get{return mOldRewards03;}}
	
	private List<DropGroupItem> mOldRewards04 = new List<DropGroupItem>();
	/// <summary>
	/// 往期可领取的奖励列表(4次)
	/// </summary>
	public List<DropGroupItem> oldRewards04{get{return mOldRewards04;}}
	
	/// <summary>
	/// Holds the rewards of type 0 items in ascending limit order. The last one is moved out into
	/// bigGift.
	/// </summary>
	private List<DropGroupItem> mPersonalRewards = new List<DropGroupItem>();
	/// <summary>
	/// 可领取的个人奖励列表(20个)
	/// </summary>
	public List<DropGroupItem> personalRewards{get{return mPersonalRewards;}}
	
	/// <summary>
	/// The last personal reward after sorting, which comes from the type 0 item with the highest
	/// limit. It keeps its previous value when a reply has no personal rewards.
	/// </summary>
	private DropGroupItem mBigGift = new DropGroupItem();
	/// <summary>
	/// 最后一个个人奖励
	/// </summary>
	public DropGroupItem bigGift{get{return mBigGift;}}
	
	/// <summary>
	/// target, limit and id each get one entry per type 0 item, not per reward. Their indexes line
	/// up with each other but not with personalRewards, where one item can add several rewards.
	/// None of the three loses an entry to bigGift.
	/// </summary>
	private List<int> mTarget = new List<int>();
	/// <summary>
	/// target 个人奖励领取进度
	/// </summary>
	public List<int> target{get{return mTarget;}}
	
	private List<int> mLimit = new List<int>();
	/// <summary>
	/// limit 个人奖励领取进度
	/// </summary>
	public List<int> limit{get{return mLimit;}}
	
	private List<long> mId = new List<long>();
	/// <summary>
	/// ActivityItemId 个人奖励Id
	/// </summary>
	public List<long> id{get{return mId;}}
	
	private List<ActivityItem> mActivity = new List<ActivityItem>();
	/// <summary>
	/// 活动及奖励
	/// </summary>
	public List<ActivityItem> activity{get{return mActivity;}}
	
	/// <summary>
	/// Set only by the GetDiamondRequired reply. It stays 0 until that reply arrives.
	/// </summary>
	private int mGlobalBuyGetDiamond;
	/// <summary>
	/// 全民抢购获取钻石
	/// </summary>
	public int globalBuyGetDiamond{get {return mGlobalBuyGetDiamond;}}
	
	/// <summary>
	/// Copies of the activity-wide gift, separate from the per-item gifts in the tiered lists.
	/// </summary>
	private List<DropGroupItem> mGlobal = new List<DropGroupItem>();
	/// <summary>
	/// 全民抢购（全服达标奖励）
	/// </summary>
	public List<DropGroupItem> global{get{return mGlobal;}}
	
	private List<DropGroupItem> mOldGlobal = new List<DropGroupItem>();
	/// <summary>
	/// 全民抢购往期（全服达标奖励）
	/// </summary>
	public List<DropGroupItem> oldGlobal{get{return mOldGlobal;}}
	
	/// <summary>
	/// The last entry of the current round's rank list as sent by the server.
	/// </summary>
	private UserRank mSelfRank;
	/// <summary>
	/// 我的排名
	/// </summary>
	public UserRank selfRank{get {return mSelfRank;}}
	
	/// <summary>
	/// After a Get reply this is the reply's own userRanks list, not a copy. The RemoveAt below
	/// also shortens the list stored in globalBuyPersonalItem.
	/// </summary>
	private List<UserRank> mRanks = new List<UserRank>();
	/// <summary>
	/// 排名情况
	/// </summary>
	public List<UserRank> ranks{get{return mRanks;}}
	
	/// <summary>
	/// Overwritten only when a past-round reply carries ranks. Otherwise the earlier value stays.
	/// </summary>
	private UserRank mOldSelfRank;
	/// <summary>
	/// 我往期的排名
	/// </summary>
	public UserRank selfOldRank{get {return mOldSelfRank;}}
	
	private List<UserRank> mOldRanks = new List<UserRank>();
	/// <summary>
	/// 往期排名情况
	/// </summary>
	public List<UserRank> oldRanks{get{return mOldRanks;}}
	
	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="modmgr">Modmgr.</param>
	public GlobalBuyModule (ModuleManager modmgr) : base (modmgr)
	{
	}
	
	/// <summary>
	/// 获取全民抢购数据
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void Get(LogicEmptyCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "get";
	    info.type = typeof(GlobalBuyData);
	    info.cb = new ReplyDelegate(ReplyGlobalBuyGet);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGlobalBuyGet(object data, object param){
		// A reply of another type becomes null. The lists are then cleared, and only the callback
		// runs.
		mGlobalBuyItem = data as GlobalBuyData;
		
		// 清除数据
		mGlobal.Clear();
		// Clearing before the null checks keeps a reply without an activity or ranks from leaving
		// the previous round's entries behind.
		mPersonalRewards.Clear();
		mRewards01.Clear();
		mRewards02.Clear();
		mRewards03.Clear();
		mRewards04.Clear();
		mActivity.Clear();
		mRanks.Clear();
		mLimit.Clear();
		mId.Clear();
		mTarget.Clear();
		
		if(mGlobalBuyItem != null)
		{
			// 获取排名
			if(mGlobalBuyItem.userRanks != null){
				// Example: ranks [A, B, C, self] give selfRank = self and ranks = [A, B, C]. The
				// server's last entry is the user's own rank.
				mRanks = mGlobalBuyItem.userRanks;
				mSelfRank = mRanks[mRanks.Count - 1];
				mRanks.RemoveAt(mRanks.Count - 1);
			}
			
			if(mGlobalBuyItem.activity != null){
				// The activity's own gift feeds global. It is copied before the per-item tiers are
				// built.
				List<DropGroupItem> globaltarget = mGlobalBuyItem.activity.gift.dropGroupItems;
				for(int i = 0; i < globaltarget.Count; i++){
					DropGroupItem dItem = new DropGroupItem();
					dItem.UpdateData(globaltarget[i]);
					mGlobal.Add(dItem);
				}
				// 按limit升序进行排序
				mGlobalBuyItem.activity.items.Sort(delegate(ActivityItem a, ActivityItem b){
					// This sorts the reply's item list in place by ascending limit. The personal
					// rewards, and their target, limit and id entries, come out in that order,
					// which decides which reward ends up as bigGift.
					return a.limit.CompareTo(b.limit);
				});
				
				// 奖励
				List<ActivityItem>items = mGlobalBuyItem.activity.items;
				// Items with type 1 fill the four tiered lists and items with type 0 fill the
				// personal lists. Items of any other type are skipped.
				for(int i = 0; i < items.Count; i++){
					// 全服奖励
					if(items[i].type == 1){
						if(items[i].limit == 0){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mRewards01.Add(dItem);
							}
						}else if(items[i].limit == 1){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mRewards02.Add(dItem);
							}
						}else if(items[i].limit == 2){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mRewards03.Add(dItem);
							}
						}else if(items[i].limit == 3){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mRewards04.Add(dItem);
							}
						}
						// 个人奖励
					}else if(items[i].type == 0){
						List<DropGroupItem> aims = items[i].gift.dropGroupItems;
						for(int j = 0; j < aims.Count; j++){
							DropGroupItem  dItem= new DropGroupItem();
							dItem.UpdateData(aims[j]);
							mPersonalRewards.Add(dItem);
						}
						mTarget.Add(items[i].target);
						mLimit.Add(items[i].limit);
						mId.Add(items[i].id);
					}
				}
				// 去除最后一项(★★★★★ [购买50个招财猫]获得)
				if(mPersonalRewards.Count > 0){
					// Example: three type 0 items with limits 10, 20, 50 and one reward each.
					// bigGift becomes the limit 50 reward and personalRewards keeps two entries,
					// while target, limit and id keep all three.
					mBigGift = mPersonalRewards[mPersonalRewards.Count - 1];
					mPersonalRewards.RemoveAt(mPersonalRewards.Count - 1);
				}
			}
		}
		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if(cb != null){
			cb();
		}
	}
	
	/// <summary>
	/// 获取往期全民抢购数据
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void GetPass(LogicEmptyCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "getPass";
	    info.type = typeof(GlobalBuyData);
	    info.cb = new ReplyDelegate(ReplyGlobalBuyPass);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应往期全民抢购
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGlobalBuyPass(object data, object param){
		// Uses the same null handling as the current round. A null reply leaves the past lists
		// empty and still calls back.
		mGlobalBuyPassItem = data as GlobalBuyData;
		
		// 清除数据
		mOldGlobal.Clear();
		// oldGlobal and the four past tiers are cleared so a reply without an activity shows
		// nothing stale.
		mOldRewards01.Clear();
		mOldRewards02.Clear();
		mOldRewards03.Clear();
		mOldRewards04.Clear();
		mOldRanks.Clear();
		
		if(mGlobalBuyPassItem != null)
		{
			// 获取排名
			if(mGlobalBuyPassItem.userRanks != null){
				// Like the current round, this aliases the reply's list and splits off its last
				// entry as the user's past rank.
				mOldRanks = mGlobalBuyPassItem.userRanks;
				mOldSelfRank = mOldRanks[mOldRanks.Count - 1];
				mOldRanks.RemoveAt(mOldRanks.Count - 1);
			}
			
			// 领取
			if(mGlobalBuyPassItem.activity != null){
				// Copies the past activity's own gift, before the tiers are built.
				List<DropGroupItem> globaltarget = mGlobalBuyPassItem.activity.gift.dropGroupItems;
				for(int i = 0; i < globaltarget.Count; i++){
					DropGroupItem dItem = new DropGroupItem();
					dItem.UpdateData(globaltarget[i]);
					mOldGlobal.Add(dItem);
				}
				// 按limit升序进行排序
				mGlobalBuyPassItem.activity.items.Sort(delegate(ActivityItem a, ActivityItem b){
					// Ascending limit order, applied in place to the past reply's items.
					return a.limit.CompareTo(b.limit);
				});
				// 奖励
				List<ActivityItem>items = mGlobalBuyPassItem.activity.items;
				// Only type 1 items are read here. The past round builds no personal rewards,
				// targets, limits, ids or bigGift.
				for(int i = 0; i < items.Count; i++){
					// 全服奖励
					if(items[i].type == 1){
						if(items[i].limit == 0){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mOldRewards01.Add(dItem);
							}
						}else if(items[i].limit == 1){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mOldRewards02.Add(dItem);
							}
						}else if(items[i].limit == 2){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mOldRewards03.Add(dItem);
							}
						}else if(items[i].limit == 3){
							List<DropGroupItem> aims = items[i].gift.dropGroupItems;
							for(int j = 0; j < aims.Count; j++)
							{
								DropGroupItem  dItem= new DropGroupItem();
								dItem.UpdateData(aims[j]);
								mOldRewards04.Add(dItem);
							}
						}
     				}
				}
			}
		}
		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if(cb != null){
			cb();
		}
	}
	
	/// <summary>
	/// 全民抢购
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void Submit(LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "submit";
	    info.type = typeof(InvokeResult<GlobalBuyData>);
	    info.cb = new ReplyDelegate(ReplyGlobalBuySubmit);
	    info.param = cb;
	    SendRequest(info);
	}
	
	/// <summary>
	/// 响应
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGlobalBuySubmit(object data, object param){
		InvokeResult<GlobalBuyData> itemData= data as InvokeResult<GlobalBuyData>;
		if(itemData.statusCode == 0){
			// Only these three fields of the current cache are patched. ranks and selfRank keep
			// the values split off by the last Get until Get runs again.
			mGlobalBuyItem.globalTarget = itemData.data.globalTarget;
			mGlobalBuyItem.selfTarget = itemData.data.selfTarget;
			mGlobalBuyItem.userRanks = itemData.data.userRanks;
			
			User u = GetModule<IUser>().user;
			// The server sends absolute balances, so they replace the user's values instead of
			// being adjusted locally.
			u.moneyValue = itemData.data.money;
			u.diamondValue = itemData.data.diamond;
			u.SetExpInfo(itemData.data.exp, itemData.data.expUpgrade);
			u.levelValue = itemData.data.level;
			
			// Only a returned prop is passed on to the prop module. A null leaves props as they
			// were.
			if(itemData.data.userProp != null){
				GetModule<IProp>().UpdateProp(itemData.data.userProp);
			}
		}
		
		LogicCallback cb = param as LogicCallback;
		if(cb != null){
			cb(itemData.statusCode);
		}
	}
	
	/// <summary>
	/// 全民抢购获取所需钻石
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void GetDiamondRequired(LogicEmptyCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "getDiamondRequired";
	    // The reply is a bare int with no status wrapper. The handler unboxes it directly.
	    info.type = typeof(int);
	    info.cb = new ReplyDelegate(ReplyGlobalBuyGetDiamond);
	    info.param = cb;
	    SendRequest(info);
	}

	/// <summary>
	/// 响应
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGlobalBuyGetDiamond(object data, object param){
		// Stored for later reads through globalBuyGetDiamond before the callback runs.
		mGlobalBuyGetDiamond = (int)data;
		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if(cb != null){
			cb();
		}
	}
	
	/// <summary>
	/// 全民抢购领取奖励功能
	/// </summary>
	/// <param name="activityItemId">Activity item identifier.</param>
	/// <param name="cb">Cb.</param>
	public void DrawReward(long activityItemId, LogicCallback cb){
		RequestInfo info = new RequestInfo();
	    info.service = SERVICE_NAME;
	    info.method = "drawReward";
	    // The id of the activity item to claim. The personal ones are listed in id, in the same
	    // order as target and limit.
	    info.args = new object[]{activityItemId};
	    info.type = typeof(InvokeResult<DropGroupData>);
	    info.cb = new ReplyDelegate(ReplyGlobalBuyDraw);
	    info.param = cb;
	    SendRequest(info);
	}
	
	
	/// <summary>
	/// 响应
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	private void ReplyGlobalBuyDraw(object data, object param){
		InvokeResult<DropGroupData> itemData= data as InvokeResult<DropGroupData>;
		// A successful draw sets money, diamonds, level and experience from the reply and hands
		// its props and pets to their modules. A failed draw changes nothing here.
		if(itemData.statusCode == 0){
			User u = GetModule<IUser>().user;
			u.moneyValue = itemData.data.money;
			u.diamondValue = itemData.data.diamond;
			u.levelValue = itemData.data.level;
			u.SetExpInfo(itemData.data.exp, itemData.data.expUpgrade);
			GetModule<IProp>().UpdateNewProps(itemData.data.userProps);
			GetModule<IAnimal>().UpdateAnimals(itemData.data.animals);
		}

		// The callback gets the status code on both success and failure.
		LogicCallback cb = param as LogicCallback;
		if(cb != null){
			cb(itemData.statusCode);
		}
	}
}
