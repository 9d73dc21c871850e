using UnityEngine;

/// <summary>
/// Buyer guide, shared by the Buyer and Buyer_Again entries. Both walk to the buyer and open his
/// screen. Buyer then shows his service time, picks the guided prop and starts the search;
/// Buyer_Again buys from the found results. flag cycles 0/1/2 per step.
/// </summary>
public class GHandleBuyer : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;
    private const int STEP_3 = 3;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelBuyer mPanelBuyer;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;

            LobbyMain.instance.EnterGuide(LobbyMain.sBuyerPos, () => 
            {
                PanelGuide.instance.ShowGuide(PanelGuide.instance.tfBuyer, PointState.PS_RIGHT, (guideEntry == GuideHandleEntry.Buyer) ? 170037 : 170042, () => 
                {
                    InstanceMng.instance.uiMng.SetStateAndPushOldWithCheck(UIState.BUYER);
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
            mPanelBuyer = UIUtility.GetPanelScript<PanelBuyer>(UIState.BUYER, UIUtility.DEFAULT_SCREEN);
            if (mPanelBuyer == null)
                return false;

            // The guide goes on only on the page it was made for: choosing (1) for Buyer, the
            // results (2) for Buyer_Again. On any other page it ends.
            if (InstanceMng.instance.GetLogicModule<IBuyer>().state != (guideEntry == GuideHandleEntry.Buyer ? 1 : 2))
            {
                FinishGuide();
                return true;
            }

            if (guideEntry == GuideHandleEntry.Buyer_Again)
            {
                // Waits for the result list before pointing at the third result.
                if (mPanelBuyer.thirdBuyPropItem == null)
                    return false;

                flag += 1;
                PanelGuide.instance.ShowGuide(mPanelBuyer.tfThird, PointState.PS_RIGHT, 0, () => 
                {
                    mPanelBuyer.SelectBuyProp();
                    flag += 1;
                }, NpcShowState.SS_NONE, TalkState.TS_NONE);
            }
            else
            {
                // Waits for the prop list; the service time is read from the same reply.
                if (mPanelBuyer.secondPropItem == null)
                    return false;

                flag += 1;
                mPanelBuyer.GuideInfo();
                mPanelBuyer.objGuideTalk.SetActive(true);
                PanelGuide.instance.ShowGuide(null, PointState.PS_NONE, 0, () => 
                {
                    mPanelBuyer.objGuideTalk.SetActive(false);
                    flag += 1;
                }, NpcShowState.SS_NONE, TalkState.TS_NONE);
            }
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
            // Buyer_Again ends after buying.
            if (guideEntry == GuideHandleEntry.Buyer_Again)
                return true;

            flag += 1;
            mPanelBuyer.SelectGuideProp();
            PanelGuide.instance.ShowGuide(mPanelBuyer.secondPropItem.transform, PointState.PS_RIGHT, 0, () => 
            {
                mPanelBuyer.SelectProp();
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

    [AttrGuideHandleMethod(STEP_3, -1)]
    private bool Step3()
    {
        if (flag == 0)
        {
            if (guideEntry == GuideHandleEntry.Buyer_Again)
                return true;

            flag += 1;
            PanelGuide.instance.ShowGuide(mPanelBuyer.btnFind.transform, PointState.PS_RIGHT, 0, () => 
            {
                mPanelBuyer.OnClickFind();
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
