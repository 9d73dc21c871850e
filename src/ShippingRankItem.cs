/*
 * Draws one cargo box in the shipping rank list. SetData, ViewHeadImage, CheckState and
 * UpdateState work as on the dock box: flags map to a ShippingState, and the change-only setter
 * refreshes the cap, icon, tint and helper widgets. This class takes no parent panel and has no
 * click handling. Its crown shows the privilege level read from the IPrivilege module, not a level
 * stored on the box. PlayFinished and PlayHelp recompute the state and replay their tweens from
 * the start.
 */
using UnityEngine;

// 远航码头排行榜的货箱
public class ShippingRankItem : MonoBehaviour
{
    /// <summary>
    /// Green tint for helped boxes. Each channel byte is divided by 255.0f into Unity's 0–1 Color
    /// range.
    /// </summary>
    private static Color sGreen = new Color(0x97 / 255.0f, 0xFF / 255.0f, 0x8B / 255.0f);

    // 瓶身
    public UIWidget spriteBottle;

    // 瓶盖
    public UIWidget spriteCap;

    // 可以求助
    public GameObject objHelp;

    // 货箱图片
    public UITexture texProp;

    // 数量文本框
    public UILabel labelCount;

    // 求助玩家信息
    public GameObject objUser;

    // 玩家头像
    public UITexture texUser;

    // 王座图标
    public UISprite spritePCrown;

    // 王座等级
    public UILabel labelPLevel;

    // 默认头像
    public GameObject objDefault;

    // 瓶盖用于缩放表演
    public TweenScale twDrop;

    // 缩放
    public TweenScale twClickScale;

    // 位置抖动
    public TweenPosition twClickPosition;

    // 瓶盖掉落表演
    public TweenPosition twCapDrop;

    public TweenScale twHelpScale;
    public TweenAlpha twHelpAlpha;

    private ShippingBox mData;
    private ShippingState mState;

    public ShippingBox data { get { return mData; } }

    /// <summary>
    /// mState starts at SS_NULL, which CheckState never yields, so the first data set always
    /// triggers UpdateState. Repeating the same state skips it.
    /// </summary>
    private ShippingState state { set { if (mState != value) { mState = value; UpdateState(); } } }

    public bool isSelf { get; private set; }        // 是自己的道具

    public void SetData(ShippingBox data, bool self)
    {
        mData = data;

        // Null data leaves every widget and isSelf as they were.
        if (mData == null)
        {
            return;
        }

        isSelf = self;
        labelCount.text = mData.count.ToString();
        InstanceMng.instance.resLoader.GetUITex(mData.prop.icon, (resPath, obj, param) =>
        {
            Texture tex = obj as Texture;
            if (tex != null && texProp != null)
            {
                texProp.mainTexture = tex;
            }
        });

        ViewHeadImage();

        CheckState();
    }

    private void ViewHeadImage()
    {
        // Boxes without helping skip the portrait, and the crown is not updated either.
        if (!mData.helping)
        {
            return;
        }

        if (string.IsNullOrEmpty(mData.portrait))
        {
            objDefault.SetActive(true);
            texUser.gameObject.SetActive(false);
        }
        else
        {
            objDefault.SetActive(false);
            texUser.gameObject.SetActive(true);
            // The head image loads asynchronously and is applied only on success while texUser
            // still exists.
            InstanceMng.instance.resLoader.LoadHeadImage(0, mData.portrait, (suc, tex, param) =>
            {
                if (suc && texUser != null) { texUser.mainTexture = tex; }
            });
        }

        ShowCrown();
    }

    /// <summary>
    /// This is private here, so only SetData, PlayFinished and PlayHelp recompute the state.
    /// </summary>
    private void CheckState()
    {
        if (mData.completed)
        {
            state = mData.helping ? ShippingState.SS_FINISHED_HELP : ShippingState.SS_FINISHED;
        }
        else
        {
            state = mData.helping ? ShippingState.SS_EMPTY_HELP : ShippingState.SS_EMPTY;
        }
    }

    // 瓶盖掉落表演
    public void PlayFinished()
    {
        ViewHeadImage();

        CheckState();
        // Resetting before PlayForward lets the cap-drop animation replay from its start on every
        // call.
        twCapDrop.ResetToBeginning();
        twCapDrop.PlayForward();
    }

    // 求助表演
    public void PlayHelp()
    {
        CheckState();
        twDrop.ResetToBeginning();
        twDrop.PlayForward();

        twHelpAlpha.ResetToBeginning();
        twHelpAlpha.PlayForward();

        twHelpScale.ResetToBeginning();
        twHelpScale.PlayForward();
    }

    private void UpdateState()
    {
        // 修改瓶盖
        spriteCap.gameObject.SetActive(mData.completed);

        // 修改道具/求助信息
        texProp.gameObject.SetActive(!mData.completed);

        // SS_NULL is not handled; CheckState never assigns it.
        switch (mState)
        {
            case ShippingState.SS_EMPTY:
            case ShippingState.SS_FINISHED:
                {
                    // 普通颜色
                    spriteBottle.color = Color.white;
                    spriteCap.color = Color.white;

                    // 隐藏求助图片
                    objHelp.SetActive(false);

                    // 隐藏求助玩家信息
                    objUser.SetActive(false);
                }
                break;
            case ShippingState.SS_EMPTY_HELP:
            case ShippingState.SS_FINISHED_HELP:
                {
                    // 修改颜色
                    spriteBottle.color = sGreen;
                    spriteCap.color = sGreen;

                    // 显示是否可以求助的黄色对勾
                    objHelp.SetActive(!mData.completed);

                    // 显示求助玩家信息
                    objUser.SetActive(mData.completed);
                }
                break;
        }
    }

    /// <summary>
    /// 显示玩家特权等级
    /// </summary>
    private void ShowCrown()
    {
        // The level comes from the IPrivilege logic module, not from the box data.
        int level = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        // A non-zero level writes its number into the label, while level 0 hides the label.
        // PrivilegeSign(level) sets the crown sprite in both cases.
        if (level != 0)
        {
            labelPLevel.text = level.ToString();
        }
        else
        {
            labelPLevel.gameObject.SetActive(false);
        }
        spritePCrown.spriteName = GameTool.PrivilegeSign(level);
    }

    public enum ShippingState
    {
        SS_NULL = 0,

        SS_EMPTY,           // 空的，自己的信息
        SS_FINISHED,        // 空满的，自己的信息
        SS_EMPTY_HELP,      // 空的，求助玩家信息
        SS_FINISHED_HELP,   // 空满的，求助玩家信息
    }
}
