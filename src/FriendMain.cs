/*
 * Main object of the friend scene. Awake publishes the static instance before base setup,
 * OnDestroy clears it, and Start shows Scene.autoPanel. EnterLobby(true) decorates the visited
 * stage and re-enables input and drop effects. EnterLobby(false) clears chests, animals and
 * effects and disables lobby input.
 */
using UnityEngine;

public class FriendMain : MainBase
{
	public ChestMng chestMng;
	public FriendStageMng friendStageMng;

	public static FriendMain instance
	{
		get;
		private set;
	}
	
	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	void Start()
	{
		UIState state = Scene.autoPanel;
		InstanceMng.instance.uiMng.SetState( state );
	}
	
	public override void EnterLobby(bool val)
	{
		if (val)
		{
			TargetData target = InstanceMng.instance.GetLogicModule<IUserLink>().targetData;
			// The target's own decoration ids are used first; if they are null, the module's
			// default ids are used instead.
			var usedDecorationIds = target.decorationIds != null ? target.decorationIds : InstanceMng.instance.GetLogicModule<IDecorate>().defaultDecorationIds;

			if (usedDecorationIds != null)
			{
				var props = InstanceMng.instance.GetLogicModule<IDecorate>().GetDecorateProp(usedDecorationIds);
				
				if (props != null)
				{
					for (int i = 0; i < props.Count; ++i)
					{
						// Each prop's position indexes a slot in FriendStageMng.DecorateBuild.
						friendStageMng.SetBuildIcon(props[i].position, props[i].dropIcon);
					}
				}
			}
			
			lobbyControl.enabled = true;
			
			//구조정보문제로 여기에 반드시 Reset처리해야 한다.
			stageEffMng.Reset();
		}
		else
		{
			chestMng.Clear();
			
			lobbyControl.enabled = false;
			animalMng.Clear();
			// After Clear, StageEffMng ignores drops until Reset is called again on the next
			// entry.
			stageEffMng.Clear();
		}
	}
}
