/*
 * Guides the player through the daily panel in three ordered steps: tapping the lobby's daily
 * entry opens the daily state, then a gift is tapped, then the draw button. Every step shares the
 * flag field: 0 means not started, 1 means a prompt is showing and waiting for its tap callback,
 * and 2 means the callback ran, after which the step resets flag to 0 and returns true. Step2
 * reads mPanelDaily set by Step1, so it depends on that order.
 */
using UnityEngine;

public class GHandleDaily : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelDaily mPanelDaily;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            // While the lobby panel is missing, flag stays 0 and false is returned, so the lookup
            // repeats on the next call.
            if (mPanelLobby == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelLobby.objDaily.transform, PointState.PS_RIGHT, 170030, () => 
            {
                InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.DAILY);
                flag += 1;
            }, NpcShowState.SS_FENG, TalkState.TS_BOTTOM);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_1, STEP_2)]
    public bool Step1()
    {
        if (flag == 0)
        {
            mPanelDaily = UIUtility.GetPanelScript<PanelDaily>(UIState.DAILY, UIUtility.DEFAULT_SCREEN);
            if (mPanelDaily == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelDaily.objGift01.transform, PointState.PS_RIGHT, 170031, () => 
            {
                mPanelDaily.OnClickGift01();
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

    [AttrGuideHandleMethod(STEP_2, -1)]
    public bool Step2()
    {
        if (flag == 0)
        {
            flag += 1;
            PanelGuide.instance.ShowGuide(mPanelDaily.objDrawBtn.transform, PointState.PS_RIGHT, 0, () => 
            {
                mPanelDaily.OnClickDraw();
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
}
