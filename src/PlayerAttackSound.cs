using UnityEngine;

public class PlayerAttackSound : StateMachineBehaviour
{
    void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        Singleton<AudioManager>.Instance.PlaySound(Sound.PLAYER_ATTACK, false, true);
    }
}
