/*
 * Guides a market visit: the lobby is centered and the market opened, the animal tab is selected,
 * the item list scrolls automatically under a drag prompt, the second level toggle is chosen, and
 * the first card is selected. Each step uses flag as 0 for not started, 1 for waiting and 2 for
 * done, then resets it and returns true. In Step2, OnListDrag advances flag instead of a tap.
 * mPanelMarket from Step1 is used by every later step and by OnListDrag.
 */
using UnityEngine;

public class GHandleMarket : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;
    private const int STEP_3 = 3;
    private const int STEP_4 = 4;
    private const int STEP_5 = 5;
    private const int STEP_6 = 6;
    private const int STEP_7 = 7;

    /// <summary>
    /// Number of OnListDrag calls before the scroll prompt ends; it is also passed as the third
    /// argument of EnterByType in Step3.
    /// </summary>
    private const int MAX_LENGTH = 15;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private PanelMarket mPanelMarket;

    /// <summary>
    /// Per-call scroll offset on x, set to -0.1 on each OnListDrag.
    /// </summary>
    private float mDragStep = 0f;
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

            // The prompt appears only after EnterGuide finishes with sCenterPos and runs this
            // callback.
            LobbyMain.instance.EnterGuide(LobbyMain.sCenterPos, delegate() 
            {
                PanelGuide.instance.ShowGuide(mPanelLobby.objMarketBtn.transform, PointState.PS_LEFT, 170009, () => 
                {
                    InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.MARKET);
                    flag += 1;
                }, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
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
    public bool Step1()
    {
        if (flag == 0)
        {
            mPanelMarket = UIUtility.GetPanelScript<PanelMarket>(UIState.MARKET, UIUtility.DEFAULT_SCREEN);
            if (mPanelMarket == null)
                return false;

            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelMarket.toggleAnimal.transform, PointState.PS_RIGHT, 0, () => 
            {
                mPanelMarket.SetState(MarketType.MT_ANIMAL);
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

    [AttrGuideHandleMethod(STEP_2, STEP_3)]
    private bool Step2()
    {
        if (flag == 0)
        {
            // Resets the drag counter so OnListDrag counts to MAX_LENGTH from zero.
            mLength = 0f;

            flag += 1;
            // This prompt has no target and no callback, so flag leaves 1 only through OnListDrag.
            PanelGuide.instance.ShowGuide(null, PointState.PS_NONE, 170040, null, NpcShowState.SS_NONE, TalkState.TS_TOP);
            PanelGuide.instance.ShowMarketDrag(true, OnListDrag);
            PanelGuide.instance.ShowAnimation();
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
            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelMarket.toggleLevels[1].transform, PointState.PS_LEFT, 170041, () =>
            {
                //不需要该限时动画.将其隐藏
                mPanelMarket.renderExps[0].gameObject.SetActive(false);
                mPanelMarket.renderExps[1].gameObject.SetActive(false);

                // Sets the toggles by hand so only the second level is on, then reloads the animal
                // list with 0 and MAX_LENGTH.
                mPanelMarket.toggleLevels[0].value = false;
                mPanelMarket.toggleLevels[1].value = true;
                mPanelMarket.EnterByType(MarketType.MT_ANIMAL, 0, MAX_LENGTH);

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

    [AttrGuideHandleMethod(STEP_4, -1)]
    private bool Step4()
    {
        if (flag == 0)
        {
            flag += 1;
            PanelGuide.instance.ShowGuide(mPanelMarket.objCard.transform, PointState.PS_RIGHT, 170018, () => 
            {
                // The first card is selected directly in the tap callback.
                mPanelMarket.SelectFirstCard();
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

    /// <summary>
    /// Ignores the delta's size. Each call adds 1 to mLength and moves the item list by -0.1 on x,
    /// so the 15th call removes the drag handler and moves flag from 1 to 2.
    /// </summary>
    protected void OnListDrag(Vector2 delta)
    {
        ++mLength;

        mDragStep = -0.1f;
        mPanelMarket.svItem.MoveAbsolute(new Vector3(mDragStep, 0f, 0f));

        if (mLength >= MAX_LENGTH)
        {
            PanelGuide.instance.ShowMarketDrag(false, OnListDrag);
            flag += 1;
        }
    }
}
