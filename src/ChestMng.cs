/*
 * Keeps one chest instance: CreateChest instantiates it from pfChest once, then only moves and
 * reactivates it, and Clear hides it.
 */
using UnityEngine;

public class ChestMng : MonoBehaviour
{
    public GameObject pfChest;
    private GameObject mChestObj;

    public Chest CreateChest(Vector3 pos)
    {
        if (mChestObj)
        {
            mChestObj.transform.position = pos;
        }
        else
        {
            mChestObj = GameTool.Inst(pfChest, pos, null);
        }
        mChestObj.SetActive(true);

        return mChestObj.GetComponent<Chest>();
    }
    public void Clear()
    {
        if (mChestObj) mChestObj.SetActive(false);
    }
}
