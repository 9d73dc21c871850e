using UnityEngine;

/// <summary>
/// Booth guide: walks to the booth, opens it, picks the first stall and the first prop, lets the
/// player drag the price, then puts the prop on sale. flag cycles 0/1/2 per step.
/// </summary>
public class GHandleBooth : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;
    private const int STEP_3 = 3;
    private const int STEP_4 = 4;

    private const int MAX_LENGTH = 5;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelBooth mPanelBooth;

    private float mLength;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;

            LobbyMain.instance.EnterGuide(LobbyMain.sBoothPos, () => 
            {
                PanelGuide.instance.ShowGuide(PanelGuide.instance.objMain.transform, PointState.PS_RIGHT, 170011, () => 
                {
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.BOOTH);
                    flag += 1;
                }, NpcShowState.SS_FENG, TalkState.TS_BOTTOM);
            });
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_1, STEP_2)]
    private bool Step1()
    {
        if (flag == 0)
        {
            mPanelBooth = UIUtility.GetPanelScript<PanelBooth>(UIState.BOOTH, UIUtility.DEFAULT_SCREEN);
            if (mPanelBooth == null || mPanelBooth.firstStallItem == null)
                return false;

            // Only an empty stall opens the prop list; a booth already in use ends the guide.
            if (mPanelBooth.firstStallItem.data.state != BoothItem.STATE_NULL)
            {
                FinishGuide();
                return true;
            }

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelBooth.firstStallItem.transform, PointState.PS_RIGHT, 170012, () => 
            {
                mPanelBooth.SelectStallFirst();
                flag += 1;
            }, NpcShowState.SS_NONE, TalkState.TS_TOP);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_2, STEP_3)]
    private bool Step2()
    {
        if (flag == 0)
        {
            // Waits for the prop list that the stall tap opened.
            if (mPanelBooth.firstPropItem == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelBooth.firstPropItem.transform, PointState.PS_RIGHT, 0, () => 
            {
                mPanelBooth.SelectBoothFirst();
                flag += 1;
            }, NpcShowState.SS_NONE, TalkState.TS_NONE);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_3, STEP_4)]
    private bool Step3()
    {
        if (flag == 0)
        {
            // OnPriceDrag moves flag to 2 after MAX_LENGTH drag callbacks.
            mLength = 0f;

            flag += 1;
            PanelGuide.instance.ShowGuide(null, PointState.PS_NONE, 170013, null, NpcShowState.SS_NONE, TalkState.TS_TOP);
            PanelGuide.instance.ShowBoothDrag(true, OnPriceDrag);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_4, -1)]
    private bool Step4()
    {
        if (flag == 0)
        {
            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelBooth.tfAddBtn, PointState.PS_RIGHT, 0, () => 
            {
                mPanelBooth.OnClickAdd();
                flag += 1;
            }, NpcShowState.SS_NONE, TalkState.TS_NONE);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves the price slider with the horizontal drag and reprices; after MAX_LENGTH calls the
    /// hook is removed and the step advances.
    /// </summary>
    protected void OnPriceDrag(Vector2 delta)
    {
        ++mLength;

        mPanelBooth.sliderPrice.value = Mathf.Clamp01(mPanelBooth.sliderPrice.value + delta.x / Screen.width);
        mPanelBooth.OnPriceChange();

        if (mLength >= MAX_LENGTH)
        {
            PanelGuide.instance.ShowBoothDrag(false, OnPriceDrag);
            flag += 1;
        }
    }
}
