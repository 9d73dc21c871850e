/*
 * Runs a chain of startup loading steps. Each LoadItem subclass asks one logic module, fetched
 * from InstanceMng by interface type, to fetch or prepare data. When that request completes, its
 * callback calls DoLoad on the PanelLoading the item was built with, and DoLoad starts the next
 * queued item. One item runs at a time, so each item must reach DoLoad exactly once: a callback
 * that never fires stops loading, and a second call would start an extra item. The subclasses
 * differ only in which request they make and what they do before handing back.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class LoadItem
{
    /// <summary>
    /// The panel that owns the queue; every subclass calls its DoLoad when its work completes,
    /// which advances loading to the next item.
    /// </summary>
    protected PanelLoading mPanelLoading;
    public LoadItem(PanelLoading panel)
    {
        mPanelLoading = panel;
    }
    /// <summary>
    /// Implementations start the work and return at once. Completion is reported later, by calling
    /// mPanelLoading.DoLoad from the request's callback, not by returning.
    /// </summary>
    public abstract void Load();
}

#region TimeLoadItem

public class TimeLoadItem : LoadItem
{
    public TimeLoadItem(PanelLoading panel) : base(panel)
    {}
    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<ISystem>().GetSystemTime(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}

#endregion

#region AnimalLoadItem

public class AnimalLoadItem : LoadItem
{
    public AnimalLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        LoadAnimalDef();
    }

    void LoadAnimalDef()
    {
        // Chains two requests inside one item: the list request starts only from CheckAnimalDef's
        // callback, so the panel's progress advances only after both have completed.
        InstanceMng.instance.GetLogicModule<IAnimal>().CheckAnimalDef(delegate (object param)
        {
            LoadAnimal();
        });
	}

    void LoadAnimal()
    { 
        InstanceMng.instance.GetLogicModule<IAnimal>().List(
            delegate
            { 
                mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region JewelLoadItem

public class JewelDefLoadItem : LoadItem
{
    public JewelDefLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IProp>().ListJewel(
	    delegate
            {
		mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region DecorateLoadItem

public class DecorateDefLoadItem : LoadItem
{
    public DecorateDefLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IProp>().ListDecorate(
        delegate
            {
		mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region PropLoadItem

public class PropLoadItem : LoadItem
{
    public PropLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IProp>().ListUserProp(
	    delegate
	        {
		    mPanelLoading.DoLoad();
	        });
    }
}

#endregion

#region MixLoadItem

public class MixLoadItem : LoadItem
{
    public MixLoadItem(PanelLoading panel) : base (panel)
    {}

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IMix>().List(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region QuestLoadItem

public class QuestLoadItem : LoadItem
{
    public QuestLoadItem(PanelLoading panel) : base(panel)
    {}

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IQuest>().List(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}

#endregion

#region CategoryLoadItem

public class CategoryLoadItem : LoadItem
{
    public CategoryLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IAnimalCategory>().ListCategory(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region UserLinkLoadItem

public class UserLinkLoadItem : LoadItem
{
    public UserLinkLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IUserLink>().GetData(
            delegate
            {
				// ResetUserLink runs before handing back, so the UI info is reset before the next
				// queued item starts.
				InstanceMng.instance.uiInfo.ResetUserLink();
				mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region MarketLoadItem

public class MarketLoadItem : LoadItem
{
    public MarketLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IMarket>().List(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region PrivilegeLoadItem

public class PrivilegeLoadItem : LoadItem
{
    public PrivilegeLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<IPrivilege>().List(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region FishFoodLoadItem

public class FishFoodLoadItem : LoadItem
{
    public FishFoodLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        InstanceMng.instance.GetLogicModule<ISpecialMarket>().ListFishFood(
            delegate
            {
                mPanelLoading.DoLoad();
            });
    }
}
#endregion

#region MainPanelLoadItem

public class MainPanelLoadItem : LoadItem
{
    public MainPanelLoadItem(PanelLoading panel) : base(panel)
    { }

    public override void Load()
    {
        // The MainPanelData given to the callback is not used here; the item only waits for
        // InitMainPanel to finish.
        InstanceMng.instance.GetLogicModule<ISystem>().InitMainPanel(
            delegate (MainPanelData data)
            {
                mPanelLoading.DoLoad();
            });
    }
}
#endregion
