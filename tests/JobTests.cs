// One short test for each thing a user does with the app, each through the example's scene, the
// back end's replacement and the engine stand-in, as a user would start it.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh App with its own prefs file and drives it through Run with text
/// commands such as typing into a named field, pressing a component's method or tapping a list
/// entry by index. The tests read static Engine state (Prefs, Log, Frame), so the assembly
/// attribute above turns parallel runs off to keep one test's log and prefs out of another's.
/// </summary>
public class JobTests
{
    /// <summary>
    /// A new GUID file name in the temp folder gives each App its own saved preferences, so a token
    /// or demo flag saved in one test never reaches the next.
    /// </summary>
    static string NewPrefs() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json");
    /// <summary>
    /// The optional callback receives the App before it starts; tests use it to change a
    /// VersionCheck field or to stop the server so that startup behaves differently.
    /// </summary>
    static App Start(Action<App> beforeStart = null) => new App(NewPrefs(), beforeStart);
    static bool Shown(string name) => App.Find(name).activeInHierarchy;
    /// <summary>
    /// Labels are read from TMP_Text, and typed fields from TMP_InputField, which does not derive
    /// from TMP_Text, so the input field is tried only when no TMP_Text is found.
    /// </summary>
    static string Text(string name) => App.Find(name).GetComponent<TMPro.TMP_Text>()?.text ?? App.Find(name).GetComponent<TMPro.TMP_InputField>().text;
    /// <summary>
    /// Counts only direct children, which is one per list button.
    /// </summary>
    static int Buttons(string list) => App.Find(list).transform.childCount;
    /// <summary>
    /// Joins the first TMP_Text under each child in child order; for example, a signed-in
    /// StandardList gives "Class 6,Class 7,Class 8".
    /// </summary>
    static string Labels(string list) => string.Join(",", Enumerable.Range(0, Buttons(list)).Select(i => App.Find(list).transform.GetChild(i).GetComponentInChildren<TMPro.TMP_Text>().text));
    static string Thumbs(string list) => string.Join(",", Enumerable.Range(0, Buttons(list)).Select(i => App.Find(list).transform.GetChild(i).GetComponent<Image>().sprite.name));
    static GameObject Spawned => UnityEngine.Object.FindObjectOfType<NonARPlacement>().spawnedObject;
    /// <summary>
    /// Takes the last server log line starting with "SMS to", so after a second sign-up the newer
    /// code is read; LINQ's Last throws when no such line exists yet.
    /// </summary>
    static string Code(App app) => app.ServerLog.Last(line => line.StartsWith("SMS to")).Split(' ').Last();

    /// <summary>
    /// Signs in with the correct password; the caller owns the returned App and must dispose it.
    /// </summary>
    static App SignedIn()
    {
        App app = Start();
        app.Run("type Username teacher", "type Password blackboard42", "press SigninManager startProLogin");
        return app;
    }

    /// <summary>
    /// The two Run calls cannot be merged, because Code(app) is evaluated when the command string
    /// is built and the SMS line only exists once the register request has run.
    /// </summary>
    static void DemoSignUp(App app, string number)
    {
        app.Run("type PhoneNumber " + number, "press OTPManager StartDemoRegister");
        app.Run("type SecurityCode " + Code(app), "press OTPManager StartDemoVerify");
    }

    [Fact]
    public void ProSignInSavesTokenAndLoadsCatalogue()
    {
        using (App app = Start())
        {
            app.Run("type Username teacher", "type Password chalk", "press SigninManager startProLogin");
            Assert.Equal("Wrong Username or Password", Text("ErrorText"));
            app.Run("type Password blackboard42", "press SigninManager startProLogin");
            Assert.NotEmpty(Engine.Prefs["savedtoken"]);
            Assert.Equal((false, false, true), (Shown("ProLoginUI"), Shown("WaterMark"), Shown("RecordButton")));
            Assert.Equal(3, Buttons("StandardList"));
            // With the server disposed, the next login request is expected to fail and be reported
            // as no connection rather than as wrong credentials.
            app.Server.Dispose();
            app.Run("press SigninManager startProLogin");
            Assert.Equal("No Internet Connection", Text("ErrorText"));
        }
    }

    [Fact]
    public void SavedTokenUnlocksOnlyWhileTheServerKnowsIt()
    {
        // The prefs file is written before the App starts, so the app finds a token that this
        // run's server never issued.
        string prefs = NewPrefs();
        File.WriteAllText(prefs, "{\"savedtoken\":\"from an old install\"}");
        using (App app = new App(prefs))
        {
            // The unknown token is expected to be gone from prefs right after start, with the
            // login screen shown.
            Assert.False(Engine.Prefs.ContainsKey("savedtoken"));
            Assert.True(Shown("ProLoginUI"));
            // "restart" keeps the same App and server, so the token just saved is still known and
            // the catalogue loads without a new login.
            app.Run("type Username teacher", "type Password blackboard42", "press SigninManager startProLogin", "restart");
            Assert.Equal((false, 3), (Shown("ProLoginUI"), Buttons("StandardList")));
        }
        // A second App reuses the prefs file and so reads the token from disk, but the server of
        // this run has not issued it, so the logged-out screen appears.
        using (App app = new App(prefs))
        {
            Assert.Equal((true, true), (Shown("ProLoginUI"), Shown("ProLoggedOutUI")));
        }
    }

    [Fact]
    public void LogoutEndsTheSessionAndReloadsToLogin()
    {
        using (App app = SignedIn())
        {
            // The token is kept so that it can be put back after logout, checking that the ended
            // session is refused rather than just forgotten locally.
            string token = Engine.Prefs["savedtoken"];
            app.Run("press SigninManager StartLogout");
            Assert.False(Engine.Prefs.ContainsKey("savedtoken"));
            Assert.Equal((true, 0), (Shown("ProLoginUI"), Buttons("StandardList")));
            // Restoring the old token in prefs only brings back the value; backPressed is expected
            // to find the session ended and show ProLoggedOutUI.
            PlayerPrefs.SetString("savedtoken", token);
            app.Run("press SigninManager backPressed");
            Assert.True(Shown("ProLoggedOutUI"));
        }
    }

    [Fact]
    public void LoginManagerSignsInAndChecksItsToken()
    {
        using (App app = Start())
        {
            // devMode loads the NonARSceneDev scene (see the table in
            // SceneButtonsLoadTheirScenesAndSetOrientation), where LoginManager is used; its error
            // text spells "username" in lower case, unlike SigninManager.
            app.Run("press SceneSwitcher devMode", "type Username teacher", "type Password chalk", "press LoginManager StartLogin");
            Assert.Equal(("Wrong username or password", true), (Text("ErrorText"), Shown("ProLoginUI")));
            app.Run("type Password blackboard42", "press LoginManager StartLogin");
            Assert.Equal((false, 3), (Shown("ProLoginUI"), Buttons("StandardList")));
            // Reloading the dev scene with the token saved is expected to rebuild the three
            // standards without typing credentials again.
            app.Run("press SceneSwitcher devMode");
            Assert.Equal(3, Buttons("StandardList"));
            // A token value the server never issued makes AuthenticationCheck send the user back
            // to the login screen.
            PlayerPrefs.SetString("savedtoken", "ended");
            app.Run("press LoginManager AuthenticationCheck");
            Assert.True(Shown("ProLoginUI"));
        }
    }

    [Fact]
    public void PhoneCodeLoginSavesTokenAndLoadsCatalogue()
    {
        using (App app = Start())
        {
            // StartOTP is expected to ask the server to send a code and to open VerifyUI; Code
            // then reads that code from the server's SMS line.
            app.Run("press SceneSwitcher devMode", "type PhoneNumber 9876543210", "press LoginManager StartOTP");
            Assert.True(Shown("VerifyUI"));
            app.Run("type DemoName Asha", "type SecurityCode " + Code(app), "press LoginManager EnterOTP");
            Assert.Equal((false, false, 3), (Shown("VerifyUI"), Shown("ProLoginUI"), Buttons("StandardList")));
            Assert.NotEmpty(Engine.Prefs["savedtoken"]);
        }
    }

    [Fact]
    public void DemoSignUpDefaultsTo91AndTurnsWatermarkOn()
    {
        using (App app = Start())
        {
            // A two-digit number is rejected, and the country code field is expected to hold +91
            // without the user typing it.
            app.Run("type PhoneNumber 12", "press OTPManager StartDemoRegister");
            Assert.Equal(("+91", "Invalid Phone Number"), (Text("PhoneCode"), Text("DemoError")));
            app.Run("type PhoneNumber 9876543210", "press OTPManager StartDemoRegister");
            string code = Code(app);
            // Chooses a code guaranteed to differ from the real one: 000000, or 111111 when the
            // real code happens to be 000000.
            app.Run("type SecurityCode " + (code == "000000" ? "111111" : "000000"), "press OTPManager StartDemoVerify");
            Assert.Equal("Incorrect OTP or Wrong Info", Text("DemoError"));
            app.Run("type SecurityCode " + code, "press OTPManager StartDemoVerify");
            Assert.Equal("yes", Engine.Prefs["DemoMode"]);
            // Demo mode is expected to show the watermark, hide the record button and offer a
            // single standard.
            Assert.Equal((false, false, true, false, 1), (Shown("VerifyUI"), Shown("ProLoginUI"), Shown("WaterMark"), Shown("RecordButton"), Buttons("StandardList")));
        }
    }

    [Fact]
    public void TrialCheckAtStartLoadsDemoOrShowsTrialOver()
    {
        using (App app = Start())
        {
            // A completed sign-up sets DemoMode, so after restart the demo catalogue loads
            // straight away without the login screen.
            DemoSignUp(app, "9876543210");
            app.Run("restart");
            Assert.Equal((false, true, 1), (Shown("ProLoginUI"), Shown("WaterMark"), Buttons("StandardList")));
            // Signing up again with a second number, then restarting, is expected to end the
            // trial, show TrialOverUI and set DemoMode to "no".
            DemoSignUp(app, "9800000001");
            app.Run("restart");
            Assert.Equal((true, "no"), (Shown("TrialOverUI"), Engine.Prefs["DemoMode"]));
        }
    }

    [Fact]
    public void GridPlacesTenCellsInFourColumnsAndGrows()
    {
        using (Start())
        {
            Transform grid = App.Find("ModelList").transform;
            // Each cell gets a RectTransform because the layout pass keeps only active children of
            // that type (CalculateLayoutInputHorizontal uses OfType<RectTransform>).
            for (int i = 0; i < 10; i++) new GameObject("Cell" + i, typeof(RectTransform)).transform.parent = grid;
            // The frame runs layout only for active groups, so ModelPanel must be active before
            // Engine.Frame.
            App.Find("ModelPanel").SetActive(true);
            Engine.Frame();
            var layout = grid.GetComponent<FlexibleGridLayout>();
            // Ten cells in four columns need three rows, the last holding two cells.
            Assert.Equal((3, 4), (layout.rows, layout.columns));
            // Three rows of 200 plus two gaps of 20 give 640 for the grid's height.
            Assert.Equal(3 * 200 + 2 * 20, ((RectTransform)grid).sizeDelta.y);
            // Cell 9 sits in row 9 / 4 = 2 and column 9 % 4 = 1; SetChildAlongAxis centres it, so
            // x = 1 × (200 + 20) + 100 = 320 and y = -(2 × 220 + 100) = -540, negative because y
            // runs downwards.
            Assert.Equal(new Vector2(220 + 100, -(440 + 100)), ((RectTransform)grid.GetChild(9)).anchoredPosition);
        }
    }

    [Fact]
    public void CatalogueGivesOneGradeButtonPerStandard()
    {
        using (SignedIn())
            Assert.Equal("Class 6,Class 7,Class 8", Labels("StandardList"));
    }

    [Fact]
    public void BrowseBuildsListsAndBackClearsThem()
    {
        using (App app = SignedIn())
        {
            // Index 1 picks the second entry at each level: Class 7, then its second subject,
            // whose topics are listed.
            app.Run("tap StandardList 1", "tap SubjectList 1");
            Assert.Equal(("Biology,Physics", "Light,Solar System", true), (Labels("SubjectList"), Labels("TopicsList"), Shown("TopicsPanel")));
            // Each back button is expected to empty the list it leaves and show the panel one
            // level up; the last one empties StandardList and hides StandardPanel.
            app.Run("press MenuManager TopicsPanelBackButtonClicked");
            Assert.Equal((0, true), (Buttons("TopicsList"), Shown("SubjectPanel")));
            app.Run("press MenuManager SubjectPanelBackButtonClicked");
            Assert.Equal((0, true), (Buttons("SubjectList"), Shown("StandardPanel")));
            app.Run("press MenuManager StandardPanelBackButtonClicked");
            Assert.Equal((0, false), (Buttons("StandardList"), Shown("StandardPanel")));
        }
    }

    [Fact]
    public void ModelOpensWithThumbnailsAndBackReleasesIt()
    {
        using (App app = SignedIn())
        {
            app.Run("tap StandardList 1", "tap SubjectList 0", "tap TopicsList 0");
            // Opening a topic is expected to fill ModelList with one thumbnail per model, named
            // after the sprite, and to turn the screen to landscape.
            Assert.Equal(("Human Heart,Lungs", true, ScreenOrientation.Landscape), (Thumbs("ModelList"), Shown("ModelPanel"), Screen.orientation));
            app.Run("tap ModelList 1");
            // Instantiate appends "(Clone)" to the prefab name, so tapping the second model is
            // expected to spawn Lungs(Clone) and show ModelUpdatePanel.
            Assert.Equal(("Lungs(Clone)", true), (Spawned.name, Shown("ModelUpdatePanel")));
            GameObject model = Spawned;
            app.Run("press MenuManager ModelPanelBackButtonClicked");
            // Casting to bool uses Unity's object test, which is false once the object has been
            // destroyed, so this checks that leaving the model panel releases the spawned model.
            Assert.Equal((ScreenOrientation.Portrait, 0, false, true), (Screen.orientation, Buttons("ModelList"), (bool)model, Shown("TopicsPanel")));
        }
    }

    [Fact]
    public void ModelMissingFromAddressablesKeepsTheLoadingPanel()
    {
        using (App app = SignedIn())
        {
            // The third standard's first subject has a second topic whose model key, Diamond, is
            // not found by Addressables, so the loading panel is expected to stay up with an error
            // logged.
            app.Run("tap StandardList 2", "tap SubjectList 0", "tap TopicsList 1");
            Assert.Equal((false, true), (Shown("ModelPanel"), Shown("LoadingPanel")));
            Assert.Contains("Model download failed: Invalid key: Diamond", Engine.Log);
        }
    }

    [Fact]
    public void SearchFindsTopicsByTopicAndModelName()
    {
        using (App app = SignedIn())
        {
            // Search is expected to match model names as well as topic names, so "Compass" returns
            // both topics listing that model.
            app.Run("type Search Compass", "press SearchManager Search");
            Assert.Equal("Magnets,Maps", Labels("TopicsList"));
            // key Return is expected to run the same search as the Search button.
            app.Run("type Search Human Heart", "key Return");
            Assert.Equal("Human Body", Labels("TopicsList"));
            app.Run("tap TopicsList 0", "tap ModelList 0");
            Assert.Equal("Human Heart(Clone)", Spawned.name);
            // An empty query is expected to log "String is empty" and leave ModelList empty.
            app.Run("press SearchManager TopicPanelBackButtonClicked", "type Search", "press SearchManager Search");
            Assert.Equal((0, true), (Buttons("ModelList"), Engine.Log.Contains("String is empty")));
            app.Run("press SearchManager TopicsPanelBackButtonClicked");
            Assert.Equal((0, false), (Buttons("TopicsList"), App.Find("TopicsPanel").activeSelf));
            // Enumerable.Repeat repeats one instance, so every topic and every subject here is the
            // same object; the lower-case query is expected to match "Lesson" across thousands of
            // results.
            Topic[] lessons = Enumerable.Repeat(new Topic { TName = "Lesson", Model = new string[0] }, 2500).ToArray();
            StandardManager.Instance.SchoolData.Standard[0].Subject = Enumerable.Repeat(new SubjectsList { SubName = "Revision", topics = lessons }, 3).ToArray();
            app.Run("type Search lesson", "press SearchManager Search");
            Assert.Equal(5000, Buttons("TopicsList"));
        }
    }

    [Fact]
    public void QuickOpenSpawnsTheSecondEntryAtEachLevel()
    {
        using (App app = SignedIn())
        {
            // spawnObject is expected to take the second entry at each level: Class 7, then its
            // second subject, then that subject's second topic (Solar System), whose model is
            // spawned.
            app.Run("press SelectModel spawnObject");
            Assert.Equal("Solar System Model(Clone)", Spawned.name);
        }
    }

    [Fact]
    public void ModelControlsMoveScaleTurnAndTrack()
    {
        using (App app = SignedIn())
        {
            // Opposite buttons undo each other, so two HeightUp and one HeightDown leave one step
            // up, and the same holds for the turns.
            app.Run("press SelectModel spawnObject", "press NonARPlacement HeightUp", "press NonARPlacement HeightUp", "press NonARPlacement HeightDown",
                "press NonARPlacement ScaleUp", "press NonARPlacement ScaleDown", "press NonARPlacement rotateNow", "press NonARPlacement rotateNow",
                "press NonARPlacement rotateOther", "press NonARPlacement rotateUp", "press NonARPlacement rotateUp", "press NonARPlacement rotateDown",
                "press NonARPlacement LandscapeToggle");
            // The expected y of 0.1 is one height step, and each rotation axis shows one net step
            // of 10 degrees; 0.96 is 1.2 × 0.8, so a scale up followed by a scale down does not
            // return to 1.
            Assert.Equal((new Vector3(0, 0.1f, 0.1f), new Vector3(0.96f, 0.96f, 0.96f), new Vector3(10, 10, 0)), (Spawned.transform.position, Spawned.transform.localScale, Spawned.transform.eulerAngles));
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            // Each button is expected to send one Mixpanel "Model Interacted" event whose JSON
            // carries the matching Interaction value.
            foreach (string interaction in new[] { "Scale Up", "Scale Down", "Rotate Clockwise", "Rotate Anticlockwise", "Rotate Up", "Rotate Down" })
                Assert.Contains(Engine.Log, line => line.StartsWith("Mixpanel: Model Interacted") && line.Contains($"\"Interaction\":\"{interaction}\""));
            // A second LandscapeToggle is expected to go back to auto-rotation with portrait
            // turned off.
            app.Run("press NonARPlacement LandscapeToggle");
            Assert.Equal((ScreenOrientation.AutoRotation, false), (Screen.orientation, Screen.autorotateToPortrait));
        }
    }

    [Fact]
    public void ModelSpawnKeepsOneModelAtItsPosition()
    {
        using (App app = Start())
        {
            // Block is spawned first and then moved by hand, so the next spawn can show where a
            // replacement is placed.
            app.Run("press ModelSpawn SpawnObject Block");
            GameObject block = GameObject.Find("Block(Clone)");
            block.transform.position = new Vector3(1, 2, 3);
            app.Run("press ModelSpawn SpawnObject Ball", "press ModelSpawn ScaleUp", "press ModelSpawn rotateNow");
            GameObject ball = GameObject.Find("Ball(Clone)");
            // Spawning Ball is expected to destroy Block and put Ball at Block's last position;
            // one ScaleUp gives 1.2 and one rotateNow turns 10 degrees about y.
            Assert.Equal((false, new Vector3(1, 2, 3), new Vector3(1.2f, 1.2f, 1.2f), 10f), ((bool)block, ball.transform.position, ball.transform.localScale, ball.transform.eulerAngles.y));
            app.Run("press ModelSpawn destroySpawns");
            Assert.False(ball);
        }
    }

    [Fact]
    public void ScaleManagerScalesAndTurnsItsObject()
    {
        using (App app = Start())
        {
            // One ScaleUp and one ScaleDown give 0.96 as in the NonARPlacement test, and two
            // rotateNow minus one rotateOther leave a single 10-degree turn.
            app.Run("press ScaleManager ScaleUp", "press ScaleManager ScaleDown", "press ScaleManager rotateNow", "press ScaleManager rotateNow", "press ScaleManager rotateOther");
            Transform model = App.Find("Model").transform;
            Assert.Equal((new Vector3(0.96f, 0.96f, 0.96f), new Vector3(0, 10, 0)), (model.localScale, model.eulerAngles));
        }
    }

    [Fact]
    public void OneFingerDragTurnsAndPointerIsFollowed()
    {
        using (App app = Start())
        {
            app.Run("touch began 100 500", "touch moved 130 500", "touch moved 100 500 moved 300 500", "pointer 960 540");
            // The 3 is xUnit's precision in decimal places; eulerAngles reports angles in the 0 to
            // 360 range, so a turn of -30 degrees reads as 330.
            Assert.Equal(330, App.Find("Model").transform.eulerAngles.y, 3);
            Assert.Equal(new Vector3(0, 1, -9), App.Find("Pointer").transform.position);
        }
    }

    [Fact]
    public void CameraFlipsSetsBoardsAndStopsBeforeSceneLoad()
    {
        using (App app = Start())
        {
            // The camera frame is expected to show the webcam feed as soon as the scene starts.
            Assert.IsType<WebCamTexture>(App.Find("CamFrame").GetComponent<RawImage>().texture);
            app.Run("press CameraManager flipCam");
            // Flipping mirrors the frame through a negative x scale, and a second flip restores
            // Vector3.one.
            Assert.Equal(new Vector3(-1, 1, 1), App.Find("CamFrame").transform.localScale);
            app.Run("press CameraManager flipCam", "press CameraManager greenBoard");
            // Converting Color32 to Color divides each byte by 255, so the green board is compared
            // in 0 to 1 units.
            Assert.Equal((Vector3.one, (Color)new Color32(0, 100, 40, 255)), (App.Find("CamFrame").transform.localScale, Camera.main.backgroundColor));
            app.Run("press CameraManager blackBoard");
            Assert.Equal(new Color(0, 0, 0), Camera.main.backgroundColor);
            // The log is cleared so that only the WebCamTexture lines from the scene change are
            // checked.
            Engine.Log.Clear();
            app.Run("press SceneSwitcher homeScene");
            // The camera is expected to be turned off before the new scene turns it on again; "on"
            // before "off" would mean two cameras running at once.
            Assert.Equal(new[] { "off", "on" }, Engine.Log.Where(line => line.StartsWith("WebCamTexture")).Select(line => line.Split(' ').Last()));
        }
    }

    [Fact]
    public void PickedImageIsShownCappedAndFailuresAreLogged()
    {
        using (App app = Start())
        {
            // The gallery command sets what the picker returns for the next PickImage; 512 is
            // passed as the size limit.
            Assert.True(Shown("WinImageButton"));
            app.Run("gallery " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "picture.png"), "press LoadImage PickImage 512",
                "press LoadImage imgScaleUp", "press LoadImage imgScaleUp", "press LoadImage imgScaleDown", "press LoadImage rotateImg");
            Texture2D texture = App.Find("CustomImage").GetComponent<Image>().sprite.texture;
            // The picked image is expected to come back 512 by 341, keeping its longer side at the
            // limit; one rotateImg turns the image 90 degrees about z.
            Assert.Equal((512, 341, new Vector3(1.2f, 1.2f, 1.2f), 90f), (texture.width, texture.height, App.Find("WindowsImage").transform.localScale, App.Find("CustomImage").transform.eulerAngles.z));
            // With no file picked, the log shows the prefix with an empty path.
            app.Run("gallery none", "press LoadImage PickImage 512");
            Assert.Equal("Image path: ", Text("ImageLog"));
            // The test assembly is not an image, so loading a texture from it is expected to fail
            // and the failure is written to ImageLog.
            app.Run("gallery " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.dll"), "press LoadImage PickImage 512");
            Assert.StartsWith(" \nCouldn't load texture from", Text("ImageLog"));
        }
    }

    [Fact]
    public void RecordingStartsAndStops()
    {
        using (App app = Start())
        {
            app.Run("press RecordUI StartRecording", "press RecordUI SaveRecording");
            Assert.Equal(new[] { "Recorder: recording started", "Recorder: recording stopped" }, Engine.Log.Where(line => line.StartsWith("Recorder")));
        }
    }

    [Fact]
    public void AnalyticsButtonsLogAndTrackAndEscapeQuits()
    {
        using (App app = Start())
        {
            // Each tuple holds the Analytics method, the plain log line it writes, and the
            // Mixpanel event name it tracks; for example, AnnotationStart logs "AnnotationStart"
            // but tracks "Annotation Started".
            foreach (var (method, line, tracked) in new[] { ("RecordStart", "Recording Started", "Recording Started"), ("RecordStop", "Recording Stopped", "Recording Stopped"),
                ("AnnotationStart", "AnnotationStart", "Annotation Started"), ("AnnotationStop", "AnnotationStop", "Annotation Stopped"),
                ("CustomContent", "Custom Content", "Custom Content"), ("CameraFlip", "Camera Flipped", "Camera Flipped"),
                ("ZoomIn", "Custom ZoomIn", "Custom ZoomIn"), ("ZoomOut", "Custom ZoomOut", "Custom ZoomOut"), ("Rotate", "Custom Rotate", "Custom Rotate") })
            {
                Engine.Log.Clear();
                app.Run("press Analytics " + method);
                // The Mixpanel line is cut at " {", where its JSON properties start, so only the
                // event name is compared.
                Assert.Equal((line, "Mixpanel: " + tracked), (Engine.Log[0], Engine.Log[1].Substring(0, Engine.Log[1].IndexOf(" {"))));
            }
            // Escape is expected to ask the app to quit and to send an App Closed event as the
            // last log line.
            app.Run("key Escape");
            Assert.True(Engine.QuitRequested);
            Assert.StartsWith("Mixpanel: App Closed", Engine.Log.Last());
        }
    }

    [Fact]
    public void SceneButtonsLoadTheirScenesAndSetOrientation()
    {
        using (App app = Start())
        {
            foreach (var (method, scene, orientation) in new[] { ("customImgScene", "CustomImageWindows", ScreenOrientation.AutoRotation),
                ("demoScene", "NonARSceneDemo", ScreenOrientation.Portrait), ("devMode", "NonARSceneDev", ScreenOrientation.Portrait), ("homeScene", "NonARScene", ScreenOrientation.Portrait) })
            {
                // landscapeMode is pressed first each time, so the orientation check shows that
                // the scene button itself sets the orientation.
                app.Run("press SceneSwitcher landscapeMode", "press SceneSwitcher " + method);
                Assert.Equal((scene, orientation), (SceneManager.GetActiveScene().name, Screen.orientation));
            }
            // terms and buylicense are expected to open their web pages, with the URL as the last
            // word of each "Application: open" line.
            app.Run("press SceneSwitcher terms", "press SceneSwitcher buylicense", "press SetOrient ShiftLandscape");
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            Assert.Equal(new[] { "https://terms.example/", "https://forms.example/buy-license" }, Engine.Log.Where(line => line.StartsWith("Application: open")).Select(line => line.Split(' ').Last()));
            app.Run("press SetOrient ShiftPortrait");
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        }
    }

    [Fact]
    public void OnlyTheDevPasswordReloadsTheScene()
    {
        using (App app = Start())
        {
            app.Run("press DevMode devPanelOpen", "type DevPassword guess", "press DevMode devButtonClick");
            Assert.True(Shown("DevPanel"));
            // Only the correct developer password is expected to close the panel, clear the field
            // and reload the scene.
            app.Run("type DevPassword DEV_MODE_PASSWORD", "press DevMode devButtonClick");
            Assert.Equal((false, ""), (Shown("DevPanel"), Text("DevPassword")));
            app.Run("type Username teacher", "type Password blackboard42", "press SigninManager startProLogin");
            // After the dev reload, login is expected to fetch the DEV curriculum configuration
            // from the server.
            Assert.Contains("server: GET /api/models-config/curriculum/DEV -> 200", app.ServerLog);
        }
    }

    [Fact]
    public void VersionBelowCompulsoryShowsUpdatePanel()
    {
        using (Start())
            Assert.False(Shown("UpdatePanelWindows"));
        // Setting currentAppVersion to 9 before start puts the app below the compulsory version,
        // so the update panel shows instead of a version error.
        using (App app = Start(_ => UnityEngine.Object.FindObjectOfType<VersionCheck>().currentAppVersion = 9))
        {
            Assert.Equal((true, false), (Shown("UpdatePanelWindows"), Shown("VersionError")));
            app.Run("press VersionCheck ForceUpdateWindows", "press VersionCheck ForceUpdate", "press VersionCheck ForceUpdateAndroid");
            // Query strings are cut off at '?' so that only the target pages are compared.
            Assert.Equal(new[] { "https://app.example/downloads/", "https://app.example/downloads/", "https://play.google.com/store/apps/details" },
                Engine.Log.Where(line => line.StartsWith("Application: open")).Select(line => line.Split(' ').Last().Split('?')[0]));
        }
    }

    [Fact]
    public void NewContentShowsServerTextAndWithoutServerVersionErrorShows()
    {
        using (Start())
            Assert.Equal("New this week: Human Heart and Solar System Model", Text("NewContent"));
        // Without a server, the news text falls back to "No news yet" and the version check is
        // expected to show its error.
        using (Start(app => app.Server.Dispose()))
            Assert.Equal(("No news yet", true), (Text("NewContent"), Shown("VersionError")));
        // Pointing versionServer at the /versions path of the running server is also expected to
        // end in the version error.
        using (Start(app => UnityEngine.Object.FindObjectOfType<VersionCheck>().versionServer = app.Server.Address + "/versions"))
            Assert.True(Shown("VersionError"));
    }

    [Fact]
    public void CanvasTogglesSpinnerTurnsAndHitTestFindsUi()
    {
        using (App app = Start())
        {
            app.Run("press HideCanvas HideUI");
            Assert.False(Shown("Canvas"));
            // The second HideUI shows the canvas again, so the hit tests below can find its
            // graphics.
            app.Run("press HideCanvas HideUI");
            App.Find("LoadingPanel").SetActive(true);
            for (int i = 0; i < 10; i++) Engine.Frame();
            // After ten frames the loading circle is expected at 40 degrees about z; the 2 is the
            // precision in decimal places.
            Assert.Equal(40, App.Find("LoadingCircle").transform.eulerAngles.z, 2);
            // RecordButton is activated so that an active graphic exists where the hit tests look.
            App.Find("RecordButton").SetActive(true);
            app.Run("pointer 10 10");
            // A graphic contains a point when the point lies within half its size of the graphic's
            // centre, so (1800, 100) is expected to hit while (500, 500) misses.
            Assert.Equal((true, false), (new Vector2(1800, 100).IsPointOverUIObject(), new Vector2(500, 500).IsPointOverUIObject()));
            app.Run("pointer 1800 100");
            // With the pointer over UI, even (500, 500) is expected to report a hit, because
            // EventSystem.IsPointerOverGameObject tests Input.mousePosition rather than the given
            // point.
            Assert.True(new Vector2(500, 500).IsPointOverUIObject());
        }
    }
}
