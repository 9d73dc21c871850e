using UnityEngine;

public class StealItem : MonoBehaviour {

    /// <summary>
    /// 描述文本
    /// </summary>
    public UILabel labelContent;

    /// <summary>
    /// 跳转文本
    /// </summary>
    public UILabel labelGoTo;

    /// <summary>
    /// 面板对象
    /// </summary>
    private PanelSteal mPanelSteal;

    /// <summary>
    /// 偷取记录数据
    /// </summary>
    private Stealer mData;

    /// <summary>
    /// 外部用的只读接口
    /// </summary>
    public Stealer data { get { return mData; } }

    /// <summary>
    /// 跳转按钮点击效果  前往其所在好友大厅
    /// </summary>
    public void OnClickGoTo()
    {
        mPanelSteal.JumpFriend(mData);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="panel"></param>
    public void Init(PanelSteal panel)
    {
        mPanelSteal = panel;
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Stealer data)
    {
        // A null record returns before the labels are touched, so a pooled row keeps its old text
        // until data is set again.
        mData = data;
        if (mData == null)
        {
            return;
        }
        labelGoTo.text = InstanceMng.instance.GetDesc(180006);
        // The format receives the stealer's name as {0} and id as {1}.
        labelContent.text = string.Format(InstanceMng.instance.GetDesc(180001), mData.name, mData.stealerId);
    }
}
