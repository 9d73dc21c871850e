/*
 * Caches storage records by their type and sends two storageService requests that modify them.
 * InitStorage fills the cache from startup data. GetRequiredDiamond and Upgrade pass the caller's
 * callback and the storage type to their reply handlers. Each handler looks the storage up again
 * by that type and writes the reply into the cached object. A type must therefore be loaded by
 * InitStorage before either request's reply arrives.
 */
using System.Collections.Generic;

public class StorageModule : ModuleBase, IStorage{
    private const string SERVICE_NAME = "storageService";

    private Dictionary<int, Storage> mStorages = new Dictionary<int, Storage>();

    public StorageModule(ModuleManager modmgr) : base(modmgr) { }

    public void InitStorage(List<Storage> storages) {
        if (storages == null) {
            return;
        }

        for (int i = 0; i < storages.Count; i++) {
            Storage storage = storages[i];
            // A later entry with the same type overwrites an earlier one; cached types missing
            // from the list stay cached.
            mStorages[storage.type] = storage;
        }
    }

    public Storage GetStorage(int type) {
        // The indexer throws KeyNotFoundException for a type that InitStorage never loaded.
        return mStorages[type];
    }
    
    public void GetRequiredDiamond(int type, LogicEmptyCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "getRequiredDiamond";
        reqInfo.args = new object[]{type};
        reqInfo.type = typeof(int);
        reqInfo.cb = ReplyGetRequiredDiamond;
        // The reply reads the callback from index 0 and the type from index 1, so this order must
        // match ReplyGetRequiredDiamond.
        reqInfo.param = new object[]{cb, type};
        SendRequest(reqInfo);
    }

    private void ReplyGetRequiredDiamond(object data, object param) {
        object[] paramArray = (object[])param;
        int type = (int)paramArray[1];
        mStorages[type].requiredDiamond = (int)data;
        LogicEmptyCallback cb = paramArray[0] as LogicEmptyCallback;
        if(cb != null) {
            cb();
        }
    }

    public void Upgrade(int type, LogicCallback cb) {
        RequestInfo reqInfo = new RequestInfo();
        reqInfo.service = SERVICE_NAME;
        reqInfo.method = "upgrade";
        reqInfo.args = new object[]{type};
        reqInfo.type = typeof(InvokeResult<StorageUpgradeData>);
        reqInfo.cb = ReplyUpgrade;
        reqInfo.param = new object[]{cb, type};
        SendRequest(reqInfo);
    }

    private void ReplyUpgrade(object data, object param) {
        object[] paramArray = (object[])param;
        InvokeResult<StorageUpgradeData> result = data as InvokeResult<StorageUpgradeData>;
        // Caches change only on status 0, and the callback receives the status code either way.
        if(result.statusCode == 0) {
            StorageUpgradeData upgradeData = result.data;
            GetModule<IProp>().UpdateProps(upgradeData.userProps);
            int type = (int)paramArray[1];
            mStorages[type].UpdateData(upgradeData.storage);
            User user = GetModule<IUser>().user;
            // This goes through the diamondValue setter, so diamond listeners fire if the balance
            // changed.
            user.diamondValue = upgradeData.diamond;
        }
        LogicCallback cb = paramArray[0] as LogicCallback;
        if(cb != null) {
            cb(result.statusCode);
        }
    }
}
