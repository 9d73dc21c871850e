/*
 * Shows one food item in the lobby as a clickable slot, with its remaining count and loaded icon,
 * or as a buy prompt instead. A click either opens the food market or passes the food to the lobby
 * panel, so Init must run before a selecting click.
 */
using UnityEngine;

public class FeedItem : MonoBehaviourClicker
{
    public GameObject objProp;
    public GameObject objBuy;
    public UITexture texProp;
    public UISprite spriteNum;
    public UILabel labelNum;

    private FoodInfo mData;
    private PanelLobby mPanelLobby;

    /// <summary>
    /// When true, clicks open the market instead of selecting the food; only SetBuyState sets it.
    /// </summary>
    private bool mBuyState;

    public FoodInfo data
    {
        get { return mData; }
    }

    public void Init(PanelLobby panel)
    {
        mPanelLobby = panel;
    }

    public void SetBuyState(bool val)
    {
        mBuyState = val;
        objBuy.SetActive(val);
        objProp.SetActive(!val);
    }

    public void SetData(FoodInfo data)
    {
        mData = data;
        if (mData == null)
        {
            texProp.mainTexture = null;
            return;
        }

        // The shown count is the owned count minus dropCount, e.g. 12 owned with 2 dropped shows
        // 10.
        UpdateFeedNum(data.userProp.count - data.dropCount, labelNum, spriteNum);

        // The icon arrives through a callback, and it is assigned only if it is a Texture and the
        // widget still exists.
        InstanceMng.instance.resLoader.GetUITex(mData.userProp.prop.icon,
    delegate(string path, object obj, object param)
    {
        Texture tex = obj as Texture;
        if (tex != null && texProp != null)
        {
            texProp.mainTexture = tex;
        }
    }, null, string.Empty);
    }

    protected override void OnClick_Lock()
    {
        if (mBuyState)
        {
            InstanceMng.instance.uiInfo.selectMarketType = MarketType.MT_FOOD;
            InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.MARKET);
        }
        else
        {
            mPanelLobby.SelectFood(mData);
        }
    }


    public static void UpdateFeedNum(int num, UILabel label, UISprite sprite)
    {
        // The badge widens with digit count: 59 for "999+", 47 for three digits, otherwise 35.
        if (num > 999)
        {
            sprite.width = 59;
            label.text = "999+";
        }
        else
        {
            if (num > 99)
            {
                sprite.width = 47;
            }
            else
            {
                sprite.width = 35;
            }

            // Single digits get a trailing space, so 7 shows as "7 ".
            label.text = num > 9 ? num.ToString() : string.Format("{0} ", num);
        }
    }


}
