/*
 * Plays the loading bar animation and loads the gameplay scene once the animator's current state
 * has run past one full cycle. The coroutine checks the first animator layer once every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloader : MonoBehaviour {


    public Animator loadingBarAnimator;

    private void Start()
    {
        loadingBarAnimator.StopPlayback();
        loadingBarAnimator.SetBool("Load", true);
        StartCoroutine(LoadGamePlayScene());
    }

    IEnumerator LoadGamePlayScene()
    {
        while (true)
        {
            if(loadingBarAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1)
            {
                 SceneManager.LoadScene("GameScene");
            }
           yield return null;
        }
    }

}
