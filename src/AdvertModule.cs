/*
 * Lists adverts, places an advert for a booth item and expedites the advert timer through the
 * advert service. List sends a request at most about once a minute and otherwise calls back at
 * once with the cached list. Its reply replaces that list and raises newData. A successful Advert
 * adds the booth item id to the booth module's configuration and sets the next advert time. A
 * successful Expedite clears that time and stores the diamond total the server returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvertModule : ModuleBase, IAdvert
{
    private const string SERVICE_NAME = "advertService";

	/// <summary>
	/// The time the last list request was sent, compared against the current time in List.
	/// </summary>
	private long mDeltaTime;
	private List<Advert> mAdverts = new List<Advert>();
	private AdvertInfo mAdvertInfo = new AdvertInfo();
	/// <summary>
	/// Starts true and is set again on every list reply; only the public setter clears it.
	/// </summary>
	private bool mNewData = true;

    public AdvertModule(ModuleManager modmgr) : base(modmgr)
    {
    }

	public List<Advert> adverts
	{
		get
		{
			return mAdverts;
		}
	}

	public AdvertInfo advertInfo
	{
		get
		{
			return mAdvertInfo;
		}
	}

	public bool newData
	{
		get
		{
			return mNewData;
		}
		set
		{
			mNewData = value;
		}
	}

	public void List(LogicEmptyCallback cb)
    {
		// If the last request went out at time t, any call up to t plus one minute skips the
		// server and calls back with the cached list.
		if (LogicTime.curTime.AsLong() - mDeltaTime > time_t.PER_MINUTE)
		{
			// The stamp is taken before any reply arrives, so further calls within the minute do
			// not send, even if this request fails.
			mDeltaTime = LogicTime.curTime.AsLong();
			RequestInfo reqInfo = new RequestInfo();
			reqInfo.service = SERVICE_NAME;
			reqInfo.method = "list";
			reqInfo.type = typeof(List<Advert>);
			reqInfo.cb = ReplyList;
			reqInfo.param = cb;
			SendRequest(reqInfo);
		}
		else if (null != cb)
		{
			cb();
		}
    }

	private void ReplyList(object data, object param)
	{
		List<Advert> adverts = data as List<Advert>;
		mAdverts.Clear();
		if (null != adverts)
			mAdverts = adverts;

		mNewData = true;

		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if (null != cb)
			cb();
	}

	public void Expedite(LogicCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "expedite";
		reqInfo.type = typeof(InvokeResult<int>);
		reqInfo.cb = ReplyExpedite;
		reqInfo.param = cb;
		SendRequest(reqInfo);
    }

	private void ReplyExpedite(object data, object param)
	{
		// A missing reply or a reply of another type is passed to the callback as a failure.
		InvokeResult<int> iData = data as InvokeResult<int>;
		if (null != iData && 0 == iData.statusCode)
		{
			mAdvertInfo.adTimeNext = 0;
			var user = this.GetModule<IUser>().user;
			user.diamondValue = iData.data;
		}
		
		LogicCallback cb = param as LogicCallback;
		if (null != cb)
			cb(null != iData ? iData.statusCode : -1);
	}

	public void Advert(long boothItemId, LogicCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "advert";
		reqInfo.args = new object[] {boothItemId};
		reqInfo.type = typeof(int);
		reqInfo.cb = ReplyAdvert;
		reqInfo.param = new object[]{cb, boothItemId};
		SendRequest(reqInfo);
    }

	private void ReplyAdvert(object data, object param)
	{
		object[] objParam = param as object[];
		int resultCode = (int)data;
		if (0 == resultCode)
		{
			// The next advert time is now plus adDuration plus LogicTime.DELTA_TIME_THRESHOLD. A
			// successful Expedite resets it to zero.
			mAdvertInfo.adTimeNext = LogicTime.curTime.AsLong() + mAdvertInfo.adDuration + LogicTime.DELTA_TIME_THRESHOLD;
			long itemId = (long)objParam[1];
			this.GetModule<IBooth>().cfg.adBoothItemIds.Add(itemId);
		}
		
		LogicCallback cb = objParam[0] as LogicCallback;
		if (null != cb)
			cb(resultCode);
	}
}
