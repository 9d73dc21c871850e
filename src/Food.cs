/*
 * Food item moving from FS_ATTRACT to FS_USE to FS_END. While attracting with no holders it counts
 * toward aliveTime and then expires; animals hold it through useCount, and a used item ends when
 * the last holder releases it. Both endings lower FoodInfo.dropCount, raising the bag count it
 * reports.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    public SpriteRenderer spriteRender;
    public float aliveTime = 0f;
    private int mUseCount = 0;
    private FoodState mFoodState = FoodState.FS_ATTRACT;
    private FoodInfo mFoodInfo;
    private float mAliveTimer = 0f;

    public int useCount
    {
        get
        {
            return mUseCount;
        }
        set
        {
            if (mUseCount != value)
            {
                mUseCount = value;
                // Releasing an item still in FS_ATTRACT only lets its alive timer resume where it
                // paused.
                if (mUseCount == 0 && mFoodState == FoodState.FS_USE)
                {
                    mFoodInfo.dropCount--;
                    mFoodState = FoodState.FS_END;
                }
            }
        }
    }

    public FoodState foodState
    {
        get
        {
            return mFoodState;
        }
        set
        {
            mFoodState = value;
        }
    }

    public FoodInfo foodInfo
    {
        get
        {
            return mFoodInfo;
        }
    }

    public void Init(FoodInfo info)
    {
        // Resets pooled state; incrementing dropCount lowers the bag count that FoodInfo reports.
        this.mFoodState = FoodState.FS_ATTRACT;
        this.mAliveTimer = 0;

        this.mFoodInfo = info;
        this.mFoodInfo.dropCount++;

        Texture2D tex2d = Resources.Load(info.userProp.prop.dropIcon, typeof(Texture2D)) as Texture2D;
        
        spriteRender.sprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (mUseCount == 0 && mFoodState == FoodState.FS_ATTRACT)
        {
            mAliveTimer += Time.deltaTime;
            if (mAliveTimer >= aliveTime)
            {
                mFoodInfo.dropCount--;
                mFoodState = FoodState.FS_END;
                gameObject.SetActive(false);
            }
        }
    }
}
