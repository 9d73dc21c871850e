using UnityEngine;

/// <summary>
/// Achievement guide: the lobby achievement button, then the first reward ready to claim. flag
/// cycles 0/1/2 per step as in the other handlers.
/// </summary>
public class GHandleAchieve : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelAchieve mPanelAchieve;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelLobby.objNewAchieve.transform, PointState.PS_RIGHT, 170033, () => 
            {
                mPanelLobby.OnClickAchieve();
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

    [AttrGuideHandleMethod(STEP_1, -1)]
    private bool Step1()
    {
        if (flag == 0)
        {
            mPanelAchieve = UIUtility.GetPanelScript<PanelAchieve>(UIState.ACHIEVE, UIUtility.DEFAULT_SCREEN);
            if (mPanelAchieve == null)
                return false;

            // With no reward to claim the guide ends on the opened panel.
            if (mPanelAchieve.tfCanDraw == null)
                return true;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelAchieve.tfCanDraw, PointState.PS_RIGHT, 0, () => 
            {
                mPanelAchieve.FirstDraw();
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
