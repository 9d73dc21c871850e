/*
 * Shows the advert list four entries at a time, each AdvertItem drawing one Advert with its owner,
 * portrait, privilege level, item, price and a sell or buy style. PanelAdvert builds the four
 * items once in Awake, reads the advert count on open, and refills the items through UpdateList
 * whenever the page changes. The page survives closing: OnClose stores it in uiInfo, and OnOpen
 * restores it unless the advert module reports new data, in which case it starts at page 0.
 * Tapping an entry switches to that user's booth and marks the advert as entered, which grays it
 * on its next SetData.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvertItem : MonoBehaviour
{
    public UISprite spriteBg;
    public GameObject objDefault;
    public UITexture texUser;
    public UILabel labelName;
    public UILabel labelPropName;
    public UILabel labelNum;
    public UIPropIcon texProp;
    public UILabel labelPrice;
    public UISprite spriteMoney;
    public UISprite spriteBorder;
    public UISprite spriteHeadBg;

    //sell or buy
    public GameObject objHelp;
    //sell
    public GameObject objSell;
    public GameObject objDiscount;
    public UILabel labelDiscount;
    //buy
    public GameObject objBuy;
    public GameObject objHurry;

    public UILabel labelSell;

    public UILabel labelBuy;
    public UILabel labelHurry;

    public UISprite spritePSign;
    public UILabel labelPLevel;

    private Advert mData;

    public void SetData(Advert data)
    {
        mData = data;
        // Passing null, as OnClose does, clears the portrait and prop icon so the pooled item
        // holds no textures; the labels keep their old text.
        if (mData == null)
        {
            texUser.mainTexture = null;
            texProp.SetIcon(null, -1);
            return;
        }

        objHelp.SetActive(mData.haveShippingHelp);

        labelSell.text = InstanceMng.instance.GetDesc(100022);
        labelBuy.text = InstanceMng.instance.GetDesc(100021);

        labelName.text = string.IsNullOrEmpty(mData.userBaseInfo.name) ? mData.userId.ToString() : mData.userBaseInfo.name;
        labelPropName.text = GameTool.GetStringByLanguage(mData.boothItem.prop.name);
        labelNum.text = string.Format("X{0}", mData.boothItem.count);
        labelPrice.text = mData.boothItem.price.ToString();
        // Discount is the unit price against the prop's base price in tenths, truncated by the
        // cast: price 80 for count 2 at base 50 gives 40 * 10 / 50 = 8. Hurry is the whole
        // multiple of the base value: price 300 for count 2 at base 50 gives 300 / 100 = 3.
        int discount = (int)((mData.boothItem.price / mData.boothItem.count) * 10 / mData.boothItem.prop.price);
        int hurry = (int)(mData.boothItem.price / (mData.boothItem.count * mData.boothItem.prop.price));
        texProp.SetIcon(mData.boothItem.prop.icon, mData.boothItem.prop.type);
        if (string.IsNullOrEmpty(mData.userBaseInfo.portrait))
        {
            objDefault.SetActive(true);
            texUser.gameObject.SetActive(false);
        }
        else
        {
            objDefault.SetActive(false);
            texUser.gameObject.SetActive(true);

            // The head image arrives through a callback, so the texture is only assigned if the
            // load succeeded and the widget still exists at that point.
            InstanceMng.instance.resLoader.LoadHeadImage(mData.userId, mData.userBaseInfo.portrait, (bool suc,
                Texture tex, object param) =>
            {
                if (suc && null != texUser)
                {
                    texUser.mainTexture = tex;
                }
            });
        }

        if (mData.userBaseInfo.privilegeLevel != 0)
        {
            labelPLevel.text = mData.userBaseInfo.privilegeLevel.ToString();
            labelPLevel.gameObject.SetActive(true);
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }

        spritePSign.spriteName = GameTool.PrivilegeSign(mData.userBaseInfo.privilegeLevel);

        if (mData.boothItem.type == BoothItem.TYPE_SELL)
        {
            objSell.SetActive(true);
            objBuy.SetActive(false);
            spriteBg.color = new Color(254.0f / 255.0f, 238.0f / 255.0f, 204.0f / 255.0f);
            // Sell adverts below the base price show a discount badge; a truncated discount of 0
            // is shown as 1.
            objDiscount.SetActive(discount < 10);
            if (discount < 10)
            {
                labelDiscount.text = string.Format(InstanceMng.instance.GetDesc(100003), discount > 0 ? discount : 1);
            }
        }
        else
        {
            objSell.SetActive(false);
            objBuy.SetActive(true);
            spriteBg.color = new Color(208.0f / 255.0f, 246.0f / 255.0f, 183.0f / 255.0f);
            // Buy adverts offering more than one times the base value show a hurry badge with that
            // multiple.
            objHurry.SetActive(hurry > 1);
            if (hurry > 1)
            {
                labelHurry.text = string.Format(InstanceMng.instance.GetDesc(100019), hurry > 0 ? hurry : 10);
            }
        }

        // Runs after the background colour is chosen above, so the gray tint of an entered advert
        // overrides the sell or buy colour.
        SetEntered(mData.entered);
    }

    private void SetEntered(bool val)
    {
        if (val)
        {
            spriteBg.color = new Color(0.8f, 0.8f, 0.8f);
            texUser.color = new Color(0.8f, 0.8f, 0.8f);
            spriteMoney.color = new Color(0.8f, 0.8f, 0.8f);
            texProp.color = new Color(0.8f, 0.8f, 0.8f);
            spriteBorder.color = new Color(0.8f, 0.8f, 0.8f);
            spriteHeadBg.color = new Color(0.8f, 0.8f, 0.8f);
        }
        else
        {
            spriteMoney.color = Color.white;
            texUser.color = Color.white;
            spriteMoney.color = Color.white;
            texProp.color = Color.white;
            spriteBorder.color = Color.white;
            spriteHeadBg.color = Color.white;
        }
    }

    public void OnClickAdvert()
    {
        User user = InstanceMng.instance.GetLogicModule<IUser>().user;
        UIInfo uiInfo = InstanceMng.instance.uiInfo;
        // Own adverts and adverts of the user already being visited do nothing; otherwise the
        // target user is stored in uiInfo before the state change so the friend booth can read it.
        if (mData.userId != user.id && mData.userId != uiInfo.targetUserId)
        {
            uiInfo.targetUserId = mData.userId;
            uiInfo.targetUserName = mData.userBaseInfo.name;
            InstanceMng.instance.uiMng.SetState(UIState.FRIEND_BOOTH);
            mData.entered = true;
        }
    }
}

public class PanelAdvert : PanelLogic
{
    public GameObject pfAdvertItem;
    public Transform tfListGroup;
    public UILabel labelPageLeft;
    public UILabel labelPageRight;

    private int mPage;
    private int mAdvertCount;

    private List<AdvertItem> mItems = new List<AdvertItem>();
	
    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

    public void OnClickNext()
    {
        // Advances only if the next page would hold at least one advert: with 9 adverts, page 1
        // can go to page 2 (8 < 9) but page 2 cannot go further (12 < 9 fails).
        if ((mPage + 1) * 4 < mAdvertCount)
        {
            SoundMng.Play("audio/sound/advert_page");
            mPage++;
            UpdateList();
        }
    }

    public void OnClickLast()
    {
        if (mPage > 0)
        {
            SoundMng.Play("audio/sound/advert_page");
            mPage--;
            UpdateList();
        }
    }

    public AdvertItem firstItem
    {
        get
        {
            return mItems.Count == 0 ? null : mItems[0];
        }
    }
    
    /// <summary>
    /// Creates the four reusable items inactive in a two-column grid: i / 2 picks the column, 500
    /// apart, and i % 2 the row, 284 lower, so items 0 and 1 form the left column and 2 and 3 the
    /// right.
    /// </summary>
    void Awake()
    {
        GameObject obj = null;
        for (int i = 0; i < 4; i++)
        {
            obj = GameTool.Inst(pfAdvertItem, tfListGroup);
            obj.transform.localPosition = new Vector3((i / 2) * 500.0f, (i % 2) * -284.0f, 0.0f);
            obj.name = string.Format("AdvertItem{0}", i);
            obj.SetActive(false);

            AdvertItem item = obj.GetComponent<AdvertItem>();
            mItems.Add(item);
        }
    }

    public void SelectFirstAdvert()
    {
        AdvertItem item = mItems[0];
        item.OnClickAdvert();
    }

    protected override void OnOpen()
    {
        IAdvert logicModule = InstanceMng.instance.GetLogicModule<IAdvert>();
        if (logicModule.newData)
        {
            mPage = 0;
            logicModule.newData = false;
        }
        else
        {
            mPage = InstanceMng.instance.uiInfo.advertPageNum;
        }
        // The count is taken once here; OnClickNext and UpdateList rely on it until the panel
        // reopens.
        mAdvertCount = logicModule.adverts.Count;
        this.UpdateList();
    }

    protected override void OnClose()
    {
        for (int i = 0; i < mItems.Count; i++)
        {
            AdvertItem item = mItems[i];
            item.SetData(null);
            item.gameObject.SetActive(false);
        }

        InstanceMng.instance.uiInfo.advertPageNum = mPage;
    }

    void UpdateList()
    {
        // Each screen shows two page numbers, 2 * page + 1 and 2 * page + 2, so page 3 shows 7 and
        // 8; up to page number 20 they use description 110001, after that 110002.
        if (mPage * 2 + 2 <= 20)
        {
            labelPageLeft.text = string.Format(InstanceMng.instance.GetDesc(110001), mPage * 2 + 1);
            labelPageRight.text = string.Format(InstanceMng.instance.GetDesc(110001), mPage * 2 + 2);
        }
        else
        {
            labelPageLeft.text = string.Format(InstanceMng.instance.GetDesc(110002), mPage * 2 + 1);
            labelPageRight.text = string.Format(InstanceMng.instance.GetDesc(110002), mPage * 2 + 2);
        }
        List<Advert> adverts = InstanceMng.instance.GetLogicModule<IAdvert>().adverts;
        for (int i = 0; i < mItems.Count; i++)
        {
            AdvertItem item = mItems[i];
            // Slot i shows advert 4 * page + i, and slots past the end of the list are hidden.
            int index = 4 * mPage + i;
            if (index < mAdvertCount)
            {
                item.gameObject.SetActive(true);
                item.SetData(adverts[index]);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        // Releases assets no longer referenced, such as head images replaced by the new page.
        Resources.UnloadUnusedAssets();
    }
}
