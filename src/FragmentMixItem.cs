/*
 * Shows one mix rule as a list entry for its fragment input: the fragment's icon, how many the
 * player holds against how many are needed, and "new" or "limited" badges. SetData fills the entry
 * and calls UpdateAble, which can be called again on its own once a rule is set, to refresh the
 * count and the enabled state. Init must supply the owning panel before OnClickMix is used.
 */
using UnityEngine;

// 碎片合成项
public class FragmentMixItem : MonoBehaviour 
{
	public UISprite 		spriteBg;		// 精灵
	public UISlider			sliderNum;		// 拥有数量
	public UILabel			labelNum;		// 拥有数量
	public GameObject		objNew;			// 新
	public GameObject		objLimit;		// 限时
	public UIPropIcon		texCommon;		// 普通
	public UIButton			btnMix;			// 合成
	public UILabel			labelNew;		// 新

	private PropMixRule		mData;			// 数据
	private PanelMix		mPanelMix;		// 合成面板

	public PropMixRule data { get { return mData; } }

	public void Init(PanelMix panel)
	{
		mPanelMix = panel;
	}

	public void SetData(PropMixRule data)
	{
		mData = data;

		if (mData == null)
		{
            texCommon.SetIcon(null);
		}
		else
		{
			// The limit badge shows when endTime is non-zero, and the new badge only when the rule
			// is not old and has no end time, so the two never show together.
			objLimit.SetActive(mData.endTime != 0L);
			objNew.SetActive(!mData.old && mData.endTime == 0L);

			// Only the input at FRAGMENT_INDEX is shown here; any other inputs of the rule are
			// ignored.
			PropHolder ph = mData.inputs[(int)PropMix.FRAGMENT_INDEX];
            texCommon.SetIcon(ph.prop.icon, ph.prop.type);
			labelNew.text = InstanceMng.instance.GetDesc((int)Desc.Mix.XIN);

			UpdateAble();
		}
	}

	public void UpdateAble()
	{
        bool able = true;

        PropHolder ph = mData.inputs[(int)PropMix.FRAGMENT_INDEX];
        UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(ph.prop.id);
		// A prop the player does not own counts as zero held.
		int num = prop == null ? 0 : prop.count;
        labelNum.text = string.Format("{0}/{1}", num, ph.count);
        // Example: 3 held of 10 needed gives the label "3/10" and a slider value of 0.3.
        sliderNum.value = (float)num / (float)ph.count;
		if (num < ph.count) { able = false; }
		
        btnMix.isEnabled = able;

        // The mix button is disabled and the background and icon are tinted gray whenever fewer
        // are held than needed.
        if (able)
        {
            spriteBg.color = Color.white;
            texCommon.color = Color.white;
        }
        else
        {
            spriteBg.color = Color.gray;
            texCommon.color = Color.gray;
        }
    }

    public void OnClickMix()
    {
        mPanelMix.SendFragmentMix(this);
    }
}
