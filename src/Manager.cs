/*
 * Controls the main menu and a multiplication/division practice panel, where zarb selects
 * multiplication and otherwise division is used. ChangeOneNumber and ChangeTowNumber step the two
 * operands. MathFunction computes the result and fills three shuffled answer buttons. SetAnswer
 * starts CheckAnswerBox, which flashes green with stars and a sound on a match, or flashes red and
 * reopens the choices otherwise. The class also shows the quit panel on Escape and a help panel
 * once, and records in PlayerPrefs that the AR scene was opened.
 */
using System.Collections;
using System.Collections.Generic;
using RTLTMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Manager : MonoBehaviour
{
    [Header("UI")] 
    public GameObject quitPnl;
    public GameObject btnPnl;
    public GameObject gamePnl;
    private AudioSource _audio;
    
    [Header("Numbers")]
    public bool zarb;
    public int taqsimLevel;
    /// <summary>
    /// For division, indices 1 to 10 hold that multiple of the divisor (filled by SetTaqsimLevel),
    /// so every dividend divides exactly; the list needs at least 11 entries.
    /// </summary>
    public List<int> zarbLevel;
    public Text mathTxt;
    public RTLTextMeshPro oneNumber;
    public RTLTextMeshPro towNumber;

    [Header("Answer")]
    public GameObject answerPnl;
    public RTLTextMeshPro answerPos;
    public RTLTextMeshPro answer1;
    public RTLTextMeshPro answer2;
    public RTLTextMeshPro answer3;
    [SerializeField]private int result;

    public Image imgResult;
    public ParticleSystem starFx;
    public AudioClip[] soundResult;
    public AudioClip[] soundShowPnl;

    [Header("Help")] 
    public GameObject helpPnl;
    public GameObject helpBtnPnl;
    private bool firstShow;

    private void Start()
    {
        // The help button is shown only until ArScene has saved the "run" key.
        helpBtnPnl.SetActive(!PlayerPrefs.HasKey("run"));
        _audio = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quitPnl.SetActive(true);
        }
    }

    public void ArScene()
    {
        SceneManager.LoadScene("AR");
        PlayerPrefs.SetInt("run",1);
    }

    public void ShowGamePnl()
    {
        if (firstShow) return;
        helpPnl.SetActive(true);
        firstShow = true;
    }
    
    public void HideGamePnl()
    {
        gamePnl.SetActive(false);
        btnPnl.SetActive(true);
        _audio.PlayOneShot(soundShowPnl[1]);
    }

    public void ChangeOneNumber(bool up)
    {
        int n1 = int.Parse(oneNumber.OriginalText);
        int n2 = int.Parse(towNumber.OriginalText);
        // In division mode each step moves taqsimLevel by one, clamped to 1 to 10.
        taqsimLevel += !zarb ? (up ? 1 : -1) : taqsimLevel;
        taqsimLevel = Mathf.Clamp(taqsimLevel, zarb ? 0 : 1, 10);
        // Multiplication steps the first number by one. Division sets it to
        // zarbLevel[taqsimLevel], except that a downward step when it is not above the divisor
        // falls back to zarbLevel[1]. For example, divisor 4 at level 3 gives 12.
        int updateValue = zarb ? (up ? 1 : -1) : (up ? zarbLevel[taqsimLevel] : n1 > n2 ? zarbLevel[taqsimLevel] : zarbLevel[1]);
        int num  = zarb ? int.Parse(oneNumber.OriginalText) + updateValue : updateValue;
        // In both modes the first number is clamped to 0 to 100.
        oneNumber.text = Mathf.Clamp(num, 0, 100).ToString();
        MathFunction(int.Parse(oneNumber.OriginalText), int.Parse(towNumber.OriginalText));
    }

    public void ChangeTowNumber(bool up)
    {
        int v = up ? 1 : -1;
        int num = int.Parse(towNumber.OriginalText) + v;
        // Division keeps the second number at least 1 here, while multiplication allows 0.
        towNumber.text = Mathf.Clamp(num, zarb ? 0 : 1, 100).ToString();
        MathFunction(int.Parse(oneNumber.OriginalText), int.Parse(towNumber.OriginalText));
        if(!zarb) SetTaqsimLevel();
    }

    private void SetTaqsimLevel()
    {
        for (int i = 1; i <= 10; i++)
        {
            zarbLevel[i] = i * int.Parse(towNumber.OriginalText);
        }

        // ChangeOneNumber(true) adds one to the level before using it, so the dividend becomes
        // zarbLevel[2]; for example, divisor 3 gives 6 ÷ 3.
        taqsimLevel = 1;
        ChangeOneNumber(true);
    }

    private void MathFunction(int num1, int num2)
    {
        // Integer division truncates, but the dividends chosen above are multiples of the divisor.
        result = zarb ? num1 * num2 : num1 / num2;

        // The choices are the result, result + 1, and result - 1, with result + 2 used instead
        // when the result is 0 or 1, so all three stay distinct and non-negative.
        List<int> choices = new List<int> {result, result + 1, result > 1 ? result - 1 : result + 2};
        answer1.text = choices[0].ToString();
        answer2.text = choices[1].ToString();
        answer3.text = choices[2].ToString();
        
        // Moving two of the button parents to random sibling positions shuffles the on-screen
        // order.
        answer1.transform.parent.SetSiblingIndex(Random.Range(0,3));
        answer3.transform.parent.SetSiblingIndex(Random.Range(0,3));
        
        answerPos.text = "";
        answerPnl.SetActive(true);
    }

    public void SetAnswer(int answer)
    {
        switch (answer)
        {
            case 1:
                answerPos.text = answer1.OriginalText;
                break;
            case 2:
                answerPos.text = answer2.OriginalText;
                break;
            case 3:
                answerPos.text = answer3.OriginalText;
                break;
        }

        StartCoroutine(CheckAnswerBox());
    }

    private IEnumerator CheckAnswerBox()
    {
        answerPnl.SetActive(false);
        // Compares the text placed in answerPos with the computed result.
        if (answerPos.OriginalText == result.ToString()) //True
        {
            imgResult.color = Color.green;
            starFx.Play();
            _audio.PlayOneShot(soundResult[0]);
            yield return new WaitForSeconds(1);
            imgResult.color = Color.white;
        }
        else
        {
            imgResult.color = Color.red;
            _audio.PlayOneShot(soundResult[1]);
            yield return new WaitForSeconds(1);
            answerPos.text = "";
            imgResult.color = Color.white;
            answerPnl.SetActive(true);
        }
        
        // Ends this coroutine and any other coroutine running on this object.
        StopAllCoroutines();
    }

    public void QuitApp()
    {
        Application.Quit();
    }
}
