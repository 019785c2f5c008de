/*
 * Gates the app behind a phone-number and activation-code check against a remote script, and loads
 * the MainMenu scene once the check passes. On start, CheckActive reads the saved phone and code
 * from PlayerPrefs. It then shows the phone panel or the code panel, or resends the saved code
 * straight away. ShowActiveCodePnl and CheckActivationCode are the UI entry points, and both fill
 * the shared phone and getActiveCode fields. SendActiveCode posts those fields together with the
 * device identifier. Only the reply "Device Active" saves the code and loads the menu; any other
 * reply is shown to the user.
 */
using System.Collections;
using System.Collections.Generic;
using RTLTMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;

public class Activation : MonoBehaviour
{
    /// <summary>
    /// Set to true only after a successful server reply in SendActiveCode; CheckActive reads it to
    /// go straight to the menu.
    /// </summary>
    private bool active;
    
    [Header("UI")]
    public GameObject phonePnl;
    public GameObject activeCodePnl;
    public TMP_InputField phoneText;
    public TMP_InputField activeCodeText;
    public RTLTextMeshPro logText;
    [SerializeField] private GameObject loaderPnl; 

    [Header("Call PHP")] 
    [SerializeField] private string phone;
    [SerializeField] private string getActiveCode;

    [Header("")] 
    [SerializeField] private GameObject messagePnl;
    
    /// <summary>
    /// Sent as the "key" form field with every activation request.
    /// </summary>
    private readonly string secretKey = "YOUR_SECRET_KEY";
    /// <summary>
    /// The endpoint that SendActiveCode posts to; because it is serialized, a value set in the
    /// Inspector replaces this default.
    /// </summary>
    [SerializeField] private string phpActive = "https://activation.example/app/active_serial2.php";

    private void Start()
    {
        StartCoroutine(CheckActive());
    }

    /// <summary>
    /// Started once from Start; the loader panel stays visible while it decides which panel to
    /// show.
    /// </summary>
    private IEnumerator CheckActive()
    {
        loaderPnl.SetActive(true);
        
        //Check App Active
        if (active)
        {
            //Load Next Scene
            yield return SceneManager.LoadSceneAsync("MainMenu");
        }

        //Phone Check
        if (PlayerPrefs.HasKey("phone")) //Phone Pref Active or no
        {
            phonePnl.SetActive(false);
            phone = PlayerPrefs.GetString("phone");

            //Active Code Check
            if (PlayerPrefs.HasKey("activeCode") && PlayerPrefs.GetString("activeCode").Length == 9) //Check Active Code
            {
                // A saved nine-character code is resent to the server instead of asking the user
                // again, because CheckActivationCode picks the code up from PlayerPrefs.
                CheckActivationCode();
            }
            else
            {
                activeCodePnl.SetActive(true);
            }
        }
        else
        {
            phonePnl.SetActive(true);
        }
        
        loaderPnl.SetActive(false);
    }

    public void ShowActiveCodePnl()
    {
        messagePnl.SetActive(false);
        
        // Accepts only an 11-character entry that begins with "09"; anything else clears phone and
        // shows the error message.
        if (phoneText.text.Length == 11 && phoneText.text.StartsWith("09"))
        {
            phone = phoneText.text;
            activeCodePnl.SetActive(true);
            phonePnl.SetActive(false);
            // Saved so that CheckActive hides the phone panel on the next launch.
            PlayerPrefs.SetString("phone", phone);
        }
        else
        {
            messagePnl.SetActive(true);
            logText.text = "شماره همراه بدرستی وارد نشده است";
            phone = "";
        }
    }
    
    public void CheckActivationCode()
    {
        messagePnl.SetActive(false);
        // A saved code wins over whatever is typed, so once a code is stored the input field is
        // not read here.
        if (PlayerPrefs.HasKey("activeCode"))
        {
            getActiveCode = PlayerPrefs.GetString("activeCode");
            StartCoroutine(SendActiveCode());
        }
        else if(activeCodeText.text.Length >= 9)
        {
            // A typed code needs at least nine characters here, while CheckActive's saved-code
            // path needs exactly nine.
            getActiveCode = activeCodeText.text;
            StartCoroutine(SendActiveCode());
        }
        else
        {
            logText.text = "کد فعال سازی اشتباه است";
            messagePnl.SetActive(true);
        }
    }

    /// <summary>
    /// Posts key, device id, phone and serial as a form. A network or HTTP error shows the error
    /// text. Any reply other than "Device Active" shows that reply and the code panel. Success
    /// stores the code and loads MainMenu.
    /// </summary>
    private IEnumerator SendActiveCode()
    {
        loaderPnl.SetActive(true);
        
        //Get Device Id in order to better security
        string deviceId = SystemInfo.deviceUniqueIdentifier;

        //Send Data with forum
        WWWForm form = new WWWForm();
        form.AddField("key", secretKey);
        form.AddField("deviceId", deviceId);
        form.AddField("phone",phone);
        // While the code panel is visible, the serial comes straight from the input field;
        // otherwise it comes from getActiveCode, which holds the saved code.
        form.AddField("serial", activeCodePnl.activeSelf ? activeCodeText.text: getActiveCode);
        using (var www = UnityWebRequest.Post(phpActive, form))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                messagePnl.SetActive(true);
                logText.text = "خطا در اتصال به اینترنت: \n"+www.error;
                print(www.error);
            }
            else
            {
                string data = www.downloadHandler.text;
                if (data != "Device Active")
                {
                    logText.text = data;
                    messagePnl.SetActive(true);
                    if (!activeCodePnl.activeSelf)
                    {
                        activeCodePnl.SetActive(true);
                    }
                }
                else 
                {
                    //Device Active Successfully
                    PlayerPrefs.SetString("activeCode", getActiveCode);
                    activeCodePnl.SetActive(false);
                    active = true;
                    loaderPnl.SetActive(true);
                    //Load Next Scene
                    yield return SceneManager.LoadSceneAsync("MainMenu");
                }
            } 
        }

        loaderPnl.SetActive(false);
    }
}
