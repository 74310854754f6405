/*
 * Describes an IMovableObject that can also kill a given UnityHero.
 */
using UnityEngine;

public interface IUnityEnemy: IMovableObject
{
    void KillHeroPhysical(UnityHero hero);
}
