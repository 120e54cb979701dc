/*
 * Plays the player attack sound through the AudioManager singleton whenever its animator state is
 * entered.
 */
using UnityEngine;

public class PlayerAttackSound : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        Singleton<AudioManager>.Instance.PlaySound(Sound.PLAYER_ATTACK, false, true);
    }
}
