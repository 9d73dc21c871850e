/*
 * Step0 returns false until done: flag 0 finds the lobby panel and shows the guide, flag 1 waits
 * for the tap, whose callback sets flag to 2; then flag resets and Step0 returns true.
 */
using UnityEngine;

/// <summary>
/// Single-step guide that points at the lobby's event group and opens the event hub.
/// </summary>
public class GHandleActivity : GuideHandlerBase
{
    private const int STEP_0 = 0;

    private int flag = 0;
    private PanelLobby mPanelLobby;

    [AttrGuideHandleMethod(STEP_0, -1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            // Flag stays 0 here, so the next call retries.
            if (mPanelLobby == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelLobby.tfActivityGroup, PointState.PS_RIGHT, 170024, () => 
            {
                mPanelLobby.OnClickActivity();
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
}
