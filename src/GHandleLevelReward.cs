/*
 * Guides the player to open the level reward panel from the lobby, press its draw button and close
 * it, in three ordered steps. Each step shares flag: 0 means not started, 1 means waiting for the
 * tap callback, and 2 means the callback ran, after which it is reset to 0 and the step returns
 * true. Step2 relies on mPanelLevelReward set by Step1.
 */
using UnityEngine;

public class GHandleLevelReward : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelLevelReward mPanelLevelReward;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;

            // The top talk box is shown only while GUIDE_LEVELREWARD is still needed; otherwise
            // the prompt shows no talk.
            PanelGuide.instance.ShowGuide(mPanelLobby.objLevelReward.transform, PointState.PS_RIGHT, 170038, () => 
            {
                mPanelLobby.OnClickLevelReward();
                flag += 1;
            }, NpcShowState.SS_NONE, User.mainUser.NeedGuide(User.GUIDE_LEVELREWARD) ? TalkState.TS_TOP : TalkState.TS_NONE);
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
            mPanelLevelReward = UIUtility.GetPanelScript<PanelLevelReward>(UIState.LEVEL_REWAD, UIUtility.DEFAULT_SCREEN);
            // Until the reward panel exists, flag stays 0 and the step retries on later calls.
            if (mPanelLevelReward == null)
                return false;

            flag += 1;

            // Text 0 with no NPC and no talk box makes this a bare pointer at the draw button.
            PanelGuide.instance.ShowGuide(mPanelLevelReward.btnDraw.transform, PointState.PS_RIGHT, 0, () => 
            {
                mPanelLevelReward.OnClickDraw();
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

    [AttrGuideHandleMethod(STEP_2, -1)]
    private bool Step2()
    {
        if (flag == 0)
        {
            flag += 1;

            // Closing goes through OnClickBack on the tap, which finishes the sequence.
            PanelGuide.instance.ShowGuide(mPanelLevelReward.tfClose, PointState.PS_LEFT, 0, () => 
            {
                mPanelLevelReward.OnClickBack();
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
