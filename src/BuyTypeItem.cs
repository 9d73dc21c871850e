/*
 * Shows one hunter hire option with its diamond price and a text chosen by hire type. A click
 * checks diamonds locally and calls BuyHunter. On success the panel switches to its find view and
 * ListProps runs, calling EnterFind when done.
 */
using UnityEngine;

public class BuyTypeItem : MonoBehaviour
{
	public Hunter mData;

	public UILabel labelEmployType;

	public UILabel labelDiamond;

	private PanelBuyer mPanelBuyer;

	public void Init(PanelBuyer panel)
	{
		this.mPanelBuyer = panel;
	}

	public void SetData(Hunter data)
	{
		this.mData = data;
		if (this.mData == null)
		{
			return;
		}
		this.GetType(this.mData.type);
		this.labelDiamond.text = this.mData.diamond.ToString();
	}

	public void OnClickHunterBuy()
	{
		User user = InstanceMng.instance.GetLogicModule<IUser>().user;
		if (user.diamondValue >= this.mData.diamond)
		{
			InstanceMng.instance.GetLogicModule<IBuyer>().BuyHunter(this.mData.id, new LogicCallback(this.OnHunterBuy));
		}
		else
		{
			PopupMng.Show(UIState.RECHARGE);
		}
	}

	private void OnHunterBuy(int statusCode)
	{
		switch (statusCode)
		{
		// Only objFind stays active, and EnterFind runs after the prop list arrives. Status codes
		// other than 0 and NOT_ENOUGH_DIAMOND are ignored.
		case 0:
			this.mPanelBuyer.objBuy.SetActive(false);
			this.mPanelBuyer.objFind.SetActive(true);
			this.mPanelBuyer.objFinded.SetActive(false);
			this.mPanelBuyer.objRest.SetActive(false);
			InstanceMng.instance.GetLogicModule<IBuyer>().ListProps(new LogicEmptyCallback(this.mPanelBuyer.EnterFind));
			break;
		case StatusCode.NOT_ENOUGH_DIAMOND:
			InstanceMng.instance.uiInfo.UserChannel();
			PopupMng.Show(UIState.RECHARGE);
			break;
		}
	}

	/// <summary>
	/// Types other than TYPE_DAY and TYPE_TIME leave the label text unchanged.
	/// </summary>
	public void GetType(int type)
	{
		if (type == Hunter.TYPE_DAY)
		{
			this.labelEmployType.text = string.Format(InstanceMng.instance.GetDesc(380002), this.mData.value);
		}
		else if (type == Hunter.TYPE_TIME)
		{
			this.labelEmployType.text = string.Format(InstanceMng.instance.GetDesc(380007), this.mData.value);
		}
	}
}
