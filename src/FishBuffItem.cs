/*
 * Fills one buff row from a Buff record. The buff icon is loaded by path through the shared
 * resource loader, and the buff type decides how the addition label and the animal portrait are
 * shown. The portrait comes from the animal definition of the current fishing activity.
 */
using UnityEngine;

public class FishBuffItem : MonoBehaviour
{
    public UITexture texAnimal;

    public UITexture texBuff;

    //UILabel
    public UILabel labelAddition;

    private Buff mData;

    public void SetData(Buff data)
    {
        mData = data;
        // A null buff returns before anything is touched, so the row keeps whatever the previous
        // call showed.
        if (mData == null)
        {
            return;
        }
        InstanceMng.instance.resLoader.GetUITex(mData.icon, delegate(string resPath, object obj, object param)
        {
            Texture t = obj as Texture;
            if (t != null && texBuff != null)
            {
                texBuff.mainTexture = t;
            }
        }, null, null);
        ClimbTowerData actData = InstanceMng.instance.GetLogicModule<IFishing>().fishingData;
        if (mData.type == Buff.TYPE_REWARD_RATE_INCRECED)
        {
            // Rate buffs show the value as a percent, so a value of 20 gives "20%". The portrait
            // of the activity's animal is shown next to it.
            labelAddition.text = string.Format("{0}%", mData.value);
            AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(actData.activity.animalDefId);
            InstanceMng.instance.resLoader.GetUITex(def.portrait, delegate(string resPath, object obj, object param)
            {
                Texture t = obj as Texture;
                if (t != null && texAnimal != null)
                {
                    texAnimal.mainTexture = t;
                }
            }, null, string.Empty);
        }
        else if (mData.type == Buff.TYPE_SHIPPING_TIME_SHORTED)
        {
            labelAddition.text = string.Format("{0}s", mData.value);
            texAnimal.mainTexture = null;
        }
        else if (mData.type == Buff.TYPE_REWARD_COUNT_INCRECED)
        {
            texAnimal.mainTexture = null;
            labelAddition.text = string.Empty;
        }
    }
}
