/*
 * On state exit, sets Ended true and freezes the animator; BossCombat waits on Ended.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitStatus : StateMachineBehaviour {

	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool("Ended", true);
        animator.speed = 0;
	}
}
