/*
 * Shows one hatch task with its name, icon and cooldown, and handles its button. SetData stores
 * the activity item and the hatch module's data, then UpdataInfo loads the icon and calls CDTime.
 * CDTime either shows a remaining-time clock or enables or disables the button from a daily
 * bitmask. OnClickBtn either hands the task to the panel or offers to pay diamonds to speed it up,
 * and a successful Expedite redraws through OnExpedite.
 */
using UnityEngine;

public class HatchTaskItem : MonoBehaviour {
    public UITexture texTaskIcon;
    public UILabel labelTaskName;
    public UIButton btnTask;
    private ActivityItem mData = null;
    private HatchData mHatchData;
    private PanelHatch mPanelHatch = null;
    private int mDiamond = 0;
    /// <summary>
    /// Milliseconds until the step's next time, set by CDTime only when resetTime is nonzero.
    /// </summary>
    private long mCDTime = 0;

    public ActivityItem data {
        get { return mData; }
	}

    public void Init(PanelHatch panel)
    {
        mPanelHatch = panel;
    }

    public void SetData(ActivityItem data)
    {
        mData = data;
        if (mData == null)
        {
            return;
        }
        mHatchData = InstanceMng.instance.GetLogicModule<IHatch>().hatchData;
        UpdataInfo();
    }

    /// <summary>
    /// With resetTime 0, the button is disabled when the step's bit is set in countDay; step 2, for
    /// example, checks mask 4. Otherwise a positive remaining time shows as hh:mm:ss unless
    /// resetTime is 1; 3725000 ms gives 01:02:05.
    /// </summary>
    public void CDTime()
    {
        long timeNextData = InstanceMng.instance.GetLogicModule<IHatch>().hatchData.timeDatas[data.step];
        if(mData.resetTime != 0)
        {
            mCDTime = timeNextData - LogicTime.curTime.AsLong();
            if (mCDTime > 0)
            {
                if(mData.resetTime != 1)
                {
                    long cdTime = mCDTime / LogicTime.MILLISECOND_IN_SECONDS;
                    labelTaskName.text = string.Format("{0:00}:{1:00}:{2:00}", (cdTime / 3600) % 24, (cdTime % 3600) / 60, cdTime % 60);
                }
                else
                {
                    labelTaskName.text = GameTool.GetStringByLanguage(mData.name);
                }
            }
            else
            {
                labelTaskName.text = GameTool.GetStringByLanguage(mData.name);
            }
        }
        else
        {
            if ((mHatchData.countDay & (1 << data.step)) == (1 << data.step))
            {               
                btnTask.isEnabled = false;
            }
            else
            {
                btnTask.isEnabled = true;
            }
            labelTaskName.text = GameTool.GetStringByLanguage(mData.name);
        }
    }

    public void UpdataInfo()
    {
        labelTaskName.text = GameTool.GetStringByLanguage(mData.name);
        InstanceMng.instance.resLoader.GetUITex(mData.icon, delegate(string resPath, object obj, object param)
        {
            Texture tex = obj as Texture;
            if(tex != null && texTaskIcon != null)
            {
                texTaskIcon.mainTexture = tex;
            }
        });
        CDTime();
    }

    /// <summary>
    /// Goes to the panel when the cooldown is negative or resetTime is 0 or 1. Otherwise the price
    /// is the cooldown divided by resetTime / diamond, with a minimum of 1. Example: cooldown
    /// 7200000, resetTime 3600000 and diamond 10 give 7200000 / 360000 = 20.
    /// </summary>
    public void OnClickBtn()
    {
        if (mCDTime < 0 || mData.resetTime <= 1)
        {
            mPanelHatch.SelectItem(this);
        }
        else
        {
            if(mData.resetTime != 0)
            {
                int num = (int)mCDTime / (int)(mData.resetTime / mData.diamond);
                if (num > 1)
                {
                    mDiamond = num;
                }
                else
                {
                    mDiamond = 1;
                }
            }
            PopupMsgBox.Alert("", string.Format(InstanceMng.instance.GetDesc(40005), mDiamond), delegate(object obj)
            {
                User user = InstanceMng.instance.GetLogicModule<IUser>().user;
                if (user.diamondValue >= mDiamond)
                {
                    InstanceMng.instance.GetLogicModule<IHatch>().Expedite(mData.step, mData.id, OnExpedite);
                }
                else
                {
                    PopupMng.Show(UIState.RECHARGE);
                }
            });    
        }
        
    }

    /// <summary>
    /// Success redraws through UpdataInfo. Among failures, only NOT_ENOUGH_DIAMOND gets a response.
    /// </summary>
    private void OnExpedite(int statusCode)
    {
        if(statusCode == 0)
        {
            UpdataInfo();
        }
        else
        {
            switch (statusCode)
            {
                case StatusCode.NOT_ENOUGH_DIAMOND:
                    PopupMng.Show(UIState.RECHARGE);
                    break;
            }
        }
    }
}
