/// <summary>
/// Runs the client logic loop over a NetWrapper and a ModuleManager. The constructor calls Reset,
/// which rebuilds the module list and clears the initialized flag, so Init must be called before
/// modules receive updates. Each Update polls the network unconditionally. Then, when initialized
/// and not paused, it passes the time elapsed since the last tick and the current time to every
/// module. Stop and Play pause and resume only the module updates.
/// </summary>
public class LogicMain
{
    NetWrapper mNet;
    ModuleManager mModuleMng;

    long mCurTime;
    bool mInit;
    /// <summary>
    /// Starts true, so after Init the modules update without a Play call.
    /// </summary>
    bool mPlay = true;
    public LogicMain(NetWrapper net)
    {
        mNet = net;
        mModuleMng = new ModuleManager(mNet);
        Reset();
    }

    public ModuleManager moduleMng { get { return mModuleMng; } }
    public bool init { get { return mInit; } }

    /// <summary>
    /// 暂停更新
    /// </summary>
    public void Stop()
    {
        mPlay = false;
    }

    public void Init()
    {
        mCurTime = LogicTime.curTime.AsLong();
        mInit = true;
    }

    /// <summary>
    /// 开启更新
    /// </summary>
    public void Play()
    {
        // Restarting the clock here keeps the paused interval out of the first dt after resuming;
        // without it, modules would receive the whole pause as one step.
        mCurTime = LogicTime.curTime.AsLong();
        mPlay = true;
    }

    public void Update()
    {
        mNet.Update();
        if (mInit && mPlay)
        {
            // For example, a stored time of 1000 and a clock of 1033 give dt 33, and the modules
            // get Update(33, 1033).
            long dt = LogicTime.curTime.AsLong() - mCurTime;
            mModuleMng.Update((int)dt, LogicTime.curTime.AsLong());
            mCurTime = LogicTime.curTime.AsLong();
        }
    }

    public void Reset()
    {
        mInit = false;
        // Clearing first lets Reset run again without registering each module twice; the order
        // below is the order modules are updated in, and GetModule returns the first registered
        // match.
        moduleMng.Clear();
        moduleMng.AddModule(new UserModule(moduleMng));
        moduleMng.AddModule(new SystemModule(moduleMng));
        moduleMng.AddModule(new IslandModule(moduleMng));
        moduleMng.AddModule(new AnimalModule(moduleMng));
        moduleMng.AddModule(new PropModule(moduleMng));
        moduleMng.AddModule(new RewardModule(moduleMng));
        moduleMng.AddModule(new StorageModule(moduleMng));
        moduleMng.AddModule(new QuestModule(moduleMng));
        moduleMng.AddModule(new MixModule(moduleMng));
        moduleMng.AddModule(new MarketModule(moduleMng));
        moduleMng.AddModule(new UserLinkModule(moduleMng));
        moduleMng.AddModule(new MailModule(moduleMng));
        moduleMng.AddModule(new BoothModule(moduleMng));
        moduleMng.AddModule(new AdvertModule(moduleMng));
        moduleMng.AddModule(new AnimalCategoryModule(moduleMng));
        moduleMng.AddModule(new RankModule(moduleMng));
        moduleMng.AddModule(new ChestModule(moduleMng));
        moduleMng.AddModule(new OrderModule(moduleMng));
        moduleMng.AddModule(new NoticeModule(moduleMng));
        moduleMng.AddModule(new ActivityModule(moduleMng));
        moduleMng.AddModule(new CheckinModule(moduleMng));
        moduleMng.AddModule(new GroupBuyModule(moduleMng));
        moduleMng.AddModule(new CodeModule(moduleMng));
        moduleMng.AddModule(new ChargeModule(moduleMng));
        moduleMng.AddModule(new CollectModule(moduleMng));
        moduleMng.AddModule(new GlobalBuyModule(moduleMng));
        moduleMng.AddModule(new GeneralActivityModule(moduleMng));
        moduleMng.AddModule(new DailyModule(moduleMng));
        moduleMng.AddModule(new RestaurantModule(moduleMng));
        moduleMng.AddModule(new ShippingModule(moduleMng));
        moduleMng.AddModule(new ContactModule(moduleMng));
        moduleMng.AddModule(new LevelRewardModule(moduleMng));
        moduleMng.AddModule(new ForenoticeModule(moduleMng));
        moduleMng.AddModule(new ClimbTowerModule(moduleMng));
        moduleMng.AddModule(new AchieveModule(moduleMng));
        moduleMng.AddModule(new FusionModule(moduleMng));
        moduleMng.AddModule(new PrivilegeModlue(moduleMng));
        moduleMng.AddModule(new HatchModule(moduleMng));
        moduleMng.AddModule(new BuyerModule(moduleMng));
        moduleMng.AddModule(new DecorateModule(moduleMng));
        moduleMng.AddModule(new SpecialMarketModule(moduleMng));
        moduleMng.AddModule(new FishingModule(moduleMng));
    }
}
