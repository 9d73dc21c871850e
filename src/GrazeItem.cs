/*
 * Shows one grazing animal: portrait, name, age border, the icon of its youth-stage product, and a
 * production progress bar. SetData resolves the definition through IAnimal, starts two async
 * texture loads, then runs UpdateState once. UpdateEx is the repeated refresh and does work only
 * while the component is enabled and its widget is visible. OnClickDetail notifies the PanelStore,
 * stores the animal's id and definition id in the UI info, then pushes the card state. It relies
 * on Init having been called first.
 */
using UnityEngine;

/// <summary>
/// 放牧栏的什么玩意儿条目
/// </summary>
public class GrazeItem :MonoBehaviour{

    /// <summary>
    /// 动物整体
    /// </summary>
    public UIWidget widgetHelp;

    /// <summary>
    /// 动物名字
    /// </summary>
    public UILabel labelName;

    /// <summary>
    /// 动物年龄
    /// </summary>
    public UISprite spriteAge;

    /// <summary>
    /// 动物贴图
    /// </summary>
    public UITexture texAnimal;

    /// <summary>
    /// 动物完成进度条
    /// </summary>
    public UISlider sliderProduce;

    /// <summary>
    /// 动物产出道具的贴图
    /// </summary>
    public UITexture texProp;

    /// <summary>
    /// 条目产出状态  否无法产出
    /// </summary>
    public GameObject objProduce;

    /// <summary>
    /// 条目产出状态   可领状态
    /// </summary>
    public GameObject objFull;

    /// <summary>
    /// 条目无法产出的提示文本
    /// </summary>
    public UILabel labelCanNot;

    /// <summary>
    /// 大界面，放牧栏的大界面
    /// </summary>
    private PanelStore mPanelStore;

    /// <summary>
    /// 条目动物数据
    /// </summary>
    private Animal mData;

    /// <summary>
    /// 条目动物的动物定义数据
    /// </summary>
    private AnimalDef mAnimalDef;

    /// <summary>
    /// 初始化函数
    /// </summary>
    /// <param name="panel"></param>
    public void Init(PanelStore panel) {
        mPanelStore = panel;
    }


    /// <summary>
    /// 设置数据，包括动物的数据和动物定义的数据
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Animal data) {
        mData = data;
        // Null data clears both textures and returns before UpdateState. UpdateState dereferences
        // mData, so UpdateEx must not reach it for an emptied item.
        if (mData == null)
        {
            mAnimalDef = null;
            texAnimal.mainTexture = null;
            texProp.mainTexture = null;
            return;
        }

        mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
        labelName.text = mData.GetName();
        InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, (resPath, obj, param) =>
        {
            Texture tex = obj as Texture;
            if (tex != null && texAnimal != null)
            {
                texAnimal.mainTexture = tex;
            }
        });
        // The product icon always comes from producePropYouth, whatever the animal's current age
        // is.
        InstanceMng.instance.resLoader.GetUITex(mAnimalDef.producePropYouth.icon, (resPath, obj, param) =>
        {
            Texture tex = obj as Texture;
            if(tex != null && texProp != null)
            {
                texProp.mainTexture = tex;
            }
        });
        UpdateState();
    }

    /// <summary>
    /// 点击条目，先通知放牧栏的大UI类，然后调用界面跳转
    /// </summary>
    public void OnClickDetail() {
        mPanelStore.SelectGrazeItem();
        InstanceMng.instance.uiMng.uiInfo.cardAnimalId = mData.id;
        InstanceMng.instance.uiMng.uiInfo.cardAnimalDefId = mData.animalDefId;
        InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.CARD);
    }

    /// <summary>
    /// 可见状态下 UI将更新信息
    /// </summary>
    public void UpdateEx() {
        // Items that are disabled or whose widget is not currently visible skip the refresh.
        if (!enabled || !widgetHelp.isVisible)
        {
            return;
        }

        UpdateState();
    }

    /// <summary>
    /// 条目状态更新函数
    /// </summary>
    private void UpdateState()
    {
        switch (mData.age)
        {
            case Animal.AGE_CHILD: spriteAge.spriteName = "general_bianjiao"; break;
            case Animal.AGE_YOUTH: spriteAge.spriteName = "general_chengsebianjiao"; break;
            case Animal.AGE_OLD: spriteAge.spriteName = "general_huangguanbianjiao"; break;
        }

        // The collectable marker is reset on every refresh and turned back on only when the
        // production timer has run out.
        objFull.SetActive(false);

        // Production shows only when produceState is set and calories are above zero. Zero
        // calories falls to the other branch: a half-transparent icon, the blocking overlay, no
        // slider, and description 220015.
        if (mData.produceState && mData.curCalories > 0)
        {
            objProduce.SetActive(false);
            texProp.alpha = 1.0f;

            sliderProduce.gameObject.SetActive(true);
            // dt is the time left until the next product, in LogicTime's units.
            long dt = mData.produceTimeNext - LogicTime.curTime.AsLong();

            if (dt > 0)
            {
                // Progress is the fraction of the cycle already elapsed. For example, with
                // produceDuration 600 and dt 150, the value is 1 - 150/600 = 0.75.
                sliderProduce.value = 1.0f - (float)dt / (float)mAnimalDef.produceDuration;
            }
            else
            {
                // dt of zero or less means the product is ready: the bar is full and objFull is
                // shown.
                sliderProduce.value = 1.0f;
                objFull.SetActive(true);
            }

        }
        else
        {
            objProduce.SetActive(true);
            texProp.alpha = 0.5f;
            
            sliderProduce.gameObject.SetActive(false);

            labelCanNot.text = InstanceMng.instance.GetDesc(220015);
        }
    }
}
