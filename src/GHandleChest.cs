/*
 * Each step returns false until its guide is tapped: flag 0 finds the panel and shows the guide,
 * flag 1 waits, the tap callback raises it to 2, and the next call resets it and returns true.
 * Step0's guide appears only after LobbyMain.EnterGuide calls back at the chest position.
 */
using UnityEngine;

/// <summary>
/// Chest guide: walks to the chest, opens it, then draws one chest. flag cycles 0/1/2 per step.
/// </summary>
public class GHandleChest : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelChest mPanelChest;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;

            LobbyMain.instance.EnterGuide(LobbyMain.sChestPos, () => 
            {
                PanelGuide.instance.ShowGuide(PanelGuide.instance.objMain.transform, PointState.PS_RIGHT, 170022, () => 
                {
                    // Step1 can find PanelChest only once this state change has opened it.
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.CHEST);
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

    [AttrGuideHandleMethod(STEP_1, -1)]
    private bool Step1()
    {
        if (flag == 0)
        {
            mPanelChest = UIUtility.GetPanelScript<PanelChest>(UIState.CHEST, UIUtility.DEFAULT_SCREEN);
            // Until the chest panel is found flag stays 0 and the lookup is repeated on the next
            // call.
            if (mPanelChest == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelChest.tfOneBtn, PointState.PS_RIGHT, 0, () => 
            {
                mPanelChest.OnClickOne();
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
