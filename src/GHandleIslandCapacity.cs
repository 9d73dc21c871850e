/*
 * Guides the player from the lobby store button into the store, onto its upgrade panel, and
 * through a closing talk prompt, in three ordered steps. Each step uses flag as 0 for not started,
 * 1 for waiting on the prompt's tap, and 2 for tapped, then resets it to 0 and returns true.
 */
using UnityEngine;

public class GHandleIslandCapacity : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelStore mPanelStore;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            // A missing panel leaves flag at 0 and returns false, so the lookup repeats on a later
            // call.
            if (mPanelLobby == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelLobby.tfBtnStore, PointState.PS_RIGHT, 170019, () => 
            {
                // Tapping the highlighted store button runs OnClickGraze and advances flag.
                mPanelLobby.OnClickGraze();
                flag += 1;
            }, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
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
            // Step0's tap is expected to open the store; until its panel is found, this step keeps
            // retrying.
            mPanelStore = UIUtility.GetPanelScript<PanelStore>(UIState.STORE, UIUtility.DEFAULT_SCREEN);
            if (mPanelStore == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelStore.btnOpenUpgrade.transform, PointState.PS_RIGHT, 170020, () => 
            {
                mPanelStore.OnClickOpenUpgrade();
                flag += 1;
            }, NpcShowState.SS_NONE, TalkState.TS_BOTTOM);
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

            // The tap only advances flag; the attribute gives -1 here where earlier steps name the
            // next step.
            PanelGuide.instance.ShowGuide(PanelGuide.instance.tfArrowBottom, PointState.PS_RIGHT, 170021, () => { flag += 1; }, 
                NpcShowState.SS_NONE, TalkState.TS_BOTTOM);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }
}
