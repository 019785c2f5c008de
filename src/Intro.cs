/*
 * Plays the intro for 14 seconds, or until a touch ends, and then loads the ActiveApp scene; the
 * shared loading flag stops the timer and the touch from both starting a load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
    private bool loading;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(14);
        if (loading) yield break;
        loading = true;
        var sync = SceneManager.LoadSceneAsync("ActiveApp");
        while (!sync.isDone)
        {
            yield return null;
        }
    }

    private void Update()
    {
        if (!loading && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            loading = true;
            SceneManager.LoadSceneAsync("ActiveApp");
        }
    }
}
