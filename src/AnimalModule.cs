/*
 * Keeps the client-side copy of the player's animals and animal definitions, and turns player
 * actions on them into requests to the animal service. Animals are split by id into two
 * dictionaries: STATE_FEEDING ones and all others. Every path that inserts an animal looks up its
 * definition in mAnimalDefs, so definitions must be loaded through InitAnimalDef or CheckAnimalDef
 * before animals arrive. Each public action builds a RequestInfo whose cb is a matching Reply
 * method and whose param carries the caller's callback plus whatever the reply needs to find the
 * local animal again. Update periodically recomputes remaining calories from feed time and starts
 * growth requests. The per-animal hasOp flag stops GrowUp and Produce from sending again while one
 * of their requests is pending.
 */
using System;
using System.Collections.Generic;

public class AnimalModule : ModuleBase, IAnimal
{
    private const string SERVICE_NAME = "animalService";

    public AnimalModule(ModuleManager modmgr) : base(modmgr)
    {

    }

    /// <summary>
    /// 记录时间用
    /// </summary>
    private int mDeltaTime;

    /// <summary>
    /// Definitions keyed by their id. Several methods read this with the indexer, which throws
    /// KeyNotFoundException when an animal's animalDefId has no entry, so it must be filled before
    /// animals are added.
    /// </summary>
    private Dictionary<long, AnimalDef> mAnimalDefs = new Dictionary<long, AnimalDef>();

    /// <summary>
    /// 正常状态的动物: key animalId
    /// </summary>
    private Dictionary<long, Animal> mAnimals = new Dictionary<long, Animal>();

    /// <summary>
    /// 冻结状态的动物
    /// </summary>
    private Dictionary<long, Animal> mFreezeAnimals = new Dictionary<long, Animal>();

    public Dictionary<long, Animal> animals
    {
        get { return mAnimals; }
    }

    public Dictionary<long, Animal> freezeAnimals
    {
        get { return mFreezeAnimals; }
    }

    /// <summary>
    /// 其他玩家动物
    /// </summary>
    private List<Animal> mOtherAnimals = new List<Animal>();

    public List<Animal> otherAnimals
    {
        get
        {
            return mOtherAnimals;
        }
        // A null value empties the current list in place. Any other list replaces the reference,
        // and each element gets its definition attached and curCalories recomputed with the same
        // formula as Update, so every element's definition must already be loaded.
        set
        {
            if (value != null)
            {
                mOtherAnimals = value;
                long curTime = LogicTime.curTime.AsLong();
                Animal animal = null;
                for (int i = 0; i < mOtherAnimals.Count; i++)
                {
                    animal = mOtherAnimals[i];
                    animal.animalDef = mAnimalDefs[animal.animalDefId];
                    // Elapsed milliseconds since feedTime are divided by
                    // LogicTime.MILLISECOND_IN_SECONDS before being multiplied by the burn rate.
                    // For example, if that division gives 5 and caloriesPerSec is 2, stored
                    // calories of 100 become 90.
                    animal.curCalories = animal.calories - (int)(((curTime - animal.feedTime) / LogicTime.MILLISECOND_IN_SECONDS) * animal.animalDef.caloriesPerSec);
                }
            }
            else
            {
                mOtherAnimals.Clear();
            }
        }
    }

    public void InitAnimalDef(List<AnimalDef> animalDefs)
    {
        // A null list is ignored and leaves the existing definitions in place.
        if (animalDefs == null)
        {
            return;
        }
        for (int i = 0; i < animalDefs.Count; i++)
        {
            var animalDef = animalDefs[i];
            // Assignment rather than Add, so a repeated id overwrites the earlier definition
            // instead of throwing.
            mAnimalDefs[animalDef.id] = animalDef;
        }
    }

    public void InitAnimal(List<Animal> animals)
    {
        if (animals == null)
        {
            return;
        }
        // Existing entries are not cleared: animals are merged by id, and a later duplicate
        // overwrites an earlier one. Only STATE_FEEDING animals go to mAnimals with curCalories
        // derived from elapsed time; every other state lands in mFreezeAnimals with curCalories
        // left as received.
        long curTime = LogicTime.curTime.AsLong();
        for (int i = 0; i < animals.Count; i++)
        {
            var animal = animals[i];
            animal.animalDef = mAnimalDefs[animal.animalDefId];
            if (animal.state == Animal.STATE_FEEDING)
            { // 正常状态动物
                animal.curCalories = animal.calories - (int)(((curTime - animal.feedTime) / LogicTime.MILLISECOND_IN_SECONDS) * animal.animalDef.caloriesPerSec);
                mAnimals[animal.id] = animal;
            }
            else
            { // 冻结状态动物
                mFreezeAnimals[animal.id] = animal;
            }
        }
    }

    /// <summary>
    /// Searches feeding animals first, then frozen ones, and returns null when the id is in
    /// neither.
    /// </summary>
    public Animal GetAnimal(long id)
    {
        Animal animal = null;
        if (mAnimals.TryGetValue(id, out animal))
        {
            return animal;
        }
        else if (mFreezeAnimals.TryGetValue(id, out animal))
        {
            return animal;
        }
        return null;
    }

    public AnimalDef GetAnimalDef(long defId)
    {
        AnimalDef def = null;
        if (mAnimalDefs.TryGetValue(defId, out def))
        {
            return def;
        }
        return null;
    }

    /// <summary>
    /// Returns the first animal of the given definition rather than a bool, preferring feeding
    /// animals over frozen ones. Among several of the same definition, which one comes first
    /// follows dictionary enumeration order. Null means there is none.
    /// </summary>
    public Animal HasAnimal(long defId)
    {
        Animal result = null;
        foreach (Animal animal in mAnimals.Values)
        {
            if (animal.animalDefId == defId)
            {
                result = animal;
                break;
            }
        }

        if (result == null)
        {
            foreach (Animal animal in mFreezeAnimals.Values)
            {
                if (animal.animalDefId == defId)
                {
                    result = animal;
                    break;
                }
            }
        }

        return result;
    }

    public void AddAnimal(Animal animal)
    {
        if (animal == null)
        {
            return;
        }

        // Only the dictionary matching the incoming state is checked. An existing entry is updated
        // in place through UpdateData, so references to it held elsewhere, such as the param of a
        // pending request, see the new values; a new id gets its definition attached and is
        // inserted.
        Dictionary<long, Animal> cache = (animal.state == Animal.STATE_FEEDING) ? mAnimals : mFreezeAnimals;
        Animal oldAnimal = null;
        if (cache.TryGetValue(animal.id, out oldAnimal))
        {
            oldAnimal.UpdateData(animal, false);
        }
        else
        {
            animal.animalDef = mAnimalDefs[animal.animalDefId];
            cache[animal.id] = animal;
        }
    }

    public void UpdateAnimals(List<Animal> newAnimals)
    {
        if (newAnimals == null)
        {
            return;
        }
        // Applies the same merge rule as AddAnimal to each element in order; unlike AddAnimal,
        // elements are not null-checked.
        for (int i = 0; i < newAnimals.Count; i++)
        {
            var animal = newAnimals[i];
            Dictionary<long, Animal> cache = (animal.state == Animal.STATE_FEEDING) ? mAnimals : mFreezeAnimals;
            Animal oldAnimal = null;
            if (cache.TryGetValue(animal.id, out oldAnimal))
            {
                oldAnimal.UpdateData(animal, false);
            }
            else
            {
                animal.animalDef = mAnimalDefs[animal.animalDefId];
                cache[animal.id] = animal;
            }
        }
    }

    /// <summary>
    /// Removes the id from the feeding dictionary or, failing that, from the frozen one; an unknown
    /// id changes nothing.
    /// </summary>
    private void DestroyAnimal(long id)
    {
        if (mAnimals.ContainsKey(id))
        {
            mAnimals.Remove(id);
        }
        else
        {
            if (mFreezeAnimals.ContainsKey(id))
            {
                mFreezeAnimals.Remove(id);
            }
        }
    }

    /// <summary>
    /// 玩家的动物列表
    /// </summary>
    /// <param name="cb">Cb.</param>
    public void List(LogicEmptyCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "list";
        ri.type = typeof(List<Animal>);
        // ReplyList passes the received list to InitAnimal, so this merges into the local animals
        // rather than replacing them, then runs cb.
        ri.cb = ReplyList;
        ri.param = cb;
        ri.busy = false;
        SendRequest(ri);
    }

    private void ReplyList(object data, object param)
    {
        var animals = (List<Animal>)data;
        InitAnimal(animals);
        var cb = (LogicEmptyCallback)param;
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// 长大动物
    /// </summary>
    /// <param name="animal">Animal.</param>
    public void GrowUp(Animal animal)
    {
        // hasOp stays true until ReplyGrowUp clears it, so the repeated calls from Update do not
        // send a second growUp for the same animal while one is pending.
        if (animal.hasOp)
        {
            return;
        }

        animal.hasOp = true;
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "growUp";
        ri.args = new object[] { animal.id };
        ri.type = typeof(InvokeResult<Animal>);
        ri.cb = ReplyGrowUp;
        ri.param = animal;
        ri.busy = false;
        SendRequest(ri);
    }

    private void ReplyGrowUp(object data, object param)
    {
        // param is the same Animal object that was passed to GrowUp, so the update applies to it
        // directly without a dictionary lookup. hasOp is cleared whatever the status.
        var animal = (Animal)param;
        var result = data as InvokeResult<Animal>;
        if (result.statusCode == 0)
        { // 返回动物信息
            animal.UpdateData(result.data, true);
        }
        else if (result.data != null)
        { // 动物可能因为饥饿程度不够 宠物返回动物
            animal.UpdateData(result.data, true);
        }

        animal.hasOp = false;
    }

    /// <summary>
    /// 钻石加速动物长大
    /// </summary>
    /// <param name="animalId">Animal identifier.</param>
    /// <param name="cb">Cb.</param>
    public void GrowUpByDiamond(long animalId, LogicCallback cb)
    {
        // Unlike GrowUp, this neither checks nor sets hasOp and takes only an id; the reply finds
        // the animal again through mAnimals.
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "growUpByDiamond";
        ri.args = new object[] { animalId };
        ri.type = typeof(InvokeResult<ExpediteData>);
        ri.cb = ReplyGrowUpByDiamond;
        ri.param = cb;
        SendRequest(ri);
    }

    private void ReplyGrowUpByDiamond(object data, object param)
    {
        InvokeResult<ExpediteData> result = data as InvokeResult<ExpediteData>;
        if (result.statusCode == 0)
        {
            ExpediteData expediteData = result.data;
            Animal tmpAnimal = null;
            // Only a feeding animal is updated. The diamond total from the server replaces the
            // user's value rather than being subtracted locally.
            if (mAnimals.TryGetValue(expediteData.animal.id, out tmpAnimal))
            {
                tmpAnimal.UpdateData(expediteData.animal, true);
            }
            User user = GetModule<IUser>().user;
            user.diamondValue = expediteData.diamond;
        }
        // The callback receives the status code on success and failure alike.
        var cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    /// <summary>
    /// 动物产出
    /// </summary>
    /// <param name="animal">Animal.</param>
    public void Produce(long targetId, Animal animal, LogicIconCallback cb)
    {
        if (animal.hasOp)
        {
            return;
        }

        animal.hasOp = true;
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "produce";
        ri.args = new object[] { targetId, animal.id };
        ri.type = typeof(InvokeResult<UserData>);
        ri.cb = ReplyProduce;
        // ReplyProduce reads this array by position: index 0 is the callback, 1 the target user id
        // and 2 the animal. The target id decides whether the reply treats the action as producing
        // from the player's own animal or from another player's.
        ri.param = new object[] { cb, targetId, animal };
        ri.busy = false;
        SendRequest(ri);
    }

    public void ProduceByDiamond(Animal animal, LogicIconCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "produceByDiamond";
        ri.args = new object[] { animal.id };
        ri.type = typeof(InvokeResult<UserData>);
        ri.cb = ReplyProduce;
        User user = GetModule<IUser>().user;
        // Passing the player's own id as the target makes ReplyProduce follow the own-animal
        // branches. This path does not check or set hasOp, though the reply clears it.
        ri.param = new object[] { cb, user.id, animal };
        SendRequest(ri);
    }

    private void ReplyProduce(object data, object param)
    {
        object[] paramObjs = (object[])param;
        long targetId = (long)paramObjs[1];
        Animal animal = (Animal)paramObjs[2];

        // Stays empty unless a successful reply contains a material prop.
        string itemIcon = string.Empty;
        User selfUser = InstanceMng.instance.GetLogicModule<IUser>().user;
        TargetData targetData = InstanceMng.instance.GetLogicModule<IUserLink>().targetData;
        InvokeResult<UserData> result = data as InvokeResult<UserData>;
        if (result.statusCode == 0)
        {
            UserData userData = result.data;
            animal.count = userData.jewelDropCount;
            animal.produceTimeNext = userData.produceTimeNext;
            // An AGE_OLD animal loses its produce state after a successful produce.
            if (animal.age == Animal.AGE_OLD)
            {// 充能状态
                animal.produceState = false;
            }

            IReward reward = InstanceMng.instance.GetLogicModule<IReward>();
            reward.UpdateUserData(userData);

            // Takes the icon of the first TYPE_MATIERAIL prop in the returned list and stops
            // there.
            for (int i = 0; i < userData.userProps.Count; i++)
            {
                Prop prop = userData.userProps[i].prop;
                if (prop.type == Prop.TYPE_MATIERAIL)
                {
                    itemIcon = prop.icon;
                    break;
                }
            }

            // Producing from another player's animal uses up one of that target's remaining steal
            // counts locally.
            if (selfUser.id != targetId)
            {// 偷取
                targetData.leftStolenCountValue--;
            }
        }
        else
        {
            if (selfUser.id != targetId)
            {
                // For another player's animal, any failure clears produceState; a
                // USER_LINK_STEAL_FULL status also sets the remaining steal count to zero.
                animal.produceState = false;
                switch (result.statusCode)
                {
                case StatusCode.USER_LINK_STEAL_FULL: // 次数不够 刷新
                    targetData.leftStolenCountValue = 0;
                    break;
                default:
                    break;
                }
            }
            else
            {
                switch (result.statusCode)
                {
                case StatusCode.NOT_TIME:
                    // NOT_TIME still carries user data whose produceTimeNext corrects the local
                    // timer.
                    UserData userData = result.data;
                    animal.produceTimeNext = userData.produceTimeNext;
                    break;
                case StatusCode.ANIMAL_PRODUCE_STARVING:
                    // Setting curCalories to 0 also makes Update skip this animal until ReplyFeed
                    // restores its calories.
                    animal.calories = 0; // 动物已经饿了
                    animal.curCalories = 0;
                    break;
                case StatusCode.ANIMAL_PRODUCE_NOT_PROPDUCE_STATE: // 充能值不够
                    animal.produceState = false;
                    break;
                default:
                    break;
                }
            }
        }

        // The callback runs before hasOp is cleared, so a Produce call for the same animal made
        // from inside it returns without sending.
        var cb = paramObjs[0] as LogicIconCallback;
        if (cb != null)
        {
            cb(result.statusCode, itemIcon);
        }

        animal.hasOp = false;
    }

    /// <summary>
    /// 钻石加速产出
    /// </summary>
    /// <param name="animalId">Animal identifier.</param>
    /// <param name="cb">Cb.</param>
    public void ExpediteProduce(long animalId, LogicCallback cb)
    {
        // Follows the same reply pattern as GrowUpByDiamond. On success, a feeding animal with the
        // returned id is updated and the diamond total replaced; the callback always gets the
        // status.
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "expediteProduce";
        ri.args = new object[] { animalId };
        ri.type = typeof(InvokeResult<ExpediteData>);
        ri.cb = ReplyExpediteProduce;
        ri.param = cb;
        SendRequest(ri);
    }

    private void ReplyExpediteProduce(object data, object param)
    {
        InvokeResult<ExpediteData> result = data as InvokeResult<ExpediteData>;
        if (result.statusCode == 0)
        {
            ExpediteData expediteData = result.data;
            Animal tmpAnimal = null;
            if (mAnimals.TryGetValue(expediteData.animal.id, out tmpAnimal))
            {
                tmpAnimal.UpdateData(expediteData.animal, false);
            }
            User user = GetModule<IUser>().user;
            user.diamondValue = expediteData.diamond;
        }
        var cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void Release(long animalId, LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "release";
        ri.args = new object[] { animalId };
        ri.type = typeof(InvokeResult<UserData>);
        ri.cb = ReplyRelease;
        // The id travels in param because the reply carries only user data. On success, rewards
        // are applied and the animal is dropped from whichever dictionary holds it.
        ri.param = new object[] { cb, animalId };
        SendRequest(ri);
    }

    private void ReplyRelease(object data, object param)
    {
        object[] objs = (object[])param;
        var result = data as InvokeResult<UserData>;
        if (result.statusCode == 0)
        {
            long animalId = (long)objs[1];
            IReward reward = GetModule<IReward>();
            reward.UpdateUserData(result.data);
            DestroyAnimal(animalId);
        }
        var cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    /// <summary>
    /// 同时喂一种道具
    /// </summary>
    /// <param name="animal">Animal.</param>
    /// <param name="foodId">Food identifier.</param>
    /// <param name="count">Count.</param>
    /// <param name="cb">Cb.</param>
    public void Feed(Animal animal, long foodId, int count, LogicEmptyCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "feed";
        // Sends count units of the food item. The local item count is reduced only in ReplyFeed,
        // after the server accepts.
        ri.args = new object[] { animal.id, foodId, count };
        ri.type = typeof(InvokeResult<FeedData>);
        ri.cb = ReplyFeed;
        ri.param = new object[] { cb, animal, foodId, count };
        ri.busy = false;
        SendRequest(ri);
    }

    private void ReplyFeed(object data, object param)
    {
        object[] objs = (object[])param;
        Animal animal = (Animal)objs[1];
        long foodId = (long)objs[2];
        int count = (int)objs[3];
        var result = data as InvokeResult<FeedData>;
        if (result.statusCode == 0)
        {
            IProp propModule = InstanceMng.instance.GetLogicModule<IProp>();
            propModule.UseProp(foodId, count);

            FeedData feedData = result.data;
            // Resetting feedTime and both calorie fields restarts the decay in Update from the new
            // feed time. curCalories must be set too, because Update skips animals whose
            // curCalories is 0 or less.
            animal.feedTime = feedData.feedTime;
            animal.calories = feedData.calories;
            animal.curCalories = feedData.calories;
            animal.ageUpTimeNext = feedData.ageUpTimeNext;
            animal.produceTimeNext = feedData.produceTimeNext;
        }
        else
        {
            // On failure nothing local changes; the callback below still runs and receives no
            // status.
            LogWrapper.LogError("Feed Error: " + result.statusCode);
        }

        var cb = objs[0] as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// 重命名动物
    /// </summary>
    /// <param name="name">Name.</param>
    public void Rename(long animalId, string name, LogicEmptyCallback cb)
    {
        // Only the ordinary space character is removed and other whitespace is kept; name must not
        // be null.
        string naming = name.Replace(" ", string.Empty);
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "rename";
        ri.args = new object[] { animalId, naming };
        ri.type = typeof(string);
        ri.cb = ReplyRename;
        ri.param = new object[] { cb, animalId };
        SendRequest(ri);
    }

    private void ReplyRename(object data, object param)
    {
        object[] objs = param as object[];
        string name = (string)data;
        // The reply is the stored name string, and a null or empty string is treated as failure.
        // Only feeding animals are renamed locally.
        if (!string.IsNullOrEmpty(name))
        { // 动物重命名完成
            long animalId = (long)objs[1];
            Animal tmpAnimal = null;
            if (mAnimals.TryGetValue(animalId, out tmpAnimal))
            {
                tmpAnimal.name = name;
            }
        }

        var cb = objs[0] as LogicEmptyCallback;
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// 冻结
    /// </summary>
    /// <param name="animalId">Animal identifier.</param>
    /// <param name="cb">Cb.</param>
    public void Freeze(long animalId, LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "freeze";
        ri.args = new object[] { animalId };
        ri.type = typeof(int);
        ri.cb = ReplyFreeze;
        ri.param = new object[] { cb, animalId };
        SendRequest(ri);
    }

    private void ReplyFreeze(object data, object param)
    {
        object[] objs = (object[])param;
        // The reply body here is a bare status code rather than an InvokeResult.
        int statusCode = (int)data;
        if (statusCode == 0)
        {
            long animalId = (long)objs[1];
            Animal tmpAnimal = null;
            if (mAnimals.TryGetValue(animalId, out tmpAnimal))
            {
                // The animal object is moved, not copied. It is set to STATE_STORE, added to the
                // frozen dictionary and only then removed from the feeding one, so it is never
                // absent from both. Nothing happens if the id is not currently feeding.
                tmpAnimal.state = Animal.STATE_STORE;
                mFreezeAnimals[animalId] = tmpAnimal;
                mAnimals.Remove(animalId);
            }
        }
        var cb = objs[0] as LogicCallback;
        if (cb != null)
        {
            cb(statusCode);
        }
    }

    /// <summary>
    /// 解冻
    /// </summary>
    /// <param name="animalId">Animal identifier.</param>
    /// <param name="cb">Cb.</param>
    public void Unfreeze(long animalId, LogicCallback cb)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "unfreeze";
        ri.args = new object[] { animalId };
        ri.type = typeof(InvokeResult<Animal>);
        ri.cb = ReplyUnfreeze;
        ri.param = cb;
        SendRequest(ri);
    }

    private void ReplyUnfreeze(object data, object param)
    {
        InvokeResult<Animal> result = data as InvokeResult<Animal>;
        if (result.statusCode == 0)
        {
            Animal tmpAnimal = null;
            // Mirrors ReplyFreeze: the frozen entry is refreshed from the returned data, then
            // moved into mAnimals under the same id.
            if (mFreezeAnimals.TryGetValue(result.data.id, out tmpAnimal))
            {
                tmpAnimal.UpdateData(result.data, false);
                mFreezeAnimals.Remove(tmpAnimal.id);
                mAnimals[tmpAnimal.id] = tmpAnimal;
            }
        }
        var cb = param as LogicCallback;
        if (cb != null)
        {
            cb(result.statusCode);
        }
    }

    public void CheckAnimalDef(SimpleCall cb, object param = null)
    {
        RequestInfo ri = new RequestInfo();
        ri.service = SERVICE_NAME;
        ri.method = "checkAnimalDef";
        // Sends the number of definitions already held.
        ri.args = new object[] { mAnimalDefs.Count };
        ri.type = typeof(List<AnimalDef>);
        ri.cb = ReplyCheckAnimalDef;
        ri.param = new object[] { cb, param };
        SendRequest(ri);
    }

    private void ReplyCheckAnimalDef(object data, object param)
    {
        List<AnimalDef> animalDefs = data as List<AnimalDef>;
        if (animalDefs != null)
        {
            for (int i = 0; i < animalDefs.Count; i++)
            {
                AnimalDef def = animalDefs[i];
                // Only unseen ids are added. An existing definition is kept even if the server
                // sends a different one, unlike InitAnimalDef, which overwrites.
                if (!mAnimalDefs.ContainsKey(def.id))
                {
                    mAnimalDefs[def.id] = def;
                }
            }
        }
        object[] objs = param as object[];
        SimpleCall cb = objs[0] as SimpleCall;
        if (cb != null)
        {
            // The caller's extra param is handed back to cb unchanged.
            cb(objs[1]);
        }
    }

    public override void Update(int dt, long curTime)
    {
        // Work happens only once the accumulated dt exceeds LogicTime.DELTA_TIME_THRESHOLD. The
        // counter is then reset to 0, dropping any excess, and the given curTime is used for every
        // animal in that pass.
        mDeltaTime += dt;
        if (mDeltaTime > LogicTime.DELTA_TIME_THRESHOLD)
        {
            foreach (Animal animal in mAnimals.Values)
            {
                if (animal.hasOp)
                {// 正在操作
                    continue;
                }

                // Animals already at 0 calories are skipped, so a starved animal stays at 0 until
                // a feed or a server update raises its stored values.
                if (animal.curCalories <= 0)
                {
                    continue;
                }
                // 计算生命值
                animal.curCalories = animal.calories - (int)(((curTime - animal.feedTime) / LogicTime.MILLISECOND_IN_SECONDS) * animal.animalDef.caloriesPerSec);
                // Clamped because elapsed time keeps growing after calories run out. With calories
                // 10, a rate of 2 and 8 seconds elapsed, the formula gives -6, which is stored as
                // 0.
                if (animal.curCalories < 0)
                {
                    animal.curCalories = 0;
                }

                // Growth is requested only for animals that are not AGE_OLD, are past
                // ageUpTimeNext and still have calories. GrowUp and its reply change only the
                // animal, not mAnimals, so this foreach is not disturbed.
                if (animal.age != Animal.AGE_OLD && curTime > animal.ageUpTimeNext && animal.curCalories > 0)
                { // 开始长大
                    GrowUp(animal);
                }
            }

            // 其他玩家动物 计算生命值
            foreach (Animal animal in mOtherAnimals)
            {
                if (animal.hasOp)
                {
                    continue;
                }

                // Other players' animals only lose calories here; no growth is triggered for them.
                if (animal.curCalories > 0)
                {
                    animal.curCalories = animal.calories - (int)(((curTime - animal.feedTime) / LogicTime.MILLISECOND_IN_SECONDS) * animal.animalDef.caloriesPerSec);
                    if (animal.curCalories < 0)
                    {
                        animal.curCalories = 0;
                    }
                }
            }
            mDeltaTime = 0;
        }
    }
}
