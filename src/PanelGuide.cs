/*
 * Drives a tutorial overlay that points at a target, shows a character with a talk bubble, and
 * waits for the player to act. ShowGuide sets the pointer target, picks the character, fills the
 * bubble from a description id and stores a callback. OnClickGuide runs that callback once,
 * whether called on a tap or after a shake armed by GuideShake. While a target is set, Update
 * moves the pointer onto it every frame. The three drag methods show a drag area and attach or
 * detach a handler on its drag helper.
 */
using UnityEngine;
using System;

public class PanelGuide : PanelLogic
{
    public GameObject objMain;
    public GameObject objFeng;
    public GameObject objLei;
    public UILabel labelTalk;
    public Transform tfPoint;
    public Transform tfTalkBg;
    public Transform tfArrowBottom;
    public Transform tfArrowHelper;
    public GameObject objDragFeed;
    public UIDragHelper dragFeedHandler;
    public GameObject objDragMarket;
    public UIDragHelper listDrag;
    public Animator animationGuide;
    public GameObject objDragBooth;
    public UIDragHelper priceDrag;
    public GameObject objShake;

    /// <summary>
    /// Set in Awake, so it is null until the panel has awoken, and a later PanelGuide replaces it.
    /// </summary>
    public static PanelGuide instance { get; private set; }

    /// <summary>
    /// Target the pointer follows; null after PS_NONE, which stops the following in Update.
    /// </summary>
    private Transform mTfArrow;
    Action mClickCb;
    bool mGuideShake;
    /// <summary>
    /// Last frame's y acceleration, kept so each frame can measure how much it rose.
    /// </summary>
    float mOldAccelY;
    float mOldAccelY2;

	public static Vector3 sBgTop = new Vector3(0, 285);
	public static Vector3 sBgBottom = new Vector3(0, -285);

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Runs every frame, so the pointer stays on a target that moves.
        if (mTfArrow != null)
            tfPoint.position = mTfArrow.position;

        if (mGuideShake)
        {
            var val1 = Input.acceleration.y;
            // Only a rise counts: y going from -0.2 to 0.3 gives 0.5 and ends the shake if that
            // exceeds sShakeLen, while a drop gives a negative value.
            var vel1 = val1 - mOldAccelY;
            mOldAccelY = val1;

            var val2 = Input.acceleration.y;
            var vel2 = val2 - mOldAccelY2;
            mOldAccelY2 = val2;

            if (vel1 > AnimalMng.sShakeLen || vel2 > AnimalMng.sShakeLen)
            {
                // The flag is cleared first, so one shake completes the step only once.
                mGuideShake = false;
                objShake.SetActive(false);

                // 摇一摇功能完成
                OnClickGuide();
            }
        }
    }

    public void GuideShake()
    {
        mGuideShake = true;
        objShake.SetActive(true);
    }

    public Transform tfAdvert;
    public Transform tfBuyer;

    /// <summary>
    /// Hides the pointer, talk bubble and both characters, then fires the stored callback once. The
    /// field is nulled before the call, so a callback that calls ShowGuide keeps its new callback.
    /// </summary>
    public void OnClickGuide()
    {
        tfPoint.gameObject.SetActive(false);
        tfTalkBg.gameObject.SetActive(false);
        objLei.SetActive(false);
        objFeng.SetActive(false);

        if (mClickCb != null)
        {
            var cb = mClickCb;
            mClickCb = null;
            cb();
        }
    }

    public void ShowGuide(Transform tfArrow, PointState pState, int descId, Action clickCb, 
                          NpcShowState sState = NpcShowState.SS_LEI,
						  TalkState tState = TalkState.TS_BOTTOM)
    {
        // The pointer follows tfArrow only when pState is not PS_NONE.
        SetPoint(tfArrow, pState);
        // Any value other than SS_LEI or SS_FENG hides both characters.
        objLei.SetActive(sState == NpcShowState.SS_LEI);
        objFeng.SetActive(sState == NpcShowState.SS_FENG);

		if (tState == TalkState.TS_NONE)
		{
			tfTalkBg.gameObject.SetActive(false);
		}
		else
		{
			tfTalkBg.gameObject.SetActive(true);
			// descId is read only when the bubble is shown.
			labelTalk.text = InstanceMng.instance.GetDesc(descId);
			// Every state other than TS_TOP, which is neither TS_NONE nor TS_TOP here, puts the
			// bubble at the bottom.
			tfTalkBg.localPosition = tState == TalkState.TS_TOP ? sBgTop : sBgBottom;
		}

        objMain.SetActive(true);
        // Replaces any pending callback without calling it.
        mClickCb = clickCb;
    }

    public void CloseGuide()
    {
        // Only hides the root; the pending callback and pointer target stay set.
        objMain.SetActive(false);
    }

    public void ShowDrag(bool val, UIDragHelper.OnDragHandler cb)
    {
        objDragFeed.SetActive(val);

        // Removal needs the same delegate that was added, and calling with true twice adds it
        // twice.
        if (val)
            dragFeedHandler.OnDragEvent += cb;
        else
            dragFeedHandler.OnDragEvent -= cb;
    }

    public void ShowMarketDrag(bool val, UIDragHelper.OnDragHandler cb)
    {
        objDragMarket.SetActive(val);

        if (val)
            listDrag.OnDragEvent += cb;
        else
            listDrag.OnDragEvent -= cb;
    }

    public void ShowBoothDrag(bool val, UIDragHelper.OnDragHandler cb)
    {
        objDragBooth.SetActive(val);

        if (val)
            priceDrag.OnDragEvent += cb;
        else
            priceDrag.OnDragEvent -= cb;
    }

    public void ShowAnimation()
    {
        animationGuide.Play("xinshoushangdianyou");
    }

    void SetPoint(Transform tfArrow, PointState state)
    {
        if (state == PointState.PS_NONE)
        {
            tfPoint.gameObject.SetActive(false);
            mTfArrow = null;
            return;
        }

        tfPoint.gameObject.SetActive(true);
        mTfArrow = tfArrow;
        var angleZ = 0f;
        var angleY = 0f;
        // PS_LEFT mirrors the pointer around Y, PS_TOP turns it 90 degrees and PS_TOP_LEFT 225
        // degrees around Z; other states keep zero rotation.
        switch(state)
        {
            case PointState.PS_LEFT:
                angleY = -180f;
                break;
            case PointState.PS_TOP:
                angleZ = 90f;
                break;
            case PointState.PS_TOP_LEFT:
                angleZ = 225f;
                break;
        }

        tfPoint.localEulerAngles = new Vector3(0, angleY, angleZ);
    }
}
