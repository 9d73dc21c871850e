/*
 * Two steps share one flag: each returns false while flag is 0 or 1 and true once the guide's
 * callback has raised it to 2, resetting it to 0 for the next step. Step1 reuses the book panel
 * that Step0 found.
 */
using UnityEngine;

/// <summary>
/// Book guide, created by the book panel on its first opening: explains the light bar, then opens
/// the first light reward. flag cycles 0/1/2 per step.
/// </summary>
public class GHandleBook : GuideHandlerBase
{
    private const int STEP_0 = 0;
    private const int STEP_1 = 1;

    private int flag = 0;
    private PanelBook mPanelBook;

    [AttrGuideHandleMethod(STEP_0, STEP_1)]
    public bool Step0()
    {
        if (flag == 0)
        {
            mPanelBook = UIUtility.GetPanelScript<PanelBook>(UIState.BOOK, UIUtility.DEFAULT_SCREEN);
            if (mPanelBook == null)
                return false;

            flag += 1;

            // This guide's callback only advances flag; nothing on the panel is clicked.
            PanelGuide.instance.ShowGuide(mPanelBook.sliderLight.transform, PointState.PS_TOP, 170025, () => { flag += 1; }, 
                NpcShowState.SS_FENG, TalkState.TS_BOTTOM);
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
        // Step0 must have run first: Step1 uses the mPanelBook it found.
        if (flag == 0)
        {
            flag += 1;

            PanelGuide.instance.ShowGuide(mPanelBook.objBtnFirst.transform, PointState.PS_RIGHT, 170026, () => 
            {
                mPanelBook.OnClickFirst();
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
}
