/*
 * Draws one cargo box on the shipping dock as a bottle with a cap. SetData fills the count and
 * prop icon, shows helper info through ViewHeadImage, then CheckState maps the box's completed and
 * helping flags onto a ShippingState. The private state setter runs UpdateState only when the
 * value changes; UpdateState toggles the cap, the icon, the green tint and the helper widgets.
 * PlayFinished and PlayHelp recompute the state and restart their tweens. A click plays feedback
 * tweens and hands this item or null to PanelShipping.SelectItem depending on the state, so Init
 * must run before any click.
 */
using UnityEngine;

// 远航码头的货箱
public class ShippingItem : MonoBehaviourClicker
{
    /// <summary>
    /// Green tint for boxes involved in help. Each 0–255 channel byte is divided by 255.0f to fit
    /// Unity's 0–1 Color range.
    /// </summary>
    private static Color sGreen = new Color(0x97/ 255.0f, 0xFF / 255.0f, 0x8B/ 255.0f);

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

    // 特权标志
    public UISprite spritePSign;

    // 特权等级
    public UILabel labelPLevel;

    // 玩家名字
    public UILabel labelName;

    private ShippingBox mData;
    private ShippingState mState;

    // 引用的父面板
    private PanelShipping mPanelShipping;

    public ShippingBox data { get { return mData; } }

    /// <summary>
    /// mState starts at its default SS_NULL, which CheckState never produces, so the first
    /// CheckState always runs UpdateState. After that, an unchanged state skips the visual update.
    /// </summary>
    private ShippingState state { set { if (mState != value) { mState = value; UpdateState(); } } }

    public bool isSelf { get; private set; }        // 是自己的道具

    public void Init(PanelShipping panel)
    {
        mPanelShipping = panel;
    }

    public void SetData(ShippingBox data, bool self)
    {
        mData = data;

        // Null data returns without touching any widget, and isSelf keeps its earlier value.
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
        // Only boxes with helping set show helper info. Others return before the portrait,
        // privilege sign and name are touched.
        if (!mData.helping)
        {
            return;
        }

        // An empty portrait string shows the default avatar object instead of loading a texture.
        if (string.IsNullOrEmpty(mData.portrait))
        {
            objDefault.SetActive(true);
            texUser.gameObject.SetActive(false);
        }
        else
        {
            objDefault.SetActive(false);
            texUser.gameObject.SetActive(true);
            // The head image loads asynchronously. On failure, or if texUser is destroyed by then,
            // the texture is left as it was.
            InstanceMng.instance.resLoader.LoadHeadImage(0, mData.portrait, (suc, tex, param) =>
            {
                if (suc && texUser != null) { texUser.mainTexture = tex; }
            });
        }

        // Level 0 clears the sign and hides the level label; a later non-zero level sets the text
        // and shows that label again.
        if (mData.privilegeLevel != 0)
        {
            labelPLevel.gameObject.SetActive(true);
            labelPLevel.text = mData.privilegeLevel.ToString();
            spritePSign.spriteName = GameTool.PrivilegeSign(mData.privilegeLevel);
        }
        else
        {
            spritePSign.spriteName = string.Empty;
            labelPLevel.gameObject.SetActive(false);
        }
        // The helper's name is shortened through GameTool.GetCutString with a limit of 8.
        labelName.text = GameTool.GetCutString(mData.name, 8);
    }

    public void CheckState()
    {
        // Completion picks the FINISHED pair and helping picks the _HELP variant. For example,
        // completed with helping gives SS_FINISHED_HELP.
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
        // Each tween is reset before PlayForward so that a replay starts from its first frame.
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

        // SS_NULL has no case here; CheckState only produces the four other values.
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

    protected override void OnClick_Lock()
    {
        // 播放缩放效果
        twClickScale.ResetToBeginning();
        twClickScale.PlayForward();

        // 播放位置抖动
        twClickPosition.ResetToBeginning();
        twClickPosition.PlayForward();

        // 选中
        switch (mState)
        {
            case ShippingState.SS_EMPTY:
                {
                    mPanelShipping.SelectItem(isSelf ? this : null);
                }
                break;
            case ShippingState.SS_EMPTY_HELP:
                {
                    mPanelShipping.SelectItem(this);
                }
                break;
            case ShippingState.SS_FINISHED:
            case ShippingState.SS_FINISHED_HELP:
                {
                    mPanelShipping.SelectItem(null);
                }
                break;
        }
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
