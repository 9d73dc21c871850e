/*
 * Holds the player's account state. Money, diamond, level and exp changes go through setters that
 * raise change events only when a value actually changes. Guide progress is a bitmask in guide:
 * NeedGuide tests it, and UserModule.UpdateGuide sets it. UserModule's user setter keeps the
 * static mainUser in step. UserBaseData is the smaller payload that UpdateData applies through the
 * same setters.
 */
using System.Collections.Generic;

public class User {
    public const int TYPE_MONEY = 0;
    public const int TYPE_DIAMOND = 1;

    public const int STATE_NEW = 0;
    public const int STATE_NORMAL = 1;

    public const int TYPE_NORMAL = 0;
    public const int TYPE_NPC = 1;
    public const int TYPE_WHITE = 4;

    /// <summary>
    /// Stays null until InitTD runs; the levelValue setter skips reporting while it is null.
    /// </summary>
    private TDGAAccount mAccount;

    /// <summary>
    /// Each GUIDE value is a single distinct bit, so finished steps combine with OR in guide and
    /// are tested with AND.
    /// </summary>
    public const long GUIDE_FEED = 1;
    public const long GUIDE_STORE = 2;
    public const long GUIDE_FEED_AGAIN = 4;
    public const long GUIDE_MARKET = 8;
    public const long GUIDE_QUEST = 16;
    public const long GUIDE_BOOTH = 32;
    public const long GUIDE_CHEST = 64;
    public const long GUIDE_ISLAND_CAPACITY = 128;
    public const long GUIDE_ACTIVITY = 256;
    public const long GUIDE_SHAKE = 512;
    public const long GUIDE_BOOK = 1024;
    public const long GUIDE_MIX = 2048;
    public const long GUIDE_DAILY = 4096;
    public const long GUIDE_SHIPPING = 8192;
    public const long GUIDE_ACHIEVE = 16384;
    public const long GUIDE_MIX_ABLE = 32768;
    public const long GUIDE_ADVERT = 65536;
    public const long GUIDE_BUYERAGAIN = 131072;
    public const long GUIDE_BUYER = 262144;
    public const long GUIDE_LEVELREWARD = 524288;
    public const long GUIDE_LEVELREWARD3 = 1048576;
    public const long GUIDE_LEVELREWARD5 = 2097152;
    public const long GUIDE_LEVELREWARD7 = 4194304;
    public const long GUIDE_QUEST_AGAIN = 8388608;
    public const long GUIDE_PROP_STORE = 16777216;
    public const long GUIDE_ACHIEVE1 = 268435456;
    public const long GUIDE_ADDFRIEND = 1073741824;
    public const long GUIDE_QUESTAGAIN2 = 134217728;
    /// <summary>
    /// Values from here on exceed the int range, which is why the constants and guide are long; for
    /// example, this one is 2^32.
    /// </summary>
    public const long GUIDE_CLICK_FOOD = 4294967296;
    public const long GUIDE_SELECT_FOOD = 8589934592;
    public const long GUIDE_FEED_FINISH = 17179869184;
    public const long GUIDE_EXPEDITE_GROW = 34359738368;
    public const long GUIDE_EXPEDITE_PRODUCE = 68719476736;

    public static User mainUser;

    public long id;
    public string name;
    public int state;
    public int type;
    public string bindId;
    public string portrait;
    /// <summary>
    /// Starts empty rather than null, so sessionValue returns a string before any session is
    /// assigned.
    /// </summary>
    public string session = string.Empty;
    public long money;
    public long diamond;
    public int level;
    public int privilegeLevel;
    public int exp;
    public int expUpgrade;
    public int maxFriend;
    public string deviceId;
    public string invitation;
    public long createTime;
    public long guide;

    public List<long> decorationIds;

    public event VoidLongDelegate DiamondChangeEvent;
    public event VoidLongDelegate MoneyChangeEvent;
    public event VoidIntsDelegate ExpChangeEvent;
    public event VoidIntDelegate LevelChangeEvent;

    /// <summary>
    /// Routing through the setters means only fields that changed raise events; exp and expUpgrade
    /// are compared and reported as a pair.
    /// </summary>
    public void UpdateData(UserBaseData data) {
        moneyValue = data.money;
        diamondValue = data.diamond;
        levelValue = data.level;
        SetExpInfo(data.exp, data.expUpgrade);
    }
    
    public string GetName() {
        // NPC names are passed through GameTool.GetStringByLanguage; every other user's name is
        // returned unchanged.
        if(type == TYPE_NPC) {
            return GameTool.GetStringByLanguage(name);
        }
        return name;
    }
    
    public bool NeedGuide(long step) {
        // The feed step counts as done past level 1 whatever its bit says. Example: guide 0 and
        // level 2 give false for GUIDE_FEED but true for GUIDE_STORE; guide 3 gives false for
        // GUIDE_STORE, since 3 & 2 = 2.
        if (step == GUIDE_FEED && level > 1) {
            return false;
        }
        return (guide & step) == 0;
    }

    public void InitTD() {
        // The TDGAAccount account is keyed by id as text, then given the current name and level.
        mAccount = TDGAAccount.SetAccount(id.ToString());
        mAccount.SetAccountName(name);
        mAccount.SetLevel(level);
    }

    public long diamondValue {
        get {
            return diamond;
        }
        set {
            // Assigning the current value is silent; only a real change stores the value and
            // raises DiamondChangeEvent.
            if (diamond != value) {
                diamond = value;
                if (DiamondChangeEvent != null) {
                    DiamondChangeEvent(diamond);
                }
            }
        }
    }

    public long moneyValue {
        get {
            return money;
        }
        set {
            if (money != value) {
                money = value;
                if (MoneyChangeEvent != null) {
                    MoneyChangeEvent(money);
                }
            }
        }
    }

    public void SetExpInfo(int exp, int expUpgrade) {
        // A change to either value stores both and raises one event carrying both.
        if (this.exp != exp || this.expUpgrade != expUpgrade) {
            this.exp = exp;
            this.expUpgrade = expUpgrade;
            if (ExpChangeEvent != null) {
                ExpChangeEvent(this.exp, this.expUpgrade);
            }
        }
    }

    public int expValue {
        get {
            return exp;
        }
    }

    public int expUpgradeValue {
        get {
            return expUpgrade;
        }
    }

    public int levelValue {
        get {
            return level;
        }
        set {
            if (level != value) {
                level = value;
                if (LevelChangeEvent != null) {
                    LevelChangeEvent(level);
                }
                // The level is also pushed to the TDGAAccount account, but only when
                // SDKWrapper.TDEnable() is true and InitTD has already run.
                if (SDKWrapper.TDEnable() && mAccount != null) {
                    mAccount.SetLevel(level);
                }
            }
        }
    }

    public string sessionValue {
        get {
            return session;
        }
    }

    public static string LANG_CN = "CN";
    public static string LANG_EN = "EN";
    public static string LANG_TW = "TW";
    public static string LANG_PT = "PT";
    public static string LANG_SP = "SP";
}

/// <summary>
/// Carries only the balance, level and experience fields that User.UpdateData copies.
/// </summary>
public class UserBaseData {
    public int expUpgrade;
    public int level;
    public int exp;
    public long money;
    public long diamond;
}
