/*
 * Displays one reward from a drop group. Activity fragments clear the common icon and show the
 * fragment marker with the portrait of the current fishing activity's animal. Every other type
 * hides the marker and hands displayData to the common icon.
 */
using UnityEngine;

public class FishRewardItem : MonoBehaviour
{
    public UITexture texAnimal;

    public GameObject objFragment;

    public UICommonIcon texIcon;

    private DropGroupItem mData;
    public void SetData(DropGroupItem data)
    {
        mData = data;
        // Null data returns early, leaving the item's previous display in place.
        if (mData == null)
        {
            return;
        }
        if (mData.type == DropGroupItem.TYPE_ACTIVITY_FRAGMENT)
        {
            objFragment.SetActive(true);
            texIcon.SetCommonIcon(null);
            ClimbTowerData actData = InstanceMng.instance.GetLogicModule<IFishing>().fishingData;
            AnimalDef def = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(actData.activity.animalDefId);
            InstanceMng.instance.resLoader.GetUITex(def.portrait, delegate(string path, object obj, object param)
            {
                Texture t = obj as Texture;
                if (t != null && texAnimal != null)
                {
                    texAnimal.mainTexture = t;
                }
            }, null, string.Empty);
        }
        else
        {
            objFragment.SetActive(false);
            texIcon.SetCommonIcon(mData.displayData);
        }
    }
}
