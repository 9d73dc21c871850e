/*
 * Shows one purchase option from the buyer result and buys it. SetData reads the shared result
 * data from the IBuyer module for the icon, and uses the row's mark as the quantity and its value
 * as the price. A click checks money locally and sends BuyProp with the mark. On success, OnBuy
 * closes the panel and requests the next time.
 */
using UnityEngine;

public class BuyResultItem : MonoBehaviour
{
	private HunterResultData mResultData;

	private CommonData mData;

	public UILabel labelPropNum;

	public UILabel labelPropMoney;

	public UITexture TexIcon;

	private PanelBuyer mPanelBuyer;

	public void Init(PanelBuyer panel)
	{
		this.mPanelBuyer = panel;
	}

	public void SetData(CommonData data)
	{
		this.mResultData = InstanceMng.instance.GetLogicModule<IBuyer>().resultData;
		this.mData = data;
		if (this.mData == null)
		{
			return;
		}
		this.labelPropNum.text = string.Format("x" + this.mData.mark, new object[0]);
		this.labelPropMoney.text = this.mData.value.ToString();
		InstanceMng.instance.resLoader.GetUITex(this.mResultData.prop.icon, delegate(string resPath, object obj, object param)
		{
			Texture texture = obj as Texture;
			if (texture != null)
			{
				this.TexIcon.mainTexture = texture;
			}
		}, null, string.Empty);
	}

	public void OnClickBuy()
	{
		User user = InstanceMng.instance.GetLogicModule<IUser>().user;
		if (user.moneyValue >= this.mData.value)
		{
			InstanceMng.instance.GetLogicModule<IBuyer>().BuyProp(this.mData.mark, new LogicCallback(this.OnBuy));
		}
		else
		{
			PopupMng.Show(UIState.NO_MONEY);
		}
	}

	/// <summary>
	/// Status 0 goes back first, then GetNextTime calls EnterRelax when it answers. Codes other
	/// than 0, NOT_ENOUGH_MONEY and 3 show nothing.
	/// </summary>
	private void OnBuy(int statusCode)
	{
		if (statusCode == 0)
		{
			this.mPanelBuyer.OnClickBack();
			InstanceMng.instance.GetLogicModule<IBuyer>().GetNextTime(new LogicEmptyCallback(this.mPanelBuyer.EnterRelax));
		}
		else if (statusCode != StatusCode.NOT_ENOUGH_MONEY)
		{
			if (statusCode == 3)
			{
				PopupMsg.Show(InstanceMng.instance.GetDesc(380013));
			}
		}
		else
		{
			PopupMng.Show(UIState.NO_MONEY);
		}
	}
}
