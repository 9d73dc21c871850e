/*
 * Client-side cache and request layer for hatchService. Get loads HatchData, and its reply splits
 * the activity items into achievement items (types 2 and 3) and per-step drop lists (type 0),
 * which GetProps serves. Submit, Expedite and Draw each send one request. Their replies patch the
 * shared mHatchData and overwrite the user's diamonds or props before calling back with the status
 * code. Those three carry the step in an object array param that the reply unpacks by position,
 * while GetDiamondRequired only stores the returned cost.
 */
using System;
using System.Collections.Generic;

public class HatchModule : ModuleBase, IHatch
{
    /// <summary>
    /// Replaced wholesale by each Get reply, while the Submit, Expedite and Draw replies patch its
    /// fields; reads before the first Get see a freshly constructed instance.
    /// </summary>
    private HatchData mHatchData = new HatchData();//孵化屋数据类

    /// <summary>
    /// Activity items of type 2 or 3, sorted by step; filled only by ReplyHatchInfo, which adds the
    /// same item objects held in the activity list.
    /// </summary>
    private List<ActivityItem> mAchieveItem = new List<ActivityItem>();//成就孵化类
    /// <summary>
    /// Drop items of type-0 activity items, grouped by step; a step with several type-0 items gets
    /// all their drops appended in step-sorted order.
    /// </summary>
    private Dictionary<int, List<DropGroupItem>> mProps = new Dictionary<int, List<DropGroupItem>>();//抽奖道具类
    /// <summary>
    /// Last cost returned by GetDiamondRequired; it stays 0 until that reply arrives.
    /// </summary>
    private int mGetDiamond;//抽奖奖励数量

    private const string SERVICE_NAME = "hatchService";
    #region 接口
    #region 数据字段(前端自己用的)
    public HatchData hatchData
    {
        get { return mHatchData; }
    }

    public int getDiamond
    {
        get { return mGetDiamond; }
    }

    public List<ActivityItem> achieveItem
    {
        get { return mAchieveItem; }
    }
    #endregion

    #region 装配道具数据
    /// <summary>
    /// 获取道具数据
    /// </summary>
    public List<DropGroupItem> GetProps(int step)
    {
        List<DropGroupItem> list = null;
        // Returns null, not an empty list, for a step with no type-0 activity item or before Get
        // has been answered.
        if (mProps.TryGetValue(step, out list))
        {
            return list;
        }
        return null;
    }
    #endregion
    #endregion

    #region 接口方法
    public HatchModule(ModuleManager modmgr) : base(modmgr)
    {
    }

    //孵化屋数据
    public void Get(LogicEmptyCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "get";
        rinf.type = typeof(HatchData);
        rinf.cb = ReplyHatchInfo;
        rinf.param = cb;
        this.SendRequest(rinf);

    }

    /// <summary>
    /// param is the caller's LogicEmptyCallback, which is invoked on both the null path and the
    /// normal path.
    /// </summary>
    private void ReplyHatchInfo(object data, object param)
    {
        mHatchData = (HatchData)data;

        if (mHatchData == null)
        {
            LogicEmptyCallback cb = param as LogicEmptyCallback;
            if (cb != null)
            {
                cb.Invoke();
            }
            return;
        }

        mHatchData.Init();

        //初始化数据
        mAchieveItem.Clear();
        // Both derived collections are cleared first, so a repeated Get does not append to the
        // previous reply's items.
        mProps.Clear();

        //成就数据
        for (int i = 0; i < mHatchData.activity.items.Count; i++)
        {
            if (mHatchData.activity.items[i].type == 3 || mHatchData.activity.items[i].type == 2)
            {
                ActivityItem item = new ActivityItem();
                item = mHatchData.activity.items[i];
                mAchieveItem.Add(item);
            }
        }
        // Sorted by step for callers; List.Sort is not stable, so items sharing a step may swap.
        mAchieveItem.Sort((x, y) => { return x.step.CompareTo(y.step); });

        //道具数据
        List<ActivityItem> _listItem = mHatchData.activity.items;
        // _listItem is the same list object as mHatchData.activity.items, so this sort reorders
        // the stored activity items in place; walking them in step order fills each mProps list in
        // item order.
        _listItem.Sort((x, y) => { return x.step.CompareTo(y.step); });
        for (int i = 0; i < _listItem.Count; i++)
        {
            if (_listItem[i].type == 0)
            {
                ActivityItem item = _listItem[i];
                List<DropGroupItem> listDrop = item.gift.dropGroupItems;
                for (int j = 0; j < listDrop.Count; j++)
                {
                    DropGroupItem dropitem = listDrop[j];
                    dropitem.UpdateData(listDrop[j]);
                    List<DropGroupItem> result = null;
                    // Creates the step's list on first use, and later type-0 items with the same
                    // step append to it. Example: items at steps 1, 1, 2 give mProps[1] the drops
                    // of both first items and mProps[2] those of the third.
                    if (!mProps.TryGetValue(item.step, out result))
                    {
                        result = new List<DropGroupItem>();
                        mProps[item.step] = result;
                    }

                    result.Add(dropitem);
                }

            }
        }

        LogicEmptyCallback callback = param as LogicEmptyCallback;
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    //GET抽奖消耗钻石数
    public void GetDiamondRequired(long itemId, LogicEmptyCallback cb)
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "getDiamondRequired";
        rinf.args = new object[] { itemId };
        rinf.type = typeof(int);
        rinf.cb = ReplyGetDiamondRequired;
        rinf.param = cb;
        this.SendRequest(rinf);
    }
    private void ReplyGetDiamondRequired(object data, object param)//GET抽奖消耗钻石数 回复
    {
        // Direct unboxing cast, so the reply data must be a boxed int; a null here throws.
        mGetDiamond = (int)data;
        LogicEmptyCallback cb = param as LogicEmptyCallback;
        if (cb != null)
        {
            cb.Invoke();
        }
    }

    /// <summary>
    /// step is not sent to the server; it travels only in param so the reply knows which slot to
    /// update.
    /// </summary>
    public void Submit(int step, long itemId, LogicCallback cb)//抽奖
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "submit";
        rinf.args = new object[] { itemId };
        rinf.type = typeof(InvokeResult<IceShopSubmitData>);
        rinf.cb = ReplyHatchTreasure;
        // Order matters: ReplyHatchTreasure reads objs[0] as the callback and objs[1] as the step.
        rinf.param = new object[] { cb, step };
        SendRequest(rinf);
    }

    private void ReplyHatchTreasure(object data, object param)//抽奖回复
    {
        object[] objs = (object[])param;
        InvokeResult<IceShopSubmitData> result = data as InvokeResult<IceShopSubmitData>;
        if (result.statusCode == 0)
        {
            //扣钻石
            User user = this.GetModule<IUser>().user;
            // Diamonds and point are overwritten with the server's values, not adjusted by a
            // delta.
            user.diamondValue = result.data.diamond;

            //扣抽奖券
            if (result.data.userProps != null)
            {
                this.GetModule<IProp>().UpdateNewProps(result.data.userProps);
            }

            mHatchData.point = result.data.point;
            int step = (int)objs[1];

            // A nonzero nextTime is stored under the step in timeDatas; zero instead sets the
            // step's bit in countDay, e.g. step 3 on countDay 1 gives 1 | 8 = 9. C# masks an int
            // shift count to five bits, so steps must stay within 0 to 31 to get distinct bits.
            if (result.data.nextTime != 0)
            {
                mHatchData.timeDatas[step] = result.data.nextTime;
            }
            else
            {
                mHatchData.countDay = mHatchData.countDay | (1 << step);
            }
            mHatchData.countTotal = result.data.countTotal;
        }

        LogicCallback cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            // The callback receives the status code on success and failure alike; state is touched
            // only when it is 0.
            cb.Invoke(result.statusCode);
        }
    }

    public void Expedite(int step, long activityItemId, LogicCallback cb)//加速
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "expedite";
        rinf.args = new object[] { activityItemId };
        // The reply's long payload is written straight into the user's diamond value.
        rinf.type = typeof(InvokeResult<long>);
        rinf.cb = ReplyHatchExpedite;
        rinf.param = new object[] { cb, step };
        SendRequest(rinf);
    }

    private void ReplyHatchExpedite(object data, object param)//加速回复
    {
        object[] objs = (object[])param;
        InvokeResult<long> result = data as InvokeResult<long>;
        if (result.statusCode == 0)
        {
            //扣钻石
            User user = this.GetModule<IUser>().user;
            user.diamondValue = result.data;

            int step = (int)objs[1];
            // Zeroes the timer entry that a submit reply may have stored for this step.
            mHatchData.timeDatas[step] = 0;
        }

        LogicCallback cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode);
        }
    }

    public void Draw(int step, int type, long itemId, LogicCallback cb)//领取
    {
        RequestInfo rinf = new RequestInfo();
        rinf.service = SERVICE_NAME;
        rinf.method = "draw";
        // type and itemId go to the server; step is kept only in param for the reply.
        rinf.args = new object[] { type, itemId };
        rinf.type = typeof(InvokeResult<int>);
        rinf.cb = ReplyHatchDraw;
        // ReplyHatchDraw reads objs[1] as the draw type and objs[2] as the step, so this order
        // must be kept.
        rinf.param = new object[] { cb, type, step };
        SendRequest(rinf);
    }

    private void ReplyHatchDraw(object data, object param)//领取回复
    {
        object[] objs = (object[])param;
        InvokeResult<int> result = data as InvokeResult<int>;
        if (result.statusCode == 0)
        {
            int type = (int)objs[1];//领取类型
            // Type 1 replies carry a new point total; any other type sets the step's bit in
            // drawState, e.g. step 0 on drawState 2 gives 3.
            if (type == 1)
            {
                mHatchData.point = result.data;
            }
            else
            {
                int step = (int)objs[2];
                mHatchData.drawState = mHatchData.drawState | (1 << step);
            }
        }

        LogicCallback cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb.Invoke(result.statusCode);
        }
    }
    #endregion
}
