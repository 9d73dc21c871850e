/*
 * Drives a collection-activity panel that moves through three time-based phases (collecting,
 * submitting, ended) and lets the player submit held props for exp, money or diamonds. UpdateInfo
 * is the central refresh: it reads the current activity item and the matching prop, fills the
 * reward labels, recomputes the slider quantity through OnNumChange and then picks the phase view
 * in UpdateState. Submission runs OnClickSubmit to open the popup, OnClickTrue to send the chosen
 * count, and OnTrueItem to handle the result, with UnClick gating the confirm button on the prop
 * stock. mItem and prop are shared state that only UpdateInfo reassigns, so UpdateInfo must run
 * before the handlers that read them.
 */
using UnityEngine;

public class CollectData
{
    public ActivityItem activityItem;
    public int activitytime;
}
public class PanelCollect : PanelLogic 
{
    public UILabel labelReward;//奖励数量
    public UILabel labelStartTime;//开始时间
    public UILabel labelEndTime;//结束时间
    public UILabel labelTitle;//活动介绍
    public UILabel labelActiviteTime;//活动时间
    public UILabel labelHarvest;//共丰收了
    public UILabel labelCollectSubmit;//收集藏品description
    public UILabel labelCollectDescribe;//收集藏品
    public UILabel labelSubmit;//提交藏品
    public UILabel labelSubmitDescribe;//提交藏品
    public UILabel labelEnd;	//藏品活动已结束
    public UILabel labelEndSubmit;	//活动已结束
    public UILabel labelPropPrice;	//提交活动数量
	public UILabel labelValue;			//提交数量
	public UILabel labelTotalValue;		//共有数量
	public UILabel labelPropName;	//道具的名
	public UILabel labelPrice;		//单价
	public UILabel labelNumber;		//数量
	public UILabel labelTotalPrice;	//共计
	public UILabel labelTrue;
	public UILabel labelCancel;

	public UIButton ButTrue;		   						//确认按钮

	public UnityEngine.GameObject objCollect;		//藏品的状态
	public UnityEngine.GameObject objSubmit;			//上交藏品状态
	public UnityEngine.GameObject objEnd;				//藏品已结束

	public UnityEngine.GameObject objPopup;      //确认弹出界面
    
	public UITexture TexAnimal;			//动物头像
	public UITexture TexProp;				//道具头像
	public UITexture EndTexAnimal;     //动物头像
	public UITexture EndTexProp;       //道具头像
	public UITexture TexIcon;			   //弹出界面的头像

	public UISprite spriteIcon;                  //收集按钮上奖励的图片
	public UISprite spritePopupIcon;             //弹出界面奖励的图片
	public UISprite spriteTotleIcon;			 //弹出图片合计的图片icon

    public UISlider sliderNum;					//数量的滑块
	public UILabel labelPropNum;				//数量

    /// <summary>
    /// Quantity chosen on the slider, and the amount passed to Submit when the player confirms.
    /// </summary>
    private int mPropNum;						//数量
    private int mOldPropNum;					//原始数量
    /// <summary>
    /// Upper bound for the slider: the prop count capped at 99.
    /// </summary>
    private int mPropMaxNum;					//最大数量	总共有多少道具
    /// <summary>
    /// Holds the total reward for the chosen quantity, not the price of a single prop.
    /// </summary>
    private int mPropPrice;						//单个道具的价格
    private UserProp prop;					//道具
    private ActivityItem mItem;				//藏品的数据

    public void OnClickBack()
    {
        InstanceMng.instance.uiMng.PopState();
    }

	protected override void OnOpen ()
	{
        UpdateInfo();
	}

	protected override void OnClose ()
	{
		TexAnimal.mainTexture = null;
		TexProp.mainTexture = null;
		TexIcon.mainTexture = null;

        EndTexAnimal.mainTexture = null;
        EndTexProp.mainTexture = null;
	}

    private void Awake()
    {
        labelTitle.text = InstanceMng.instance.GetDesc(190003);
        labelActiviteTime.text = InstanceMng.instance.GetDesc(190004);
        labelHarvest.text = InstanceMng.instance.GetDesc(190005);
    }

	//点击提交按钮
  	public void OnClickSubmit(){
  		if (mItem.exp > 0) {
            spritePopupIcon.spriteName = "general_01";
            spriteTotleIcon.spriteName = "general_01";
  			labelValue.text = mItem.exp.ToString ();
  		}else if (mItem.money > 0) {
            spritePopupIcon.spriteName = "general_05";
            spriteTotleIcon.spriteName = "general_05";
  			labelValue.text = mItem.money.ToString ();
  		} else if(mItem.diamond>0){
            spritePopupIcon.spriteName = "general_06";
            spriteTotleIcon.spriteName = "general_06";
  			labelValue.text = mItem.diamond.ToString ();
  		}
		objPopup.SetActive(true);
        // Moving the slider to 1 selects the largest quantity, mPropMaxNum, by the formula in
        // OnNumChange.
        sliderNum.value = 1f;
	}

	/// <summary>
	/// The confirm button is enabled only when the player holds at least one of the activity prop.
	/// </summary>
	public void UnClick(){		//无动物按钮不可以点击
        if (prop == null)
        {
            ButTrue.isEnabled = false;
        }
        else if (prop.count == 0)
        {
            ButTrue.isEnabled = false;
        }
        else {
            ButTrue.isEnabled = true;
        }
	}
	//点击确认提交按钮
	public void OnClickTrue(){
		// The end time is checked again on confirm because the panel may have been opened during
		// the submit phase and left open until the activity ended.
		if (LogicTime.curTime.AsLong() >= mItem.endTime) {
            PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(190013), InstanceMng.instance.GetDesc(10001));
			OnClickCancel ();
		} else {
			InstanceMng.instance.GetLogicModule<ICollect>().Submit(mPropNum, OnTrueItem);
		}
        // This refresh runs right after Submit is called, whatever its status, and OnTrueItem
        // refreshes again when the callback reports success.
        this.UpdateInfo();
        this.UnClick();
	}

	//点击确认按钮收到回调
	private void OnTrueItem(int statusCode){	
		// Status 0 refreshes the panel with the new prop count, and status 3 shows the same ended
		// alert as OnClickTrue. Any other code only closes the popup.
		switch(statusCode){
		case 0:
            UpdateState();
			UpdateInfo();
			break;
		case 3:
			PopupMsgBox.Alert(null, InstanceMng.instance.GetDesc(190013), InstanceMng.instance.GetDesc(10001));
			break;
		}
		OnClickCancel ();
	}

	//点击取消按钮
	public void OnClickCancel(){
		objPopup.SetActive(false);
	}

	//通过滑块改变数量
	public void OnNumChange(){
        if (prop != null)
        {
            
        
            if (prop.count != 0)
            {
                if (prop.count <= 99)
                {
                    mPropMaxNum = prop.count;
                }
                else
                {
                    mPropMaxNum = 99;
                }
                // Linear mapping: with 150 props the cap gives a maximum of 99, and slider 0.5
                // gives 1 + 0.5 × 98 = 50. Slider 0 always gives 1. With a single prop the result
                // is 1 for any slider value.
                mPropNum = System.Convert.ToInt32(1 + sliderNum.value * (mPropMaxNum - 1));
               
                labelPropNum.text = mPropNum.ToString();
                
                // This condition holds for any positive quantity, so the price is recomputed on
                // nearly every slider move.
                if(mPropNum != mOldPropNum || mPropNum > 0)
                {
                    if (mItem.exp > 0)
                    {
                        mOldPropNum = mPropNum;
                        mPropPrice = mPropNum * mItem.exp;
                        labelPropPrice.text = mPropPrice.ToString();
                    }
                    else if (mItem.money > 0)
                    {
                        mOldPropNum = mPropNum;
                        mPropPrice = mPropNum * mItem.money;
                        labelPropPrice.text = mPropPrice.ToString();
                    }
                    else
                    {
                        mOldPropNum = mPropNum;
                        mPropPrice = mPropNum * mItem.diamond;
                        labelPropPrice.text = mPropPrice.ToString();
                    }

                }
            }else{
				labelPropNum.text = "0";
				labelPropPrice.text = "0";
				sliderNum.value = 1f;	
			}
        }
        else
        {
            labelPropNum.text = "0";
            labelPropPrice.text = "0";
            sliderNum.value = 1f;
        }
    }

	//更新 数据　状态
    public void UpdateInfo()
    {
        mItem = InstanceMng.instance.GetLogicModule<ICollect>().activityItem;
        prop = InstanceMng.instance.GetLogicModule<IProp>().GetProp(mItem.prop.id,Prop.TYPE_ALL);

        labelStartTime.text = GameTool.DateStringFromInt(mItem.startTime);
        labelEndTime.text = GameTool.DateStringFromInt(mItem.endTime);

        // Money is shown first as a fallback, so if exp, money and diamond are all zero, the label
        // shows the money value and the sprite is left unchanged.
        labelReward.text = mItem.money.ToString();
	    if (mItem.exp > 0) {
            spriteIcon.spriteName = "general_01";
            labelReward.text = mItem.exp.ToString();
	    } else if (mItem.money > 0) {
            spriteIcon.spriteName = "general_05";
            labelReward.text = mItem.money.ToString();
		} else if(mItem.diamond>0){
            spriteIcon.spriteName = "general_06";
            labelReward.text = mItem.diamond.ToString();
		}
        // OnNumChange runs here so the quantity and price labels match the freshly loaded prop
        // count.
        OnNumChange();
        UpdateState();
        
    }
	//更新动态数据
    private void UpdateState()
    {
        if (LogicTime.curTime.AsLong() >= mItem.endTime)  //活动已结束
        {
            objCollect.SetActive(false);
            objSubmit.SetActive(false);
            objEnd.SetActive(true);
            labelEnd.text = InstanceMng.instance.GetDesc(190007);
            labelEndSubmit.text = InstanceMng.instance.GetDesc(190006);
            AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mItem.prop.animalDefId);
            // Textures load through callbacks, so the panel may show empty images until they
            // arrive.
            InstanceMng.instance.resLoader.GetUITex(def.portrait, (resPath, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && TexAnimal != null)
                {
                    EndTexAnimal.mainTexture = tex;
                }
            }, null);
            InstanceMng.instance.resLoader.GetUITex(mItem.prop.icon, (resPath, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && TexProp != null)
                {
                    EndTexProp.mainTexture = tex;
                }
            }, null);
        }
        else if (LogicTime.curTime.AsLong() >= mItem.startTime)   //提交阶段
        {
            objCollect.SetActive(false);
            objSubmit.SetActive(true);
            objEnd.SetActive(false);
            labelSubmit.text = InstanceMng.instance.GetDesc(190006);
            labelPrice.text = InstanceMng.instance.GetDesc(70014);
            labelNumber.text = InstanceMng.instance.GetDesc(190009);
            labelTotalPrice.text = InstanceMng.instance.GetDesc(190010);
            labelTrue.text = InstanceMng.instance.GetDesc(190011);
            labelCancel.text = InstanceMng.instance.GetDesc(10002);
            AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mItem.prop.animalDefId);
            InstanceMng.instance.resLoader.GetUITex(def.portrait, (resPath, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && TexAnimal != null)
                {
                    TexAnimal.mainTexture = tex;
                }
            }, null);
            InstanceMng.instance.resLoader.GetUITex(mItem.prop.icon, (resPath, obj, param) =>
            {
                Texture tex = obj as Texture;
                if (tex != null && TexProp != null)
                {
                    TexIcon.mainTexture = tex;
                    TexProp.mainTexture = tex;
                }
            }, null);
            // The activity's animal name is formatted into the submit description text.
            labelSubmitDescribe.text = string.Format(InstanceMng.instance.GetDesc(190002), GameTool.GetStringByLanguage(def.name));
            labelPropName.text = GameTool.GetStringByLanguage(mItem.prop.name);
            // The button state is refreshed because the submit view appears only in this phase.
            UnClick();
        }
        else if (LogicTime.curTime.AsLong() >= mItem.informTime)  	//收集阶段
        {
            objCollect.SetActive(true);
            objSubmit.SetActive(false);
            objEnd.SetActive(false);
            labelCollectDescribe.text = string.Format(InstanceMng.instance.GetDesc(190001), GameTool.GetStringByLanguage(mItem.description));
            labelCollectSubmit.text = InstanceMng.instance.GetDesc(190006);
        }
        
    }
}
