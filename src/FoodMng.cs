/*
 * Holds the user's droppable food props and the food items in the scene. Reset builds a FoodInfo
 * list sorted by prop id, GetNextFoodInfo cycles through it, and CreateFood draws items from an
 * ObjectPool. Animals ask GetFood for the nearest attracting item; ended items go back to the pool
 * there, in periodic Update sweeps, and in Clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodMng : MonoBehaviour
{
    public GameObject prefabFood;
    private List<FoodInfo> mFoodInfos = new List<FoodInfo>();
    /// <summary>
    /// Index of the current FoodInfo; set from outside and advanced by GetNextFoodInfo.
    /// </summary>
    private int mFoodInfoIndex = 0;
    private LinkedList<Food> mFoods = new LinkedList<Food>();
    private ObjectPool mPool = new ObjectPool();
    private float mDeltaTime = 0;

    public int foodInfoIndex
    {
        set
        {
            mFoodInfoIndex = value;
        }
    }

    public void CreateFood(FoodInfo info, Vector3 pos)
    {
        SoundMng.Play("audio/sound/animal_food");

        GameObject foodObj = null;
        // With no unused pooled object a new instance is made and registered with the pool;
        // otherwise a free one moves to pos.
        if (mPool.unusedCount == 0)
        {
            foodObj = GameTool.Inst(prefabFood, pos, null);
            mPool.GrowObject(foodObj);
        }
        else
        {
            foodObj = mPool.GetObject();
            foodObj.transform.position = pos;
        }
        Food food = foodObj.GetComponent<Food>();
        food.Init(info);
        mFoods.AddLast(food);
    }

    /// <summary>
    /// Infos whose prop count reached 0 are removed from the list, with i advancing only past kept
    /// entries; only infos with undropped stock are returned, so count 3 with 3 dropped stays
    /// listed but is skipped.
    /// </summary>
    public List<FoodInfo> GetFoodInfos()
    {
        List<FoodInfo> list = new List<FoodInfo>();
        int i = 0;
        while (i < mFoodInfos.Count)
        {
            FoodInfo info = mFoodInfos[i];
            if (info.userProp.count == 0)
            {
                mFoodInfos.RemoveAt(i);
            }
            else
            {
                if (info.userProp.count - info.dropCount > 0)
                {
                    list.Add(info);
                }
                i++;
            }
        }
        return list;
    }

    /// <summary>
    /// Searches after the current index, then from 0 up to it: with 4 infos and index 2, the order
    /// is 3, 0, 1.
    /// </summary>
    public FoodInfo GetNextFoodInfo()
    {
        FoodInfo resultInfo = null;
        int resultIndex = mFoodInfoIndex;

        for (int i = mFoodInfoIndex + 1; i < this.mFoodInfos.Count; i++)
        {
            FoodInfo info = this.mFoodInfos[i];
            if (info.dropCount < info.userProp.count)
            {
                resultInfo = info;
                resultIndex = i;
                break;
            }
        }
        if (resultInfo == null)
        {
            for (int i = 0; i < this.mFoodInfoIndex; i++)
            {
                FoodInfo info = this.mFoodInfos[i];
                if (info.dropCount < info.userProp.count)
                {
                    resultInfo = info;
                    resultIndex = i;
                    break;
                }
            }
        }
        if (resultInfo != null)
        {
            mFoodInfoIndex = resultIndex;
            return resultInfo;
        }

        return null;
    }

    /// <summary>
    /// Returns the nearest attracting item by squared distance below 9999, pooling ended items on
    /// the way; node advances before removal so iteration survives it.
    /// </summary>
    public Food GetFood(Vector3 pos)
    {
        if (mFoods.Count == 0) return null;

        float dist = 9999;
        Food resultFood = null;

        var node = mFoods.First;
        while (node != null)
        {
            var currentNode = node;
            Food food = currentNode.Value;
            node = node.Next;

            if (food.foodState == FoodState.FS_END)
            {
                mPool.ReturnObject(food.gameObject);
                mFoods.Remove(currentNode);
            }
            else if (food.foodState == FoodState.FS_ATTRACT)
            {
                Vector3 dirVec = pos - food.transform.position;
                if (dirVec.sqrMagnitude < dist)
                {
                    resultFood = food;
                    dist = dirVec.sqrMagnitude;
                }
            }
        }
        return resultFood;
    }
    
    /// <summary>
    /// Ended items are returned to the pool whenever the accumulator passes the threshold.
    /// </summary>
    void Update()
    {
        mDeltaTime += Time.timeScale;
        mDeltaTime += (int)(Time.deltaTime * 1000);
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            var node = mFoods.First;
            while (node != null)
            {
                var currentNode = node;
                Food food = currentNode.Value;
                node = node.Next;

                if (food.foodState == FoodState.FS_END)
                {
                    mPool.ReturnObject(food.gameObject);
                    mFoods.Remove(currentNode);
                }
            }
            mDeltaTime = 0;
        }
    }

    /// <summary>
    /// Only props with a positive count are added, sorted by ascending prop id.
    /// </summary>
    public void Reset()
    {
        mFoodInfos.Clear();

        Dictionary<long, UserProp> propDict = InstanceMng.instance.GetLogicModule<IProp>().GetProps(Prop.TYPE_FOOD);
        foreach (UserProp userProp in propDict.Values)
        {
            if (userProp.count > 0)
            {
                mFoodInfos.Add(new FoodInfo(userProp));
            }
        }
        mFoodInfos.Sort((FoodInfo left, FoodInfo right) =>
        {
            if (left.userProp.prop.id > right.userProp.prop.id) return 1;
            else if (left.userProp.prop.id == right.userProp.prop.id) return 0;
            else return -1;
        });
    }
    public void Clear()
    {
        mFoodInfos.Clear();

        LinkedListNode<Food> listNode = mFoods.First;
        while (listNode != null)
        {
            GameObject tempFoodObj = listNode.Value.gameObject;
            tempFoodObj.SetActive(false);
            mPool.ReturnObject(tempFoodObj);
            listNode = listNode.Next;
        }
        mFoods.Clear();
    }
}
