/*
 * Plays the monster roar through the AudioManager singleton whenever its animator state is
 * entered.
 */
using UnityEngine;

public class RoarSound : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        Singleton<AudioManager>.Instance.PlaySound(Sound.MONSTER_ROAR, false, true);
    }
}
