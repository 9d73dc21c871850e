/*
 * Keeps the animal category list and a set of animal definition ids, both loaded from the category
 * service. ListCategory fetches the categories, and InitAnimalCategory sorts them by position.
 * List then fetches progress: it sets each definition's light count, marks categories whose first
 * or second slot was drawn, and replaces the id set that CheckNew tests. List looks categories up
 * in the cached list, so ListCategory or InitAnimalCategory must have filled it first. Draw claims
 * one slot, hands any returned prop or animals to their modules, and marks the slot drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalCategoryModule : ModuleBase, IAnimalCategory
{
    private const string SERVICE_NAME = "animalCategoryService";

    private List<AnimalCategory> mAnimalCategorys = new List<AnimalCategory>();

	/// <summary>
	/// Holds the ids from the last List reply; CheckNew only tests membership.
	/// </summary>
	private HashSet<long> mAnimalDefIds = new HashSet<long>();

	public AnimalCategoryModule(ModuleManager modmgr) : base(modmgr)
    {
    }

	public List<AnimalCategory> animalCategorys
	{
		get
		{
			return mAnimalCategorys;
		}
	}

	public void InitAnimalCategory(List<AnimalCategory> animalCategorys)
	{
		if (null == animalCategorys)
			return;

		// The caller's list is stored by reference and sorted in place.
		mAnimalCategorys = animalCategorys;
		mAnimalCategorys.Sort(delegate(AnimalCategory left, AnimalCategory right) {
									return left.position.CompareTo(right.position);
		});
	}

	public bool CheckNew(long animalDefId)
	{
		return mAnimalDefIds.Contains(animalDefId);
	}
	
	public void ListCategory(LogicEmptyCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "listCategory";
		reqInfo.type = typeof(List<AnimalCategory>);
		reqInfo.cb = ReplyListCategory;
		reqInfo.param = cb;
		SendRequest(reqInfo);
    }

	private void ReplyListCategory(object data, object param)
	{
		InitAnimalCategory((List<AnimalCategory>)data);

		LogicEmptyCallback cb = (LogicEmptyCallback)param;
		if (null != cb)
			cb();
	}

	public void List(LogicEmptyCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "list";
		reqInfo.type = typeof(AnimalCategoryData);
		reqInfo.cb = ReplyList;
		reqInfo.param = cb;
		SendRequest(reqInfo);
    }

	private void ReplyList(object data, object param)
	{
		AnimalCategoryData categoryData = data as AnimalCategoryData;
		if (null != categoryData.animalLighted)
		{
			AnimalDef animalDef = null;
			for (int i = 0; i < categoryData.animalLighted.Count; ++i)
			{
				SimpleData record = categoryData.animalLighted[i];
				animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(record.id);
				animalDef.lightCount = record.value;
			}
		}

		if(null != categoryData.categoryDrawed)
		{
			AnimalCategory animalCat = null;
			for (int i = 0; i < categoryData.categoryDrawed.Count; ++i)
			{
				SimpleData record = categoryData.categoryDrawed[i];
				animalCat = mAnimalCategorys.Find(tmp => tmp.id == record.id);
				// The value is a bit mask: 3 sets both flags, 1 only the first and 2 only the
				// second. The flags are only ever set here, never cleared.
				if ((record.value & AnimalDef.LIGHT_FIRST) > 0)
					animalCat.firstDrawed = true;
				if ((record.value & AnimalDef.LIGHT_SECOND) > 0)
					animalCat.secondDrawed = true;
			}
		}

		// The set is emptied even when the reply has no ids, so a reply without ids leaves
		// CheckNew false for every id.
		mAnimalDefIds.Clear();
		if (null != categoryData.animalDefIds)
			mAnimalDefIds = new HashSet<long>(categoryData.animalDefIds);

		LogicEmptyCallback cb = param as LogicEmptyCallback;
		if (null != cb)
        	cb();
	}

    public void Draw(AnimalCategory category, int lightType, LogicCallback cb)
    {
		RequestInfo reqInfo = new RequestInfo();
		reqInfo.service = SERVICE_NAME;
		reqInfo.method = "draw";
		reqInfo.args = new object[]{category.id, lightType};
		reqInfo.type = typeof(InvokeResult<AnimalCategoryDrawData>);
		reqInfo.cb = ReplyDraw;
		// ReplyDraw reads these back by index: the callback at 0, the category at 1 and the light
		// type at 2.
		reqInfo.param = new object[]{cb, category, lightType};
		SendRequest(reqInfo);
    }

	private void ReplyDraw(object data, object param)
	{
		object[] objParam = param as object[];
		InvokeResult<AnimalCategoryDrawData> iData = data as InvokeResult<AnimalCategoryDrawData>;
		if (0 == iData.statusCode)
		{
			var drawData = iData.data;
			// Only one of these is applied: when a prop is returned, any animals in the reply are
			// ignored.
			if (null != drawData.userProp)
			{
				this.GetModule<IProp>().UpdateProp(drawData.userProp);
			}
			else if (null != drawData.animals)
			{
				this.GetModule<IAnimal>().UpdateAnimals(drawData.animals);
			}

			AnimalCategory category = objParam[1] as AnimalCategory;
			int lightType = (int)objParam[2];
			// Any lightType other than TYPE_LIGHT_DRAW_FIRST marks the second slot.
			if (SimpleData.TYPE_LIGHT_DRAW_FIRST == lightType)
				category.firstDrawed = true;
			else
				category.secondDrawed = true;
		}
		
		LogicCallback cb = objParam[0] as LogicCallback;
		if (null != cb)
			cb(iData.statusCode);
	}
}
