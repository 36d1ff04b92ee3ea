/*
 * Tells the animated object's Ennemies component whenever this animator state exits.
 */
using UnityEngine;

public class AttackBehavior : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<Ennemies>().onAnimEnd();
    }
}
