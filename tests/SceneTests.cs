/*
 * Runs each scene through the same typed actions as standard input and checks the printed screen,
 * parsing its "path: parts" lines. Since the engine, the scene list, the preferences and the
 * activation listener are static, the tests run one at a time, and every Program constructor
 * resets the engine. Games that draw random numbers are checked by reading their question digits
 * from the screen and computing the expected answer.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in is one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a scene through the example's typed actions and reads the screen it prints.
public class SceneTests
{
    // What the screen shows for the object at path, or null when it is not shown.
    static string Shown(string screen, string path)
    {
        // Multiline lets ^ and $ match one screen line. The path must match exactly up to the
        // colon, so "gamePnl" does not match "gamePnl/oneNumber".
        var line = Regex.Match(screen, $"^{Regex.Escape(path)}: (.*)$", RegexOptions.Multiline);
        return line.Success ? line.Groups[1].Value : null;
    }

    /// <summary>
    /// Takes the first quoted part: a line "\"6\"" gives 6, and a missing object gives null.
    /// </summary>
    static string Text(string screen, string path) => Shown(screen, path)?.Split('"')[1];

    /// <summary>
    /// Each wheel line reads "item N", so [5..] is the digit. Wheels combine left to right: q1 item
    /// 3 and q2 item 7 give 37.
    /// </summary>
    static int Number(string screen, params string[] wheels) => wheels.Aggregate(0, (n, w) => n * 10 + int.Parse(Shown(screen, w)[5..]));

    static void Answer(Program game, int value, int digits)
    {
        // Zero-padded, so 42 over three wheels drags a1 to 0, a2 to 4 and a3 to 2.
        var d = value.ToString("D" + digits);
        for (int i = 0; i < digits; i++) game.Do($"drag a{i + 1} {d[i]}");
    }

    static Program WithPhone(params string[] args)
    {
        var app = new Program(args);
        app.Do("type phoneText 09123456789");
        app.Do("click ShowActiveCodePnl");
        return app;
    }

    [Fact]
    public void IntroOpensActiveAppAfter14SecondsOrOnATouch()
    {
        var intro = new Program("Intro");
        // 13.9 s is 139 frames, still Intro; one more frame reaches 14.0 s and loads the next
        // scene.
        Assert.StartsWith("[Intro]", intro.Do("wait 13.9"));
        Assert.StartsWith("[ActiveApp]", intro.Do("wait 0.1"));
        Assert.StartsWith("[ActiveApp]", new Program("Intro").Do("touch"));
    }

    [Fact]
    public void ActivationChecksAndKeepsThePhone()
    {
        var app = new Program("ActiveApp");
        app.Do("type phoneText 0812345678");
        var s = app.Do("click ShowActiveCodePnl");
        Assert.Equal("شماره همراه بدرستی وارد نشده است", Text(s, "messagePnl/logText"));
        Assert.NotNull(Shown(s, "phonePnl"));
        app.Do("type phoneText 09123456789");
        // Reloading the scene still skips the phone panel: the phone survives loads because
        // Engine.Clear leaves the preferences.
        foreach (var action in new[] { "click ShowActiveCodePnl", "scene ActiveApp" })
        {
            s = app.Do(action);
            Assert.Null(Shown(s, "phonePnl"));
            Assert.NotNull(Shown(s, "activeCodePnl"));
        }
    }

    [Fact]
    public void ActivationPostsTheCodeAndTheStandInRefusesIt()
    {
        var app = WithPhone("ActiveApp");
        app.Do("type activeCodeText 12345678");
        Assert.Equal("کد فعال سازی اشتباه است", Text(app.Do("click CheckActivationCode"), "messagePnl/logText"));
        app.Do("type activeCodeText 123456789");
        // A nine-digit code reaches the listener, which keeps the posted form and answers with the
        // refusal text shown here.
        var s = app.Do("click CheckActivationCode");
        Assert.Contains("phone=09123456789", ActivationServer.lastForm);
        Assert.Contains("serial=123456789", ActivationServer.lastForm);
        Assert.Equal("Activation refused", Text(s, "messagePnl/logText"));
        Assert.NotNull(Shown(s, "activeCodePnl"));
        Assert.StartsWith("[ActiveApp]", app.Do("wait 1"));
        Assert.False(PlayerPrefs.HasKey("activeCode"));
    }

    [Fact]
    public void ActivationShowsTheConnectionErrorWhenTheServerIsUnreachable()
    {
        // The setting points the post at port 1, so the connection fails and the connection error
        // is shown.
        var app = WithPhone("ActiveApp", "phpActive=http://127.0.0.1:1/");
        app.Do("type activeCodeText 123456789");
        Assert.Contains("خطا در اتصال به اینترنت", app.Do("click CheckActivationCode"));
    }

    [Fact]
    public void ManagerMultipliesAndMarksTheChoices()
    {
        // The setting zarb=true selects multiplication: the numbers become 3 and 2, and the first
        // choice holds 6.
        var menu = new Program("MainMenu", "zarb=true");
        menu.Do("click ShowGamePnl");
        menu.Do("click ChangeOneNumber true");
        menu.Do("click ChangeOneNumber true");
        var s = menu.Do("click ChangeTowNumber true");
        Assert.Equal(("3", "2", "6"), (Text(s, "gamePnl/oneNumber"), Text(s, "gamePnl/towNumber"), Text(s, "gamePnl/answerPnl/answerBtn1/answer1")));
        s = menu.Do("click SetAnswer 1");
        Assert.Equal(("colour green", "played right", "stars playing"), (Shown(s, "gamePnl/imgResult"), Shown(s, "Manager"), Shown(s, "gamePnl/starFx")));
        menu.Do("wait 1");
        s = menu.Do("click SetAnswer 2");
        // A wrong answer hides the choices, and a second later the colour returns to white with
        // the choices back.
        Assert.Equal(("colour red", "played wrong", null), (Shown(s, "gamePnl/imgResult"), Shown(s, "Manager"), Shown(s, "gamePnl/answerPnl")));
        s = menu.Do("wait 1");
        Assert.Equal(("colour white", ""), (Shown(s, "gamePnl/imgResult"), Text(s, "gamePnl/answerPos")));
        Assert.NotNull(Shown(s, "gamePnl/answerPnl"));
    }

    [Fact]
    public void ManagerDividesMultiplesOfTheSecondNumber()
    {
        var menu = new Program("MainMenu");
        menu.Do("click ShowGamePnl");
        menu.Do("click ChangeTowNumber true");
        menu.Do("click ChangeTowNumber true");
        menu.Do("click ChangeOneNumber true");
        var s = menu.Do("click ChangeOneNumber true");
        // In division the first number moves in multiples of the second: 12 ÷ 3 gives 4, and one
        // step down gives 9 ÷ 3 = 3.
        Assert.Equal(("12", "3", "4"), (Text(s, "gamePnl/oneNumber"), Text(s, "gamePnl/towNumber"), Text(s, "gamePnl/answerPnl/answerBtn1/answer1")));
        s = menu.Do("click ChangeOneNumber false");
        Assert.Equal(("9", "3"), (Text(s, "gamePnl/oneNumber"), Text(s, "gamePnl/answerPnl/answerBtn1/answer1")));
    }

    [Fact]
    public void ManagerMenuShowsHelpQuitPanelAndAr()
    {
        var menu = new Program("MainMenu");
        var s = menu.Do("click ShowGamePnl");
        Assert.Equal((true, true, false), (Shown(s, "helpPnl") != null, Shown(s, "gamePnl") != null, Shown(s, "btnPnl") != null));
        s = menu.Do("click HideGamePnl");
        Assert.Equal((false, true, "played hide"), (Shown(s, "gamePnl") != null, Shown(s, "btnPnl") != null, Shown(s, "Manager")));
        Assert.NotNull(Shown(s, "helpBtnPnl"));
        Assert.NotNull(Shown(menu.Do("key Escape"), "quitPnl"));
        Assert.StartsWith("[AR]", menu.Do("click ArScene"));
        Assert.Null(Shown(menu.Do("scene MainMenu"), "helpBtnPnl"));
        menu.Do("click QuitApp");
        Assert.True(Application.quit);
    }

    [Fact]
    public void ArShowsTheContentOnTheTargetAndPlaysAnimations()
    {
        var ar = new Program("AR");
        // The Transform parameter is resolved by object name, and the content then shows under
        // imageTarget.
        var s = ar.Do("click ShowArContent imageTarget");
        Assert.Equal(("renderer on", "canvas on"), (Shown(s, "imageTarget/content3D/model"), Shown(s, "imageTarget/content3D/canvas")));
        s = ar.Do("click ChangeAnimation 2");
        Assert.Equal(("state 2, says boy2", "state 2, silent", "video clip2"),
            (Shown(s, "imageTarget/content3D/boy"), Shown(s, "imageTarget/content3D/fil"), Shown(s, "imageTarget/content3D/video")));
        Assert.Equal("state 1, says fil1", Shown(ar.Do("click ChangeAnimation 1"), "imageTarget/content3D/fil"));
        Assert.Contains("camera paused", ar.Do("click LockCamera true"));
        Assert.DoesNotContain("camera paused", ar.Do("click LockCamera false"));
        Assert.DoesNotContain("content3D", ar.Do("click HideArContent"));
        Assert.StartsWith("[MainMenu]", ar.Do("click BackToMenu"));
    }

    [Fact]
    public void EnteghaliAddsWithCarry()
    {
        var game = new Program("Enteghali");
        var s = game.Do("wait 1");
        // With digits 3, 7, 2, 5 the sum is 37 + 25 = 62, and 7 + 5 > 9 carries, so oneAnim is
        // interactable at alpha 1.
        int sum = Number(s, "q1", "q2") + Number(s, "q3", "q4");
        bool carry = Number(s, "q2") + Number(s, "q4") > 9;
        Assert.Equal(carry ? "interactable, state , alpha 1" : "not interactable, state , alpha 0.5", Shown(s, "oneAnim"));
        // An answer one too large must not show the success panel.
        Answer(game, sum + 1, 3);
        Assert.Null(Shown(game.Do("wait 1"), "truePnl"));
        Answer(game, sum, 3);
        s = game.Do("wait 1");
        Assert.Equal((sum.ToString(), "stars playing"), (Text(s, "truePnl/trueNumberTxt"), Shown(s, "startFx")));
    }

    [Fact]
    public void EnteghaliSubtractsWithBorrow()
    {
        // The setting gameMode=false selects subtraction.
        var game = new Program("Enteghali", "gameMode=false");
        var s = game.Do("wait 1");
        int difference = Number(s, "q1", "q2") - Number(s, "q3", "q4");
        s = game.Do("click NegativeOneNumberBtn");
        Assert.Equal((Number(s, "q1") - 1).ToString(), Text(s, "numberNegative/numberNegativeTxt"));
        Answer(game, difference, 2);
        Assert.Equal(difference.ToString(), Text(game.Do("wait 1"), "truePnl/trueNumberTxt"));
    }

    [Fact]
    public void GostardeGameChecksTheAnswerForEitherSign()
    {
        var game = new Program("GostardeGame");
        var s = game.Do("wait 1");
        // The local function reads whichever screen s holds when called, so after the mode change
        // it uses the new numbers.
        int Result() => Number(s, "q1", "q2", "q3") + (Text(s, "sign1") == "+" ? 1 : -1) * Number(s, "q4", "q5", "q6");
        Answer(game, Result(), 4);
        Assert.Equal(Result().ToString(), Text(game.Do("wait 1"), "truePnl/trueNumberTxt"));
        var sign = Text(s, "sign1");
        s = game.Do("click ChangeGameMode");
        Assert.Equal((sign == "+" ? "-" : "+", Text(s, "sign1")), (Text(s, "sign1"), Text(s, "sign2")));
        s = game.Do("wait 1");
        // Only a positive result can be entered on the wheels.
        if (Result() <= 0) return; // a difference the wheels could not make positive
        Answer(game, Result(), 4);
        Assert.Equal(Result().ToString(), Text(game.Do("wait 1"), "truePnl/trueNumberTxt"));
    }

    [Fact]
    public void FactoryGameCountsTheCirclesAndTheirSum()
    {
        var game = new Program("FactoryGame");
        // Counts every occurrence of the name on the screen, so copies named "circleYellow(Clone)"
        // count too.
        int Count(string screen, string circle) => Regex.Matches(screen, circle).Count;
        var s = game.Do("wait 0.1");
        Assert.Equal((1, 0), (Count(s, "circleYellow"), Count(s, "circleRed")));
        s = game.Do("wait 6");
        int yellow = Count(s, "circlePos1/circleYellow"), red = Count(s, "circlePos2/circleRed");
        game.Do($"drag count-1 {yellow}");
        game.Do($"drag count-2 {red}");
        Assert.Equal("state result start", Shown(game.Do("wait 0.5"), "resultNumber"));
        game.Do($"drag result-3 {yellow + red}");
        Assert.Equal((yellow + red).ToString(), Text(game.Do("wait 0.5"), "truePnl/trueNumberTxt"));
        s = game.Do("click StartGame");
        Assert.Equal((1, 0, null), (Count(s, "circleYellow"), Count(s, "circleRed"), Shown(s, "truePnl")));
    }

    [Fact]
    public void JadvalGameChainsTheSumsAndCountsDown()
    {
        var game = new Program("JadvalGame");
        var s = game.Do("wait 5");
        Assert.Equal("95", Text(s, "timerText"));
        // An answer typed before earlier sums are solved leaves the field empty.
        Assert.Equal("\"\"", Shown(game.Do("type answer3 0"), "sum3/answer3")); // a sum not yet given takes no answer
        var num1 = "sum1/num1";
        for (int i = 1; i <= 3; i++)
        {
            int answer = int.Parse(Text(s, num1)) + (Text(s, $"sum{i}/math") == "+" ? 1 : -1) * int.Parse(Text(s, $"sum{i}/num2"));
            Assert.Equal("\"\"", Shown(game.Do($"type answer{i} {answer + 1}"), $"sum{i}/answer{i}"));
            s = game.Do($"type answer{i} {answer}");
            Assert.Equal($"\"{answer}\", locked", Shown(s, $"sum{i}/answer{i}"));
            num1 = $"sum{i}/answer{i}";
        }
        Assert.True(((JadvalGame)game.script).win);
        // After the win the timer no longer counts down.
        Assert.Equal(Text(s, "timerText"), Text(game.Do("wait 2"), "timerText"));
        s = game.Do("click ResetGame");
        Assert.Equal(("100", "\"\""), (Text(s, "timerText"), Shown(s, "sum3/answer3")));
        var first = ((JadvalGame)game.script).mathVars[0];
        // Each reset forces the first sum to 3 − 2 = 1, and the chained next sum must then add;
        // twenty tries cover the random choice.
        for (int i = 0; i < 20; i++) // an answer of 1 chains no subtraction, whose answer would be below 1
        {
            game.Do("click ResetGame");
            (first.num1.text, first.math.text, first.num2.text, first.trueAnswer) = ("3", "-", "2", 1);
            Assert.Equal("+", Text(game.Do("type answer1 1"), "sum2/math"));
        }
    }
}
