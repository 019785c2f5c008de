/*
 * Runs a counting-addition game. StartGame picks two numbers from 1 to 5, and RandomGame spawns
 * that many yellow circles and then red circles, half a second apart. The player sets two count
 * wheels and a result wheel. GetScrollNumbers stores each value, and Update schedules CheckAnswer
 * half a second after the pointer is released. Matching both counts plays the result reveal
 * animation, and a matching sum shows truePnl.
 */
using System.Collections;
using LightScrollSnap;
using RTLTMPro;
using UnityEngine;

public class FactoryGame : MonoBehaviour
{
    public GameObject circleRed;
    public GameObject circleYellow;
    public Transform circlePos1;
    public Transform circlePos2;
    
    private bool _scrolling;
    [SerializeField] private bool drag;

    private int number1;
    private int number2;
    [SerializeField] private int result;

    [SerializeField] private int userNum1;
    [SerializeField] private int userNum2;
    [SerializeField] private int userAnswer;

    public Animator resultNumber;
    public ScrollSnap resultNumberScroll;
    public GameObject truePnl;
    public RTLTextMeshPro trueNumberTxt;

    private void Start()
    {
        StartGame();
    }

    public void StartGame()
    {
        // Stops any spawning left over from the previous round before its circles are destroyed.
        StopAllCoroutines();
        foreach (Transform child in circlePos1.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in circlePos2.transform)
        {
            Destroy(child.gameObject);
        }
        
        // Random.Range with int bounds excludes the maximum, so each number is 1 to 5 and result
        // is 2 to 10.
        number1 = Random.Range(1, 6);
        number2 = Random.Range(1, 6);
        result = number1 + number2;
        
        StartCoroutine(RandomGame());
    }

    private IEnumerator RandomGame()
    {
        resultNumber.Play("result stop");
        truePnl.SetActive(false);
        resultNumberScroll.ScrollTo(0);
        for (int i = 0; i < number1; i++)
        {
            GameObject circle = Instantiate(circleYellow, circlePos1);
            circle.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // Yellow circles wait after each spawn and red circles wait before each spawn. With
            // counts 3 and 2, the first circle appears at once and the last one after 2.5 seconds.
            yield return new WaitForSeconds(.5f);
        }
        for (int i = 0; i < number2; i++)
        {
            yield return new WaitForSeconds(.5f);
            GameObject circle = Instantiate(circleRed, circlePos2);
            circle.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
    }

    private void Update()
    {
        drag = Input.GetMouseButton(0);

        if (!drag && _scrolling)
        {
            _scrolling = false;
            Invoke(nameof(CheckAnswer),0.5f);
        }
    }

    private void CheckAnswer()
    {
        if (userNum1 == number1 && userNum2 == number2)
        {
            // Does not restart the reveal if it is already playing, so repeated checks do not
            // rewind it.
            if(!resultNumber.GetCurrentAnimatorStateInfo(0).IsName("result start"))
                resultNumber.Play("result start");
        }
        else resultNumber.Play("result stop");

        if (userAnswer == result)
        {
            truePnl.SetActive(true);
            trueNumberTxt.text = result.ToString();
        }
    }

    public void GetScrollNumbers(ScrollSnap scroll, int number)
    {
        truePnl.SetActive(false);
        _scrolling = true;
        // The wheel's role follows a dash in its name, so a name ending "-3" selects the result
        // wheel; a name without a dash throws here.
        string name = scroll.name.Split('-')[1];
        switch (name)
        {
            case "1":
                userNum1 = number;
                // Changing either count resets the result wheel and userAnswer to 0, so the sum
                // must be entered again after the counts change.
                resultNumberScroll.ScrollTo(0);
                userAnswer = 0;
                break;
            case "2":
                userNum2 = number;
                resultNumberScroll.ScrollTo(0);
                userAnswer = 0;
                break;
            case "3":
                userAnswer = number;
                break;
        }
    }
}
