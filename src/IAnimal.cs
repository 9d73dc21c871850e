/*
 * Keeps the player's animals keyed by long id, with frozen animals in a separate dictionary and a
 * settable list of other animals. The init methods load definitions and instances. Lookups go by
 * instance id or by definition id, and HasAnimal returns the matching Animal instead of a bool.
 * Action requests such as Produce, Release and Freeze take callbacks, and both Produce variants
 * return an icon string together with the status code.
 */
using System.Collections.Generic;

public interface IAnimal
{
	Dictionary<long, Animal> animals { get; }

	Dictionary<long, Animal> freezeAnimals { get; }

	List<Animal> otherAnimals { get; set; }

	// 初始化动物定义数据
	void InitAnimalDef (List<AnimalDef> animalDefs);
	// 初始化动物
	void InitAnimal (List<Animal> animals);

	// 获得动物的实例
	Animal GetAnimal (long id);

	// 获得动物的定义
	AnimalDef GetAnimalDef (long defId);

	// 检查是否拥有某个动物
	Animal HasAnimal (long defId);

	// 添加动物
	void AddAnimal (Animal animal);

	// 更新动物
	void UpdateAnimals (List<Animal> newAnimals);

	// 请求动物清单
	void List (LogicEmptyCallback cb);

	// 使用水晶立即长大
	void GrowUpByDiamond (long animalId, LogicCallback cb);

	// 召唤动物
	void Produce (long targetId, Animal animal, LogicIconCallback cb);

	// 使用水晶召唤动物
	void ProduceByDiamond(Animal animal, LogicIconCallback cb);

	// 催促生产
	void ExpediteProduce(long animalId, LogicCallback cb);
	
	// 放生生物
	void Release (long animalId, LogicCallback cb);

	/// <summary>
	/// Takes the animal object itself plus a food id and a count, and its callback carries no
	/// status code.
	/// </summary>
	void Feed (Animal animal, long foodId, int count, LogicEmptyCallback cb);

	// 指定名字
	void Rename (long animalId, string name, LogicEmptyCallback cb);

    //冻结动物
    void Freeze(long animalId, LogicCallback cb);

    //解冻动物
    void Unfreeze(long animalId, LogicCallback cb);

	//检查foodcontroller中相关无效speciesid
	void CheckAnimalDef (SimpleCall cb, object param = null);
}
