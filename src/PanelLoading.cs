/*
 * Drives the startup loading screen. On open it queues a fixed list of LoadItem tasks and runs
 * them one after another, each task calling DoLoad when its request completes. DoLoad sets the
 * target progress from how many tasks remain, and Update eases the slider toward that target every
 * frame. Once the queue is empty, FinishLoad waits briefly and switches scene according to the
 * user's state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//==========================================================================
//FileName：PanelLoading.cs
//Desc：加载界面逻辑。
//==========================================================================
public class PanelLoading : PanelLogic
{
    private const int SLIDER_SPEED = 5;
    //==========================================================================
    //进度条
    public UISlider sliderProgress;
    //==========================================================================
    //进度条文字
    public UILabel labelProgress;

    //目标进度
    private float mTargetProgress;

    private int mItemCount;

    //加载列表
    private LinkedList<LoadItem> mLoadItems = new LinkedList<LoadItem>();

    //==========================================================================
    //FuncName：Awake
    //Desc：Unity Awake回调。
    //Args：void
    //Return：void
    //==========================================================================
    void Awake()
    {
        // The panel starts inactive until it is opened.
        gameObject.SetActive(false);
    }

    //==========================================================================
    //FuncName：Update
    //Desc：Unity Update回调。
    //Args：void
    //Return：void
    //==========================================================================
    void Update()
    {
        float progress = sliderProgress.value;
        // Stops once the slider is within 0.001 of the target. Otherwise it moves a fraction
        // deltaTime × 5 of the remaining gap, about 8% per frame at 60 fps, so the bar slows as it
        // nears the target.
        if (Mathf.Abs(progress - mTargetProgress) < 0.001f)
        {
            return;
        }
        //在这里做Lerp，专门为了实现进度条的平滑动画
        progress = Mathf.Lerp(progress, mTargetProgress, Time.deltaTime * SLIDER_SPEED);
        sliderProgress.value = progress;
    }

    //==========================================================================
    //FuncName：OnOpen
    //Desc：界面打开时回调。
    //Args：void
    //Return：void
    //==========================================================================
    protected override void OnOpen()
    {
        mTargetProgress = 0.0f;
        // Resets both the target and the slider, so the bar does not ease down from the previous
        // run's full value.
        sliderProgress.value = mTargetProgress;

        InitLoad();
        DoLoad();
    }

    //==========================================================================
    //FuncName：SetProgress
    //Desc：设置加载进度。
    //Args：
    //  float progress 进度。
    //Return：void
    //==========================================================================
    void SetProgress(float progress)
    {
        mTargetProgress = progress;
    }

    //==========================================================================
    //FuncName：InitLoad
    //Desc：初始化资源加载，指定所有的加载流程。
    //      将大型加载任务按照功能拆分成子任务。
    //Args：void
    //Return：void
    //==========================================================================
    void InitLoad()
    {
        // Sets PanelWait's hide flag for the whole load; FinishLoad clears it again.
        PanelWait.instance.hide = true;

        // Tasks run strictly in the order added, since each one starts only after the previous one
        // reports back.
        mLoadItems.Clear();

        //加载服务器时间
        mLoadItems.AddLast(new TimeLoadItem(this));
        //加载动物定义
        mLoadItems.AddLast(new AnimalLoadItem(this));

        //加载钻石定义
        mLoadItems.AddLast(new JewelDefLoadItem(this));

        //加载道具信息
        mLoadItems.AddLast(new PropLoadItem(this));

        //加载合成信息
        mLoadItems.AddLast(new MixLoadItem(this));

        //加载任务信息
        mLoadItems.AddLast(new QuestLoadItem(this));

        //加载图鉴
        mLoadItems.AddLast(new CategoryLoadItem(this));

        //加载用户基本信息
        mLoadItems.AddLast(new UserLinkLoadItem(this));

        //加载商城信息
        mLoadItems.AddLast(new MarketLoadItem(this));

        //加载Privilege信息
        mLoadItems.AddLast(new PrivilegeLoadItem(this));

        //加载MainPanel依赖数据
        mLoadItems.AddLast(new MainPanelLoadItem(this));

        //加载装饰定义
        mLoadItems.AddLast(new DecorateDefLoadItem(this));

        //加载鱼饵定义
        mLoadItems.AddLast(new FishFoodLoadItem(this));

        // Total number of tasks, 13 here, used as the denominator for progress.
        mItemCount = mLoadItems.Count;
    }

    //==========================================================================
    //FuncName：DoLoad
    //Desc：执行加载单个加载任务。递归
    //Args：void
    //Return：void
    //==========================================================================
    public void DoLoad()
    {
        //设置target进度
        SetProgress(1.0f - (float)mLoadItems.Count / mItemCount);

        // Progress is computed before the next task is removed, so it counts completed tasks. With
        // 13 in total, the first call gives 0, and the call after three tasks have finished gives
        // 1 - 10/13 ≈ 0.23.
        if (mLoadItems.Count > 0)
        {
            LoadItem item = mLoadItems.First.Value;
            // The task is removed before Load runs, so a callback that fires inside Load already
            // sees the shortened queue.
            mLoadItems.RemoveFirst();
            item.Load();
        }
        else
        {
            StartCoroutine(FinishLoad());
        }
    }

    //==========================================================================
    //FuncName：FinishLoad
    //Desc：加载完成并，跳转到主场景。
    //Args：void
    //Return：void
    //==========================================================================
    IEnumerator FinishLoad()
    {
        PanelWait.instance.hide = false;
        SetProgress(1.0f);
        //拖慢了切换进度，让进度条走完。
        yield return new WaitForSeconds(1.0F);

        // A user in the new state goes to the Comic scene; anyone else goes to Lobby with the
        // notice panel set to open automatically.
        if (User.mainUser.state == User.STATE_NEW)
        {
            Scene.LoadScene("Comic");
        }
        else
        {
            Scene.autoPanel = UIState.NOTICE;
            Scene.LoadScene("Lobby");
        }
    }
}
