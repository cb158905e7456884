/*
 * Animator state behaviour that plays the clouds sound once per state entry, a quarter of the way
 * through the state.
 */
using UnityEngine;

public class CloudSound : StateMachineBehaviour
{
    bool played;

    override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime keeps growing past 1 on looping states, so the flag is what stops
        // repeats.
        if (!played && stateInfo.normalizedTime >= 0.25f)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.CloudsSound);
            played = true;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        played = false;
    }
}
