/*
 * Shows one prop the player can pick in the buyer panel: SetData stores the prop, fills in how
 * many the player holds and loads its icon, and a click passes this item to PanelBuyer.SelectProp.
 * Init must run before any click.
 */
using UnityEngine;

public class BuyPropItem : MonoBehaviour
{
	private UserProp mPropData;

	private Prop mData;

	public UILabel labelNum;

	public UITexture TexIcon;

	private PanelBuyer mPanelBuyer;

	public GameObject objSelected;

	public Prop data
	{
		get
		{
			return this.mData;
		}
	}

	public void Init(PanelBuyer panel)
	{
		this.mPanelBuyer = panel;
	}

	public void SetData(Prop data)
	{
		this.mData = data;
		if (this.mData == null)
		{
			this.TexIcon.mainTexture = null;
			return;
		}
		this.PropCount();
		InstanceMng.instance.resLoader.GetUITex(this.mData.icon, delegate(string path, object obj, object param)
		{
			Texture texture = obj as Texture;
			if (texture != null)
			{
				this.TexIcon.mainTexture = texture;
			}
		}, null, string.Empty);
	}

	public void PropCount()
	{
		this.mPropData = InstanceMng.instance.GetLogicModule<IProp>().GetProp(this.mData.id, Prop.TYPE_ALL);
		// Counts above 999 show as "999+", so 1200 reads "999+". No held entry shows 0, and an
		// entry whose prop id differs leaves the label unchanged.
		if (this.mPropData != null)
		{
			if (this.mData.id == this.mPropData.prop.id)
			{
				this.labelNum.text = ((this.mPropData.count <= 999) ? this.mPropData.count.ToString() : "999+");
			}
		}
		else
		{
			this.labelNum.text = "0";
		}
	}

	public void SetSelected(bool val)
	{
		this.objSelected.SetActive(val);
	}

	public void OnClickSelect()
	{
		this.mPanelBuyer.SelectProp(this);
	}
}
