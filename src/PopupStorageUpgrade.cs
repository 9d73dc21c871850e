/*
 * Storage upgrade popup. On enable it loads the storage chosen by uiInfo.storageType, lists its
 * required props with owned-versus-needed counts and icons, and shows the diamond cost. Upgrading
 * asks the player to confirm the diamond spend when there is a cost, and sends players who are
 * short of diamonds to recharge. The server result either closes the popup with a sound or, on a
 * diamond shortfall, opens recharge. The store button opens the store tab that matches the storage
 * type.
 */
using System;
using UnityEngine;

public class PopupStorageUpgrade : PanelLogic
{
	/// <summary>
	/// Hides this panel and the storage-full panel together.
	/// </summary>
	public void OnClickBack()
	{
		UIUtility.HidePanelAdditive(UIState.STORAGE_UPGRADE);
		UIUtility.HidePanelAdditive(UIState.STORAGE_FULL);
	}
	
	public void OnClickUpgradeStorage()
	{
		// A cost of zero or less sends the upgrade at once, with no confirmation.
		if (this.mStorage.requiredDiamond > 0)
		{
			User user = InstanceMng.instance.GetLogicModule<IUser>().user;
			// The local balance check only chooses between the confirmation and the recharge
			// screen; OnUpgradeStorage still handles NOT_ENOUGH_DIAMOND from the server.
			if (user.diamondValue >= this.mStorage.requiredDiamond)
			{
				// The cost fills the first format slot of the message, and the upgrade is sent
				// only from the confirm callback.
				PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40005), this.mStorage.requiredDiamond), delegate(object obj)
				{
					InstanceMng.instance.GetLogicModule<IStorage>().Upgrade(mStorage.type, new LogicCallback(this.OnUpgradeStorage));
				});
			}
			else
			{
				this.OnClickBack();
				PopupMng.Show(UIState.RECHARGE);
			}
		}
		else
		{
			InstanceMng.instance.GetLogicModule<IStorage>().Upgrade(this.mStorage.type, new LogicCallback(this.OnUpgradeStorage));
		}
	}

    protected void OnUpgradeStorage(int statusCode)
    {
        // Any other status code does nothing here and leaves the popup open.
        switch (statusCode)
        {
        	case 0:
                SoundMng.Play("audio/sound/animal_growup");
                OnClickBack();
        		break;

            //DIAMOND_INSUFFICIENT
            case StatusCode.NOT_ENOUGH_DIAMOND:
                OnClickBack();
                PopupMng.Show(UIState.RECHARGE); 
                break;
        }
    }
	
	public void OnClickStore()
	{
		this.OnClickBack();
		// Type 0 selects the animal tab and type 1 the prop tab; any other type keeps the previous
		// selection.
		if (this.mStorage.type == 0)
		{
			InstanceMng.instance.uiInfo.selectStoreType = StoreType.ST_ANIMAL;
		}
		else if (this.mStorage.type == 1)
		{
			InstanceMng.instance.uiInfo.selectStoreType = StoreType.ST_PROP;
		}
		InstanceMng.instance.uiMng.SetState(UIState.STORE);
	}

	public Transform tfBtnUpgrade;
	public UILabel[] labelProps;
	public UITexture[] texProps;
	public UILabel labelDiamond;
	
	public UILabel labelDesc;
	public UILabel labelBtn;
	public UILabel labelTitle;
	public UILabel labelFull;
	public UILabel labelStore;
	private Storage mStorage;

	private void Awake()
	{
		// labelDesc, labelTitle, labelFull and labelStore are filled only when they are assigned,
		// while labelBtn is set without a check.
		if (labelDesc != null)
		{
			labelDesc.text = InstanceMng.instance.GetDesc(12001);
		}
		labelBtn.text = InstanceMng.instance.GetDesc(12002);
		if (labelTitle != null)
		{
			labelTitle.text = InstanceMng.instance.GetDesc(12003);
		}
		if (labelFull != null)
		{
			labelFull.text = InstanceMng.instance.GetDesc(12004);
		}
		if (labelStore != null)
		{
			labelStore.text = InstanceMng.instance.GetDesc(12005);
		}
	}
	
	private void OnEnable()
	{
		mStorage = InstanceMng.instance.GetLogicModule<IStorage>().GetStorage(InstanceMng.instance.uiInfo.storageType);
		// Label slots beyond the number of required props are hidden, and required props beyond
		// the number of slots are not shown.
		for (int i=0; i<labelProps.Length; ++i)
		{
			UILabel label = labelProps[i];
			if (i < this.mStorage.requiredProps.Count)
			{
				label.gameObject.SetActive(true);
				PropHolder propHolder = this.mStorage.requiredProps[i];
				UserProp userProp = InstanceMng.instance.GetLogicModule<IProp>().GetProp(propHolder.prop.id, Prop.TYPE_ALL);
				// A prop the user has no record of counts as zero. For example, needing 5 with
				// none owned formats 0 and 5 using the string RatioString returns for false.
				int finalCount = (userProp == null) ? 0 : userProp.count;
				label.text = string.Format(GameTool.RatioString(finalCount >= propHolder.count, true), finalCount, propHolder.count);
				// The loop index is copied so the asynchronous texture callback writes to the slot
				// that requested it.
				int index = i;
                InstanceMng.instance.resLoader.GetUITex(propHolder.prop.icon, delegate(string a, object obj, object b) {
                    Texture tex = obj as Texture;
                    if (tex != null)
                    {
                        // The texture can arrive after a delay, so the callback checks the array
                        // before assigning.
                        if (this.texProps != null)
                        {
                            this.texProps[index].mainTexture = tex;
                        }
                    }
                });
			}
			else
			{
				label.gameObject.SetActive(false);
			}
		}
		labelDiamond.text = mStorage.requiredDiamond.ToString();
	}
	
	private void OnDisable()
	{
		// Removes the icon textures so that a later open does not show old icons while the new
		// ones load.
		for (int i=0; i<texProps.Length; ++i)
		{
			texProps[i].mainTexture = null;
		}
	}
}
