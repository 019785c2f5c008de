/*
 * Runs a two-digit addition or subtraction drill built from scroll-snap digit wheels.
 * RandomQuestionNumbers spins the question wheels, SetScrollNumbers receives each wheel's selected
 * digit, and Update waits for the pointer to be released. It then computes the true answer and
 * checks the user's answer one second later. With gameMode true the drill is addition, and a carry
 * button becomes usable when the ones digits add up to more than nine. With gameMode false it is
 * subtraction, and a borrow button appears when the top ones digit is smaller than the bottom one.
 */
using System.Collections.Generic;
using LightScrollSnap;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

public class Enteghali : MonoBehaviour
{
    public List<ScrollSnap> qScrollNumbers;
    public List<ScrollSnap> aScrollNumbers;
    /// <summary>
    /// The selected question digits: indices 0 and 1 are the first number's tens and ones, and
    /// indices 2 and 3 are the second number's.
    /// </summary>
    public List<int> qNumber;
    /// <summary>
    /// The answer digits; addition reads the first three as hundreds, tens and ones, while
    /// subtraction reads only the first two.
    /// </summary>
    public List<int> aNumber;
    public int trueAnswer;
    
    public Button oneAnim;

    public GameObject truePnl;
    public ParticleSystem startFx;
    public RTLTextMeshPro trueNumberTxt;

    public bool gameMode = true;
    public GameObject oneHelper;
    public GameObject numberNegative;

    private int _userAnswer;

    /// <summary>
    /// Tracks whether the primary mouse button or a touch is held; answers are evaluated only after
    /// release.
    /// </summary>
    [SerializeField] private bool drag;
    /// <summary>
    /// Set by every wheel change and cleared by Update once the drag ends, so each release triggers
    /// one evaluation.
    /// </summary>
    private bool _scrolling;

    private void Start()
    {
        RandomQuestionNumbers();
    }

    private void Update()
    {
        drag = Input.GetMouseButton(0);

        if (!drag && !truePnl.activeSelf && _scrolling)
        {
            _scrolling = false;
            SetTrueAnswer();
            Invoke(nameof(CheckAnswer),1f);
        }
    }

    public void RandomQuestionNumbers()
    {
        foreach (ScrollSnap item in qScrollNumbers)
        {
            // Floors a random float to a digit; dividing by 9 maps digit d onto the wheel's 0 to 1
            // position, so 4 scrolls to about 0.444.
            float n = Mathf.Floor(Random.Range(0f, 10));
            item.SmoothScrollTo(n / 9);
        }

        foreach (ScrollSnap item in aScrollNumbers)
        {
            item.SmoothScrollTo(0);
        }

        // Waits 0.2 seconds before reading qNumber, which SetScrollNumbers fills in as the wheels
        // report their selections.
        if (!gameMode) Invoke(nameof(SetNumberNegativeMode),0.2f);
    }

    private void SetNumberNegativeMode()
    {
        // When the second tens digit is not smaller than the first, a new one is picked from 0 to
        // qNumber[0] - 1; for example, a first tens digit of 5 gives 0 to 4.
        if (qNumber[0] <= qNumber[2])
        {
            int n = Random.Range(0, qNumber[0]);
            qScrollNumbers[2].ScrollTo(n / 9f);
        }

        if (qNumber[0] <= 1)
        {
            qScrollNumbers[0].ScrollTo(0.1f);
        }
    }

    public void SetScrollNumbers(ScrollSnap item, int number)
    {
        _scrolling = true;
        string n = item.name;
        // Wheel names encode the wheel's role. A name containing "q" is a question wheel, and its
        // second character is the 1-based digit index, so "q3" writes qNumber[2]. Other names
        // write into aNumber the same way.
        if (n.Contains("q"))
        {
            qNumber[int.Parse(n[1].ToString()) - 1] = number;
            // Any question-wheel change while the carry/borrow animation sits in its "end" state
            // resets that animation to "Stop".
            if (oneAnim.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("end"))
            {
                oneAnim.GetComponent<Animator>().Play("Stop");
                if(!gameMode) oneHelper.SetActive(false);
            }
            if (gameMode)
            {
                // Carry case: for 27 + 15, the ones digits give 7 + 5 = 12, so the button becomes
                // usable at full opacity.
                if (qNumber[1] + qNumber[3] > 9)
                {
                    oneAnim.interactable = true;
                    oneAnim.GetComponent<CanvasGroup>().alpha = 1;
                }
                else
                {
                    oneAnim.interactable = false;
                    oneAnim.GetComponent<CanvasGroup>().alpha = .5f;
                }
            }
            else
            {
                // Borrow case: for 42 - 17, the top ones digit 2 is below 7, so the button is
                // shown.
                if (qNumber[1] < qNumber[3])
                {
                    oneAnim.interactable = true;
                    oneAnim.gameObject.SetActive(true);
                }
                else
                {
                    oneAnim.interactable = false;
                    oneAnim.gameObject.SetActive(false);
                }

                // Re-reads the first tens digit from its wheel and hides the reduced-digit label,
                // which undoes a borrow shown by NegativeOneNumberBtn.
                qNumber[0] = qScrollNumbers[0].SelectedItemIndex;
                numberNegative.SetActive(false);
            }
        }
        else
        {
            aNumber[int.Parse(n[1].ToString()) - 1] = number;
            // The digits are joined as text, so aNumber {0,4,2} reads as 42 in addition mode.
            _userAnswer = !gameMode 
                ? int.Parse(aNumber[0].ToString() + aNumber[1]) 
                : int.Parse(aNumber[0].ToString() + aNumber[1] + aNumber[2]);
        }

        truePnl.SetActive(false);
    }

    private void SetTrueAnswer()
    {
        string x = qNumber[0].ToString() + qNumber[1].ToString();
        string y = qNumber[2].ToString() + qNumber[3].ToString();
        trueAnswer = gameMode ? int.Parse(x) + int.Parse(y) : int.Parse(x) - int.Parse(y);

        if (!gameMode && trueAnswer < 1)
        {
            if (qNumber[0] < 1) qScrollNumbers[0].ScrollToNextItem();
            // A subtraction result below 1 moves the second tens wheel to one less than the first
            // tens digit; for 23 - 35 = -12, the second tens goes to 1.
            qScrollNumbers[2].SmoothScrollTo((qNumber[0] - 1) / 9f);
        }
    }

    public void NegativeOneNumberBtn()
    {
        if (qNumber[0] > 0)
        {
            numberNegative.SetActive(true);
            // Shows the tens digit reduced by one as the borrowed value, for example 5 shown as 4.
            numberNegative.transform.GetChild(0).GetComponent<RTLTextMeshPro>().text = (qNumber[0] - 1).ToString();
        }
        oneAnim.interactable = false;
        oneAnim.GetComponent<Animator>().Play("Start");
        oneHelper.SetActive(true);
    }

    public void CheckAnswer()
    {
        if (drag) return;
        // A true answer of 0 never counts, so wheels left at zero do not trigger success.
        if (_userAnswer == trueAnswer && trueAnswer != 0)
        {
            trueNumberTxt.text = trueAnswer.ToString();
            truePnl.SetActive(true);
            startFx.Play();
        }
    }
}
