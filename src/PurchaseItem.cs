/*
 * Draws one slot of the booth's purchase list from a BoothItem and reacts to clicks on it.
 * UpdateData maps the item's state to one of four views (empty, buying, bought or failed) through
 * ViewByType, which first hides every view and resets colors, so each refresh starts from the same
 * baseline. Clicks dispatch on the same state. An empty slot opens the purchase form. A bought or
 * timed-out item is drawn through IBooth.Draw and refreshed on success. A buying item opens the
 * advert form only when its ad check is false.
 */
using UnityEngine;

public class PurchaseItem : MonoBehaviour
{
	public enum ObjectType
	{
		OT_EMETY,
		OT_BUYING,
		OT_BOUGHT,
		OT_FAIL
	}

	private PanelBooth mPanelBooth;

	private BoothItem mData;

	public UISprite spriteBg;

	public GameObject objCommon;

	public UILabel labelPropNum;

	public UIPropIcon texProp;

	public UILabel labelFree;

	public UILabel labelHurry;

	public GameObject objBuying;

	public GameObject objHurry;

	public UILabel labelPrice;

	public GameObject objAd;

	public GameObject objBought;

	public GameObject objDefault;

	public UITexture texSeller;

	public UILabel labelSellNum;

	public UIPropIcon texSell;

	public UILabel labelLose;

	public UILabel labelName;

	public GameObject objFail;

	public GameObject objEmety;

	public UISprite spritePSign;

	public UILabel labelPLevel;

	public BoothItem data
	{
		get
		{
			return this.mData;
		}
	}

	public void Init(PanelBooth panel)
	{
		this.mPanelBooth = panel;
	}

	public void OnClickType()
	{
		// A buying item whose ad check already passes does nothing on click, and other states are
		// ignored.
		if (this.mData.state == BoothItem.STATE_NULL)
		{
			this.mPanelBooth.ShowPurchase(this);
		}
		else if (this.mData.state == BoothItem.STATE_BOUGHT || this.mData.state == BoothItem.STATE_TIMEOUT)
		{
			InstanceMng.instance.GetLogicModule<IBooth>().Draw(this.mData, new LogicCallback(this.OnFinish));
		}
		else if (this.mData.state == BoothItem.STATE_BUYING && !InstanceMng.instance.GetLogicModule<IBooth>().cfg.CheckAd(this.mData.id))
		{
			this.mPanelBooth.ShowPurchaseAdvert(this);
		}
	}

	private void OnFinish(int statusCode)
	{
		if (statusCode == 0)
		{
			this.UpdateData();
		}
	}

	public void SetData(BoothItem data)
	{
		this.mData = data;
		// A null item only clears the three icons. The visible views are left as they were, and
		// labelLose is not set.
		if (this.mData == null)
		{
			this.texProp.SetIcon(null, -1);
			this.texSeller.mainTexture = null;
			this.texSell.SetIcon(null, -1);
			return;
		}
		this.UpdateData();
		this.labelLose.text = string.Format("{0}！", InstanceMng.instance.GetDesc(100025));
	}

	public void UpdateData()
	{
		if (this.mData.state == BoothItem.STATE_BUYING || this.mData.state == BoothItem.STATE_TIMEOUT)
		{
			this.ViewByType(((this.mData.state != BoothItem.STATE_BUYING) ? PurchaseItem.ObjectType.OT_FAIL : PurchaseItem.ObjectType.OT_BUYING));
			this.labelPropNum.text = string.Format("X{0}", this.mData.count);
			this.texProp.SetIcon(this.mData.prop.icon, this.mData.prop.type);
			if (this.mData.state == BoothItem.STATE_BUYING)
			{
				this.labelPrice.text = this.mData.price.ToString();
				// num is the price divided by the plain cost of count props. For price 300, count
				// 2 and prop price 50 it is 3, so the hurry mark shows and the label gets 3.
				int num = (int)(this.mData.price / (this.mData.count * this.mData.prop.price));
				this.objHurry.SetActive(num > 1);
				this.objAd.SetActive(InstanceMng.instance.GetLogicModule<IBooth>().cfg.CheckAd(this.mData.id));
				// A num of 0 is shown as 10. A num of 1 is shown as 1, but with the hurry mark
				// hidden.
				this.labelHurry.text = string.Format(InstanceMng.instance.GetDesc(100019), (num > 0) ? num : 10);
			}
			else
			{
				// The grey stays only until the next ViewByType, which turns both back to white.
				this.spriteBg.color = Color.gray;
				this.texProp.color = Color.gray;
			}
		}
		else if (this.mData.state == BoothItem.STATE_BOUGHT)
		{
			this.ViewByType(PurchaseItem.ObjectType.OT_BOUGHT);
			this.labelSellNum.text = "+" + this.mData.count.ToString();
			// The name is the user name through GetStringByLanguage when present, otherwise the
			// dealer id, and either is passed through GetCutString with 8.
			this.labelName.text = GameTool.GetCutString((this.mData.userBaseInfo != null && !string.IsNullOrEmpty(this.mData.userBaseInfo.name)) ? GameTool.GetStringByLanguage(this.mData.userBaseInfo.name) : this.mData.dealerId.ToString(), 8);
			// A missing userBaseInfo falls back to the default portrait.
			if (this.mData.userBaseInfo == null || string.IsNullOrEmpty(this.mData.userBaseInfo.portrait))
			{
				this.objDefault.SetActive(true);
				this.texSeller.gameObject.SetActive(false);
			}
			else
			{
				this.objDefault.SetActive(false);
				this.texSeller.gameObject.SetActive(true);
				InstanceMng.instance.resLoader.LoadHeadImage(this.mData.dealerId, this.mData.userBaseInfo.portrait, delegate(bool suc, Texture tex, object param)
				{
					// texSeller is checked because the image loads later, and the slot may be
					// destroyed by then.
					if (suc && this.texSeller != null)
					{
						this.texSeller.mainTexture = tex;
					}
				}, null);
			}
			if (this.mData.userBaseInfo != null)
			{
				// A privilege level of 0 hides the level label, yet the sign sprite is still set
				// from PrivilegeSign.
				if (this.mData.userBaseInfo.privilegeLevel != 0)
				{
					this.labelPLevel.gameObject.SetActive(true);
					this.labelPLevel.text = this.mData.userBaseInfo.privilegeLevel.ToString();
				}
				else
				{
					this.labelPLevel.gameObject.SetActive(false);
				}
				this.spritePSign.spriteName = GameTool.PrivilegeSign(this.mData.userBaseInfo.privilegeLevel);
			}
			else
			{
				this.spritePSign.spriteName = string.Empty;
				this.labelPLevel.gameObject.SetActive(false);
			}
			this.texSell.SetIcon(this.mData.prop.icon, this.mData.prop.type);
		}
		else if (this.mData.state == BoothItem.STATE_NULL)
		{
			this.ViewByType(PurchaseItem.ObjectType.OT_EMETY);
		}
	}

	private void ViewByType(PurchaseItem.ObjectType type)
	{
		// Every view is hidden, and colors, labelPropNum and labelFree are reset before the chosen
		// view is enabled, so no earlier state leaks through.
		this.objEmety.SetActive(false);
		this.objBuying.SetActive(false);
		this.objBought.SetActive(false);
		this.objFail.SetActive(false);
		this.objCommon.SetActive(true);
		this.labelPropNum.gameObject.SetActive(true);
		this.spriteBg.color = Color.white;
		this.texProp.color = Color.white;
		this.labelFree.text = InstanceMng.instance.GetDesc(100017);
		switch (type)
		{
		case PurchaseItem.ObjectType.OT_EMETY:
			this.objCommon.SetActive(false);
			this.objEmety.SetActive(true);
			break;
		case PurchaseItem.ObjectType.OT_BUYING:
			this.objBuying.SetActive(true);
			break;
		case PurchaseItem.ObjectType.OT_BOUGHT:
			this.objBought.SetActive(true);
			this.labelPropNum.gameObject.SetActive(false);
			break;
		case PurchaseItem.ObjectType.OT_FAIL:
			this.objFail.SetActive(true);
			break;
		}
	}
}
