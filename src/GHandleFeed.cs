/*
 * Runs a feeding tutorial on the lobby animal: open the feed list, select the first food, drag to
 * feed four times, then point at the animal and speed up its growth and production. Each step uses
 * the flag protocol (0 not started, 1 waiting, 2 done, then reset and return true). Most tap
 * callbacks advance flag, while OnDragFeed, ViewGrowUp and ViewProduce advance it outside the step
 * methods. mPanelLobby from Step1 and mAnimalBrain from Step3 are read by later steps. When the
 * player is not level 1, Step5 or Step10 calls FinishGuide instead of advancing, so the later
 * steps run only at level 1.
 */
using UnityEngine;

public class GHandleFeed : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;
    private const int STEP_2 = 2;
    private const int STEP_3 = 3;
    private const int STEP_4 = 4;
    private const int STEP_5 = 5;
    private const int STEP_6 = 6;
    private const int STEP_7 = 7;
    private const int STEP_8 = 8;
    private const int STEP_9 = 9;
    private const int STEP_10 = 10;
    private const int STEP_11 = 11;
    private const int STEP_12 = 12;

    /// <summary>
    /// Number of drag thresholds OnDragFeed must count before the drag phase of Step3 completes.
    /// </summary>
    private const int MAX_FEED_COUNT = 4;

    private int flag = 0;
    private PanelLobby mPanelLobby;
    private AnimalBrain mAnimalBrain;
    /// <summary>
    /// Accumulated drag length since the last counted feed; it is reset to 0 by Step3 and after
    /// each counted feed.
    /// </summary>
    private float mTotalDelta = 0f;
    private int mFeedCount = 0;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            // The animal manager stays disabled while these prompts run. Step4, Step5's
            // non-level-1 branch, ViewGrowUp and ViewProduce turn it back on, and Step6 turns it
            // off again.
            LobbyMain.instance.animalMng.SetEnable(false);

            flag += 1;

            // tfArrowBottom with a callback that only advances flag makes this a talk prompt
            // dismissed by a tap.
            PanelGuide.instance.ShowGuide(PanelGuide.instance.tfArrowBottom, PointState.PS_RIGHT, 170001, () => { flag += 1; }, 
                NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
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
            mPanelLobby = UIUtility.GetPanelScript<PanelLobby>(UIState.LOBBY, UIUtility.DEFAULT_SCREEN);
            if (mPanelLobby == null)
                return false;

            flag += 1;
            // When GUIDE_FEED_AGAIN is still needed, the full tutorial continues through this
            // step; level 1 players get text 170002 and others get 170049.
            if (User.mainUser.NeedGuide(User.GUIDE_FEED_AGAIN))
            {
                PanelGuide.instance.ShowGuide(mPanelLobby.objFeedBtn.transform, PointState.PS_LEFT, User.mainUser.level == 1 ? 170002 : 170049, () => 
                {
                    InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide(User.GUIDE_CLICK_FOOD);
                    mPanelLobby.OnClickFeed();
                    flag += 1;
                }, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
            }
            else
            {
                // On the other path, the guide ends at once if the network is busy or the lobby is
                // already in feed mode.
                if (InstanceMng.instance.net.isNetBusy || mPanelLobby.isFeed)
                {
                    FinishGuide();
                    return true;
                }

                LobbyMain.instance.EnterGuide(LobbyMain.sCenterPos, () => 
                {
                    // The EnterGuide callback runs later, so the lobby panel is checked again
                    // before it is used.
                    if (mPanelLobby == null)
                    {
                        FinishGuide();
                        return;
                    }

                    // The tap opens the feed list and ends the whole guide rather than advancing
                    // flag, so this path never reaches Step2.
                    PanelGuide.instance.ShowGuide(mPanelLobby.objFeedBtn.transform, PointState.PS_LEFT, 0, () => 
                    {
                        mPanelLobby.OnClickFeed();
                        FinishGuide();
                    }, NpcShowState.SS_NONE, TalkState.TS_NONE);
                });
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
            // Waits, with flag still 0, until the feed list has produced its first item.
            if (mPanelLobby.firstFeedItem == null)
                return false;

            flag += 1;

            // The NPC and bottom talk box are shown only to level 1 players.
            PanelGuide.instance.ShowGuide(mPanelLobby.firstFeedItem.transform, PointState.PS_RIGHT, 170003, () => 
            {
                InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide(User.GUIDE_SELECT_FOOD);
                mPanelLobby.SelectFirstFood();
                flag += 1;
            }, User.mainUser.level == 1 ? NpcShowState.SS_LEI : NpcShowState.SS_NONE, 
            User.mainUser.level == 1 ? TalkState.TS_BOTTOM : TalkState.TS_NONE);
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
            // The counters restart here so that OnDragFeed counts its four feeds from zero.
            mTotalDelta = 0f;
            mFeedCount = 0;
            mAnimalBrain = LobbyMain.instance.animalMng.GetCurAnimal();

            flag += 1;
            // This prompt has no target and no callback, so flag leaves 1 only when OnDragFeed
            // counts the last feed.
            PanelGuide.instance.ShowGuide(null, PointState.PS_NONE, 170004, null, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
            PanelGuide.instance.ShowDrag(true, OnDragFeed);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_4, STEP_5)]
    private bool Step4()
    {
        if (flag == 0)
        {
            // If feeding has already satisfied the animal, the step ends immediately with flag
            // still 0 and this prompt is skipped.
            if (!mAnimalBrain.CheckHungry())
                return true;

            LobbyMain.instance.animalMng.SetEnable(true);

            flag += 1;

            PanelGuide.instance.ShowGuide(PanelGuide.instance.tfArrowBottom, PointState.PS_RIGHT, 170005, () => { flag += 1; }, 
                NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_5, STEP_6)]
    private bool Step5()
    {
        if (flag == 0)
        {
            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelLobby.objFeedBtn.transform, PointState.PS_LEFT, 170006, () => 
            {
                mPanelLobby.OnClickFeed();

                // Level 1 continues to Step6; other levels turn the animal manager back on and end
                // the guide here.
                if (User.mainUser.level == 1)
                    flag += 1;
                else
                {
                    LobbyMain.instance.animalMng.SetEnable(true);
                    FinishGuide();
                }
            }, NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_6, STEP_7)]
    private bool Step6()
    {
        if (flag == 0)
        {
            LobbyMain.instance.animalMng.SetEnable(false);

            // Places the helper arrow over the current animal by dividing its world offset from
            // the camera by UIPixel2Size, which turns the offset into local UI units.
            PanelGuide.instance.tfArrowHelper.localPosition = (mAnimalBrain.transform.position - 
                LobbyMain.instance.lobbyControl.currentCamera.transform.position) / LobbyMain.instance.UIPixel2Size;

            flag += 1;
            // The helper arrow is the target; child animals get text 170016 and all other ages get
            // 170014.
            PanelGuide.instance.ShowGuide(PanelGuide.instance.tfArrowHelper, PointState.PS_RIGHT, 
                mAnimalBrain.animal.age == Animal.AGE_CHILD ? 170016 : 170014, () => { flag += 1; }, 
                NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_7, STEP_8)]
    private bool Step7()
    {
        if (flag == 0)
        {
            // The grow-up prompt is skipped unless the animal is a child whose next age-up time is
            // still after the current time; a difference of 0 or less returns true.
            if (mAnimalBrain.animal.age != Animal.AGE_CHILD || mAnimalBrain.animal.ageUpTimeNext - LogicTime.curTime.AsLong() <= 0L)
                return true;
            
            mPanelLobby.EnterProduce(mAnimalBrain, false);

            // Invoke looks the method up by name after 0.5 seconds, and flag stays 1 until the
            // prompt shown by ViewGrowUp is tapped.
            Invoke("ViewGrowUp", 0.5f);

            flag += 1;
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs only through the string Invoke in Step7, so renaming it breaks that call; its tap
    /// callback moves flag from 1 to 2.
    /// </summary>
    private void ViewGrowUp()
    {
        LobbyMain.instance.animalMng.SetEnable(true);

        PanelGuide.instance.ShowGuide(mPanelLobby.objQuicken.transform, PointState.PS_RIGHT, 170017, () => { flag += 1; }, 
            NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
    }

    [AttrGuideHandleMethod(STEP_8, STEP_9)]
    private bool Step8()
    {
        if (flag == 0)
        {
            // Step7 may have been skipped, but a child animal still gets the expedite call here.
            if (mAnimalBrain.animal.age != Animal.AGE_CHILD)
                return true;

            flag += 1;
            // The guide record is updated only when ExpediteGrowUp fires its completion callback,
            // and then flag advances.
            mPanelLobby.ExpediteGrowUp(mAnimalBrain, () => 
            {
                InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide(User.GUIDE_EXPEDITE_GROW);
                flag += 1;
            });
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_9, STEP_10)]
    private bool Step9()
    {
        if (flag == 0)
        {
            mPanelLobby.EnterProduce(mAnimalBrain, false);

            // Uses the same delayed pattern as Step7, with ViewProduce showing the production
            // prompt.
            Invoke("ViewProduce", 0.5f);

            flag += 1;
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Called only by name from Step9; its tap callback moves Step9's flag to 2.
    /// </summary>
    private void ViewProduce()
    {
        LobbyMain.instance.animalMng.SetEnable(true);

        PanelGuide.instance.ShowGuide(mPanelLobby.objQuicken.transform, PointState.PS_RIGHT, 170015, () => { flag += 1; }, 
            NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
    }

    [AttrGuideHandleMethod(STEP_10, STEP_11)]
    private bool Step10()
    {
        if (flag == 0)
        {
            flag += 1;

            mPanelLobby.ExpediteProduce(mAnimalBrain, () => 
            {
                InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide(User.GUIDE_EXPEDITE_PRODUCE);

                // Level 1 continues to Step11; other levels leave produce mode and end the guide.
                if (User.mainUser.level == 1)
                    flag += 1;
                else
                {
                    mPanelLobby.LeaveProduce();
                    FinishGuide();
                }
            });
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_11, STEP_12)]
    private bool Step11()
    {
        if (flag == 0)
        {
            flag += 1;
            PanelGuide.instance.ShowGuide(mPanelLobby.objQuicken.transform, PointState.PS_RIGHT, 170007, () => { flag += 1; }, 
                NpcShowState.SS_LEI, TalkState.TS_BOTTOM);
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    [AttrGuideHandleMethod(STEP_12, -1)]
    private bool Step12()
    {
        if (flag == 0)
        {
            // Produce mode is left before the second ExpediteProduce call, whose callback only
            // advances flag.
            mPanelLobby.LeaveProduce();

            flag += 1;
            mPanelLobby.ExpediteProduce(mAnimalBrain, () => { flag += 1; });
        }
        else if (flag == 2)
        {
            flag = 0;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts drag feeds. Drag magnitudes add up until mTotalDelta times pixel2Size exceeds
    /// sFoodDelta; that counts one feed, resets the sum and calls GuideFeed. The fourth counted
    /// feed records GUIDE_FEED_FINISH, removes this drag handler and moves Step3's flag from 1 to
    /// 2. For example, four threshold crossings give mFeedCount values 1, 2, 3 and 4, and only the
    /// last one ends the drag.
    /// </summary>
    protected void OnDragFeed(Vector2 delta)
    {
        mTotalDelta += delta.magnitude;

        LobbyControl lobby = LobbyMain.instance.lobbyControl;
        if (mTotalDelta * lobby.pixel2Size > LobbyControl.sFoodDelta)
        {
            mFeedCount += 1;
            mTotalDelta = 0f;

            lobby.GuideFeed();

            if (mFeedCount >= MAX_FEED_COUNT)
            {
                InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide(User.GUIDE_FEED_FINISH);
                PanelGuide.instance.ShowDrag(false, OnDragFeed);
                flag += 1;
            }
        }
    }
}
