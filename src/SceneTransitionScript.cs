/*
 * Records the chosen start mode in StartArguments, then plays the transition animation. After
 * three seconds it loads build index 1, which both run and tutorial use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitionScript : MonoBehaviour
{
    public Animator Animator;
    
    private bool LoadSceneRoutineRunning = false;

    public void OpenRunScene()
    {
        StartArguments.Instance.mode = StartArguments.StartMode.RANDOM;
        StartCoroutine(LoadScene(1));
    }

    public void OpenTutorialScene()
    {
        StartArguments.Instance.mode = StartArguments.StartMode.TUTORIAL;
        StartCoroutine(LoadScene(1));
    }

    IEnumerator LoadScene(int buildIndex)
    {
        // A second request during the three-second wait does nothing, so repeated presses start a
        // single load.
        if (!LoadSceneRoutineRunning)
        {
            Debug.Log("Loading scene " + buildIndex);
            LoadSceneRoutineRunning = true;    
            
            Animator.SetTrigger("StartTransition");
            yield return new WaitForSeconds(3f);
            
            SceneManager.LoadSceneAsync(buildIndex, LoadSceneMode.Single);
            LoadSceneRoutineRunning = false;
        }

    }
}
