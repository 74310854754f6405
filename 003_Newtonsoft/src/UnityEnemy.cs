/*
 * Base for enemies built on AMovableObject. It always reports that it kills the hero and takes the
 * child Animator in Awake. Move animations are sped up or slowed down to fit the move time, and
 * subclasses define the physical kill.
 */
using System.Linq;
using Radiant.Boxes;
using UnityEngine;

public abstract class UnityEnemy<TEnemy> : AMovableObject<TEnemy>, IUnityEnemy
    where TEnemy : global::Radiant.Boxes.Enemy
{
    public override bool KillsHero { get { return true; } }

    public AnimationClip[] animationClips;

    protected Animator characterAnimator;

    protected virtual void Awake()
    {
        characterAnimator = gameObject.GetComponentInChildren<Animator>();
    }

    protected virtual void PlayMoveAnimation(string animationName, float moveTime)
    {
        // First throws if no clip name matches case-insensitively, so every triggered animation
        // needs a clip here.
        var moveAnim = animationClips.First(i => i.name.Equals(animationName, System.StringComparison.OrdinalIgnoreCase));
        // Stretches the clip to fit the move. For example, a 1 s clip with a 0.5 s move gives
        // speed 2, which is reset to 1 after moveTime.
        characterAnimator.speed = moveAnim.length / moveTime;
        characterAnimator.SetTrigger(animationName);

        StartCoroutine(Utils.Wait(moveTime, () =>
        {
            characterAnimator.speed = 1;
        }));
    }

    public abstract void KillHeroPhysical(UnityHero hero);
}
