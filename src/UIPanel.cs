/*
 * Plays the enter or exit clip by name without changing the panel's active state.
 */
using UnityEngine;

public class UIPanel : MonoBehaviour {
    public Animation anim;
    public AnimationClip panelEnterAnimationClip;
    public AnimationClip panelExitAnimationClip;

    public void OnPanelEnter() {
        anim.Play(panelEnterAnimationClip.name);
    }

    public void OnPanelExit() {
        anim.Play(panelExitAnimationClip.name);
    }
}
