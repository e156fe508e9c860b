// The host's part, as Unity does it: the scene built from the app's real classes with every field
// wired as the inspector would, the frames run, and typed commands for what a user taps and types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Backend;
using Recorder;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each App owns one back end for its whole life, and "restart" calls Launch again over that same
/// server. Server-side state such as tokens and pending codes therefore outlives a restart, while
/// the engine and the scripts' static fields begin again.
/// </summary>
public class App : IDisposable
{
    /// <summary>Every scene name the scripts load, in build order; one composition serves them all.</summary>
    public static readonly string[] SceneNames = { "NonARScene", "NonARSceneDemo", "NonARSceneDev", "CustomImageWindows" };

    /// <summary>
    /// Its Address is the base of every server URL that Build wires into the scripts.
    /// Engine.ServerBase is set from it on each launch.
    /// </summary>
    public readonly BackendServer Server;
    /// <summary>
    /// The server's log callback adds to this list under a lock on the list itself, and that
    /// callback may run outside the frame loop, so any reader should take the same lock.
    /// </summary>
    public readonly List<string> ServerLog = new List<string>();
    /// <summary>
    /// Filled by Build with the Block and Ball objects, which are registered as assets rather than
    /// scene objects. Argument looks a name up here before it searches the scene, so "Ball" given
    /// to a press command passes the asset. Each scene build overwrites both entries.
    /// </summary>
    readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
    /// <summary>
    /// The preferences path, handed to Engine.PrefsFile again on every launch, so a restart reads
    /// what the previous run saved.
    /// </summary>
    readonly string prefsFile;

    /// <summary>Starts the back end, points requests at it and launches the app; beforeStart may change the scene before its first frame.</summary>
    public App(string prefsFile, Action<App> beforeStart = null)
    {
        Server = new BackendServer(line => { lock (ServerLog) ServerLog.Add(line); Console.WriteLine(line); });
        this.prefsFile = prefsFile;
        // Only the constructor clears the engine's log; Launch does not, so log lines from before
        // a "restart" stay in it.
        Engine.Log.Clear();
        Launch(beforeStart);
    }

    /// <summary>
    /// Runs at construction and again on every "restart", with the scene composition registered
    /// afresh each time.
    /// </summary>
    void Launch(Action<App> beforeStart)
    {
        // The engine is reset first, then every static field of the scripts' assembly except
        // constants and readonly fields is set to null. Only after that are the preferences file
        // and server base given to the engine.
        Engine.Reset();
        // A start is a new process: the scripts' static fields (DownloadManager's dev URL, the Instance singletons) begin empty.
        foreach (FieldInfo field in typeof(DownloadManager).Assembly.GetTypes().SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
        Engine.PrefsFile = prefsFile;
        Engine.ServerBase = Server.Address;
        // All four scene names register the same Build callback. Whichever scene a script loads
        // gets the full object set, and Build differs only for "NonARSceneDev".
        foreach (string scene in SceneNames) Engine.AddScene(scene, () => Build(scene));
        Engine.LoadFirstScene();
        // beforeStart runs after the first scene's objects exist but before any frame has run, so
        // it can change them, for example through Find. Frames then run until the engine is idle.
        beforeStart?.Invoke(this);
        Engine.RunUntilIdle();
    }

    void Build(string scene)
    {
        // The base address has no trailing slash, so every path below is appended starting with
        // "/", as in api + "/api/auth".
        string api = Server.Address;
        // One button with a Label child, registered as an asset instead of a scene object.
        // MenuManager and SearchManager get it as the prefab for all of their lists.
        GameObject listButton = Engine.Asset(Ui("ListButton", null, typeof(Image), typeof(Button)));
        Ui("Label", listButton, typeof(TextMeshProUGUI));
        assets["Block"] = Engine.Asset(new GameObject("Block"));
        assets["Ball"] = Engine.Asset(new GameObject("Ball"));

        // The camera sits at (0, 1, -10). CameraManager's private fields receive the frame image
        // and the two colours by name, through Set.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraManager));
        camera.transform.position = new Vector3(0, 1, -10);
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject canvas = Ui("Canvas", null);
        GameObject camFrame = Ui("CamFrame", canvas, typeof(RawImage));
        Set(camera.GetComponent<CameraManager>(), "camFrame", camFrame.GetComponent<RawImage>(), "green", new Color32(0, 100, 40, 255), "black", new Color32(0, 0, 0, 255));
        Script<CameraController>("background", camFrame.GetComponent<RawImage>());

        // Hidden objects start inactive. Show skips anything that is not active in the hierarchy,
        // so their children are not listed until a script shows them.
        GameObject login = Hidden(Ui("ProLoginUI", canvas));
        TMP_InputField username = Input("Username", login), password = Input("Password", login);
        TextMeshProUGUI errorText = Text("ErrorText", login);
        // RegisterUI and LoadingUI are children of ProLoginUI, so deactivating the login panel
        // also hides them through activeInHierarchy.
        GameObject register = Ui("RegisterUI", login);
        TMP_InputField name = Input("DemoName", register), email = Input("Email", register);
        TMP_InputField phoneCode = Input("PhoneCode", register), phone = Input("PhoneNumber", register);
        TextMeshProUGUI demoError = Text("DemoError", register);
        GameObject verify = Hidden(Ui("VerifyUI", canvas));
        TMP_InputField code = Input("SecurityCode", verify);
        GameObject loggedOut = Hidden(Ui("ProLoggedOutUI", canvas)), loading = Hidden(Ui("LoadingUI", login));
        GameObject trialOver = Hidden(Ui("TrialOverUI", canvas)), waterMark = Ui("WaterMark", canvas);
        // Ui gives every object a RectTransform, so the record button can be cast here to set its
        // size to 160 by 80 at position (1800, 100).
        GameObject recordButton = Hidden(Ui("RecordButton", canvas, typeof(Image), typeof(Button)));
        recordButton.transform.position = new Vector3(1800, 100, 0);
        ((RectTransform)recordButton.transform).sizeDelta = new Vector2(160, 80);

        GameObject main = Ui("MainPanel", canvas);
        GameObject heading = Ui("Heading", main), searchHeading = Hidden(Ui("SearchHeading", main));
        TMP_InputField search = Input("Search", main);
        GameObject backToClass = Hidden(Ui("BackToClassButton", main)), backToSubject = Ui("BackToSubjectButton", main);
        GameObject standards = Hidden(Ui("StandardPanel", main)), subjects = Hidden(Ui("SubjectPanel", main)), topics = Hidden(Ui("TopicsPanel", main));
        GameObject loadingPanel = Hidden(Ui("LoadingPanel", main));
        Ui("LoadingCircle", loadingPanel, typeof(LoadingCircle));
        GameObject models = Hidden(Ui("ModelPanel", canvas)), modelUpdate = Hidden(Ui("ModelUpdatePanel", canvas));
        Transform standardList = Ui("StandardList", standards).transform, subjectList = Ui("SubjectList", subjects).transform;
        Transform topicsList = Ui("TopicsList", topics).transform;
        // With fixed columns, three 200-wide cells and two 20-wide gaps take 3*200 + 2*20 = 640 of
        // the list's 860 width.
        GameObject modelList = Ui("ModelList", models, typeof(FlexibleGridLayout), typeof(ResponsiveGrid));
        ((RectTransform)modelList.transform).sizeDelta = new Vector2(860, 0);
        Set(modelList.GetComponent<FlexibleGridLayout>(), "fitType", FlexibleGridLayout.FitType.FixedColumns, "columns", 3, "cellSize", new Vector2(200, 200), "spacing", new Vector2(20, 20));

        TextMeshProUGUI news = Text("NewContent", canvas);
        // Preset so that Show prints this text until NewContentText replaces it.
        news.text = "No news yet";
        GameObject updateAndroid = Hidden(Ui("UpdatePanelAndroid", canvas)), updateWindows = Hidden(Ui("UpdatePanelWindows", canvas));
        GameObject versionError = Hidden(Ui("VersionError", canvas)), devPanel = Hidden(Ui("DevPanel", canvas));
        TMP_InputField devPassword = Input("DevPassword", devPanel);
        GameObject customImage = Ui("CustomImage", canvas, typeof(Image)), windowsImage = Ui("WindowsImage", canvas, typeof(RawImage));
        TextMeshProUGUI imageLog = Text("ImageLog", canvas);
        GameObject phoneButton = Hidden(Ui("PhoneImageButton", canvas)), winButton = Hidden(Ui("WinImageButton", canvas));

        bool dev = scene == "NonARSceneDev";
        var signin = Script<SigninManager>("username", username, "password", password, "errorText", errorText, "ProLoginUI", login,
            "ProLoggedOutUI", loggedOut, "LoadingUI", loading, "waterMark", waterMark, "recordButton", recordButton,
            "ProAuthServer", api + "/api/auth", "ProLoginServer", api + "/api/login", "ProLogoutServer", api + "/api/logout");
        var otp = Script<OTPManager>("name", name, "email", email, "phone_number", phone, "phone_code", phoneCode, "security_code", code,
            "errorText", demoError, "ProLoginUI", login, "RegisterUI", register, "VerifyUI", verify, "waterMark", waterMark,
            "recordButton", recordButton, "TrialOverUI", trialOver, "RegisterServer", api + "/demo/register",
            "VerifyServer", api + "/demo/verify", "DemoAuthServer", api + "/demo/auth");
        // The developer scene signs in through LoginManager on the same panels; the other two are switched off there.
        signin.enabled = otp.enabled = !dev;
        // Only the developer scene gets a LoginManager, with "savedtoken" as its key. It uses the
        // same login, verify and trial-over objects as the two managers switched off above.
        if (dev)
            Script<LoginManager>("key", "savedtoken", "username", username, "password", password, "errorText", errorText,
                "name", name, "phone", phone, "otp", code, "otpUI", verify, "trialOver", trialOver, "loginUI", login,
                "loadingUI", loading, "otpServer", api + "/api/otp", "verifyServer", api + "/api/otp/verify",
                "loginServer", api + "/api/login", "authServer", api + "/api/auth", "demoauthServer", api + "/demo/auth");

        // These three are kept in locals because scripts created further down receive them as
        // field values.
        var download = Script<DownloadManager>();
        var standard = Script<StandardManager>();
        var addressables = Script<AssetRefObjectData>();
        // All four button prefabs are the same listButton object. The model list receives its
        // Transform, while the other three lists receive the Transforms built above.
        Script<MenuManager>("AddressableData", addressables, "MainPanel", main, "StandardPanel", standards, "SubjectPanel", subjects,
            "TopicsPanel", topics, "ModelPanel", models, "LoadingPanel", loadingPanel, "StandardButtonPrefab", listButton,
            "SubjectButtonPrefab", listButton, "TopicsButtonPrefab", listButton, "ModelButtonPrefab", listButton,
            "StandardScrollView", standardList, "SubjectScrollView", subjectList, "TopicsScrollView", topicsList,
            "ModelScrollView", modelList.transform, "signInManager", signin, "ModelUpdatePanel", modelUpdate);
        Script<SearchManager>("search", search, "AddressableData", addressables, "StandardPanel", standards, "TopicsPanel", topics,
            "ModelPanel", models, "LoadingPanel", loadingPanel, "TopicsButtonPrefab", listButton, "ModelButtonPrefab", listButton,
            "BackToClassButton", backToClass, "BackToSubjectButton", backToSubject, "MainPanel", main, "Heading", heading,
            "SearchHeading", searchHeading, "TopicsScrollView", topicsList, "ModelScrollView", modelList.transform,
            "signInManager", signin, "ModelUpdatePanel", modelUpdate);
        Script<SearchType>("search", search);
        Script<NonARPlacement>();
        Script<ModelSpawn>();
        // The rotatable model stands at (0, 0, 2), and ScaleManager's modelSpawn field is this
        // object, not the ModelSpawn script created just above.
        var model = new GameObject("Model", typeof(SingleFingerRotate));
        model.transform.position = new Vector3(0, 0, 2);
        Script<ScaleManager>("modelSpawn", model);
        new GameObject("Pointer", typeof(FollowCamera));
        Script<SelectModel>("standardManager", standard);
        // The app version is fixed at 12 here, and VersionCheck reads the server's answer from api
        // + "/version".
        Script<VersionCheck>("currentAppVersion", 12, "forceUpdateUIAndroid", updateAndroid, "forceUpdateUIWindows", updateWindows,
            "errorUI", versionError, "versionServer", api + "/version");
        Script<NewContentText>("contentText", news);
        Script<DevMode>("devPanel", devPanel, "devPassword", devPassword, "downloadManager", download);
        Script<SceneSwitcher>();
        Script<SetOrient>();
        Script<Analytics>();
        Script<AppExit>();
        Script<HideCanvas>("allCanvas", canvas);
        // The RecordManager is created on its own GameObject first and then handed to RecordUI.
        Script<RecordUI>("recordManager", Script<RecordManager>());
        Script<LoadImage>("imgHolder", customImage.GetComponent<Image>(), "windowsImg", windowsImage.GetComponent<RawImage>(), "log", imageLog);
        Script<ChooseImageButton>("phoneButton", phoneButton, "winButton", winButton);
    }

    /// <summary>
    /// RectTransform is appended to the requested components, so every UI object's transform is a
    /// RectTransform. Show relies on this to print its anchored position and size.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components.Append(typeof(RectTransform)).ToArray());
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Returns the same object so that the call can wrap a Ui(...) call inline.
    /// </summary>
    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
    static TMP_InputField Input(string name, GameObject parent) => Ui(name, parent, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
    static TextMeshProUGUI Text(string name, GameObject parent) => Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

    /// <summary>A GameObject named after the script, holding it, its fields set as in the inspector.</summary>
    static T Script<T>(params object[] fields) where T : Component => Set(new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>(), fields);

    /// <summary>
    /// fields is read as pairs: a field name, then its value, for example ("columns", 3). Each name
    /// must be a field declared on T itself, public or not. An unknown name gives a null FieldInfo
    /// and throws, and an odd count throws at fields[i + 1].
    /// </summary>
    static T Set<T>(T component, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }

    /// <summary>An object of the live scene, shown or hidden, by name, by path from a root, or by a script it holds.</summary>
    public static GameObject Find(string name) =>
        Engine.SceneObjects().FirstOrDefault(go => go.name == name || PathOf(go) == name)
        ?? Engine.SceneObjects().FirstOrDefault(go => go.GetComponents<Component>().Any(c => c.GetType().Name == name))
        ?? throw new ArgumentException("No object " + name);

    /// <summary>
    /// Builds the slash-joined path from the root, for example "Canvas/MainPanel/Search". Find
    /// compares names against this as well as against the bare name.
    /// </summary>
    static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

    /// <summary>Runs typed commands, one a line, and gives back what they print.</summary>
    public string Run(params string[] lines) => string.Concat(lines.Select(Run));

    string Run(string line)
    {
        // Splits into at most three parts: command, target and rest. "type Username alice smith"
        // gives rest = "alice smith", so typed text may contain spaces.
        string[] words = line.Trim().Split(new[] { ' ' }, 3);
        string rest = words.Length > 2 ? words[2] : null;
        switch (words[0])
        {
            // "type" sets the field's text directly and returns at once without running frames; an
            // empty rest gives "".
            case "type":
                Find(words[1]).GetComponent<TMP_InputField>().text = rest ?? "";
                return "";
            case "press":
                // The rest is split into a method name and one optional argument. Every parameter
                // of the method is then converted from that same argument text.
                string[] call = (rest ?? "").Split(new[] { ' ' }, 2);
                string argument = call.Length > 1 ? call[1] : null;
                (Component component, MethodInfo method) = Find(words[1]).GetComponents<MonoBehaviour>().Select(c => ((Component)c, c.GetType().GetMethod(call[0])))
                    .FirstOrDefault(found => found.Item2 != null);
                if (method == null) throw new ArgumentException("No method " + call[0] + " on " + words[1]);
                object[] arguments = method.GetParameters().Select(p => Argument(p.ParameterType, argument)).ToArray();
                Engine.Guard(() => method.Invoke(component, arguments));
                break;
            case "tap":
                // Taps a child button by its index, so "tap StandardList 0" invokes the first list
                // entry's onClick. The third word must be a bare integer.
                Engine.Guard(() => Find(words[1]).transform.GetChild(int.Parse(words[2])).GetComponent<Button>().onClick.Invoke());
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "touch":
                // Words after "touch" are read as phase, x, y triples. "touch began 100 200 moved
                // 120 200" sets two touches, the phase is parsed without regard to case, and
                // leftover words are dropped by touch.Length / 3.
                string[] touch = line.Split(' ').Skip(1).ToArray();
                Engine.SetTouches(Enumerable.Range(0, touch.Length / 3).Select(i => new Touch
                {
                    phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), touch[3 * i], true),
                    position = new Vector2(float.Parse(touch[3 * i + 1]), float.Parse(touch[3 * i + 2]))
                }).ToArray());
                break;
            case "pointer":
                // "pointer 300 400" places the pointer at (300, 400, 0); rest holds the y value.
                Engine.SetPointer(new Vector3(float.Parse(words[1]), float.Parse(rest), 0));
                break;
            case "gallery":
                // Substring(8) takes everything after "gallery ", so paths with spaces work, and a
                // relative path is resolved against the current directory. "none" makes the next
                // pick a cancel. The pick only takes effect when a script asks the gallery for an
                // image.
                NativeGallery.PickedPath = words[1] == "none" ? null : Path.GetFullPath(line.Trim().Substring(8));
                return "";
            // "wait" does nothing itself; it only falls through to the frame run below.
            case "wait":
                break;
            case "restart":
                // The app closes, writing its preferences as the player does, and opens again; the back end runs on.
                PlayerPrefs.Save();
                // Relaunching passes no beforeStart, so the new start runs straight through its
                // first frames.
                Launch(null);
                return "";
            case "show":
                return Show();
            case "prefs":
                // Lists every stored preference as "key = value", one per line.
                return string.Concat(Engine.Prefs.Select(pref => pref.Key + " = " + pref.Value + "\n"));
            default:
                return "Commands: type, press, tap, key, touch, pointer, gallery, wait, restart, show, prefs, quit";
        }
        // Only commands that break out of the switch run frames; those that return early leave the
        // engine as it was.
        Engine.RunUntilIdle();
        return "";
    }

    /// <summary>A command's argument as a button's persistent call gives it: an int, a string, or an object by name.</summary>
    object Argument(Type type, string text) =>
        type == typeof(int) ? int.Parse(text) : type == typeof(GameObject) ? (assets.TryGetValue(text, out GameObject asset) ? asset : Find(text)) : (object)text;

    string Show()
    {
        // Camera.main may be null, and then the null-conditional leaves the background colour
        // blank in the header line.
        Camera camera = Camera.main;
        var text = new StringBuilder($"orientation {Screen.orientation}, camera background {camera?.backgroundColor}\n");
        foreach (GameObject go in Engine.SceneObjects().Where(go => go.activeInHierarchy))
        {
            text.Append(PathOf(go));
            // A TMP_Text takes precedence over an input field's text, and empty text is not
            // printed.
            string shown = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<TMP_InputField>()?.text;
            if (!string.IsNullOrEmpty(shown)) text.Append($" text=\"{shown}\"");
            Image image = go.GetComponent<Image>();
            // With no texture, the text ends in " x" and TrimEnd removes it, so only "
            // sprite=name" remains; with a texture it reads, for example, " sprite=name 64x64".
            if (image?.sprite) text.Append($" sprite={image.sprite.name} {image.sprite.texture?.width}x{image.sprite.texture?.height}".TrimEnd('x', ' '));
            Transform transform = go.transform;
            if (transform is RectTransform rect)
            {
                // Each value is printed only when it differs from its default, so a plain UI
                // object shows as its bare path.
                if (rect.position != new Vector3(0, 0, 0)) text.Append($" position={rect.position}");
                if (rect.sizeDelta.x != 0 || rect.sizeDelta.y != 0) text.Append($" at={rect.anchoredPosition} size={rect.sizeDelta}");
                if (rect.localScale != Vector3.one) text.Append($" scale={rect.localScale}");
                if (rect.eulerAngles != new Vector3(0, 0, 0)) text.Append($" rotation={rect.eulerAngles}");
            }
            else if (transform.position != new Vector3(0, 0, 0) || transform.localScale != Vector3.one || transform.eulerAngles != new Vector3(0, 0, 0))
                text.Append($" position={transform.position} scale={transform.localScale} rotation={transform.eulerAngles}");
            text.Append('\n');
        }
        return text.ToString();
    }

    /// <summary>
    /// Only the back end is closed; the engine and the scene are left as they are.
    /// </summary>
    public void Dispose() => Server.Dispose();
}
