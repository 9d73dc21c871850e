/*
 * Recharge popup that, on enable, fills either a common or a mobile list of charge entries, chosen
 * by uiInfo.rechargeType, reusing pooled item views. A purchase moves through several steps: an
 * item click calls BuyItem, which waits for a charge id and starts the platform payment. The SDK
 * then raises PayEvent, and OnPlatformPay submits the receipt. OnPay reports the result, refreshes
 * privileges and, after a first-ever recharge, switches to the first-recharge panel. The selected
 * item is kept in fields between the payment call and the SDK event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupRecharge : PanelLogic 
{
	public void OnClickBack()
	{
		UIUtility.HidePanelAdditive(UIState.RECHARGE);
	}
	
	/// <summary>
	/// Pushes the privilege state first and then hides this additive panel.
	/// </summary>
	public void OnClickPrivilege()
	{
		InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.PRIVILEGE);
		this.OnClickBack();
	}
	
	public GameObject pfRechargeItem;
	public GameObject pfMobileRechargeItem;
	public GameObject objCommon;
	public GameObject objMobile;
	public UIScrollView svItem;
	public UIGrid gridItem;
	public UIScrollView svMobileItem;
	public UIGrid gridMobileItem;
	private List<RechargeItem> mItems = new List<RechargeItem>();
	private List<MobileRechargeItem> mMobileItems = new List<MobileRechargeItem>();
	private RechargeItem mSelectItem;
	private MobileRechargeItem mSelectMobileItem;
	/// <summary>
	/// Set in OnEnable to true when the charged set was empty as the panel opened; OnPay uses it to
	/// redirect to the first-recharge panel.
	/// </summary>
	private bool mNoRecharged;
	
	/// <summary>
	/// Stores the item so OnPlatformPay can report its id; the SDK payment starts only when
	/// getChargeId calls back with an id, which is passed along with the product id.
	/// </summary>
	public void BuyItem(RechargeItem item)
	{
		this.mSelectItem = item;
		InstanceMng.instance.GetLogicModule<ICharge>().getChargeId(this.mSelectItem.data.id, delegate(string val) 
		{
			SDKWrapper.Pay(item.data.productId, val);
		});
	}
	
	public void MobileBuyItem(MobileRechargeItem item)
	{
		// Clears the common selection because OnPlatformPay prefers mSelectItem; this way the
		// mobile item's id is the one reported.
		this.mSelectItem = null;
		this.mSelectMobileItem = item;
		InstanceMng.instance.GetLogicModule<ICharge>().getChargeId(this.mSelectMobileItem.data.id, delegate(string val) 
		{
			SDKWrapper.Pay(item.data.productId, val);
		});
	}
	
	/// <summary>
	/// Called through SDKWrapper.PayEvent after a platform payment; submits the receipt under
	/// whichever item was selected last.
	/// </summary>
	private void OnPlatformPay(string receipt)
	{
		InstanceMng.instance.GetLogicModule<ICharge>().Charge(this.mSelectItem != null ? this.mSelectItem.data.id : this.mSelectMobileItem.data.id, receipt, new LogicCallback(this.OnPay));
	}
	
	private void OnPay(int statusCode)
	{
		// A nonzero status shows the failure text and skips the privilege refresh.
		if (statusCode != 0)
		{
			PopupMsg.Show(InstanceMng.instance.GetDesc(20008));
			return;
		}
		
		PopupMsg.Show(InstanceMng.instance.GetDesc(20007));
		// Privilege data is reloaded first so that UpdateDouble reads the new charged set and
		// hides the double marker once the id is recorded.
		InstanceMng.instance.GetLogicModule<IPrivilege>().List(delegate
		{
			if (this.mSelectItem != null)
			{
				this.mSelectItem.UpdateDouble();
			}
			// When this was the player's first recharge, closes this panel and opens the
			// first-recharge panel.
			if (mNoRecharged)
			{
				this.OnClickBack();
				UIUtility.ShowPanelAdditive(UIState.FIRST_RECHARGE);
			}
		});
	}
	
	private void Awake()
	{
		// Subscribed for the component's whole lifetime, not only while enabled, and removed in
		// OnDestroy so the static event no longer refers to this panel.
		SDKWrapper.PayEvent += OnPlatformPay;
	}
	
	private void OnDestroy()
	{
		SDKWrapper.PayEvent -= OnPlatformPay;
	}

	private void OnEnable()
	{
		//只有第一次充值，有alert，有提示可收获gift
		this.mNoRecharged = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData.chargedSet.Count == 0;

		// Only one of the two layouts is filled and shown; for any other value neither list is
		// filled.
		RechargeType rechargeType = InstanceMng.instance.uiInfo.rechargeType;
		switch (rechargeType)
		{
		case RechargeType.RT_MOBILE:
			UpdateMobileInfo();
			objCommon.SetActive(false);
            objMobile.SetActive(true);
			break;
		case RechargeType.RT_COMMON:
			UpdateInfo();
			objCommon.SetActive(true);
            objMobile.SetActive(false);
			break;
		}
	}
	
	/// <summary>
	/// Hides this popup, then reopens it in the common layout.
	/// </summary>
	public void OnClickDiamond()
	{
		this.OnClickBack();
		InstanceMng.instance.uiInfo.rechargeType = RechargeType.RT_COMMON;
		PopupMng.Show(UIState.RECHARGE);
	}
	
	/// <summary>
	/// Clears data on every pooled item and hides it so the next OnEnable starts empty; the items
	/// are kept for reuse rather than destroyed.
	/// </summary>
	private void OnDisable()
	{
		for (int i=0; i<mItems.Count; ++i)
		{
			RechargeItem item = mItems[i];
			item.SetData(null);
			item.gameObject.SetActive(false);
		}
		
		for (int i = 0; i < mMobileItems.Count; ++i)
		{
			MobileRechargeItem item = mMobileItems[i];
			item.SetData(null);
			item.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Reuses pooled items by index and instantiates new ones only for the extra charges. For
	/// example, with 5 pooled and 3 charges, items 0–2 are shown and 3–4 hidden; with 7 charges,
	/// items 5 and 6 are added as MobileRechargeItem005 and MobileRechargeItem006.
	/// </summary>
	private void UpdateMobileInfo()
	{
		List<Charge> charges = InstanceMng.instance.GetLogicModule<ICharge>().charges;
		int count = charges.Count;
		
		for (int i=0; i<count; ++i)
		{
			MobileRechargeItem item = null;
			if (i < mMobileItems.Count)
			{
				item = mMobileItems[i];
				item.gameObject.SetActive(true);
			}
			else
			{
				GameObject instObj = GameTool.Inst(this.pfMobileRechargeItem, gridMobileItem.transform);
				item = instObj.GetComponent<MobileRechargeItem>();
				// Init runs before SetData so the item's buy click can reach this panel.
				item.Init(this);
				item.name = string.Format("MobileRechargeItem{0:000}", i);
				mMobileItems.Add(item);
			}
			item.SetData(charges[i]);
		}
		
		for (int i=count; i<mMobileItems.Count; ++i)
		{
			mMobileItems[i].gameObject.SetActive(false);
		}

		// The grid repositions for the new active set, and the scroll view returns to its start.
		gridMobileItem.repositionNow = true;
		svMobileItem.ResetPosition();
	}

	/// <summary>
	/// Same pooling as UpdateMobileInfo, using the common prefab and grid.
	/// </summary>
	private void UpdateInfo()
	{
		List<Charge> charges = InstanceMng.instance.GetLogicModule<ICharge>().charges;
		int count = charges.Count;

		for (int i=0; i<count; ++i)
		{
			RechargeItem item = null;
			if (i < mItems.Count)
			{
				item = mItems[i];
				item.gameObject.SetActive(true);
			}
			else
			{
				GameObject instObj = GameTool.Inst(this.pfRechargeItem, gridItem.transform);
				item = instObj.GetComponent<RechargeItem>();
				item.Init(this);
				item.name = string.Format("RechargeItem{0:000}", i);
				mItems.Add(item);
			}
			item.SetData(charges[i]);
		}
		
		for (int i=count; i<mItems.Count; ++i)
		{
			mItems[i].gameObject.SetActive(false);
		}

		gridItem.repositionNow = true;
		svItem.ResetPosition();
	}
}
