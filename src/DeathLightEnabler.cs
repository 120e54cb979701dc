/*
 * When its animator state exits while Dead is set, fires DeadLight; otherwise does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeathLightEnabler : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (animator.GetBool("Dead"))
		{
			animator.SetTrigger("DeadLight");
		}
	}
}
