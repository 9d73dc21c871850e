/*
 * Shows one stored animal in the store panel's list. SetData looks up the animal's definition
 * through the IAnimal logic module, fills the name, loads the portrait asynchronously and picks an
 * age border sprite. Both click handlers call into the PanelStore given to Init, so Init must run
 * before any click.
 */
using UnityEngine;

/// <summary>
/// 仓库里的动物信息条目
/// </summary>
public class AnimalItem : MonoBehaviourClicker
{
    /// <summary>
    /// 动物名称文本框
    /// </summary>
    public UILabel labelName;

    /// <summary>
    /// 动物的年龄
    /// </summary>
    public UISprite spriteAge;

    /// <summary>
    /// 动物的图像
    /// </summary>
    public UITexture texAnimal;

    /// <summary>
    /// 选中
    /// </summary>
    public GameObject objSelected;

    /// <summary>
    /// 对应的动物数据
    /// </summary>
    private Animal mData;

    /// <summary>
    /// 对应的动物定义数据
    /// </summary>
    private AnimalDef mAnimalDef;

    /// <summary>
    /// 父面板引用
    /// </summary>
    private PanelStore mPanelStore;

    /// <summary>
    /// 数据外部通路
    /// </summary>
    public Animal data { get { return mData; } }

    public AnimalDef animalDef { get { return mAnimalDef; } }
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="panel"></param>
    public void Init(PanelStore panel)
    {
        mPanelStore = panel;
    }

    /// <summary>
    /// 是否选中
    /// </summary>
    /// <param name="val"></param>
    public void SetSelected(bool val)
    {
        objSelected.SetActive(val);
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Animal data)
    {
        mData = data;
        // A null animal clears the definition and portrait and hides the selection marker. The
        // name label and age sprite keep whatever the previous animal set.
        if (mData == null)
        {
            mAnimalDef = null;
            texAnimal.mainTexture = null;
            objSelected.SetActive(false);
            return;
        }

        labelName.text = mData.GetName();
        mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
        // The portrait arrives in a callback. Unity objects compare equal to null once destroyed,
        // so the check skips the assignment if the item's texture component is gone by then.
        InstanceMng.instance.resLoader.GetUITex(mAnimalDef.portrait, (resPath, obj, param) =>
        {
            Texture tex = obj as Texture;
            if (tex != null && texAnimal != null)
            {
                texAnimal.mainTexture = tex;
            }
        });

        // An age other than these three constants leaves spriteName unchanged, so the border from
        // the animal shown before stays visible.
        switch (mData.age)
        {
            case Animal.AGE_CHILD:
                spriteAge.spriteName = "general_bianjiao";
                break;
            case Animal.AGE_YOUTH:
                spriteAge.spriteName = "general_chengsebianjiao";
                break;
            case Animal.AGE_OLD:
                spriteAge.spriteName = "general_huangguanbianjiao";
                break;
        }
    }

    /// <summary>
    /// 点击选择该动物
    /// </summary>
    public void OnClickSelect()
    {
        mPanelStore.SelectAnimal(this);
    }

    /// <summary>
    /// This override of the MonoBehaviourClicker click hook reports an empty-area click to the
    /// panel instead of selecting. Selection only happens through OnClickSelect.
    /// </summary>
    protected override void OnClick_Lock()
    {
        mPanelStore.OnClickEmpty();
    }
}
