/*
 * Animated page shown and hidden by UIManager. Entering plays the entry clip; exiting plays the
 * exit clip and disables the object when the clip ends, or at once if no Animation or clip is set.
 */
using UnityEngine;

public class UIPage : MonoBehaviour {
    public Animation anim;
    public AnimationClip pageEntryAnimation;
    public AnimationClip pageExitAnimation;

    public void OnPageEnter() {
        // An exit still waiting for its animation must not disable the page entered again.
        StopAllCoroutines();
        if (anim != null && pageEntryAnimation != null) {
            anim.Play(pageEntryAnimation.name);
        }
    }

    public void OnPageExit() {
        if (anim != null && pageExitAnimation != null) {
            anim.Play(pageExitAnimation.name);
            StartCoroutine(WaitAndDisable());
        } else {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Checks once per frame; isPlaying stays true while any clip on anim is playing.
    /// </summary>
    System.Collections.IEnumerator WaitAndDisable() {
        while (anim.isPlaying) {
            yield return null;
        }
        this.gameObject.SetActive(false);
    }
}
