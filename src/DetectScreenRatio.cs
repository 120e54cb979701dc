/*
 * On entering its animator state, logs the screen size and aspect, then fires the one trigger
 * named after the matching aspect (169, 1610, 43 or 21) within 0.01. Other aspects fire no
 * trigger.
 */
using UnityEngine;

public class DetectScreenRatio : StateMachineBehaviour {

    AnimatorStateInfo s169;
    AnimatorStateInfo s1610;
    AnimatorStateInfo s43;
    AnimatorStateInfo s21;

    override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log("Screen: " + Screen.width + ", " + Screen.height);

        // Both sides are cast to float so the division isn't integer; 1280×1024 gives 1.25 and
        // matches none.
        float current_ratio = ((float)Screen.width)/((float)Screen.height);
        Debug.Log("Ratio: " + current_ratio);
        if (Mathf.Abs(current_ratio-(16f/9f))<0.01f)
        {
            Debug.Log("Animating 16:9");
            animator.SetTrigger("169");
        }
        else if (Mathf.Abs(current_ratio-(16f/10f))<0.01f)
        {
            Debug.Log("Animating 16:10");
            animator.SetTrigger("1610");
        }
        else if (Mathf.Abs(current_ratio-(4f/3f))<0.01f)
        {
            Debug.Log("Animating 4:3");
            animator.SetTrigger("43");
        }
        else if (Mathf.Abs(current_ratio-2f)<0.01f)
        {
            Debug.Log("Animating 2:1");
            animator.SetTrigger("21");
        }
    }
}
