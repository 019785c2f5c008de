using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(14);
        var sync = SceneManager.LoadSceneAsync("ActiveApp");
        while (!sync.isDone)
        {
            yield return null;
        }
    }

    private void Update()
    {
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            SceneManager.LoadSceneAsync("ActiveApp");
        }
    }
}
