/*
 * Drives a market panel that lists sale items by tab (hot, animal, food, privilege), lets the
 * player open an item, pick a quantity and buy or unlock it. Tab toggles flow through SetState and
 * SelectType into the marketType setter, and then into EnterByType. EnterByType asks GetItems for
 * filtered, position-sorted entries and fills a pool of SaleItem cards. Choosing a card leads to
 * EnterSelect, which fills the animal or prop popup and sets the shared mPrice, mUserOwn, mNum and
 * mEnough. OnClickBuy then uses those values, and the purchase result comes back through OnBuy or
 * OnUnlock. Awake must run before OnOpen because it caches the user, island and initial scroll
 * position that the rest of the panel reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PanelMarket : PanelLogic
{
	
	/// <summary>
	/// Seconds a plus/minus button must be held before Update starts auto-repeating.
	/// </summary>
	private const float ADD_READY = 0.5f;
	/// <summary>
	/// Seconds between repeated steps once auto-repeat is running, so a held button changes the
	/// count about ten times per second.
	/// </summary>
	private const float ADD_INTERVAL = 0.1f;
	public GameObject pfSaleItem;
	public UIToggle toggleHot;
	public UIToggle toggleAnimal;
	public UIToggle toggleFood;
	public UILabel labelHot;
	public UILabel labelAnimal;
	public UILabel labelFood;
	public UIScrollView svItem;
	public UIGrid gridItem;
	public UILabel labelLevel;
	public UILabel labelCapacity;
	public UILabel labelMoney;
	public UILabel labelDiamond;
	//弹出框
	public GameObject objEnsure; //购买提示框
	public UILabel labelEnsure;
	public UITexture texCommon;
	public GameObject objBuyAnimal; //动物购买框
	public UILabel labelAnimalName;
	public UILabel labelAge;
	public UILabel labelProduce;
	public UITexture texProduce;
	public UILabel labelProduceExp;
	public UILabel labelAnimalNum;
	public UILabel labelAnimalPrice;
	public UILabel labelAnimalPriceTotal;
	public UILabel labelAnimalType;
	public UISprite spriteAnimalPrice;
	public UISprite spriteAnimalPriceTotal;
	public UITexture texAnimal;
	public UILabel labelAnimalUnlock;
	public GameObject objAnimalLock;
	public GameObject objAnimalUnlock; //解锁提示，价格设置
	public UILabel labelPrice;
	public GameObject objBuyFood; //道具购买框
	public UILabel labelCalories;
	public UILabel labelFoodName;
	public UILabel labelFoodNum;
	public UILabel labelFoodPrice;
	public UILabel labelFoodPriceTotal;
	public UILabel labelFoodType;
	public UISprite spriteFoodPrice;
	public UISprite spriteFoodPriceTotal;
	public UITexture texFood;
	public UILabel labelFoodUnlock;
	public GameObject objFoodLock;
	public GameObject objFoodUnlock; //解锁提示，价格设置
	public UILabel labelValue;
	public UILabel labelContent;
	public UILabel labelEnergy;
	public UILabel labelGrain;
	public UILabel labelBuySuccess;
	public UILabel labelBuyEnsure;
	public UILabel labelMaterial;
	public GameObject objCard;
	
	public UIToggle[] toggleLevels;
	public UIToggle togglePrivilege;
	public UI2DSprite[] renderExps;
	public Sprite[] spriteExps;
	public GameObject objTable;
	public GameObject objPLevel;
	
	private User mUser;
	private Island mIsland;
	/// <summary>
	/// Pool of card instances that EnterByType reuses across tab switches; entries past the current
	/// list length are hidden, not destroyed.
	/// </summary>
	private List<SaleItem> mItems = new List<SaleItem>();
	/// <summary>
	/// Scroll view local position captured in Awake; SelectCard stores the current offset from it
	/// so the list can be restored when the panel comes back.
	/// </summary>
	private Vector3 mInitPos = Vector3.zero;
	private SaleItem mSelectItem = null;
	/// <summary>
	/// Whether one more unit can be afforded; EnterSelect and UpdateAnimalInfo/UpdateFoodInfo
	/// recompute it, and the add handlers refuse to increment while it is false.
	/// </summary>
	private bool mEnough = true;
	/// <summary>
	/// Quantity chosen in the open popup, reset to 1 whenever an unlocked item is opened.
	/// </summary>
	private int mNum;
	private int mPrice;
	/// <summary>
	/// Balance of the currency the selected item is priced in, money or diamonds, snapshotted when
	/// the popup opens.
	/// </summary>
	private long mUserOwn;
	private int mPrivilegeLevel;
	private MarketType mMarketType;
	
	/// <summary>
	/// Passed to every level-filtered EnterByType call; it is assigned only here.
	/// </summary>
	private MarketType mType = MarketType.MT_ANIMAL;
	/// <summary>
	/// Write-only switch for the current tab: it reloads the list only when the value actually
	/// changes, so selecting the same tab again does not rebuild the cards.
	/// </summary>
	MarketType marketType
	{
		set
		{
			if(mMarketType != value)
			{
				mMarketType = value;
				EnterByType(mMarketType);
			}
		}
	}
	
	/// <summary>
	/// Expects at least one card in the pool; with an empty mItems the index access throws.
	/// </summary>
	public void SelectFirstCard()
	{
		SelectCard(mItems[0]);
	}
	
	public void SelectItem(SaleItem item)
	{
		mSelectItem = item;
		EnterSelect();
	}
	
	public void OnClickBack()
	{
		InstanceMng.instance.uiMng.PopState();
	}
	
	public void OnClickPrivilege()
	{
		InstanceMng.instance.uiMng.SetState(UIState.PRIVILEGE);
	}
	
	/// <summary>
	/// Before switching to the card screen, records the scroll offset, the active tab (privilege
	/// wins over the others) and the animal definition, so that OnOpen and EnterByType can return
	/// to the same place.
	/// </summary>
	public void SelectCard(SaleItem item)
	{
		UIInfo info = InstanceMng.instance.uiInfo;
		info.saveMarketPos = true;
		info.marketPos = svItem.transform.localPosition - mInitPos;
		
		info.selectMarketType =  toggleHot.value ? MarketType.MT_HOT : (toggleAnimal.value ? MarketType.MT_ANIMAL : MarketType.MT_FOOD);
		
		if(togglePrivilege.value)
		{
			info.selectMarketType = MarketType.MT_PRIVILEGE;
		}
		
		info.cardAnimalId = 0;
		info.cardAnimalDefId = item.data.animalDefId;
		InstanceMng.instance.uiMng.SetStateAndPushOld(UIState.CARD);
	}
	
	/// <summary>
	/// Single-step increment; it is also called repeatedly from Update while the button is held,
	/// and mEnough stops it at the last affordable count.
	/// </summary>
	public void OnClickAddAnimal()
	{
		if (mEnough)
		{
			mNum++;
			UpdateAnimalInfo();
		}
	}
	
	/// <summary>
	/// Keeps the quantity at a minimum of 1.
	/// </summary>
	public void OnClickSubtractAnimal()
	{
		if (mNum > 1)
		{
			mNum--;
			UpdateAnimalInfo();
		}
	}
	
	//是否正在长按增加按钮
	private bool mChangeAnimal = false;
	
	//增加减少按钮
	private bool mChangeFood = false;
	//是否增加，否则 减少
	private bool mAdd = false;
	//是否长按增加或减少
	private bool mChangeBegin = false;
	/// <summary>
	/// Shared hold timer for both animal and food buttons; it first counts toward ADD_READY, then
	/// toward each ADD_INTERVAL step.
	/// </summary>
	private float mDeltaTime = 0;
	
	/// <summary>
	/// Press-down handlers only set flags; the actual stepping happens in Update until OnChangeEnd
	/// clears them.
	/// </summary>
	public void OnAddAnimal()
	{
		mChangeAnimal = true;
		mAdd = true;
	}
	
	public void OnSubtractAnimal()
	{
		mChangeAnimal = true;
		mAdd = false;
	}
	
	/// <summary>
	/// Release handler that clears every long-press flag and the timer, so the next press starts
	/// again with the initial delay.
	/// </summary>
	public void OnChangeEnd()
	{
		mDeltaTime = 0;		
		mChangeBegin = false;
		mChangeAnimal = false;
		mChangeFood = false;
	}
	
	/// <summary>
	/// A locked common item is unlocked with diamonds if affordable, and a locked privilege item
	/// routes to the privilege screen. An unlocked item is bought when the last snapshot of the
	/// balance covers mPrice, which holds the unit price rather than mNum times it. Otherwise the
	/// player is sent to the no-money or recharge popup, depending on the currency.
	/// </summary>
	public void OnClickBuy()
	{
		MarketItem marketItem = mSelectItem.data;
		if (mSelectItem.isLock)
		{
			if (marketItem.category == MarketItem.CATEGORY_COMMON)
			{
				if (marketItem.requiredDiamond <= mUser.diamondValue)
				{
					InstanceMng.instance.GetLogicModule<IMarket>().Unlock(marketItem.id, OnUnlock);
				}
				else 
				{
					PopupMng.Show(UIState.RECHARGE);
				}
			}
			else if(marketItem.category == MarketItem.CATEGORY_PRIVILEGE)
			{
				InstanceMng.instance.uiMng.SetState(UIState.PRIVILEGE);
			}
		}
		else
		{
			if (mPrice <= mUserOwn)
			{
				
				// For food props the server quantity is the selected count times 50: choosing 3
				// sends 150.
				if(  marketItem.type == MarketItem.TYPE_PROP &&  marketItem.prop.type==Prop.TYPE_FOOD ){//mNum是罐数 再乘以50
					InstanceMng.instance.GetLogicModule<IMarket>().Buy(marketItem.id, mNum*50, OnBuy);
				}else{//普通购买数量
					InstanceMng.instance.GetLogicModule<IMarket>().Buy(marketItem.id, mNum, OnBuy);
				}
			}
			else
			{
				if (marketItem.saleType == MarketItem.SALETYPE_MONEY)
				{
					EnterNoMoney();
				}
				else if (marketItem.saleType == MarketItem.SALETYPE_DIAMOND)
				{
					PopupMng.Show(UIState.RECHARGE);
				}				
			}	
		}
	}
	
	/// <summary>
	/// A status of 0 means success: the popup closes and the card refreshes its lock display. A
	/// diamond shortfall reported by the server shows the no-money popup, and any other code is
	/// ignored.
	/// </summary>
	private void OnUnlock(int statusCode)
	{
		switch (statusCode)
		{
		case 0:
			OnClickPopupBack();
			mSelectItem.UpdateSaleType();
			break;
		case StatusCode.NOT_ENOUGH_DIAMOND:
			EnterNoMoney();
			break;
		}
	}
	
	/// <summary>
	/// On success the capacity label is refreshed from the island, because bought animals can
	/// change the graze count, and the confirmation popup is shown. Either currency shortfall shows
	/// the no-money popup.
	/// </summary>
	private void OnBuy(int statusCode)
	{
		switch (statusCode)
		{
		case 0:
			OnCapacityChange(mIsland.grazeCountVaule, mIsland.capacityVaule);
			EnterSure();
			break;
		case StatusCode.NOT_ENOUGH_DIAMOND:
		case StatusCode.NOT_ENOUGH_MONEY:
			EnterNoMoney();
			break;
		}
	}
	
	public void OnClickAddFood()
	{
		if (mEnough)
		{
			mNum++;
			UpdateFoodInfo();
		}
	}
	
	public void OnClickSubtractFood()
	{
		if (mNum > 1)
		{
			mNum--;
			UpdateFoodInfo();
		}
	}
	
	public void OnAddFood()
	{
		mChangeFood = true;
		mAdd = true;
	}
	
	public void OnSubtractFood()
	{
		mChangeFood = true;
		mAdd = false;
	}	
		
	
	/// <summary>
	/// Dropping the popup textures here means they are no longer held by the panel after it closes.
	/// It also re-shows the privilege level display that the popups hide.
	/// </summary>
	public void OnClickPopupBack()
	{
		texAnimal.mainTexture = null;
		texProduce.mainTexture = null;
		texFood.mainTexture = null;
		objBuyAnimal.SetActive(false);
		objBuyFood.SetActive(false);
		
		objPLevel.SetActive(true);
	}
	public void OnClickEnsureBack()
	{
		objEnsure.SetActive(false);
		objPLevel.SetActive(true);
	}
	
	/// <summary>
	/// Subscribes to user and island change events that OnDestroy unsubscribes from. mInitPos is
	/// read here, before any scrolling happens.
	/// </summary>
	private void Awake()
	{
		labelHot.text = InstanceMng.instance.GetDesc(70011);
		labelAnimal.text = InstanceMng.instance.GetDesc(70012);
		labelFood.text = InstanceMng.instance.GetDesc(70013);		
		labelPrice.text = InstanceMng.instance.GetDesc(70014);
		labelBuySuccess.text = InstanceMng.instance.GetDesc(70019);
		labelBuyEnsure.text = InstanceMng.instance.GetDesc(10001);
		mUser = InstanceMng.instance.GetLogicModule<IUser>().user;
		mIsland = InstanceMng.instance.GetLogicModule<IIsland>().island;
		mUser.DiamondChangeEvent += OnDiamondChange;
		mUser.MoneyChangeEvent += OnMoneyChange;
		mUser.LevelChangeEvent += OnLevelChange;
		mIsland.CapacityChangeEvent += OnCapacityChange;
		mInitPos = svItem.transform.localPosition;
	}	
	
	private void OnDestroy()
	{
		mUser.DiamondChangeEvent -= OnDiamondChange;
		mUser.MoneyChangeEvent -= OnMoneyChange;
		mUser.LevelChangeEvent -= OnLevelChange;
		mIsland.CapacityChangeEvent -= OnCapacityChange;
	}
	
	/// <summary>
	/// Restores the last selected tab from the shared UI info, then pushes the current balances,
	/// level, capacity and privilege digits into the labels. This is needed because the change
	/// events only fire on later changes.
	/// </summary>
	protected override void OnOpen()
	{
		SetState(InstanceMng.instance.uiInfo.selectMarketType);
		mPrivilegeLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
		PrivilegeLevel(mPrivilegeLevel);
		OnDiamondChange(mUser.diamondValue);
		OnMoneyChange(mUser.moneyValue);
		OnLevelChange(mUser.levelValue);
		OnCapacityChange(mIsland.grazeCountVaule, mIsland.capacityVaule);
	}
	
	/// <summary>
	/// Clears every pooled card's data and hides it, closes all popups, and zeroes the pending
	/// scroll targets so a later open does not jump to a stale item.
	/// </summary>
	protected override void OnClose()
	{
		if (mSelectItem != null)
		{
			mSelectItem = null;
		}
		
		for (int i = 0; i < mItems.Count; i++)
		{
			SaleItem item = mItems[i];
			item.SetData(null);
			item.gameObject.SetActive(false);
		}
		
		objEnsure.SetActive(false);
		objPLevel.SetActive(true);
		OnClickPopupBack();
		
		InstanceMng.instance.uiInfo.marketAnimalDefId = 0;
		InstanceMng.instance.uiInfo.marketFoodId = 0;
	}
	
	/// <summary>
	/// Splits the privilege level into decimal digits, most significant first, and shows one sprite
	/// per digit. For example, 12 yields [2,1], which is reversed to [1,2], so renderer 0 shows
	/// spriteExps[1] and renderer 1 shows spriteExps[2]. A level of 0 yields no digits and hides
	/// every renderer.
	/// </summary>
	private void PrivilegeLevel(int num)
	{
		List<int> resultList = new List<int>();
		for(;num > 0;num/=10)
		{
			resultList.Add(num%10);
		}
		resultList.Reverse();
		
		for (int i = 0; i < renderExps.Length; i++)
		{
			UI2DSprite render = renderExps [i];
			if(i < resultList.Count)
			{
				render.sprite2D = spriteExps[resultList[i]];
				render.gameObject.SetActive(true);
			}
			else
				render.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Long-press repeat: while a button is held, the first ADD_READY seconds only count up. After
	/// that, one step fires each time more than ADD_INTERVAL has passed, resetting the timer.
	/// Holding plus for 0.8 s gives the switch at 0.5 s, then about three steps.
	/// </summary>
	private void Update()
	{
		if (mChangeAnimal)
		{
			mDeltaTime += Time.deltaTime;
			if (mChangeBegin)
			{
				if (mDeltaTime > ADD_INTERVAL)
				{
					if (mAdd)
					{
						OnClickAddAnimal();
					}
					else
					{
						OnClickSubtractAnimal();
					}
					mDeltaTime = 0;
				}
			}
			else
			{
				if (mDeltaTime > ADD_READY)
				{
					mChangeBegin = true;
					mDeltaTime = 0;
				}
			}
		}

		if (mChangeFood)
		{
			mDeltaTime += Time.deltaTime;
			if (mChangeBegin)
			{
				if (mDeltaTime > ADD_INTERVAL)
				{
					if (mAdd)
					{
						OnClickAddFood();
					}
					else
					{
						OnClickSubtractFood();
					}
					mDeltaTime = 0;
				}
			}
			else
			{
				if (mDeltaTime > ADD_READY)
				{
					mChangeBegin = true;
					mDeltaTime = 0;
				}
			}
		}
		
	}
	/// <summary>
	/// If the target toggle is already on, the list is refreshed directly through SelectType.
	/// Otherwise the toggle is only switched on, and NGUI toggles report a value change to their
	/// listeners, which are expected to drive the refresh.
	/// </summary>
	public void SetState(MarketType type)
	{
		switch(type)
		{
		case MarketType.MT_HOT:
			if(toggleHot.value)
			{
				SelectType();
			}
			else
			{
				toggleHot.value = true;
				
			}
			break;
		case MarketType.MT_ANIMAL:
			if(toggleAnimal.value)
			{
				SelectType();
			}
			else
			{
				toggleAnimal.value = true;
			}
			break;
		case MarketType.MT_FOOD:
			if(toggleFood.value)
			{
				SelectType();
			}
			else
			{
				toggleFood.value = true;
			}
			break;	
		case MarketType.MT_PRIVILEGE:
			if(togglePrivilege.value)
			{
				SelectType();
			}
			else
			{
				togglePrivilege.value = true;
			}
			break;	
		}
	}
	/// <summary>
	/// Checks the toggles in a fixed order: hot, animal, food, privilege. The level table is shown
	/// only for animals. The animal tab additionally reloads with levels 0–100, or selects the
	/// first level toggle so its handler does the reload.
	/// </summary>
	public void SelectType()
	{
		if(toggleHot.value)
		{
			marketType = MarketType.MT_HOT;
			objTable.SetActive(false);
		}
		else if(toggleAnimal.value)
		{
			marketType = MarketType.MT_ANIMAL;
			
			objTable.SetActive(true);
			if(toggleLevels[0].value)
				EnterByType(mType, 0, 100);	
			else
				toggleLevels[0].value = true;
		}
		else if(toggleFood.value)
		{
			marketType = MarketType.MT_FOOD;
			objTable.SetActive(false);
		}
		else if(togglePrivilege.value)
		{
			marketType = MarketType.MT_PRIVILEGE;
			objTable.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fills the pooled cards with the filtered items. Missing cards are instantiated at x =
	/// cellWidth * i and named with a three-digit index, so card 7 becomes "SaleItem007". Cards
	/// beyond the list are hidden. The grid is then repositioned, and either the saved scroll
	/// offset is restored once or the view is reset.
	/// </summary>
	public void EnterByType(MarketType type, int minLevel = 0, int maxLevel = int.MaxValue)
	{			
		List<MarketItem> items = GetItems(type, minLevel, maxLevel);			
		for (int i = 0; i < items.Count; i++)
		{
			SaleItem saleItem = null;
			if (i < mItems.Count)
			{
				saleItem = mItems[i];
				saleItem.gameObject.SetActive(true);
			}
			else
			{
				GameObject card = (GameTool.Inst(pfSaleItem, gridItem.transform));
				card.transform.localPosition = new Vector3(gridItem.cellWidth * i, 0, 0);
				saleItem = card.GetComponent<SaleItem>();
				saleItem.Init(this);
				saleItem.name = string.Format("SaleItem{0:000}", i);
				mItems.Add(saleItem);
			}
			
			saleItem.SetData(items[i]);
		}
		
		for (int i = items.Count; i < mItems.Count; i++)
		{
			mItems[i].gameObject.SetActive(false);
		}
		
		gridItem.repositionNow = true;
		
		UIInfo info = InstanceMng.instance.uiInfo;
		if (info.saveMarketPos)
		{
			info.saveMarketPos = false;
			StartCoroutine(SetRecordPos(info.marketPos));
		}
		else
		{
			svItem.ResetPosition();
		}
		
		// Runs after the cards have their new data, so assets used only by the previous list can
		// be released.
		Resources.UnloadUnusedAssets();
		if (type == MarketType.MT_ANIMAL && InstanceMng.instance.uiInfo.marketAnimalDefId != 0)
		{
			StartCoroutine(SetSelectAnimalPos());
		}
		else if (type == MarketType.MT_FOOD && InstanceMng.instance.uiInfo.marketFoodId != 0)
		{
			StartCoroutine(SetSelectFoodPos());
		}
	}
	
	/// <summary>
	/// Waits one frame so the grid reposition requested in EnterByType has happened before the
	/// saved offset is applied.
	/// </summary>
	IEnumerator SetRecordPos(Vector3 pos)
	{
		yield return null;
		svItem.MoveRelative(pos);
	}
	
	/// <summary>
	/// After one frame, scrolls left by one cell width per preceding card, so the requested
	/// animal's card lines up. With cellWidth 200 and a match at index 3, the view moves by -600.
	/// The id is cleared afterward so the jump happens only once.
	/// </summary>
	IEnumerator SetSelectAnimalPos()
	{
		yield return null;
		
		long animalDefId = InstanceMng.instance.uiInfo.marketAnimalDefId;
		for (int i = 0; i < mItems.Count; i++)
		{
			SaleItem saleItem = mItems[i];
			if (saleItem.data != null&& saleItem.data.animalDefId == animalDefId)
			{
				svItem.MoveRelative(new Vector3(-gridItem.cellWidth * i, 0, 0));
				break;
			}
		}
		
		InstanceMng.instance.uiInfo.marketAnimalDefId = 0;
	}
	
	/// <summary>
	/// Same one-shot scroll as the animal version, matching on the card's prop id instead.
	/// </summary>
	IEnumerator SetSelectFoodPos()
	{
		yield return null;
		
		long foodId = InstanceMng.instance.uiInfo.marketFoodId;
		for (int i = 0; i < mItems.Count; i++)
		{
			SaleItem saleItem = mItems[i];
			if (saleItem.data != null && saleItem.data.prop.id ==foodId)
			{
				svItem.MoveRelative(new Vector3(-gridItem.cellWidth * i, 0, 0));
				break;
			}
		}
		
		InstanceMng.instance.uiInfo.marketFoodId = 0;
	}
	
	/// <summary>
	/// Reads all market entries and filters them by tab. Hot takes any hot-sale item. Animal takes
	/// common animals whose definition exists and whose level falls within the inclusive min–max
	/// range. Food takes common food props. Privilege takes any privilege-category item. Results
	/// are sorted by ascending position.
	/// </summary>
	private List<MarketItem> GetItems(MarketType type, int minLevel = 0, int maxLevel = int.MaxValue)
	{
		Dictionary<long, MarketItem> items = InstanceMng.instance.GetLogicModule<IMarket>().marketItems;
		List<MarketItem> result = new List<MarketItem>();
		switch (type)
		{
		case MarketType.MT_HOT:
			foreach (MarketItem item in items.Values)
			{
				if (item.hotsale)
				{
					result.Add(item);
				}
			}
			break;
		case MarketType.MT_ANIMAL:
			IAnimal iAnimal = InstanceMng.instance.GetLogicModule<IAnimal>();
			foreach (MarketItem item in items.Values)
			{
				if (item.type == MarketItem.TYPE_ANIMAL && item.category == MarketItem.CATEGORY_COMMON)
				{
					AnimalDef def = iAnimal.GetAnimalDef(item.animalDefId);
					if (def != null && def.level >= minLevel && def.level <= maxLevel)
					{
						result.Add(item);
					}
				}
			}		
			break;
		case MarketType.MT_FOOD:
			foreach (MarketItem item in items.Values)
			{
				if (item.type == MarketItem.TYPE_PROP && item.prop.type == Prop.TYPE_FOOD && item.category == MarketItem.CATEGORY_COMMON)
				{
					result.Add(item);
				}
			}	
			break;
		case MarketType.MT_PRIVILEGE:
			foreach (MarketItem item in items.Values)
			{
				if (item.category == MarketItem.CATEGORY_PRIVILEGE)
				{
					result.Add(item);
				}
			}	
			break;
		}
		
		result.Sort(
			delegate(MarketItem left, MarketItem right) {
				return left.position.CompareTo(right.position);
			});
		
		return result;
	}

	/// <summary>
	/// Maps the active level toggle to an inclusive level band for the animal list; only the first
	/// toggle that is on is used.
	/// </summary>
	public void SelectLevelType()
	{
		if(toggleLevels[0].value)
		{
			EnterByType(mType, 0, 100);	
		}
		else if(toggleLevels[1].value)
		{
			EnterByType(mType, 1, 15);	
		}
		else if(toggleLevels[2].value)
		{
			EnterByType(mType, 16, 30);	
		}
		else if(toggleLevels[3].value)
		{
			EnterByType(mType, 31, 45);	
		}
		else if(toggleLevels[4].value)
		{
			EnterByType(mType, 46, 100);	
		}
		else if(toggleLevels[5].value)
		{
			EnterByType(mType, 61, 75);	
		}
		else if(toggleLevels[6].value){					
			EnterByType(mType, 75, 99);	
		}
	}

	private void OnDiamondChange(long val)
	{
		labelDiamond.text = val.ToString();
	}
	
	private void OnMoneyChange(long val)
	{
		labelMoney.text = val.ToString();
	}
	
	private void OnLevelChange(int val)
	{
		labelLevel.text = val.ToString();
	}
	
	/// <summary>
	/// Shows the count over capacity, for example 12 and 20 become "12/20".
	/// </summary>
	private void OnCapacityChange(int grazeCount, int capacity)
	{
		labelCapacity.text = string.Format("{0}/{1}", grazeCount, capacity);
	}

	/// <summary>
	/// Fills the animal or prop popup for the selected card and hides the privilege level display.
	/// The prices and balances set here are what UpdateAnimalInfo, UpdateFoodInfo and OnClickBuy
	/// later rely on.
	/// </summary>
	private void EnterSelect()
	{		
		MarketItem item = mSelectItem.data;

		if (item.type == MarketItem.TYPE_ANIMAL)
		{
			objBuyAnimal.SetActive(true);
			objPLevel.SetActive(false);
			AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(item.animalDefId);
			labelAnimalName.text = GameTool.GetStringByLanguage(animalDef.name);
			// Durations are divided by 60000, so they are treated as milliseconds and shown as
			// whole minutes, rounded up. For example, 90000 + 60000 = 150000 gives 2.5, shown as
			// 3.
			labelAge.text = string.Format(InstanceMng.instance.GetDesc(70008), Mathf.CeilToInt((animalDef.durationChild + animalDef.durationYouth) / 60000.0f));
			labelProduce.text = string.Format(InstanceMng.instance.GetDesc(70009), Mathf.CeilToInt(animalDef.produceDuration / 60000.0f));
			labelProduceExp.text = string.Format("X{0}", animalDef.produceExpYouth);
			if (item.saleType == MarketItem.SALETYPE_MONEY)
			{
				mPrice = animalDef.saleMoney;
				mUserOwn = mUser.moneyValue;
				mEnough = mUserOwn >= mPrice;
				// In this popup a money price is paired with the general_05 sprite and a diamond
				// price with general_06.
				spriteAnimalPrice.spriteName = "general_05";
			}
			else if (item.saleType == MarketItem.SALETYPE_DIAMOND)
			{
				mPrice = animalDef.saleDiamond;
				mUserOwn = mUser.diamondValue;
				mEnough = mUserOwn >= mPrice;
				spriteAnimalPrice.spriteName = "general_06";
			}
			labelAnimalPrice.color = mEnough ? Color.black : Color.red;
			labelAnimalPrice.text = mPrice.ToString();
			// The total defaults to the diamond sprite because a locked common item shows its
			// unlock cost in diamonds; the unlocked money branch switches it back.
			spriteAnimalPriceTotal.spriteName = "general_06";
			
			if (mSelectItem.isLock)
			{
				objAnimalLock.SetActive(true);
				objAnimalUnlock.SetActive(false);
				
				if(item.category == MarketItem.CATEGORY_COMMON)
				{
					labelAnimalType.text = InstanceMng.instance.GetDesc(70007);
					labelAnimalPriceTotal.text = item.requiredDiamond.ToString();
					labelAnimalUnlock.text = string.Format(InstanceMng.instance.GetDesc(70007), item.requiredLevel);
				}
				else if(item.category == MarketItem.CATEGORY_PRIVILEGE)
				{
					labelAnimalType.text = InstanceMng.instance.GetDesc(70007);
					int privilegeLevel = mSelectItem.data.requiredLevel;
					// A privilege item shows its required level as "VIP" plus the number, with no
					// currency icon.
					labelAnimalPriceTotal.text = string.Format("VIP"+privilegeLevel);
					labelAnimalUnlock.text = string.Format(InstanceMng.instance.GetDesc(70007), privilegeLevel	);
					spriteAnimalPriceTotal.spriteName = string.Empty;
				}
			}
			else
			{
				objAnimalLock.SetActive(false);
				objAnimalUnlock.SetActive(true);
				labelAnimalType.text = InstanceMng.instance.GetDesc(70006);
				if (item.saleType == MarketItem.SALETYPE_MONEY)
				{
					spriteAnimalPriceTotal.spriteName = "general_05";
				}
				// Each opening of an unlocked item starts the quantity at one; UpdateAnimalInfo
				// then writes the count and total and recomputes mEnough.
				mNum = 1;
				UpdateAnimalInfo();
			}
				
			// The load is asynchronous, so the callback checks that the texture loaded and the
			// target widget still exists before assigning it.
			InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate (string path, object obj, object param) {
				var tex = obj as Texture;
				if(tex != null &&texAnimal!=null) 
				{
					texAnimal.mainTexture = tex;
				}
			}, null, string.Empty);			

			InstanceMng.instance.resLoader.GetUITex(animalDef.producePropYouth.icon, delegate (string path, object obj, object param) {
				var tex = obj as Texture;
				if(tex != null &&texProduce!=null) 
				{
					texProduce.mainTexture = tex;
				}
			}, null, string.Empty);		

		}
		else if (item.type == MarketItem.TYPE_PROP)
		{
			Prop prop = item.prop;
			if (prop.type ==Prop.TYPE_FOOD
			|| prop.type ==Prop.TYPE_MATIERAIL
			|| prop.type ==Prop.TYPE_OTHERS)//道具
			{
				objBuyFood.SetActive(true);
				objPLevel.SetActive(false);
				
				// Food shows its nutrition labels and value. Material and other props blank those
				// labels, and their total label is first set to the required level. Later branches
				// overwrite that total with the unlock cost or, through UpdateFoodInfo, with the
				// quantity total.
				if(prop.type ==Prop.TYPE_FOOD )
				{
					//粮食
					labelMaterial.text = string.Empty;
					labelContent.text = InstanceMng.instance.GetDesc(70016);
					labelEnergy.text = InstanceMng.instance.GetDesc(70018);
					labelGrain.text = InstanceMng.instance.GetDesc(70017);
					labelValue.text = InstanceMng.instance.GetDesc(70014);
					labelCalories.text = prop.value.ToString();
				}
				else if(prop.type ==Prop.TYPE_MATIERAIL 
				|| prop.type ==Prop.TYPE_OTHERS)
				{
					labelContent.text = string.Empty;
					labelEnergy.text = string.Empty;
					labelGrain.text = string.Empty;
					labelValue.text = string.Empty;
					labelCalories.text = string.Empty;
					
					if (prop.type ==Prop.TYPE_MATIERAIL)
					{
						labelMaterial.text = string.Empty;
						
						// A material prop names the animal it comes from, looked up through the
						// prop's animal definition.
						AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(item.prop.animalDefId);
						labelContent.text = string.Format(InstanceMng.instance.GetDesc(70021), GameTool.GetStringByLanguage(animalDef.name));
					}
					else
					{
						labelContent.text = GameTool.GetStringByLanguage(item.prop.name);	
						labelMaterial.text =  GameTool.GetStringByLanguage(prop.description);
					}
					
					labelFoodPriceTotal.text = item.requiredLevel.ToString();
				}
				labelFoodName.text = GameTool.GetStringByLanguage(prop.name);
								
				if (item.saleType == MarketItem.SALETYPE_MONEY)
				{
					mPrice = prop.price;
					mUserOwn = mUser.moneyValue;
					mEnough = mUserOwn >= mPrice;
					spriteFoodPrice.spriteName = "general_05";
				}
				else if (item.saleType == MarketItem.SALETYPE_DIAMOND)
				{
					mPrice = prop.diamond;
					mUserOwn = mUser.diamondValue;
					mEnough = mUserOwn >= mPrice;
					spriteFoodPrice.spriteName = "general_06";
				}
				labelFoodPrice.color = mEnough ? Color.black : Color.red;
				spriteFoodPriceTotal.spriteName = "general_06";
				labelFoodPrice.text = mPrice.ToString();


				if (mSelectItem.isLock)
				{
					objFoodLock.SetActive(true);
					objFoodUnlock.SetActive(false);
					if (item.category == MarketItem.CATEGORY_COMMON)
					{				
						labelFoodType.text = InstanceMng.instance.GetDesc(70007);
						labelFoodPriceTotal.text = item.requiredDiamond.ToString();
						labelFoodUnlock.text = string.Format(InstanceMng.instance.GetDesc(70007), item.requiredLevel);
					}
					else if(item.category == MarketItem.CATEGORY_PRIVILEGE)
					{
						labelFoodType.text = InstanceMng.instance.GetDesc(70007);
						int privilegeLevel = item.requiredLevel;
						labelFoodPriceTotal.text = string.Format("VIP"+privilegeLevel);
						labelFoodUnlock.text = string.Format(InstanceMng.instance.GetDesc(70007), privilegeLevel	);
						spriteFoodPriceTotal.spriteName = string.Empty;
					}
				}
				else
				{
					objFoodLock.SetActive(false);
					objFoodUnlock.SetActive(true);
					labelFoodType.text = InstanceMng.instance.GetDesc(70006);
					if (item.saleType == MarketItem.SALETYPE_MONEY)
					{
						spriteFoodPriceTotal.spriteName = "general_05";
					}
					mNum = 1;
					UpdateFoodInfo();
				}
				
				InstanceMng.instance.resLoader.GetUITex(prop.icon, delegate (string path, object obj, object param) {
					var tex = obj as Texture;
					if(tex != null &&texFood!=null) 
					{
						texFood.mainTexture = tex;
					}
				}, null, string.Empty);		
			}
		}
		
	}
	
	/// <summary>
	/// mEnough asks whether one more unit still fits after paying for the current count. With a
	/// balance of 100 and a price of 30: at 1 unit, 70 &gt;= 30 is true; at 3 units, 10 &gt;= 30 is
	/// false, so adding stops at 3.
	/// </summary>
	private void UpdateAnimalInfo()
	{
		labelAnimalNum.text = mNum.ToString();
		labelAnimalPriceTotal.text = (mNum * mPrice).ToString();
		if (!mSelectItem.isLock)
		{
			mEnough = mUserOwn - mNum * mPrice >= mPrice;
		}
	}
	
	/// <summary>
	/// Same total and affordability rule as UpdateAnimalInfo, applied to the food popup labels.
	/// </summary>
	private void UpdateFoodInfo()
	{
		labelFoodNum.text = mNum.ToString();
		labelFoodPriceTotal.text = (mNum * mPrice).ToString();
		if (!mSelectItem.isLock)
		{
			mEnough = mUserOwn - mNum * mPrice >= mPrice;
		}
	}

	private void EnterNoMoney()
	{
		PopupMng.Show(UIState.NO_MONEY);
	}

	/// <summary>
	/// Closes the buy popup first, then shows a confirmation with the item's name and picture.
	/// Common food props, privilege animals, and privilege material, other or food props each get
	/// their own message text.
	/// </summary>
	private void EnterSure()
	{
		OnClickPopupBack();

		if (!mSelectItem.isLock)
		{
			objEnsure.SetActive(true);
			objPLevel.SetActive(false);
			MarketItem item = mSelectItem.data;
			if (item.type == MarketItem.TYPE_ANIMAL && item.category == MarketItem.CATEGORY_COMMON)
			{
				AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(item.animalDefId);
				labelEnsure.text = string.Format(InstanceMng.instance.GetDesc(70004), GameTool.GetStringByLanguage(animalDef.name));
				
				// The confirmation image loads asynchronously and is assigned only if it loaded
				// and texCommon still exists.
				InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate (string path, object obj, object param) {
					var tex = obj as Texture;
					
					if(tex != null &&texCommon!=null) 
					{		
						texCommon.mainTexture= tex;
					}
				}, null, string.Empty);	
			}
			else if (item.type == MarketItem.TYPE_PROP && item.category == MarketItem.CATEGORY_COMMON)
			{
				Prop prop = item.prop;
				if (prop.type ==Prop.TYPE_FOOD )
				{
					labelEnsure.text = string.Format(InstanceMng.instance.GetDesc(70005), GameTool.GetStringByLanguage(prop.name));
					InstanceMng.instance.resLoader.GetUITex(prop.icon, delegate (string path, object obj, object param) {
						var tex = obj as Texture;
						if(tex != null &&texCommon!=null) 
						{
							texCommon.mainTexture = tex;
						}
					}, null, string.Empty);	
				}
			}
			else if (item.category == MarketItem.CATEGORY_PRIVILEGE)
			{
				if (item.type == MarketItem.TYPE_ANIMAL)
				{
					AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(item.animalDefId);
					labelEnsure.text = string.Format(InstanceMng.instance.GetDesc(70004), GameTool.GetStringByLanguage(animalDef.name));
					
					InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, delegate (string path, object obj, object param) {
						var tex = obj as Texture;
						
						if(tex != null &&texCommon!=null) 
						{		
							texCommon.mainTexture= tex;
						}
					}, null, string.Empty);	
				}
				else if (item.type == MarketItem.TYPE_PROP)
				{
					Prop prop = item.prop;
					if (prop.type == Prop.TYPE_MATIERAIL 
					    || prop.type == Prop.TYPE_OTHERS
					    || prop.type == Prop.TYPE_FOOD)
					{
						labelEnsure.text = string.Format(InstanceMng.instance.GetDesc(70005), GameTool.GetStringByLanguage(prop.name));
						InstanceMng.instance.resLoader.GetUITex(prop.icon, delegate (string path, object obj, object param) {
							var tex = obj as Texture;
							if(tex != null &&texCommon!=null) 
							{
								texCommon.mainTexture = tex;
							}
						}, null, string.Empty);	
					}
				}
			}
		}
	}
}
