/*
 * Draws one slot of the booth's sell list, either for a BoothItem (empty, selling or sold) or as a
 * placeholder for opening a new slot by diamonds, friends or privilege. SetType stores the
 * placeholder kind in mType and shows the add view, while UpdateData clears mType back to SAT_NONE
 * and shows the item's state. Whichever of the two ran last decides both the view and what
 * OnClickType does. Clicks on item slots open the stall form, draw a sold item through
 * IBooth.Draw, or open the advert form. Clicks on placeholders confirm and open a slot, or switch
 * to the friends or privilege screen.
 */
using UnityEngine;

public class StallItem : MonoBehaviour
{
	public enum ObjectType
	{
		OT_EMETY,
		OT_SELLING,
		OT_SELLED,
		OT_ADD
	}

	private PanelBooth mPanelBooth;

	private BoothItem mData;

	private StallAddType mType;

	public UISprite spriteBg;

	public GameObject objAdd;

	public GameObject objAddDiamond;

	public UILabel labelDiamond;

	public GameObject objAddFriend;

	public UILabel labelFriend;

	public GameObject objAddPrivilege;

	public UILabel labelPrivilege;

	public GameObject objSelling;

	public UILabel labelName;

	public UILabel labelPropNum;

	public UIPropIcon texProp;

	public UILabel labelPrice;

	public GameObject objAd;

	public GameObject objDiscount;

	public UILabel labelDiscount;

	public GameObject objSelled;

	public UILabel labelBuyerName;

	public GameObject objDefault;

	public UITexture texBuyer;

	public UILabel labelMoney;

	public GameObject objEmety;

	public UILabel labelFree;

	public UIInfo mUIInfo;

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
		// mType is checked before mData, since placeholder slots carry a null item.
		if (this.mType == StallAddType.SAT_NONE)
		{
			if (this.mData.state == BoothItem.STATE_NULL)
			{
				this.mPanelBooth.ShowStall(this);
			}
			else if (this.mData.state == BoothItem.STATE_SELLED)
			{
				InstanceMng.instance.GetLogicModule<IBooth>().Draw(this.mData, new LogicCallback(this.OnDraw));
			}
			else if (this.mData.state == BoothItem.STATE_SELLING && !InstanceMng.instance.GetLogicModule<IBooth>().cfg.CheckAd(this.mData.id))
			{
				this.mPanelBooth.ShowAdvert(this);
			}
		}
		else if (this.mType == StallAddType.SAT_DIAMOND)
		{
			BoothCfg cfg = InstanceMng.instance.GetLogicModule<IBooth>().cfg;
			// The alert shows the cfg.diamond cost, and Open is sent only from the alert's
			// callback.
			PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), cfg.diamond), delegate(object obj)
			{
				InstanceMng.instance.GetLogicModule<IBooth>().Open(new LogicCallback(this.OnOpen));
			}, null, null, null, PopupMsgBox.DefaultPriority);
		}
		else if (this.mType == StallAddType.SAT_FRIEND)
		{
			InstanceMng.instance.uiMng.SetState(UIState.LOBBY_FRIENDS);
		}
		else if (this.mType == StallAddType.SAT_PRIVILEGE)
		{
			InstanceMng.instance.uiMng.SetState(UIState.PRIVILEGE);
		}
	}

	private void OnDraw(int statusCode)
	{
		if (statusCode == 0)
		{
			this.UpdateData();
		}
	}

	private void OnOpen(int statusCode)
	{
		// Status 0 rebuilds the stall list, and BOOTH_FULL shows the 100027 text. Other codes are
		// ignored.
		switch (statusCode)
		{
		case 0:
			this.mPanelBooth.UpdateStallList(false);
			break;
		case StatusCode.NOT_ENOUGH_DIAMOND:
			PopupMng.Show(UIState.RECHARGE);
			break;
		default:
			if (statusCode == StatusCode.BOOTH_FULL)
			{
				PopupMsg.Show(InstanceMng.instance.GetDesc(100027));
			}
			break;
		}
	}

	public void SetType(StallAddType type)
	{
		this.mType = type;
		// SetData(null) clears the textures without calling UpdateData, so the mType just stored
		// survives. Passing a real item here would reset mType to SAT_NONE.
		this.SetData(null);
		this.ViewByType(StallItem.ObjectType.OT_ADD);
		BoothCfg cfg = InstanceMng.instance.GetLogicModule<IBooth>().cfg;
		int privilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
		if (this.mType == StallAddType.SAT_DIAMOND)
		{
			this.objAddDiamond.SetActive(true);
			this.objAddFriend.SetActive(false);
			this.objAddPrivilege.SetActive(false);
			// Either condition replaces the cost with the 100027 text, the same text OnOpen shows
			// for BOOTH_FULL.
			if (cfg.friendCount == 0 || this.mPanelBooth.mItemCount == 61)
			{
				this.labelDiamond.text = InstanceMng.instance.GetDesc(100027);
			}
			else
			{
				this.labelDiamond.text = cfg.diamond.ToString();
			}
		}
		else if (this.mType == StallAddType.SAT_FRIEND)
		{
			this.objAddDiamond.SetActive(false);
			this.objAddFriend.SetActive(true);
			this.objAddPrivilege.SetActive(false);
			// Same swap as for diamonds, here replacing the friend count text.
			if (cfg.friendCount == 0 || this.mPanelBooth.mItemCount == 62)
			{
				this.labelFriend.text = InstanceMng.instance.GetDesc(100027);
			}
			else
			{
				this.labelFriend.text = string.Format(InstanceMng.instance.GetDesc(100002), cfg.friendCount);
			}
		}
		else if (this.mType == StallAddType.SAT_PRIVILEGE)
		{
			this.objAddDiamond.SetActive(false);
			this.objAddFriend.SetActive(false);
			this.objAddPrivilege.SetActive(true);
			PrivilegeData privilegeData = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData;
			// Walks the privileges in list order. Levels the player already has set the 100029
			// text and the loop keeps going; the first higher level that adds booth slots names
			// that level and stops the loop. With levels 1, 2 and 3, player level 1 and no booth
			// increment at level 2, the label names level 3. An empty list leaves the label
			// unchanged.
			for (int i = 0; i < privilegeData.privileges.Count; i++)
			{
				if (privilegeLevel >= privilegeData.privileges[i].level)
				{
					this.labelPrivilege.text = InstanceMng.instance.GetDesc(100029);
				}
				else if (GameTool.PrivilegeIncrement(PrivilegeItem.TYPE_BOOTH, privilegeData.privileges[i].level) != 0)
				{
					int level = privilegeData.privileges[i].level;
					this.labelPrivilege.text = string.Format(InstanceMng.instance.GetDesc(100028), level);
					break;
				}
			}
		}
	}

	public void SetData(BoothItem data)
	{
		this.mData = data;
		if (this.mData == null)
		{
			this.texProp.SetIcon(null, -1);
			this.texBuyer.mainTexture = null;
			return;
		}
		this.UpdateData();
	}

	public void UpdateData()
	{
		// Resetting mType routes later clicks to the item-state branch.
		this.mType = StallAddType.SAT_NONE;
		if (this.mData.state == BoothItem.STATE_SELLING)
		{
			this.ViewByType(StallItem.ObjectType.OT_SELLING);
			this.labelName.text = GameTool.GetStringByLanguage(this.mData.prop.name);
			this.labelPropNum.text = string.Format("X{0}", this.mData.count);
			this.labelPrice.text = this.mData.price.ToString();
			this.objAd.SetActive(InstanceMng.instance.GetLogicModule<IBooth>().cfg.CheckAd(this.mData.id));
			// Per-unit price in tenths of the prop's base price. Price 80, count 2 and base 50
			// give 80 / 2 = 40, then 40 * 10 = 400, then 400 / 50 = 8, so a discount of 8 shows.
			int num = (int)(this.mData.price / (long)this.mData.count * 10L / (long)this.mData.prop.price);
			this.objDiscount.SetActive(num < 10);
			if (num < 10)
			{
				// The discount appears only below 10, and 0 is shown as 1.
				this.labelDiscount.text = string.Format(InstanceMng.instance.GetDesc(100003), (num <= 0) ? 1 : num);
			}
			this.texProp.SetIcon(this.mData.prop.icon, this.mData.prop.type);
		}
		else if (this.mData.state == BoothItem.STATE_SELLED)
		{
			this.ViewByType(StallItem.ObjectType.OT_SELLED);
			// Without buyer info the dealer id and the default portrait are shown.
			this.labelBuyerName.text = GameTool.GetCutString((this.mData.userBaseInfo != null && !string.IsNullOrEmpty(this.mData.userBaseInfo.name)) ? GameTool.GetStringByLanguage(this.mData.userBaseInfo.name) : this.mData.dealerId.ToString(), 8);
			this.labelMoney.text = this.mData.price.ToString();
			// The portrait and privilege blocks follow the same rules as PurchaseItem's bought
			// view.
			if (this.mData.userBaseInfo == null || string.IsNullOrEmpty(this.mData.userBaseInfo.portrait))
			{
				this.objDefault.SetActive(true);
				this.texBuyer.gameObject.SetActive(false);
			}
			else
			{
				this.objDefault.SetActive(false);
				this.texBuyer.gameObject.SetActive(true);
				InstanceMng.instance.resLoader.LoadHeadImage(this.mData.dealerId, this.mData.userBaseInfo.portrait, delegate(bool suc, Texture tex, object param)
				{
					// texBuyer is checked because the head image arrives later, when the slot may
					// already be destroyed.
					if (suc && this.texBuyer != null)
					{
						this.texBuyer.mainTexture = tex;
					}
				}, null);
			}
			if (this.mData.userBaseInfo != null)
			{
				// Level 0 hides the level label, while the sign sprite is still set.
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
		}
		else if (this.mData.state == BoothItem.STATE_NULL)
		{
			this.ViewByType(StallItem.ObjectType.OT_EMETY);
		}
	}

	private void ViewByType(StallItem.ObjectType type)
	{
		// All four views are hidden and the background is reset to white first. Only OT_ADD greys
		// it, and SetType chooses the add subviews afterwards.
		this.objEmety.SetActive(false);
		this.objSelling.SetActive(false);
		this.objSelled.SetActive(false);
		this.objAdd.SetActive(false);
		this.spriteBg.color = Color.white;
		switch (type)
		{
		case StallItem.ObjectType.OT_EMETY:
			this.objEmety.SetActive(true);
			this.labelFree.text = InstanceMng.instance.GetDesc(100017);
			break;
		case StallItem.ObjectType.OT_SELLING:
			this.objSelling.SetActive(true);
			break;
		case StallItem.ObjectType.OT_SELLED:
			this.objSelled.SetActive(true);
			break;
		case StallItem.ObjectType.OT_ADD:
			this.objAdd.SetActive(true);
			this.spriteBg.color = Color.gray;
			break;
		}
	}
}
