/*
 * Animal manager whose Reset creates one animal for each entry of the animal module's otherAnimals
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendAnimalMng : AnimalMng
{
    private void Update()
    {
    }

    public override void Reset()
    {
        List<Animal> otherAnimals = InstanceMng.instance.GetLogicModule<IAnimal>().otherAnimals;
        if (otherAnimals != null)
        {
            for (int i = 0; i < otherAnimals.Count; i++)
            {
                CreateAnimal(otherAnimals[i]);
            }
        }
    }

    /// <summary>
    /// Friend behaviour needs a user link, a non-NPC target and leftStolenCountValue above 0;
    /// otherwise stranger.
    /// </summary>
    protected override StrategyType GetAnimalType()
    {
        TargetData td = InstanceMng.instance.GetLogicModule<IUserLink>().targetData;
        if (td.userLink != null && td.userLink.target.type != User.TYPE_NPC && td.leftStolenCountValue > 0)
            return StrategyType.ST_FRIEND;
        else
            return StrategyType.ST_STRANGER;
    }
}
