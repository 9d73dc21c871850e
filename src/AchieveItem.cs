/*
 * Displays one achievement row with three reward tiers (copper, silver, gold) and lets the player
 * claim the current tier. PanelAchieve calls Init once to link itself, then SetData with a record.
 * UpdateInfo rebuilds the row from the record's drawState, value and three targets, running
 * DrawRecord before GetDescription because the description is formatted with the target field that
 * DrawRecord picks. drawState is treated as a bit set of earned tiers, and the branches handle the
 * values 0, 1, 3 and 7. DiamondValue stores the tier in step, OnClickDraw sends it to the achieve
 * logic module, and OnDraw reports back to the panel and redraws the row.
 */
using UnityEngine;

public class AchieveItem : MonoBehaviour 
{
    public UILabel labelDescription;
    public UILabel labelDiamondValue;
    public UILabel labelTitle;
    public GameObject objCopper;
    public GameObject objSilver;
    public GameObject objGold;
    public GameObject objCopperShadow;
    public GameObject objSilverShadow;
    public GameObject objGoldShadow;
    public GameObject objGrayBack;
    public GameObject objDiamond;
    public GameObject objProgress;
    public TweenScale tsCopper;
    public TweenScale tsSilver;
    public TweenScale tsGold;
    public UISlider sliderProgress;
    public UILabel labelProgress;
    public UIButton BtnDraw;
    public UILabel labelStage2;
    public UILabel labelStage3;
    /// <summary>
    /// Threshold of the tier being shown. DrawRecord copies it from target1, target2 or target3 and
    /// GetDescription reads it. It keeps its last value when no DrawRecord branch matches.
    /// </summary>
    public int target=0;
    /// <summary>
    /// Set only by DiamondValue, and a drawState of 7 leaves the previous value in place.
    /// </summary>
    public int step=0;//0铜 1银 2金
    public long id;
    /// <summary>
    /// Record shown by this row. The panel sets it to null on close, and SetData then returns
    /// before touching any widget.
    /// </summary>
    AchieveRecord mData;
    /// <summary>
    /// Owning panel, set once by Init. OnDraw calls back into it, so Init must run before any claim
    /// result arrives.
    /// </summary>
    PanelAchieve mPanelAchieve;
    /// <summary>
    /// PanelAchieve reads this to find rows whose record reports canDraw.
    /// </summary>
    public AchieveRecord data
    {
        get { return mData; }
    }
    public void Init(PanelAchieve panel)
    {
      mPanelAchieve = panel;
    }
    public void SetData(AchieveRecord data)
    {
        mData = data;
        // A null record only clears the reference, so the widgets keep showing the previous record
        // until the panel hides the row or gives it new data.
        if (mData == null)
        {
            return;
        }
        UpdateInfo();
    }
    void UpdateInfo()
    {
        // The button, slider and all three tier tweens are reset first, so DrawRecord only has to
        // switch on what the new state needs. Without this, a reused row would keep the previous
        // record's button and animations.
        BtnDraw.gameObject.SetActive(false);
        sliderProgress.value = 0f;
        tsCopper.enabled = false;
        tsSilver.enabled = false;
        tsGold.enabled = false;
        // The achievement name is converted to a string and used as a language key for the title.
        labelTitle.text = GameTool.GetStringByLanguage(mData.achieve.name.ToString());
        LabelStagePosition();
        DrawRecord();
        GetDescription(mData.achieve.type);
        if (mData!= null)
        {
            // Progress is measured against the next unclaimed tier: state 0 uses target1, state 1
            // uses target2 and state 3 uses target3.
            if (mData.drawState == 0)
            {
                if (mData.value == 0)
                {
                    sliderProgress.value = 0;
                }
            // Reaching the target pins the slider at 1 and shows the target on both sides. For
            // example, value 150 with target1 100 gives "100/100", not "150/100".
            if (mData.value >= mData.achieve.target1)
              {
                sliderProgress.value = 1;
                labelProgress.text = string.Format(mData.achieve.target1.ToString() + "/" + mData.achieve.target1.ToString());
              }
              else
              {
                // The float casts keep the fraction: value 30 with target1 100 gives 0.3 and
                // "30/100", where integer division would give 0.
                sliderProgress.value = (float)mData.value / (float)mData.achieve.target1;
                labelProgress.text = string.Format(mData.value.ToString() + "/" + mData.achieve.target1.ToString());
              }
          }
            else if (mData.drawState == 1)
            {
                 if (mData.value >= mData.achieve.target2)
                 {
                   sliderProgress.value = 1;
                   labelProgress.text = string.Format(mData.achieve.target2.ToString() + "/" + mData.achieve.target2.ToString());
                 }
                 else
                 {
                   sliderProgress.value = (float)mData.value / (float)mData.achieve.target2;
                   labelProgress.text = string.Format(mData.value.ToString() + "/" + mData.achieve.target2.ToString());
                 }
                
            }
          else if (mData.drawState == 3)
          {
                  if (mData.value >= mData.achieve.target3)
                  {
                    sliderProgress.value = 1;
                    labelProgress.text = string.Format(mData.achieve.target3.ToString() + "/" + mData.achieve.target3.ToString());
                  }
                  else
                  {
                    sliderProgress.value = (float)mData.value / (float)mData.achieve.target3;
                    labelProgress.text = string.Format(mData.value.ToString() + "/" + mData.achieve.target3.ToString());
                  }
          }
          else if (mData.drawState == 7)
          {
             // Once every tier is claimed the bar stays full, but the label shows the raw value
             // against target3 without clamping, e.g. "250/200".
             sliderProgress.value = 1;
 
             labelProgress.text = string.Format(mData.value.ToString() + "/" + mData.achieve.target3.ToString());   
          }
        }
        else
        {
            objGrayBack.SetActive(true);
            objCopper.SetActive(false);
            objSilver.SetActive(false);
            objGold.SetActive(false);
      
            labelProgress.text = string.Format(0+"/"+mData.achieve.target1.ToString());//default
            labelDiamondValue.text = mData.achieve.diamond1.ToString();
        }
      
        // Runs last, setting the reward label and the step that OnClickDraw will send.
        DiamondValue();
    }

    //Item is on Click-----动画-----
    public void OnClickDraw()
    {
      // Sends the record and the tier chosen in DiamondValue. The result arrives later in OnDraw
      // as a status code, where 0 means success.
      InstanceMng.instance.GetLogicModule<IAchieve>().Draw(mData, step, OnDraw);
    }
    void OnDraw(int statusCode)
    {
        if (statusCode == 0)
        {
            // On success the panel moves its reward effect onto this row and replays it. The tier
            // tweens are rewound so that UpdateInfo can re-enable the one the new state needs.
            mPanelAchieve.SelectItem(this);
            mPanelAchieve.ShowEff();
            objGrayBack.SetActive(true);
            tsCopper.ResetToBeginning();
            tsSilver.ResetToBeginning();
            tsGold.ResetToBeginning();
            // Masking with 7 tests the three tier bits together. If all three are set at this
            // point, the panel's finished counter goes up by one before the row is redrawn.
            int drawState = mData.drawState & 7;
            if (drawState == 7)
            {
                mPanelAchieve.Finish();
            }
            UpdateInfo();
        }
        else
        {
            // Non-zero codes other than these two fall through the switch without showing any
            // message.
            switch (statusCode)
            {
                case StatusCode.ACTIVITY_REWARD_CANOT_DRAW:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(350026));// not level
                    break;
                case StatusCode.ACTIVITY_REWARD_DRAWED:
                    PopupMsg.Show(InstanceMng.instance.GetDesc(350025));// not value
                    break;
            }
        }
    }
    /// <summary>
    /// Shows at most one stage label beside the title: stage 2 while drawState is 1, and stage 3
    /// for 3 and 7. Any other state hides both.
    /// </summary>
    void LabelStagePosition()
    {
        float titleWidth = labelTitle.width;
        if (mData != null)
        {
            if (mData.drawState == 1)
            {
                labelStage2.gameObject.SetActive(true);
                labelStage3.gameObject.SetActive(false);
            }
            else if (mData.drawState == 3 || mData.drawState == 7)
            {
                labelStage2.gameObject.SetActive(false);
                labelStage3.gameObject.SetActive(true);
            }
            else
            {
                // Both stage labels are hidden for states outside 1, 3 and 7.
                labelStage2.gameObject.SetActive(false);
                labelStage3.gameObject.SetActive(false);
            }
        }
        // Both labels sit right after the title's width, e.g. a width of 200 places them at x =
        // -148, y = 42.
        labelStage2.transform.localPosition = new Vector3(-348 + titleWidth, 42, 0);
        labelStage3.transform.localPosition = new Vector3(-348 + titleWidth, 42, 0);
    }
    /// <summary>
    /// Shows the diamond reward of the next tier and records that tier in step: state 0 gives
    /// diamond1 and step 0, state 1 gives diamond2 and step 1, state 3 gives diamond3 and step 2.
    /// State 7 hides the reward and keeps step, and any other state changes nothing.
    /// </summary>
    public void DiamondValue()
    {
        if (mData != null)
        {
            labelDiamondValue.gameObject.SetActive(true);
            if (mData.drawState == 0)
            {
                labelDiamondValue.text = mData.achieve.diamond1.ToString();
                objDiamond.SetActive(true);
                step = 0;
            }
            else if (mData.drawState == 1)
            {
                labelDiamondValue.text = mData.achieve.diamond2.ToString();
                objDiamond.SetActive(true);
                step = 1;
            }
            else if (mData.drawState == 3)
            {
                labelDiamondValue.text = mData.achieve.diamond3.ToString();
                objDiamond.SetActive(true);
                step =2;
            }
            else if (mData.drawState == 7)
            {
                labelDiamondValue.gameObject.SetActive(false);
                objDiamond.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Chooses which medals, shadows, claim button and progress bar are visible, and sets target.
    /// Each block pairs one drawState with its tier target. Within a pair the &gt;= test comes
    /// first, so a value exactly equal to the target counts as reached and shows the claim button.
    /// </summary>
    public void DrawRecord()
    {
        if (mData != null)
        {
            // State 0 with copper reached: the copper medal appears, its tween starts and the
            // claim button turns on.
            if (mData.value >= mData.achieve.target1 && mData.drawState == 0)
            {
                objGrayBack.SetActive(false);
                objCopper.SetActive(true);
                tsCopper.enabled = true;
                objSilver.SetActive(false);
                objGold.SetActive(false);
                 objCopperShadow.SetActive(false);//老铜背景变暗
                target = mData.achieve.target1;
                BtnDraw.gameObject.SetActive(true);
                objProgress.SetActive(true);
            }
            else if (mData.value <= mData.achieve.target1 && mData.drawState == 0)
            {
                objGrayBack.SetActive(true);
                objCopper.SetActive(false);
                objSilver.SetActive(false);
                objGold.SetActive(false);
          
                target = mData.achieve.target1;
                BtnDraw.gameObject.SetActive(false);
                objProgress.SetActive(true);
            }
            // State 1 with target2 reached: copper stays as already earned, silver appears with
            // its tween, and the button turns on.
            if (mData.value >= mData.achieve.target2 && mData.drawState == 1)
            {
                objGrayBack.SetActive(false);
                objCopper.SetActive(true);
                objSilver.SetActive(true);
                objGold.SetActive(false);
                tsSilver.enabled = true;
                objCopperShadow.SetActive(false);//老铜背景变暗
                objSilverShadow.SetActive(false);

                target = mData.achieve.target2;
                BtnDraw.gameObject.SetActive(true);
                 objProgress.SetActive(true);
            }
            else if (mData.value <= mData.achieve.target2 && mData.drawState == 1)
            {
                objGrayBack.SetActive(true);
                objCopper.SetActive(true);
                objSilver.SetActive(false);
                objGold.SetActive(false);
                objCopperShadow.SetActive(false);//老铜背景变暗
          
                target = mData.achieve.target2;
                BtnDraw.gameObject.SetActive(false);
                 objProgress.SetActive(true);
            }
            // State 3 with target3 reached: copper and silver stay shown, and gold appears with
            // its tween.
            if (mData.value >= mData.achieve.target3 && mData.drawState == 3)
            {
                objGrayBack.SetActive(false);
                objCopper.SetActive(true);
                objSilver.SetActive(true);
                objGold.SetActive(true);
                objCopperShadow.SetActive(false);//老铜背景变暗
                objSilverShadow.SetActive(false);
                objGoldShadow.SetActive(false);
                tsGold.enabled = true;

                target = mData.achieve.target3;
                BtnDraw.gameObject.SetActive(true);
                objProgress.SetActive(true);
            }
            else if (mData.value <= mData.achieve.target3 && mData.drawState == 3)
            {
                objGrayBack.SetActive(true);
                objCopper.SetActive(true);
                objSilver.SetActive(true);
                objGold.SetActive(false);
                objCopperShadow.SetActive(false);//老铜背景变暗
                objSilverShadow.SetActive(false);
              
                target = mData.achieve.target3;
                BtnDraw.gameObject.SetActive(false);
                objProgress.SetActive(true);
            }
            // State 7, all claimed: all three medals are shown, with no button and no progress
            // bar. This branch needs value to be at least target3, so a lower value leaves the
            // visibility set by earlier calls as it was.
            if (mData.value >= mData.achieve.target3 && mData.drawState == 7)
            {
                objGrayBack.SetActive(true);//鉴于美术需求更改了美术资源更改为true
                objCopper.SetActive(true);
                objSilver.SetActive(true);
                objGold.SetActive(true);
                objCopperShadow.SetActive(false);//老铜背景变暗
                objSilverShadow.SetActive(false);
                objGoldShadow.SetActive(false);

                target = mData.achieve.target3;
                BtnDraw.gameObject.SetActive(false);
                objProgress.SetActive(false);
            }
        }
    }
    //Title string -语言
    void GetDescription(int type)
    {
        // Picks a localized format string by achievement type and fills its placeholder with
        // target. The ids run from 350003 to 350024 in branch order. A type matching no branch
        // leaves labelDescription unchanged, which on a reused row means the previous record's
        // text.
        if (type == Achieve.TYPE_ADVART)
        {
            if (mData != null)
            {
                // target is the value DrawRecord has just set, so the sentence names the threshold
                // of the tier in progress.
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350003), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350003), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_BOOTH_GET_MONEY)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350004), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350004), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_BOOTH_COST_MONEY)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350005), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350005), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_CHARGE)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350006), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350006), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_CHECKIN)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350007), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350007), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_CHEST)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350008), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350008), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_DIARY)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350009), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350009), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_DRAW)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350010), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350010), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_FEED)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350011), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350011), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_FREE_ANIMAL)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350012), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350012), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_FRIENDS_COUNT)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350013), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350013), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_INVITE_FRIEND)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350014), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350014), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_MIX_JEWEL)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350015), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350015), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_MIX_CROWN)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350016), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350016), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_MIX_FRAGMEN)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350017), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350017), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_QUEST)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350018), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350018), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_STEAL)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350019), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350019), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_SHIPPING_HELP)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350020), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350020), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_SHIPPING_GET_MONEY)
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350021), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350021), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_SHIPPING_REPUTATION) // 个性化 总和
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350022), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350022), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_RELEASE) // 个性化 最大值
        {
            if (mData != null)
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350023), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350023), mData.achieve.target1);
            }
        }
        else if (type == Achieve.TYPE_USERLINK_DRAW) // 一键比赛积分
        {
            if (mData != null)
            {
                // Like every branch above, the format string receives the current tier's target,
                // not the record's progress value.
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350024), target);
            }
            else
            {
                labelDescription.text = string.Format(InstanceMng.instance.GetDesc(350024), mData.achieve.target1);
            }
        }
    }
}
