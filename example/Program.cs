// The start: does the Unity player's part and no more. It builds the scene named on the command line (the objects
// that its script's fields point to, their inspector values, the UI events wired to the script), runs frames, reads
// typed actions from standard input and prints what the screen shows after each.
using System.Reflection;
using System.Text;
using CrazyMinnow.SALSA;
using LightScrollSnap;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class Program
{
    /// <summary>
    /// The component built for the current scene; each "click" calls a method on it, and the tests
    /// cast it to read its fields.
    /// </summary>
    public MonoBehaviour script;
    /// <summary>
    /// The scene named first on the command line; the extra settings apply only to it.
    /// </summary>
    readonly string first;
    readonly string[] settings;

    public static void Main(string[] args)
    {
        // With no arguments the run starts at the Intro scene.
        var program = new Program(args.Length > 0 ? args : new[] { "Intro" });
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null) Console.Write(program.Do(line));
    }

    public Program(params string[] args)
    {
        // Clears all static engine state, so several Program objects in one process (as in the
        // tests) each start fresh; the activation listener is started only once and its url kept.
        Engine.Reset();
        ActivationServer.Start();
        (first, settings) = (args[0], args[1..]);
        Scene("Intro", () => Add<Intro>("Intro"));
        Scene("ActiveApp", ActiveApp);
        Scene("MainMenu", MainMenu);
        Scene("AR", Ar);
        Scene("Enteghali", Enteghali);
        Scene("GostardeGame", GostardeGame);
        Scene("FactoryGame", FactoryGame);
        Scene("JadvalGame", JadvalGame);
        // Loads the first scene through the same path as a typed "scene" action, so the
        // constructor prints its first screen.
        Console.Write(Do("scene " + first));
    }

    /// <summary>
    /// Each builder rebuilds the scene from nothing. Settings are applied on every build of the
    /// first scene, after the objects exist but before Engine calls Start, so Start sees them;
    /// "zarb=true" sets field zarb to true, and a setting without '=' uses its name as value.
    /// </summary>
    void Scene(string name, Func<MonoBehaviour> build) => SceneManager.builders[name] = () =>
    {
        script = build();
        if (name == first)
            foreach (var setting in settings.Select(s => s.Split('=', 2)))
                Set(script, setting[0], setting[^1]);
    };

    public string Do(string line)
    {
        // At most three parts, so the last part of "type" may contain spaces.
        var words = line.Split(' ', 3);
        string arg = words.ElementAtOrDefault(1), rest = words.ElementAtOrDefault(2) ?? "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The loop plus the frame after the switch gives round(t / 0.1) frames: "wait
                    // 1" runs 9 here and 1 below, 1.0 s; "wait 0.1" and "wait 0" run only the
                    // final frame.
                    for (int i = 1; i < Math.Round(float.Parse(arg) / Time.deltaTime); i++) Engine.Frame();
                    break;
                case "touch":
                    // Began is seen on this frame and Ended on the frame after the switch; the
                    // finally block then clears both.
                    Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
                    Engine.Frame();
                    Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
                    break;
                case "key":
                    // The key counts as down only for the one frame after the switch.
                    Input.keyDown = Enum.Parse<KeyCode>(arg);
                    break;
                case "drag":
                    // The mouse is held for two frames around the selection; the index is clamped
                    // by ScrollSnap.Select, which calls the wheel's handler.
                    Input.mouse = true;
                    Engine.Frame();
                    Find<ScrollSnap>(arg).Select(int.Parse(rest));
                    Engine.Frame();
                    Input.mouse = false;
                    break;
                case "type":
                    var field = Find<TMP_InputField>(arg);
                    // A locked field ignores the typing, but a frame still runs.
                    if (!field.interactable) break;
                    // The field is selected before its text changes and before onEndEdit gets the
                    // text, as the handler would see it on a device.
                    EventSystem.current.currentSelectedGameObject = field.gameObject;
                    field.text = rest;
                    field.onEndEdit?.Invoke(rest);
                    break;
                case "click":
                    // Only public methods are found, and only the first parameter is filled: a
                    // Transform is looked up by object name, anything else converted from text
                    // ("click SetAnswer 1" passes int 1). An unknown name makes method null, and
                    // the exception becomes a "cannot" line.
                    var method = script.GetType().GetMethod(arg);
                    var type = method.GetParameters().FirstOrDefault()?.ParameterType;
                    method.Invoke(script, type == null ? null : new[] { type == typeof(Transform) ? Find<Transform>(rest) : Convert.ChangeType(rest, type) });
                    // After Manager.ShowGamePnl the game panel is switched on and the button panel
                    // off here, outside the script.
                    if (script is Manager manager && arg == nameof(Manager.ShowGamePnl))
                    {
                        manager.gamePnl.SetActive(true);
                        manager.btnPnl.SetActive(false);
                    }
                    break;
                // An unregistered name fails the guard and falls to default, printing "unknown".
                // The load itself happens at the end of the frame below, which also calls Start on
                // the new objects.
                case "scene" when SceneManager.builders.ContainsKey(arg):
                    SceneManager.LoadScene(arg);
                    break;
                default:
                    return $"unknown: {line}\n";
            }
            // Every known action ends with one frame, so timers and coroutines advance 0.1 s per
            // action.
            Engine.Frame();
        }
        catch (Exception e)
        {
            // Reflection wraps a method's exception in TargetInvocationException, so the inner
            // message is reported; no frame runs for a failed action.
            return $"cannot {line}: {(e.InnerException ?? e).Message}\n";
        }
        finally
        {
            Input.touches = new Touch[0];
            Input.keyDown = null;
        }
        return Screen();
    }

    public string Screen()
    {
        // The header names the open scene, then every root object is printed with its subtree.
        var screen = new StringBuilder($"[{SceneManager.current}]\n");
        foreach (var g in GameObject.all.Where(g => g.transform.parent == null)) Show(g.transform, g.name, screen);
        if (Vuforia.VuforiaRenderer.Instance.paused) screen.Append("camera paused\n");
        return screen.ToString();
    }

    static void Show(Transform t, string path, StringBuilder screen)
    {
        // An inactive object hides its whole subtree, even children that are active themselves.
        if (!t.gameObject.activeSelf) return;
        // The arms are tried in order: RTLTextMeshPro matches TMP_Text, so an input field's line
        // reads like "\"42\", locked". Components that give null add nothing, and an Image colour
        // prints its name.
        var shown = t.gameObject.GetComponents<Component>().Select(c => c switch
        {
            TMP_Text text => $"\"{text.text}\"",
            TMP_InputField input => input.interactable ? null : "locked",
            Image image => "colour " + image.color,
            Button button => button.interactable ? "interactable" : "not interactable",
            CanvasGroup group => "alpha " + group.alpha,
            Animator animator => "state " + animator.state,
            AudioSource audio => audio.played == null ? null : "played " + audio.played.name,
            ParticleSystem stars => stars.isPlaying ? "stars playing" : null,
            VideoPlayer video => video.isPlaying ? "video " + video.clip.name : "video stopped",
            Salsa3D salsa => salsa.isPlaying ? "says " + salsa.clip.name : "silent",
            ScrollSnap wheel => "item " + wheel.SelectedItemIndex,
            Renderer renderer => "renderer " + (renderer.enabled ? "on" : "off"),
            Canvas canvas => "canvas " + (canvas.enabled ? "on" : "off"),
            _ => null
        }).Where(s => s != null).ToList();
        // An object with nothing to show gets no line of its own, but its children are still
        // visited with the longer path, such as gamePnl/answerPnl/answerBtn1/answer1.
        if (shown.Count > 0) screen.Append($"{path}: {string.Join(", ", shown)}\n");
        foreach (Transform child in t) Show(child, path + "/" + child.name, screen);
    }

    /// <summary>
    /// Takes the first active object of that name. If none exists, First throws, and the action
    /// prints "cannot ...".
    /// </summary>
    static T Find<T>(string name) where T : Component =>
        GameObject.all.First(g => g.name == name && g.activeInHierarchy).GetComponent<T>();

    // Sets an inspector value, private [SerializeField] fields too.
    static void Set(object obj, string name, object value)
    {
        // Public and private instance fields are found. Text is converted to the field's type,
        // while objects are stored as they are. An unknown name is only reported.
        var field = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field == null) Console.WriteLine("unknown setting: " + name);
        else field.SetValue(obj, value is string s ? Convert.ChangeType(s, field.FieldType) : value);
    }

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        // The constructor adds the object to GameObject.all; with a null parent it is a root, so
        // Screen lists it.
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new() =>
        Go(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Panels start hidden unless active is passed.
    /// </summary>
    static GameObject Panel(string name, Transform parent = null, bool active = false) => Add<Image>(name, parent, active).gameObject;

    static RTLTextMeshPro Text(string name, Transform parent = null, string text = "")
    {
        var t = Add<RTLTextMeshPro>(name, parent);
        t.text = text;
        return t;
    }

    static TMP_InputField Field(string name, Transform parent = null)
    {
        var text = Text(name, parent);
        // Text and input share one object, and the field's text setter writes through to that
        // text, so the screen shows typed text on the field's own line.
        var field = text.gameObject.AddComponent<TMP_InputField>();
        field.textComponent = text;
        return field;
    }

    /// <summary>
    /// Names split on whitespace; each becomes a named asset, and its name is what the screen
    /// prints, as in "played right".
    /// </summary>
    static T[] Clips<T>(string names) where T : UnityEngine.Object, new() => names.Split().Select(n => new T { name = n }).ToArray();

    // Digit wheels: each of `items` children is an item, and selecting one calls the game's method.
    static List<ScrollSnap> Wheels(Action<ScrollSnap, int> selected, int items, string names) => names.Split().Select(n =>
    {
        var wheel = Add<ScrollSnap>(n);
        wheel.onItemSelected = selected;
        // Children "0".."items-1" bound the index: ten items give 0..9, eleven give 0..10.
        for (int i = 0; i < items; i++) Go(i.ToString(), wheel.transform);
        return wheel;
    }).ToList();

    static void TruePnl(MonoBehaviour game)
    {
        var truePnl = Panel("truePnl");
        Set(game, "truePnl", truePnl);
        Set(game, "trueNumberTxt", Text("trueNumberTxt", truePnl.transform));
    }

    // Enteghali's and GostardeGame's question wheels "q1".. and answer wheels "a1".., their numbers, the stars.
    static void DigitGame(MonoBehaviour game, Action<ScrollSnap, int> selected, int questions, int answers)
    {
        foreach (var (letter, count) in new[] { ("q", questions), ("a", answers) })
        {
            Set(game, letter + "ScrollNumbers", Wheels(selected, 10, string.Join(" ", Enumerable.Range(1, count).Select(i => letter + i))));
            Set(game, letter + "Number", new List<int>(new int[count]));
        }
        TruePnl(game);
        Set(game, "startFx", Add<ParticleSystem>("startFx"));
    }

    MonoBehaviour ActiveApp()
    {
        var a = Add<Activation>("Activation");
        a.phonePnl = Panel("phonePnl");
        a.phoneText = Field("phoneText", a.phonePnl.transform);
        a.activeCodePnl = Panel("activeCodePnl");
        a.activeCodeText = Field("activeCodeText", a.activeCodePnl.transform);
        var messagePnl = Panel("messagePnl");
        a.logText = Text("logText", messagePnl.transform);
        Set(a, "messagePnl", messagePnl);
        Set(a, "loaderPnl", Panel("loaderPnl"));
        // Posts go to the loopback listener; a "phpActive=" setting is applied after this line and
        // replaces it.
        Set(a, "phpActive", ActivationServer.url);
        return a;
    }

    MonoBehaviour MainMenu()
    {
        var m = Add<Manager>("Manager");
        // The clips played by the manager show on the "Manager" line.
        m.gameObject.AddComponent<AudioSource>();
        m.quitPnl = Panel("quitPnl");
        m.btnPnl = Panel("btnPnl", null, true);
        m.helpBtnPnl = Panel("helpBtnPnl", null, true);
        m.helpPnl = Panel("helpPnl");
        m.gamePnl = Panel("gamePnl");
        var game = m.gamePnl.transform;
        m.oneNumber = Text("oneNumber", game, "1");
        m.towNumber = Text("towNumber", game, "1");
        // Eleven levels, 0 through 10.
        m.zarbLevel = Enumerable.Range(0, 11).ToList();
        m.answerPnl = Panel("answerPnl", game);
        m.answer1 = Text("answer1", Add<Button>("answerBtn1", m.answerPnl.transform).transform);
        m.answer2 = Text("answer2", Add<Button>("answerBtn2", m.answerPnl.transform).transform);
        m.answer3 = Text("answer3", Add<Button>("answerBtn3", m.answerPnl.transform).transform);
        m.answerPos = Text("answerPos", game);
        m.imgResult = Add<Image>("imgResult", game);
        m.starFx = Add<ParticleSystem>("starFx", game);
        m.soundResult = Clips<AudioClip>("right wrong");
        m.soundShowPnl = Clips<AudioClip>("show hide");
        return m;
    }

    MonoBehaviour Ar()
    {
        var a = Add<ManagerAr>("ManagerAr");
        Go("imageTarget");
        // The AR content starts as an inactive root, with its model renderer and canvas disabled.
        a.content3D = Go("content3D", null, false);
        var content = a.content3D.transform;
        Add<Renderer>("model", content).enabled = false;
        Add<Canvas>("canvas", content).enabled = false;
        a.boy = Add<Animator>("boy", content).gameObject;
        a.fil = Add<Animator>("fil", content).gameObject;
        a.boy.AddComponent<Salsa3D>();
        a.fil.AddComponent<Salsa3D>();
        a.video = Add<VideoPlayer>("video", content);
        // Clip names end in 1..3 and are matched by the tests' expected "clip2", "boy2" and
        // "fil1".
        a.videoClips = Clips<VideoClip>("clip1 clip2 clip3");
        a.boyDialog = Clips<AudioClip>("boy1 boy2 boy3");
        a.filDialog = Clips<AudioClip>("fil1 fil2 fil3");
        return a;
    }

    MonoBehaviour Enteghali()
    {
        var e = Add<Enteghali>("Enteghali");
        DigitGame(e, e.SetScrollNumbers, 4, 3);
        e.oneAnim = Add<Button>("oneAnim");
        e.oneAnim.gameObject.AddComponent<Animator>();
        e.oneAnim.gameObject.AddComponent<CanvasGroup>();
        e.oneHelper = Panel("oneHelper");
        e.numberNegative = Panel("numberNegative");
        Text("numberNegativeTxt", e.numberNegative.transform);
        return e;
    }

    MonoBehaviour GostardeGame()
    {
        var g = Add<GostardeGame>("GostardeGame");
        DigitGame(g, g.SetScrollNumbers, 6, 4);
        g.alamat = new() { Add<TextMeshProUGUI>("sign1"), Add<TextMeshProUGUI>("sign2") };
        return g;
    }

    MonoBehaviour FactoryGame()
    {
        var f = Add<FactoryGame>("FactoryGame");
        f.circleYellow = Add<Image>("circleYellow").gameObject;
        f.circleRed = Add<Image>("circleRed").gameObject;
        // The circles serve only as templates: removed from the scene list, they are not drawn or
        // updated, while their Instantiate copies join the scene through the GameObject
        // constructor.
        GameObject.all.RemoveAll(g => g == f.circleYellow || g == f.circleRed); // prefabs, not in the scene
        f.circlePos1 = Go("circlePos1").transform;
        f.circlePos2 = Go("circlePos2").transform;
        // The count wheels are kept in no field; "drag" finds them by name.
        Wheels(f.GetScrollNumbers, 10, "count-1 count-2");
        f.resultNumberScroll = Wheels(f.GetScrollNumbers, 11, "result-3")[0];
        f.resultNumber = Add<Animator>("resultNumber");
        TruePnl(f);
        return f;
    }

    MonoBehaviour JadvalGame()
    {
        var j = Add<JadvalGame>("JadvalGame");
        j.timerText = Text("timerText");
        j.timer = 100;
        j.mathVars = new();
        // Each sum after the first takes as its num1 the answer text of the sum before, so sum2's
        // first number is the text typed into answer1 and shows under sum1/answer1.
        RTLTextMeshPro num1 = null;
        for (int i = 1; i <= 3; i++)
        {
            var sum = Go("sum" + i).transform;
            var m = new JadvalGame.MathVar { num1 = num1 ?? Text("num1", sum), math = Text("math", sum), num2 = Text("num2", sum) };
            var answer = Field("answer" + i, sum);
            // "type" ends editing through this handler.
            answer.onEndEdit = j.CheckAnswer;
            num1 = m.result = (RTLTextMeshPro)answer.textComponent;
            j.mathVars.Add(m);
        }
        return j;
    }
}
