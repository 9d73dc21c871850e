/*
 * Shows one creature card, either for an owned instance (mAnimal) or for a definition only
 * (mAnimalDef) when uiInfo gives no instance id. OnOpen resolves both objects, fills the fixed
 * texts in UpdateStatic and the timers in UpdateDynamic, then loads the 3D model asynchronously
 * and renders it into texAnimal through a RenderTexture on cameraIdleAnimal. Update calls
 * UpdateDynamic again each time enough frame time has built up. The button handlers send freeze,
 * release, speed-up and rename requests to the IAnimal module, and their callbacks either refresh
 * the card or leave the panel. OnClose undoes everything OnOpen created so the panel can be opened
 * again for another creature.
 */
using UnityEngine;

public class PanelCard : PanelLogic
{
	public UILabel labelName;

	public UISprite spriteAge;
	public UITexture texAnimal;
	public UILabel labelBirth;
	public UILabel labelPhrase;
	public UILabel labelBrief;
	public UISlider sliderAge;
	public UISprite spriteNextAge;
	public UILabel labelNextAge;
	public UILabel labelAgeTime;
	public UILabel labelAgeDiamond;
	public GameObject objQuickenAge;
	public GameObject objAgeFull;
	public UISprite spriteAgeFore;
	public UISlider sliderProduce;
	public UILabel labelProduceTime;
	public UITexture texProp;
	public UILabel labelPropName;
	public UILabel labelProduce;
	public UILabel labelProduceDiamond;
	public GameObject objQuickenProduce;
	public GameObject objProduceFull;
	public UISprite spriteProduceFore;
	public GameObject objFinal;
	public UITexture texReleaseProp;
	public UITexture texReleaseCrown;
	public UILabel labelReleasePropCount;
	public UILabel labelReleaseCrownCount;
	public UILabel labelMoney;
	public GameObject objRename;
	public UIInput inputName;
    public GameObject objBtnGroup;
    public GameObject objShare;
	public UIButton btnRename;

    //生灵
    public UILabel labelSleep;
    //分享获得
    public UILabel labelShare;
    //免费获得
    public UILabel labelFree;
    //重命名
    public UILabel labelReName;
    //奖励
    public UILabel labelReward;
    //请输入您想给生灵起的名字:
    public UILabel labelInPut;
    //(限定输入6个字，6个字为限)
    public UILabel labelWordLimit;
    //确定:
    public UILabel labelSure;
    //取消:
    public UILabel labelCancel;
    //星座 :
    public UILabel labelConstellation;
    //生灵箴言：
    public UILabel labelPetPhrase;
    //生灵简介：
    public UILabel labelSynopsis;
    //生灵分享获得:
    public UILabel labelCrownShare;
    //加速
    public UILabel labelSpeed01;
    public UILabel labelSpeed02;

    /// <summary>
    /// Frame time added up by Update since the last UpdateDynamic, in the units
    /// LogicTime.MILLISECOND_IN_SECONDS converts seconds into.
    /// </summary>
    private int mDeltaTime;
	private User mUser;
	private Storage mStorage;
	private Animal mAnimal;
	private AnimalDef mAnimalDef;
	private GameObject mAnimalObj;

	public PanelCard()
	{
	}

	public void OnClickBack()
	{
        InstanceMng.instance.uiMng.PopState();
    }
    public void OnClickShare()
    {
        InstanceMng.instance.uiInfo.shareModule = ShareModule.SM_CARD;
        PopupMng.Show(UIState.SHARE);
    }
    public void OnClickFreeze()
	{
		// This checks capacity locally before sending the request. When the animal storage is
		// full, it records the storage type in uiInfo and asks for the diamond cost, and the
		// storage-full popup opens only in that callback.
		if (mStorage.ownCountVaule < mStorage.capacityValue)
		{
			InstanceMng.instance.GetLogicModule<IAnimal>().Freeze(mAnimal.id, new LogicCallback(OnFreeze));
		}
		else
		{
            InstanceMng.instance.uiInfo.storageType = Storage.TYPE_ANIMAL;
			InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(mStorage.type, new LogicEmptyCallback(EnterNoCapacity));
		}
	}

	private void OnFreeze(int statusCode)
	{
        // Status 0 selects the graze tab and pops this panel. A full animal or prop storage asks
        // for the diamond cost of that storage and then shows the storage-full popup. Any other
        // failure is ignored.
        if (statusCode == 0)
        {
            InstanceMng.instance.uiInfo.selectStoreType = StoreType.ST_GRAZE;
            InstanceMng.instance.uiMng.PopState();
        }
        else
        {
            if (statusCode == StatusCode.STORAGE_ANIMAL_FULL)
            {
                InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_ANIMAL, new LogicEmptyCallback(EnterNoCapacity));
            }
            else if (statusCode == StatusCode.STORAGE_PROP_FULL)
            {
                InstanceMng.instance.GetLogicModule<IStorage>().GetRequiredDiamond(Storage.TYPE_PROP, new LogicEmptyCallback(EnterNoCapacity));
            }
        }
	}

	public void OnClickRelease()
	{
		// The confirm text is formatted with the release money for the animal's current age. The
		// Release request is sent only from the dialog's confirm callback.
		PopupMsgBox.Alert(InstanceMng.instance.GetDesc(10004), string.Format(InstanceMng.instance.GetDesc(40003), mAnimalDef.GetReleaseMoney(mAnimal.age)), (obj) => InstanceMng.instance.GetLogicModule<IAnimal>().Release(mAnimal.id, new LogicCallback(OnRelease)));
	}

	private void OnRelease(int statusCode)
	{
        if (statusCode == 0)
        {
            InstanceMng.instance.uiInfo.selectStoreType = StoreType.ST_GRAZE;
            InstanceMng.instance.uiMng.PopState();
        }
	}

	public void OnClickQuicken()
	{
		// Only child and youth animals have a speed-up. A child's speed-up is growth and a youth's
		// is production. Any other age does nothing. The diamond balance is checked locally inside
		// the confirm callback, and the server's NOT_ENOUGH_DIAMOND is still handled in OnExpedite
		// and OnExpediteProduce.
		if (mAnimal.age == Animal.AGE_CHILD)
		{
			PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40001), mAnimal.GetExpediteGrowDiamond()), (obj) =>
			{
				if (mUser.diamondValue >= mAnimal.GetExpediteGrowDiamond())
					InstanceMng.instance.GetLogicModule<IAnimal>().GrowUpByDiamond(mAnimal.id, new LogicCallback(OnExpedite));
				else
					PopupMng.Show(UIState.RECHARGE);
			});
		}
		else if (mAnimal.age == Animal.AGE_YOUTH)
		{
			PopupMsgBox.Alert(string.Empty, string.Format(InstanceMng.instance.GetDesc(40002), mAnimal.GetExpediteProduceDiamond()), (obj) =>
			{
				if (mUser.diamondValue >= mAnimal.GetExpediteProduceDiamond())
					InstanceMng.instance.GetLogicModule<IAnimal>().ProduceByDiamond(mAnimal, new LogicIconCallback(OnExpediteProduce));
				else
					PopupMng.Show(UIState.RECHARGE);
			});
		}
	}

	private void OnExpediteProduce(int statusCode, string materialIcon)
	{
        if (statusCode == 0)
        {
            // The material icon is cached on the lobby animal manager by animal id. The panel then
            // switches straight to the lobby state instead of popping back.
            LobbyMain.instance.animalMng.CacheProduce(mAnimal.id, materialIcon);

            InstanceMng.instance.uiMng.SetState(UIState.LOBBY);
        }
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
        {
            PopupMng.Show(UIState.RECHARGE);
        }
	}

	private void OnExpedite(int statusCode)
	{
        // A successful growth speed-up changes the age, so the card refreshes in place.
        if (statusCode == 0)
            UpdateDynamic();
        else if (statusCode == StatusCode.NOT_ENOUGH_DIAMOND)
            PopupMng.Show(UIState.RECHARGE);
	}

	public void OnClickRename()
	{
		objRename.SetActive(true);
	}

	public void OnSubmit()
	{
		// NGUI markup symbols are stripped first. A name that is empty after stripping closes the
		// dialog, just like Cancel.
		string text = NGUIText.StripSymbols(inputName.value);
		if (!string.IsNullOrEmpty(text))
			InstanceMng.instance.GetLogicModule<IAnimal>().Rename(mAnimal.id, text, new LogicEmptyCallback(OnRename));
		else
			OnCancel();
	}

	private void OnRename()
	{
		// The callback carries no status, so the dialog closes and the name label is re-read from
		// mAnimal whatever the result.
		objRename.SetActive(false);
		inputName.value = string.Empty;
		labelName.text = mAnimal.GetName();
	}

	public void OnCancel()
	{
		objRename.SetActive(false);
		inputName.value = string.Empty;
	}

	// Use this for initialization
	void Awake()
	{
        objShare.SetActive(false);
        // The user and the animal storage are cached once for the panel's lifetime. OnClickFreeze
        // and OnClickQuicken read them later. The share button starts hidden, and UpdateDynamic
        // decides whether it shows.
        mUser = InstanceMng.instance.GetLogicModule<IUser>().user;
		mStorage = InstanceMng.instance.GetLogicModule<IStorage>().GetStorage(Storage.TYPE_ANIMAL);

        //生灵
        labelSleep.text = InstanceMng.instance.GetDesc(40018);
        //分享获得
        labelShare.text = InstanceMng.instance.GetDesc(40019);
        //免费获得
        labelFree.text = InstanceMng.instance.GetDesc(40020);
        //重命名
        labelReName.text = InstanceMng.instance.GetDesc(40006);
        //奖励
        labelReward.text = InstanceMng.instance.GetDesc(40022);
        //请输入您想给生灵起的名字:
        labelInPut.text = InstanceMng.instance.GetDesc(40023);
        //(限定输入6个字，6个字为限)
        labelWordLimit.text = InstanceMng.instance.GetDesc(40024);
        //确定:
        labelSure.text = InstanceMng.instance.GetDesc(140011);
        //取消:
        labelCancel.text = InstanceMng.instance.GetDesc(10002);
        //星座 :
        labelConstellation.text = InstanceMng.instance.GetDesc(40025);
        //生灵箴言：
        labelPetPhrase.text = InstanceMng.instance.GetDesc(40026);
        //生灵简介：
        labelSynopsis.text = InstanceMng.instance.GetDesc(40027);
        //生灵分享获得:
        labelCrownShare.text = InstanceMng.instance.GetDesc(40019);
        //加速
        labelSpeed01.text = InstanceMng.instance.GetDesc(10006);
        labelSpeed02.text = InstanceMng.instance.GetDesc(10006);
    }

	protected override void OnOpen()
	{
		LobbyMain.instance.cameraIdleAnimal.gameObject.SetActive(true);

		// An id of 0 leaves mAnimal null, since OnClose clears it. The card then works in
		// definition-only mode: the name comes from the definition, the button group is hidden and
		// every bar shows as full.
		if (InstanceMng.instance.uiMng.uiInfo.cardAnimalId != 0L)
		{
			mAnimal = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimal(InstanceMng.instance.uiMng.uiInfo.cardAnimalId);
		}
		mAnimalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(InstanceMng.instance.uiMng.uiInfo.cardAnimalDefId);

		// Both updates need mAnimalDef, so it must be resolved before them. The model load comes
		// last because its callback reads mAnimal and texAnimal.
		UpdateStatic();
		UpdateDynamic();

		InitAnimalObj();
	}

	protected override void OnClose()
	{
		labelBirth.text = string.Empty;
		labelPhrase.text = string.Empty;
		labelBrief.text = string.Empty;

		LobbyMain.instance.cameraIdleAnimal.gameObject.SetActive(false);

		mAnimal = null;
		mAnimalDef = null;

		if (mAnimalObj)
		{
			Destroy(mAnimalObj);
			mAnimalObj = null;
		}

		// The texture is detached from the camera before it is released and destroyed, so the
		// camera no longer points at it. Without this, each reopen would leak the RenderTexture
		// that InitAnimalObj creates.
		RenderTexture rt = texAnimal.mainTexture as RenderTexture;
		if (rt != null)
		{
			LobbyMain.instance.cameraIdleAnimal.targetTexture = null;
			rt.Release();
			Destroy(rt);
		}
		texAnimal.mainTexture = null;
		texProp.mainTexture = null;
		texReleaseProp.mainTexture = null;
		texReleaseCrown.mainTexture = null;

		// The resource loader is cleared last, after every texture field has been set to null.
		InstanceMng.instance.resLoader.Clear();
	}

	private void InitAnimalObj()
	{
		InstanceMng.instance.resLoader.GetRes<GameObject>(mAnimalDef.modelRes, (resPath, obj, param) =>
		{
			// The load finishes asynchronously. If the panel was closed or hidden meanwhile, the
			// result is dropped so no model or RenderTexture is created for a card that is gone.
			if (gameObject.activeInHierarchy == false)
				return;

			mAnimalObj = obj as GameObject;
			mAnimalObj.transform.position = new Vector3(100f, 0f, 0f);
			AnimalBrain ab = mAnimalObj.GetComponent<AnimalBrain>();
			ab.Init(StrategyType.ST_NORMAL, mAnimal, null);
			ab.SetIdle(true);

			// The render target matches the widget's pixel size and has a depth-buffer argument of
			// 0. The camera aspect follows it, so a 400 x 300 widget gives 1.333.
			RenderTexture rt = new RenderTexture(texAnimal.width, texAnimal.height, 0);
			Camera cam = LobbyMain.instance.cameraIdleAnimal;
			cam.targetTexture = rt;
			cam.aspect = (float)texAnimal.width / (float)texAnimal.height;
			texAnimal.mainTexture = rt;
		});
	}

	// Update is called once per frame
	void Update()
	{
		if (mAnimal == null)
			return;

		// The cast truncates each frame's share on its own. After the total passes
		// DELTA_TIME_THRESHOLD, UpdateDynamic runs and the counter resets to 0, which drops any
		// overshoot. In definition-only mode the early return means the timers never refresh.
		mDeltaTime += (int)(Time.deltaTime * LogicTime.MILLISECOND_IN_SECONDS);
		if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
		{
			UpdateDynamic();
			mDeltaTime = 0;
		}
	}

	private void UpdateStatic()
	{
		// The instance name is used when there is one, so a renamed creature shows its own name.
		// Otherwise the definition's localized name is used.
		labelName.text = mAnimal != null ? mAnimal.GetName() : GameTool.GetStringByLanguage(mAnimalDef.name);
		labelBirth.text = GameTool.GetStringByLanguage(mAnimalDef.birthday);
		labelPhrase.text = GameTool.GetStringByLanguage(mAnimalDef.phrase);
		labelBrief.text = GameTool.GetStringByLanguage(mAnimalDef.description);
		labelPropName.text = GameTool.GetStringByLanguage(mAnimalDef.producePropYouth.name);
		// The three icon loads are asynchronous. Each callback checks that the texture loaded and
		// that the target widget still exists, and Unity's null check also catches widgets that
		// have been destroyed.
		InstanceMng.instance.resLoader.GetUITex(mAnimalDef.producePropYouth.icon, (resPath, obj, param) =>
		{
			Texture tex = obj as Texture;
			if (tex != null && texProp != null)
				texProp.mainTexture = tex;
		});
		// The counts are formatted with an X prefix, so a count of 3 shows X3.
		labelReleasePropCount.text = string.Format("X{0}", mAnimalDef.releasePropCount);
		labelReleaseCrownCount.text = string.Format("X{0}", mAnimalDef.releaseCrownCount);
		InstanceMng.instance.resLoader.GetUITex(mAnimalDef.releaseProp.icon, (resPath, obj, param) =>
		{
			Texture tex = obj as Texture;
            if (tex != null && texReleaseProp != null)
				texReleaseProp.mainTexture = tex;
		});
		InstanceMng.instance.resLoader.GetUITex(mAnimalDef.releaseCrown.icon, (resPath, obj, param) =>
		{
			Texture tex = obj as Texture;
            if (tex != null && texReleaseCrown != null)
				texReleaseCrown.mainTexture = tex;
		});
	}

	private void UpdateDynamic()
	{
		// normal means an owned instance exists. It controls the button group and rename button,
		// and share shows only in definition-only mode and only when the server config does not
		// hide that function.
		bool normal = mAnimal != null;

		objBtnGroup.SetActive(normal);
        bool hide = InstanceMng.instance.GetLogicModule<ISystem>().CheckFunctionHidden(ServerConfig.FUNCTION_SHARE);
        objShare.SetActive(!normal && !hide);
		btnRename.isEnabled = normal;
		if (normal)
		{
			labelAgeDiamond.text = mAnimal.GetExpediteGrowDiamond().ToString();
			labelProduceDiamond.text = mAnimal.GetExpediteProduceDiamond().ToString();
		}

		// Gray bars and the default sprite are set first and turned white only in the branches
		// that are active, so each refresh starts from a known look.
		spriteNextAge.spriteName = "general_huangguanbianjiao";
		spriteAgeFore.color = Color.gray;
		spriteProduceFore.color = Color.gray;
		// With no instance or an old animal, both bars are full, the speed-ups and timers are
		// hidden and the money is the definition's old-age release amount.
		if (mAnimal == null || mAnimal.age == Animal.AGE_OLD)
		{
			objFinal.SetActive(true);
			objAgeFull.SetActive(true);
			labelMoney.text = string.Format("X{0}", mAnimalDef.releaseMoneyOld);
			sliderAge.value = 1f;
			spriteAgeFore.color = Color.white;
			spriteAge.spriteName = "pokedex_huangguanbianjiao";
			spriteNextAge.spriteName = "general_huangguanbianjiao";
			labelNextAge.text = InstanceMng.instance.GetDesc(40007);
			objQuickenAge.SetActive(false);
			labelAgeTime.gameObject.SetActive(false);
			sliderProduce.value = 1f;
			labelProduce.text = InstanceMng.instance.GetDesc(40014);
			objQuickenProduce.SetActive(false);
			labelProduceTime.gameObject.SetActive(false);
			objProduceFull.SetActive(false);
		}
		else
		{
			objFinal.SetActive(false);
			objAgeFull.SetActive(false);
			labelMoney.text = string.Format("X{0}", mAnimalDef.GetReleaseMoney(mAnimal.age));

			// 年龄
			sliderAge.value = 1f;
			if (mAnimal.curCalories > 0)
			{
				spriteAgeFore.color = Color.white;
				labelNextAge.text = InstanceMng.instance.GetDesc(mAnimal.age == Animal.AGE_CHILD ? 40008 : 40009);
				// The remaining time is shown only while it is above the refresh threshold. For
				// example, with an age duration of 60000 and 15000 left, the slider reads 1 -
				// 15000/60000 = 0.75. Only a child gets the growth speed-up button. Once the time
				// is at or below the threshold, the slider stays at 1 and the countdown hides.
				long time = mAnimal.ageUpTimeNext - LogicTime.curTime.AsLong();
				if (time > LogicTime.DELTA_TIME_THRESHOLD)
				{
					labelAgeTime.gameObject.SetActive(true);
					labelAgeTime.text = GameTool.TimeStringFromInt(time);
					sliderAge.value = 1f - (float)time / (float)mAnimalDef.GetAgeDuration(mAnimal.age);
					objQuickenAge.SetActive(mAnimal.age == Animal.AGE_CHILD);
				}
				else
				{
					labelAgeTime.gameObject.SetActive(false);
					objQuickenAge.SetActive(false);
				}
			}
			else
			{
				// With no calories, ageing is stalled: there is no timer and no speed-up, and the
				// slider stays full but gray.
				labelNextAge.text = InstanceMng.instance.GetDesc(40012);
				objQuickenAge.SetActive(false);
				labelAgeTime.gameObject.SetActive(false);
			}

			// 产出
			sliderProduce.value = 1f;
			// A child does not produce yet, so the produce section shows a fixed message. The
			// sprites here override the defaults set above.
			if (mAnimal.age == Animal.AGE_CHILD)
			{
				spriteAge.spriteName = "pokedex_bianjiao";
				spriteNextAge.spriteName = "general_chengsebianjiao";
				labelProduce.text = InstanceMng.instance.GetDesc(40013);
				objQuickenProduce.SetActive(false);
				labelProduceTime.gameObject.SetActive(false);

			}
			else
			{
				spriteAge.spriteName = "pokedex_chengsebianjiao";
				if (mAnimal.curCalories > 0)
				{
					spriteProduceFore.color = Color.white;
					labelProduce.text = InstanceMng.instance.GetDesc(40010);
					// This follows the same countdown rule as ageing but uses produceDuration. At
					// or below the threshold, the full marker replaces the timer and the speed-up.
					long time = mAnimal.produceTimeNext - LogicTime.curTime.AsLong();
					if (time > LogicTime.DELTA_TIME_THRESHOLD)
					{
						labelProduceTime.gameObject.SetActive(true);
						labelProduceTime.text = GameTool.TimeStringFromInt(time);
						sliderProduce.value = 1f - (float)time / (float)mAnimalDef.produceDuration;

						objQuickenProduce.SetActive(true);
						objProduceFull.SetActive(false);
					}
					else
					{
						objQuickenProduce.SetActive(false);
						labelProduceTime.gameObject.SetActive(false);
						objProduceFull.SetActive(true);
					}
				}
				else
				{
					labelProduce.text = InstanceMng.instance.GetDesc(40011);
					objQuickenProduce.SetActive(false);
					labelProduceTime.gameObject.SetActive(false);
					objProduceFull.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Passed as the empty callback of GetRequiredDiamond, so the storage-full popup opens only
	/// after the cost has been fetched.
	/// </summary>
	private void EnterNoCapacity()
	{
		PopupMng.Show(UIState.STORAGE_FULL);
	}
}
