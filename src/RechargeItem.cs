/*
 * One entry in the recharge list. SetData fills the name, price, diamond and gift labels, centres
 * the output labels, loads the icon and toggles the double marker; the buy click passes the item
 * back to the PopupRecharge given to Init.
 */
using System;
using UnityEngine;

public class RechargeItem : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelPrice;
	public UILabel labelOut;
	public UILabel labelOutExtra;
	public UITexture texCommon;
	public GameObject objDouble;
	private PopupRecharge mPopupRecharge;
	private Charge mData;

	public Charge data
	{
		get
		{
			return this.mData;
		}
	}
	
	public void Init(PopupRecharge popup)
	{
		this.mPopupRecharge = popup;
	}
	
	public void SetData(Charge data)
	{
		this.mData = data;
		// Null data clears only the icon; the labels keep their previous text while the pooled
		// item is hidden.
		if (this.mData == null)
		{
			this.texCommon.mainTexture = null;
			return;
		}
		this.labelName.text = GameTool.GetStringByLanguage(this.mData.name);
		this.labelPrice.text = this.mData.amount;
		this.labelOut.text = string.Format("+{0}", this.mData.diamond);
		this.labelOutExtra.text = string.Format("+{0}", this.mData.gift);
        // With a gift, the two labels are placed side by side and centred on zero. For example,
        // widths 60 and 40 give a total of 100, so labelOut sits at -50 and labelOutExtra at 10.
        if (this.mData.gift > 0)
        {
            this.labelOutExtra.gameObject.SetActive(true);
            int width = labelOut.width + labelOutExtra.width;
            labelOut.transform.localPosition = new Vector3(-width / 2f, 0, 0);
            labelOutExtra.transform.localPosition = new Vector3(-width / 2f + labelOut.width, 0, 0);
        }
        else
        {
            this.labelOutExtra.gameObject.SetActive(false);
            labelOut.transform.localPosition = new Vector3(-labelOut.width / 2f, 0, 0);
        }
		
        InstanceMng.instance.resLoader.GetUITex(this.mData.icon, delegate(string path, object obj, object param) {
            Texture tex = obj as Texture;
            if (tex != null)
            {
                if (this.texCommon != null)
                {
                    this.texCommon.mainTexture = tex;
                }
            }
        });
		
		UpdateDouble();
	}
	
	public void UpdateDouble()
	{
		// The double marker shows only while this charge id is not in the charged set, which
		// requires mData to be set.
		this.objDouble.SetActive(InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeData.chargedSet.Contains(this.mData.id) == false);
	}
	
	public void OnClickBuy()
	{
		this.mPopupRecharge.BuyItem(this);
	}
}
