/*
 * Runs a three-digit addition or subtraction drill on digit wheels. Each round picks the operation
 * at random, shows its sign in every alamat label, and spins six question wheels to two random
 * numbers. SetScrollNumbers collects the digits the wheels report. Update computes the true result
 * after the pointer is released and checks the four-digit answer a second later. A non-zero match
 * shows truePnl and plays the star effect.
 */
using System.Collections.Generic;
using LightScrollSnap;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GostardeGame : MonoBehaviour
{
    public List<ScrollSnap> qScrollNumbers;
    public List<ScrollSnap> aScrollNumbers;
    public List<TextMeshProUGUI> alamat;
    public List<int> qNumber;
    public List<int> aNumber;
    public int result;

    public GameObject truePnl;
    public ParticleSystem startFx;
    public RTLTextMeshPro trueNumberTxt;

    public bool gameMode = true;
    private int _userAnswer;
    [SerializeField] private bool drag;
    private bool _scrolling;

    private void Start()
    {
        RandomQuestionNumbers();
    }

    public void RandomQuestionNumbers()
    {
        // Random.Range(0, 2) returns 0 or 1, so addition and subtraction are equally likely.
        gameMode = Random.Range(0, 2) > 0;
        foreach (TextMeshProUGUI a in alamat)
        {
            a.text = gameMode ? "+" : "-";
        }

        int n1 = Random.Range(100, 1000);
        // For subtraction the second number is drawn from 100 up to just below the first number,
        // or exactly 100 when the first is 100. For example, n1 = 350 gives 100 to 349.
        int n2 = Random.Range(100, gameMode ? 1000 : n1);
        for (int i = 0; i < qScrollNumbers.Count; i++)
        {
            // Wheels 0 to 2 take the digits of n1 and wheels 3 to 5 take those of n2; for n1 =
            // 472, wheel 1 goes to 7/9.
            float nn = i < 3 ? float.Parse(n1.ToString()[i].ToString()) : float.Parse(n2.ToString()[i - 3].ToString());
            qScrollNumbers[i].SmoothScrollTo(nn / 9);
        }

        foreach (ScrollSnap item in aScrollNumbers)
        {
            item.SmoothScrollTo(0);
        }
    }

    public void ChangeGameMode()
    {
        gameMode = !gameMode;
        foreach (TextMeshProUGUI item in alamat)
        {
            item.text = gameMode ? "+" : "-";
        }

        // Recomputes result right away, so the switched operation applies without another wheel
        // move.
        SetTrueAnswer();
    }

    private void Update()
    {
        drag = Input.GetMouseButton(0);

        if (!drag && !truePnl.activeSelf && _scrolling)
        {
            _scrolling = false;
            SetTrueAnswer();
            Invoke(nameof(CheckAnswer), 1f);
        }
    }

    public void SetScrollNumbers(ScrollSnap item, int number)
    {
        _scrolling = true;
        string n = item.name;
        if (n.Contains("q"))
        {
            qNumber[int.Parse(n[1].ToString()) - 1] = number;
        }
        else
        {
            aNumber[int.Parse(n[1].ToString()) - 1] = number;
            // The four answer digits are joined as text, so {1,0,5,3} gives 1053, and a leading
            // zero drops out, so {0,3,1,2} gives 312.
            _userAnswer = int.Parse(aNumber[0].ToString() + aNumber[1] +
                                    aNumber[2] + aNumber[3]);
        }

        truePnl.SetActive(false);
    }

    private void SetTrueAnswer()
    {
        string x = qNumber[0].ToString() + qNumber[1] + qNumber[2];
        string y = qNumber[3].ToString() + qNumber[4] + qNumber[5];
        result = gameMode ? int.Parse(x) + int.Parse(y) : int.Parse(x) - int.Parse(y);

        if (!gameMode && result < 0)
        {
            // A negative difference advances the first question wheel by one item.
            qScrollNumbers[0].ScrollToNextItem();
        }
    }

    public void CheckAnswer()
    {
        if (drag) return;
        if (_userAnswer == result && result != 0)
        {
            trueNumberTxt.text = result.ToString();
            truePnl.SetActive(true);
            startFx.Play();
        }
    }
}
