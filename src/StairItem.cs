/*
 * Shows one stair entry: the reward prop icon with its target count and the current user's
 * portrait. SetData fills the widgets from an ActivityItem. SelectItem and Pass then toggle which
 * widgets are visible, and stairData returns the item that was last set.
 */
using UnityEngine;

public class StairItem : MonoBehaviour
{
	public GameObject objIcon;		//选中的item背景
	public UITexture texUser;			//玩家头像
	public UISprite spriteGift;		//礼物背景
	public UISprite spriteDefault;		//默认头像
	public UILabel labelCount;		//数量
	public UIPropIcon texProp;		//道具图片

	private User user; //玩家

    /// <summary>
    /// Starts as an empty item, so stairData is non-null until SetData is passed null.
    /// </summary>
    private ActivityItem mData = new ActivityItem();//阶梯数据
    public ActivityItem stairData
    {
        get
        {
            return mData;
        }
    }

    //设置数据
    public void SetData(ActivityItem data)
    {
        // The data is stored before the null check, so after SetData(null) stairData returns null
        // while the widgets keep their old content.
        mData = data;
        user = InstanceMng.instance.GetLogicModule<IUser>().user;

        if (mData == null)
        {
            return;
        }
        
        texProp.SetIcon(mData.prop.icon, mData.prop.type);
        labelCount.text = string.Format("x{0}", mData.target.ToString());
        labelCount.gameObject.SetActive(true);

		// An empty portrait shows the default sprite. Otherwise the head image loads
		// asynchronously, and the texUser check skips the assignment if the widget is already
		// gone.
		if(string.IsNullOrEmpty(user.portrait)){
			spriteDefault.gameObject.SetActive(true);
			texUser.gameObject.SetActive(false);
		}else{
			spriteDefault.gameObject.SetActive(false);
			texUser.gameObject.SetActive(true);
			InstanceMng.instance.resLoader.LoadHeadImage(user.id, user.portrait, (bool suc, Texture tex, object param) =>
			{
				if (suc && texUser!=null)
				{
					texUser.mainTexture = tex;
				}
			}, null);
		}
    }

	//选中该条数据
	//val 是否选中
    public void SelectItem(bool val)
    {
        objIcon.SetActive(val);

        spriteGift.gameObject.SetActive(!val);
        labelCount.gameObject.SetActive(!val);
        texProp.gameObject.SetActive(!val);

    }


	//该分值已经通过
    public void Pass() {
		spriteGift.gameObject.SetActive(false);
		objIcon.SetActive(false);
		labelCount.gameObject.SetActive(false);
		texProp.gameObject.SetActive(false);
	}
}
