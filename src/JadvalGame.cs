/*
 * Runs a chained arithmetic puzzle with a countdown. The first MathVar gets a random two-digit
 * number and an operation. Each correct answer then opens the MathVars whose num1 is that same
 * result label, giving them their own operation and operand. Only MathVars marked call can be
 * answered. CheckWinner sets win once every entry is solved, and win stops the timer in Update.
 */
using System;
using System.Collections.Generic;
using RTLTMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class JadvalGame : MonoBehaviour
{
    public RTLTextMeshPro timerText;
    private int _timer;

    public float timer;
    public bool win;

    /// <summary>
    /// One equation cell. Its result label is also matched against the text component of the input
    /// field the player types into.
    /// </summary>
    [Serializable]
    public class MathVar
    {
        public RTLTextMeshPro num1;
        public RTLTextMeshPro math;
        public RTLTextMeshPro num2;
        public RTLTextMeshPro result;
        public int trueAnswer;
        /// <summary>
        /// call marks a cell whose operands are set and which may be answered; win marks it as
        /// solved.
        /// </summary>
        public bool call;
        public bool win;
    }

    public List<MathVar> mathVars;

    private void Start()
    {
        StartNewGame();
    }

    private void StartNewGame()
    {
        MathVar m = mathVars[0];
        int randNumber = UnityEngine.Random.Range(10, 100);
        m.call = true;
        m.num1.text = randNumber.ToString();
        // num2 ranges from 1 to num1 - 1, so the first subtraction stays positive; for num1 = 40,
        // num2 is 1 to 39.
        m.num2.text = UnityEngine.Random.Range(1, randNumber).ToString();
        int mathMode = UnityEngine.Random.Range(0, 2);
        m.math.text = mathMode < 1 ? "-" : "+";
        // The numbers are parsed back from the labels' OriginalText instead of being kept in
        // variables.
        m.trueAnswer = mathMode < 1
            ? int.Parse(m.num1.OriginalText) - int.Parse(m.num2.OriginalText)
            : int.Parse(m.num1.OriginalText) + int.Parse(m.num2.OriginalText);
    }

    public void ResetGame()
    {
        foreach (MathVar m in mathVars)
        {
            m.num1.text = m.num2.text = "0";
            m.trueAnswer = 0;
            m.call = m.win = false;
            // Each cell's input field is found as a parent of its result label.
            var input = m.result.GetComponentInParent<TMPro.TMP_InputField>();
            input.interactable = true;
            input.text = "";
        }

        //Start Game
        StartNewGame();
        win = false;
        timer = 100f;
    }

    public void CheckAnswer(string answer)
    {
        if (string.IsNullOrEmpty(answer)) return;
        // The answered field is taken from the EventSystem's current selection, so this must run
        // while that field is still selected.
        TMPro.TMP_InputField answerObj = EventSystem.current.currentSelectedGameObject.GetComponent<TMPro.TMP_InputField>();
        bool trueAnswerMath = false;
        RTLTextMeshPro resultObj = null;
        // A match needs an open cell, a value equal to trueAnswer, and the cell's result label
        // being the selected field's text component; a non-numeric answer makes int.Parse throw.
        var answerWin = mathVars.Find(x => x.call && x.trueAnswer == int.Parse(answer) && x.result == answerObj.textComponent);
        if (answerWin != null)
        {
            trueAnswerMath = answerWin.win = true;
            resultObj = answerWin.result;
            answerObj.interactable = false;
            CheckWinner();
        }

        if (!trueAnswerMath)
        {
            answerObj.text = "";
            answerObj.interactable = true;
        }

        if (!trueAnswerMath) return;
        // A solved result label can also be num1 of other cells; each unsolved one of those is
        // opened with a new operation built from the typed answer.
        var caller = mathVars.FindAll(x => x.num1 == resultObj);
        foreach (MathVar m in caller)
        {
            if (m.win) continue;
            m.call = true;
            int n = int.Parse(answerObj.text);
            // Subtraction is allowed only when n > 1, and then num2 is 1 to n - 1 (for n = 12, 1
            // to 11); for addition, num2 is 1 to 99.
            int randomMath = UnityEngine.Random.Range(n > 1 ? 0 : 1, 2);
            m.math.text = randomMath < 1 ? "-" : "+";
            m.num2.text = UnityEngine.Random.Range(1, randomMath < 1 ? n : 100).ToString();
            int n2 = int.Parse(m.num2.OriginalText);
            m.trueAnswer = randomMath < 1 ? n - n2 : n + n2;
        }
    }

    private void CheckWinner()
    {
        var unsolved = mathVars.FindAll(x => !x.win);
        win = unsolved.Count < 1;
    }

    private void Update()
    {
        if (win || timer <= 0) return;
        
        timer -= Time.deltaTime;
        // Shows the rounded remaining seconds, counting down from the 100 that ResetGame sets.
        _timer = Mathf.RoundToInt(timer);
        timerText.text = _timer.ToString();
    }
}
