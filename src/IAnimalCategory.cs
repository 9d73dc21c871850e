/*
 * Holds animal categories and loads them from a list; CheckNew answers for a definition id without
 * a callback, and Draw takes a category and an int light type.
 */
using System.Collections.Generic;

public interface IAnimalCategory
{
	// 获得分类实例列表
	List<AnimalCategory> animalCategorys { get; }

	// 初始化动物分组
	void InitAnimalCategory (List<AnimalCategory> animalCategorys);

	// 检查动物分类内容对应动物是否有新触摸
	bool CheckNew (long animalDefId);

	// 请求动物分类清单
	void ListCategory (LogicEmptyCallback cb);

	// 请求动物清单
	void List (LogicEmptyCallback cb);

	// 点亮
	void Draw (AnimalCategory category, int lightType, LogicCallback cb);
}
