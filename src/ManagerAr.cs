/*
 * Drives the AR scene. ShowArContent attaches the 3D content to a tracked transform and turns its
 * renderers and canvases on, and HideArContent detaches the content and hides it. ChangeAnimation
 * plays the numbered state on both characters' animators, along with the matching video and the
 * SALSA dialog clips used for lip sync. These methods rely on the components cached in Start.
 */
using CrazyMinnow.SALSA;
using UnityEngine;
using UnityEngine.Video;

public class ManagerAr : MonoBehaviour
{
    public GameObject content3D;
    public GameObject boy;
    public GameObject fil;
    public VideoPlayer video;
    public VideoClip[] videoClips;
    public AudioClip[] boyDialog;
    public AudioClip[] filDialog;

    private Salsa3D boySalsa;
    private Salsa3D filSalsa;
    private Animator boyAnim;
    private Animator filAnim;

    private void Start()
    {
        boyAnim = boy.GetComponent<Animator>();
        boySalsa = boy.GetComponent<Salsa3D>();
        filAnim = fil.GetComponent<Animator>();
        filSalsa = fil.GetComponent<Salsa3D>();
    }
    
    public void ShowArContent(Transform obj)
    {
        content3D.SetActive(true);
        boySalsa.Stop();
        filSalsa.Stop();
        
        // Parenting the content to the given transform makes it follow that object.
        content3D.transform.SetParent(obj);
        foreach (var o in content3D.GetComponentsInChildren<Renderer>())
        {
            o.enabled = true;
        }
        foreach (var o in content3D.GetComponentsInChildren<Canvas>())
        {
            o.enabled = true;
        }
    }

    public void HideArContent()
    {
        content3D.transform.SetParent(null);
        content3D.SetActive(false);
    }

    /// <summary>
    /// number is both a state name and a 1-based index, so "3" plays state "3" and uses element 2
    /// of videoClips, boyDialog and filDialog.
    /// </summary>
    public void ChangeAnimation(string number)
    {
        // Rebind resets both animators before the new state is played.
        boyAnim.Rebind();
        filAnim.Rebind();
        boyAnim.Play(number);
        filAnim.Play(number);

        video.Stop();
        video.clip = videoClips[int.Parse(number) - 1];
        video.Play();
        
        boySalsa.SetAudioClip(boyDialog[int.Parse(number)-1]);
        boySalsa.Play();
        
        filSalsa.Stop();
        // For "2", the second character stays silent after being stopped.
        if (number == "2") return;
        filSalsa.SetAudioClip(filDialog[int.Parse(number)-1]);
        filSalsa.Play();
    }

    public void LockCamera(bool on)
    {
        // Pauses the Vuforia renderer while on is true and resumes it when on is false.
        Vuforia.VuforiaRenderer.Instance.Pause(on);
    }
    
    public void BackToMenu()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }
}
