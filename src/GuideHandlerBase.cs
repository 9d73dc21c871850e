/*
 * Drives the tutorial guides: a single static current handler is created for a GuideHandleEntry,
 * and its attributed step methods are polled from Update until the step chain reaches -1.
 * CreateHandler builds a GameObject with the component named by GetHandleScripteName, Awake
 * collects the step methods by reflection in Init, and RefreshStep caches the method for
 * guideStep. Update invokes that method each frame; true moves guideStep to the attribute's next
 * step, and -1 leads to FinishGuide, which records the guide done, closes the guide panel,
 * destroys the handler and, for TRIGGER_COMMON, asks TriggerGuide for the next pending guide.
 * TriggerGuide and TriggerLoopGuide choose the entry from the main user's level and pending guide
 * flags.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Marks a parameterless bool method as the handler for GuideStep; NextGuideStep defaults to -1,
/// which ends the guide after that step.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class AttrGuideHandleMethod : System.Attribute
{
	public int GuideStep = -1;
	public int NextGuideStep = -1;
	public AttrGuideHandleMethod(int guideStep, int nextGuideStep = -1)
	{
		GuideStep = guideStep;
		NextGuideStep = nextGuideStep;
	}
}

public class GuideHandlerBase : MonoBehaviour
{
	public GuideEndType guideEndType = GuideEndType.NONE;
	public GuideHandleEntry guideEntry = GuideHandleEntry.NonGuide;
	public int guideStep = -1;

	//当前静态指引
	public static GuideHandlerBase current
	{
		get;
		private set;
	}

	//引导方法
	protected class GuideHandleMethod
	{
		public MethodInfo methodInf;
		public int nextGuideStep = -1;
	}
	protected GuideHandleMethod currentHandleMethod;
	/// <summary>
	/// Maps a step number to its method and next step; filled once in Init and read by RefreshStep
	/// and Update.
	/// </summary>
	Dictionary<int, GuideHandleMethod> stepMethods = new Dictionary<int, GuideHandleMethod>();


	//static
	public static string GetHandleScripteName(GuideHandleEntry entry)
	{
		// Keeps the text before the first underscore, so Mix_Able gives GHandleMix and Quest_Again
		// gives GHandleQuest; the result must match a component class name.
		string[] outStrs = entry.ToString().Split('_');
		return "GHandle" + outStrs[0];
	}

	//看看是否需要循环引导
	//需排除岛上出现界面的情况
	public static void TriggerLoopGuide(GuideHandleEntry entry)
	{
		//当前指引触发中...
		if (current != null)
			return;

		//有附加界面存在，并处于显示中
		if (UIUtility.IsAdditiveShow())
			return;

		// Loop guides run only once the market guide is done and while the user is below level 5,
		// and the cases below further need level 2; Feed starts at step 1.
		if (User.mainUser.NeedGuide(User.GUIDE_MARKET) || User.mainUser.level >= 5)
			return;

		if (entry == GuideHandleEntry.Feed && User.mainUser.level == 2)
		{
			CreateHandler(GuideHandleEntry.Feed, GuideEndType.NONE, 1);
		}
		else if (entry == GuideHandleEntry.Shake && User.mainUser.level == 2)
		{
			CreateHandler(GuideHandleEntry.Shake, GuideEndType.NONE, 0);
		}
		else if (entry == GuideHandleEntry.Quest && User.mainUser.level == 2)
		{
			CreateHandler(GuideHandleEntry.Quest, GuideEndType.NONE, 0);
		}
	}

	//触发回溯引导
	public static void TriggerGuide()
	{
		//当前指引触发中...
		if (current != null)
			return;

		//有附加界面存在，并处于显示中
		if (UIUtility.IsAdditiveShow())
			return;

		IUser logUser = InstanceMng.instance.GetLogicModule<IUser>();

		// A guide tied to one level is started only at that level; at other levels a still-pending
		// flag is marked done through UpdateGuide, so a level 3 user with GUIDE_FEED pending has
		// it cleared and the checks go on.
		if (User.mainUser.level == 1)
		{
			if (User.mainUser.NeedGuide(User.GUIDE_FEED))
			{
				CreateHandler(GuideHandleEntry.Feed, GuideEndType.NONE, 0);
				return;
			}
		}
		else
		{
			if (User.mainUser.NeedGuide(User.GUIDE_FEED))
				logUser.UpdateGuide(User.GUIDE_FEED);
		}

		//仓库
		if (User.mainUser.NeedGuide(User.GUIDE_STORE))
		{
			// Each match starts one handler and returns, so the order of these checks is the
			// priority order.
			CreateHandler(GuideHandleEntry.Store, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//----------
		//再次喂食
		if (User.mainUser.level == 2)
		{
			if (User.mainUser.NeedGuide(User.GUIDE_FEED_AGAIN))
			{
				CreateHandler(GuideHandleEntry.Feed_Again, GuideEndType.TRIGGER_COMMON, 1);
				return;
			}
		}
		else
		{
			if (User.mainUser.NeedGuide(User.GUIDE_FEED_AGAIN))
				logUser.UpdateGuide(User.GUIDE_FEED_AGAIN);
		}

		//勋章等级礼包
		if (User.mainUser.NeedGuide(User.GUIDE_LEVELREWARD) && CheckLevelGuide())
		{
			CreateHandler(GuideHandleEntry.LevelReward, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		if (User.mainUser.NeedGuide(User.GUIDE_QUEST))
		{
			CreateHandler(GuideHandleEntry.Quest, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		if (User.mainUser.NeedGuide(User.GUIDE_SHAKE))
		{
			CreateHandler(GuideHandleEntry.Shake, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		if (User.mainUser.level == 2)
		{
			if (User.mainUser.NeedGuide(User.GUIDE_QUEST_AGAIN))
			{
				CreateHandler(GuideHandleEntry.Quest_Again, GuideEndType.TRIGGER_COMMON, 0);
				return;
			}
		}
		else
		{
			if (User.mainUser.NeedGuide(User.GUIDE_QUEST_AGAIN))
				logUser.UpdateGuide(User.GUIDE_QUEST_AGAIN);
		}

		if (User.mainUser.NeedGuide(User.GUIDE_MARKET))
		{
			// NONE entries do not chain, since FinishGuide calls TriggerGuide again only for
			// TRIGGER_COMMON.
			CreateHandler(GuideHandleEntry.Market, GuideEndType.NONE, 0);
			return;
		}

		//成就
		MainPanelData datas = InstanceMng.instance.GetLogicModule<ISystem>().mainPanelData;
		if (User.mainUser.NeedGuide(User.GUIDE_ACHIEVE) && datas.achieve)
		{
			CreateHandler(GuideHandleEntry.Achieve, GuideEndType.NONE, 0);
			return;
		}


		//关卡级别控制
		//-----------------------------------------------
		//第3级
		if (User.mainUser.level < 3)
			return;

		//第3级勋章引导
		if (User.mainUser.NeedGuide(User.GUIDE_LEVELREWARD3) && CheckLevelGuide())
		{
			// Reached only at level 3 or above because of the early return; later returns at
			// levels 4, 5 and 7 gate the remaining checks the same way.
			CreateHandler(GuideHandleEntry.LevelReward_3, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//--------
		//仓库
		if (User.mainUser.level == 3)
		{
			if (User.mainUser.NeedGuide(User.GUIDE_PROP_STORE))
			{
				CreateHandler(GuideHandleEntry.PropStore, GuideEndType.NONE, 0);
				return;
			}
		}
		else
		{
			if (User.mainUser.NeedGuide(User.GUIDE_PROP_STORE))
				logUser.UpdateGuide(User.GUIDE_PROP_STORE);
		}

		//第4级
		if (User.mainUser.level < 4)
			return;

		//岛屿容量
		if (User.mainUser.NeedGuide(User.GUIDE_ISLAND_CAPACITY))
		{
			Island island = InstanceMng.instance.GetLogicModule<IIsland>().island;
			//判断是否有开放扩建，没有直接跳过
			if (island.capacityRule == null)
			{
				// With no capacityRule the capacity guide is marked done and the search continues
				// to the daily guide instead of starting a handler.
				logUser.UpdateGuide(User.GUIDE_ISLAND_CAPACITY);
			}
			else
			{
				CreateHandler(GuideHandleEntry.IslandCapacity, GuideEndType.TRIGGER_COMMON, 0);
				return;
			}
		}

		//每日
		if (User.mainUser.NeedGuide(User.GUIDE_DAILY))
		{
			CreateHandler(GuideHandleEntry.Daily, GuideEndType.NONE, 0);
			return;
		}

		//第5级
		if (User.mainUser.level < 5)
			return;

		if (User.mainUser.NeedGuide(User.GUIDE_LEVELREWARD5) && CheckLevelGuide())
		{
			CreateHandler(GuideHandleEntry.LevelReward_5, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//免费体力
		if (User.mainUser.NeedGuide(User.GUIDE_ADVERT) && logUser.CheckFunction(FunctionLevelData.TYPE_ADVERT))
		{
			CreateHandler(GuideHandleEntry.Advert, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//展示台
		if (User.mainUser.NeedGuide(User.GUIDE_BOOTH) && logUser.CheckFunction(FunctionLevelData.TYPE_BOOTH))
		{
			CreateHandler(GuideHandleEntry.Booth, GuideEndType.NONE, 0);
			return;
		}

		//活动
		if (User.mainUser.NeedGuide(User.GUIDE_ACTIVITY) && logUser.CheckFunction(FunctionLevelData.TYPE_ACTIVITY))
		{
			CreateHandler(GuideHandleEntry.Activity, GuideEndType.NONE, 0);
			return;
		}

		//第7级
		if (User.mainUser.level < 7)
			return;

		//礼包
		if (User.mainUser.NeedGuide(User.GUIDE_LEVELREWARD7) && CheckLevelGuide())
		{
			CreateHandler(GuideHandleEntry.LevelReward_7, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//合成
		if (User.mainUser.NeedGuide(User.GUIDE_MIX) && logUser.CheckFunction(FunctionLevelData.TYPE_MIX))
		{
			CreateHandler(GuideHandleEntry.Mix, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//限时买家
		if (User.mainUser.NeedGuide(User.GUIDE_BUYER) && logUser.CheckFunction(FunctionLevelData.TYPE_BUYER))
		{
			CreateHandler(GuideHandleEntry.Buyer, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//再次限时买家
		if (User.mainUser.NeedGuide(User.GUIDE_BUYERAGAIN) && logUser.CheckFunction(FunctionLevelData.TYPE_BUYER) && datas.hunterState == MainPanelData.STATE_READY)
		{
			// The second buyer guide also needs hunterState to be STATE_READY.
			CreateHandler(GuideHandleEntry.Buyer_Again, GuideEndType.TRIGGER_COMMON, 0);
			return;
		}

		//合成材料
		if (User.mainUser.NeedGuide(User.GUIDE_MIX_ABLE) && logUser.CheckFunction(FunctionLevelData.TYPE_MIX) && InstanceMng.instance.GetLogicModule<IMix>().CheckMixAble())
		{
			CreateHandler(GuideHandleEntry.Mix_Able, GuideEndType.NONE, 0);
			return;
		}

		//宝箱
		if (User.mainUser.NeedGuide(User.GUIDE_CHEST) && logUser.CheckFunction(FunctionLevelData.TYPE_CHEST))
		{
			CreateHandler(GuideHandleEntry.Chest, GuideEndType.NONE, 0);
			return;
		}

		//出售
		if (User.mainUser.NeedGuide(User.GUIDE_SHIPPING) && logUser.CheckFunction(FunctionLevelData.TYPE_SHIPPING))
		{
			CreateHandler(GuideHandleEntry.Shipping, GuideEndType.NONE, 0);
			return;
		}
	}

	private static bool CheckLevelGuide()
	{
		// A nextLevel of 0 marks all four level reward guides done and returns false; otherwise
		// the guide is due when nextLevel is at most the user's level, e.g. nextLevel 3 gives
		// false at level 2 and true at level 3.
		int nextRewardLevel = InstanceMng.instance.GetLogicModule<ILevelReward>().nextLevel;
		if (nextRewardLevel == 0)
		{
			//所有激活器用完
			InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide(User.GUIDE_LEVELREWARD | User.GUIDE_LEVELREWARD3 | User.GUIDE_LEVELREWARD5 | User.GUIDE_LEVELREWARD7);
		}
		else if (nextRewardLevel <= User.mainUser.level)
		{
			return true;
		}

		return false;
	}

	//暂时冻结指引数据
	public static void PauseGuide()
	{
		// Disabling the component stops Unity calling its Update, which freezes step polling.
		if (current != null)
			current.enabled = false;
	}

	//激活指引数据
	public static void ResumeGuide()
	{
		if (current != null)
		{
			current.enabled = true;
			// Re-caches the method for guideStep, which Update has just changed when a step
			// completed.
			current.RefreshStep();
		}
	}

	//销毁指引数据
	public static void DestroyGuide()
	{
		if (current != null)
		{
			GameObject.Destroy(current.gameObject);
			current = null;
		}
	}

	public void RefreshStep()
	{
		// TryGetValue sets currentHandleMethod to null for an unregistered step, leaving Update to
		// log the error and pause.
		stepMethods.TryGetValue(guideStep, out currentHandleMethod);
	}


	public static GuideHandlerBase CreateHandler(GuideHandleEntry entry, GuideEndType type = GuideEndType.NONE, int step = 0)
	{
		if (entry == GuideHandleEntry.NonGuide)
		{
			if (current != null)
			{
				//销毁gameobject
				GameObject.Destroy(current.gameObject);
				current = null;
			}
			return null;
		}
		else if (current == null || current.guideEntry != entry)
		{
			// A handler is reused only for the same entry; a different entry, even one mapping to
			// the same class, gets a fresh GameObject.
			if (current != null)
			{
				GameObject.Destroy(current.gameObject);
			}
			// current must be null before AddComponent, because Awake runs during AddComponent and
			// would otherwise destroy the new object.
			current = null;

			GameObject go = new GameObject("GuideHandler");
			current = go.AddComponent(GuideHandlerBase.GetHandleScripteName(entry)) as GuideHandlerBase;
		}

		// Entry, step and end type are set after Awake has run Init; ResumeGuide then re-enables a
		// handler that PauseGuide had disabled.
		current.guideEntry = entry;
		current.guideStep = step;
		current.guideEndType = type;

		current.RefreshStep();

		ResumeGuide();

		return current;
	}

	protected void Awake()
	{
		if (current != null)
		{
			// A handler added while another is current destroys its own GameObject instead of
			// replacing it.
			GameObject.Destroy(this.gameObject);
		}
		else
		{
			DontDestroyOnLoad(this.gameObject);

			Init();
		}
	}

	protected void Update()
	{
		// A handler with no registered step methods pauses current instead of polling.
		if (stepMethods.Count == 0)
		{
			PauseGuide();
			return;
		}

		//完成引导
		if (guideStep < 0)
		{
			FinishGuide();
			return;
		}

		if (currentHandleMethod == null && !stepMethods.TryGetValue(guideStep, out currentHandleMethod))
		{
			Debug.LogError("Can not get GuideHandleMethod with Step : " + guideStep);
			PauseGuide();
			return;
		}

		//执行step方法
		if ((bool)currentHandleMethod.methodInf.Invoke(this, null))
		{
			// The method keeps being called each frame while it returns false; on true its
			// nextGuideStep becomes guideStep, and ResumeGuide refreshes current so the next frame
			// polls the new method.
			guideStep = currentHandleMethod.nextGuideStep;
			ResumeGuide();
		}
	}

	protected void Init()
	{
		// DeclaredOnly limits the search to the concrete handler's own methods, and NonPublic
		// includes private steps such as Step1.
		MethodInfo[] methodInfs = GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		foreach (MethodInfo methodInf in methodInfs)
		{
			object[] attrs = methodInf.GetCustomAttributes(typeof(AttrGuideHandleMethod), false);
			foreach (object attr in attrs)
			{
				if (attr is AttrGuideHandleMethod)
				{
					// Methods that are not bool-returning and parameterless, that have GuideStep
					// -1, or that repeat a registered step are logged and skipped; for a repeat
					// the first registered method stays.
					if (methodInf.ReturnType != typeof(bool) || methodInf.GetParameters().Length > 0)
					{
						Debug.LogError("Error GuideHandleMethod Type !!!! : " + methodInf.Name);
						continue;
					}

					AttrGuideHandleMethod attrObj = attr as AttrGuideHandleMethod;
					if (attrObj.GuideStep == -1)
					{
						Debug.LogError("Error GuideHandleMethod Attr Step !!!! : " + methodInf.Name);
						continue;
					}

					if (stepMethods.ContainsKey(attrObj.GuideStep))
					{
						Debug.LogError("Error Duplicate Step On GuideHandleMethod !!!! : " + methodInf.Name);
						continue;
					}

					GuideHandleMethod method = new GuideHandleMethod();
					method.nextGuideStep = attrObj.NextGuideStep;
					method.methodInf = methodInf;

					stepMethods[attrObj.GuideStep] = method;
				}
			}
		}
	}

	protected void FinishGuide()
	{
		GuideEndType endType = GuideEndType.NONE;

		if (current != null)
		{
			// endType is read before current is cleared; the entry's numeric value is then passed
			// to UpdateGuide as the guide flag to mark complete.
			endType = current.guideEndType;

			//标记本次引导结束
			InstanceMng.instance.GetLogicModule<IUser>().UpdateGuide((long)current.guideEntry);
			PanelGuide.instance.CloseGuide();

			GameObject.Destroy(current.gameObject);
			current = null;
		}

		if (endType == GuideEndType.TRIGGER_COMMON)
		{
			// current is null here, so TriggerGuide's guard passes and it can start the next
			// pending guide.
			TriggerGuide();
		}
	}
}
