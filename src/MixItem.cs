/*
 * Shows one mix rule as a list entry: its output image, the icon and held/needed count of each
 * input, "new" and "limited" badges, and whether the mix is possible. When a rule has several
 * outputs, the preview texture steps through them. OnChangeOut moves to the next output and
 * restarts the alpha tween. Init must give the owning panel before clicks, and SetData must be
 * given a rule before UpdateAble, OnClickProp or OnClickMix run.
 */
using UnityEngine;

// 合成项
public class MixItem : MonoBehaviour 
{
	public GameObject		objAble;		// 可组合
	public GameObject		objDisable;		// 不可组合
	public GameObject		objNew;			// new
	public GameObject		objLimit;		// 限时
	public UILabel			labelName;		// 名字
	public UITexture		texCommon;		// 合成出物
	public TweenAlpha		taCommon;		// 预览
	public UILabel			labelNew;		// 新
	public UILabel			labelLimit;		// 限时

	public UILabel[]		labelPropNums;	// 物品数量
	public UIPropIcon[]		texProps;		// 物品图标

	private PropMixRule		mData;			// 数据
	private PanelMix		mPanelMix;		// 合成面板
	private int				mOutIndex;		// 合成出物预览

	public PropMixRule data { get { return mData; } }

	public void Init(PanelMix panel)
	{
		mPanelMix = panel;
	}

	public void SetData(PropMixRule data)
	{
		mData = data;

		// A null rule clears the output texture, stops the tween and clears the input icons.
		// Labels and badges keep their old values.
		if (mData == null)
		{
			texCommon.mainTexture = null;
			taCommon.enabled = false;
            for (int i = 0; i < texProps.Length; ++i)
			{
                texProps[i].SetIcon(null);
			}
		}
		else
		{
			labelName.text = GameTool.GetStringByLanguage(mData.name);

			objLimit.SetActive(mData.endTime != 0L);
			objNew.SetActive(!mData.old && mData.endTime == 0L);
			labelNew.text = InstanceMng.instance.GetDesc((int)Desc.Mix.XIN);
			labelLimit.text = InstanceMng.instance.GetDesc((int)Desc.Mix.XIAN_SHI);

			// The preview restarts at the first output each time data is set, so outputs must hold
			// at least one entry.
			mOutIndex = 0;
			UpdateTex(mData.outputs[mOutIndex]);
			// The tween runs only when there is more than one output to cycle through. With a
			// single output it is disabled, and alpha is forced to 1 so the texture is not left
			// half faded from earlier data.
			if (mData.outputs.Count > 1)
			{
				taCommon.ResetToBeginning();
				taCommon.PlayForward();
			}
			else
			{
				taCommon.enabled = false;
				texCommon.alpha = 1.0f;
			}

            // labelPropNums and texProps are used in parallel by index. Slots past the number of
            // inputs are hidden, and inputs past the number of slots are not shown.
            for(int i=0; i<labelPropNums.Length; ++i)
            {
				UILabel propNum = labelPropNums[i];
                if (i < mData.inputs.Count)
                {
                    propNum.gameObject.SetActive(true);
                    PropHolder ph = mData.inputs[i];
                    texProps[i].SetIcon(ph.prop.icon, ph.prop.type);
                }
                else
                {
                    propNum.gameObject.SetActive(false);
                }
            }

            UpdateAble();
		}
	}

	public bool IsActive()
	{
        return mData != null && gameObject.activeInHierarchy;
	}

    /// <summary>
    /// The mix counts as possible only when every input that has a slot is held in at least the
    /// needed amount. Inputs past the slot count are not checked.
    /// </summary>
    public void UpdateAble()
    {
        bool able = true;
        for (int i = 0; i < labelPropNums.Length; ++i)
        {
            UILabel propNum = labelPropNums[i];
            if (i < mData.inputs.Count)
            {
                PropHolder ph = mData.inputs[i];
                UserProp prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(ph.prop.id);
                int num = prop == null ? 0 : prop.count;
                // RatioString is told whether enough is held and returns a format string for {0}
                // held and {1} needed. For example, 2 held of 5 needed fills in "2" and "5" with
                // the not-enough format.
                propNum.text = string.Format(GameTool.RatioString(num >= ph.count, true), num, ph.count);
                if (num < ph.count) { able = false; }
            }
        }

        objAble.SetActive(able);
        objDisable.SetActive(!able);
    }

	/// <summary>
	/// A prop output uses the prop icon. Otherwise the animal definition's portrait is used, and
	/// the icon stays empty if no definition is found.
	/// </summary>
	private void UpdateTex(PropMixOut mixOut)
	{
		string icon = string.Empty;
		if (mixOut.prop != null)
		{
			icon = mixOut.prop.icon;
		}
		else
		{
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mixOut.animalDefId);
			if (animalDef != null)
			{
				icon = animalDef.portrait;
			}
		}

        // The texture arrives in a callback, so texCommon is checked because the widget may be
        // gone by the time loading finishes.
        InstanceMng.instance.resLoader.GetUITex(icon, (path, obj, param) =>
		{
			Texture tex = obj as Texture;
			if (tex != null && texCommon!=null)
			{
				texCommon.mainTexture = tex;
			}
		});
	}

	/// <summary>
	/// Does nothing without data or while the entry is hidden. The index wraps around, so with 3
	/// outputs it goes 0, 1, 2, 0.
	/// </summary>
	public void OnChangeOut()
	{
		if (mData == null || !gameObject.activeInHierarchy) { return; }
		
		mOutIndex++;
		if (mOutIndex >= mData.outputs.Count) { mOutIndex = 0; }
		UpdateTex(mData.outputs[mOutIndex]);
		taCommon.ResetToBeginning();
		taCommon.PlayForward();
	}

	/// <summary>
	/// Finds the input slot whose label object was clicked, with the last match winning. It
	/// forwards to the panel only when that input's prop names an animal definition that exists.
	/// </summary>
	public void OnClickProp(GameObject objProp)
	{
        int propIndex = -1;
        for(int i=0; i<labelPropNums.Length; ++i)
        {
            if(labelPropNums[i].gameObject == objProp)
            {
                propIndex = i;
            }
        }

        if(propIndex != -1)
        {
            PropHolder ph = mData.inputs[propIndex];
            if(InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(ph.prop.animalDefId) != null)
			{
				mPanelMix.SelectProp(ph.prop, texProps[propIndex].transform);
			}
        }
	}

	/// <summary>
	/// Only the rule id is passed to the panel.
	/// </summary>
	public void OnClickMix()
	{
		mPanelMix.SendMix(mData.id);
	}
}
