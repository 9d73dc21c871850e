using UnityEngine;

/// <summary>
/// Advert guide: walks to the advert board, opens it, then visits the booth of the first advert.
/// flag cycles 0/1/2 per step.
/// </summary>
public class GHandleAdvert : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelAdvert mPanelAdvert;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;

            LobbyMain.instance.EnterGuide(LobbyMain.sAdvertPos, () => 
            {
                PanelGuide.instance.ShowGuide(PanelGuide.instance.tfAdvert, PointState.PS_RIGHT, 170034, () => 
                {
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.ADVERT);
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
            mPanelAdvert = UIUtility.GetPanelScript<PanelAdvert>(UIState.ADVERT, UIUtility.DEFAULT_SCREEN);
            if (mPanelAdvert == null)
                return false;

            // The first slot is shown only when there is an advert; without one the guide ends.
            if (!mPanelAdvert.firstItem.gameObject.activeSelf)
                return true;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelAdvert.firstItem.transform, PointState.PS_RIGHT, 170035, () => 
            {
                mPanelAdvert.SelectFirstAdvert();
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
}
