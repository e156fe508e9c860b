/*
 * Keeps a login session as a token in PlayerPrefs and checks it against endpoints set in the
 * inspector. Start either validates a saved token or shows the login screen. A successful check or
 * login hides the login UI and watermark, shows the record button and starts DownloadManager's
 * LoadDataFromServer coroutine when one is in the scene. A DemoMode pref of "yes" skips every
 * server call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;

using mixpanel;

public class SigninManager : MonoBehaviour
{
    public TMP_InputField username;
    public TMP_InputField password;
    public TextMeshProUGUI errorText;
    public GameObject ProLoginUI;
    public GameObject ProLoggedOutUI, LoadingUI, waterMark, recordButton;
    [SerializeField] public string ProAuthServer, ProLoginServer, ProLogoutServer, ID;

    private void Start()
    {
        ID = SystemInfo.deviceUniqueIdentifier;

        // Marks the first run: with no firstTime key all prefs are wiped once, and the key then
        // keeps later runs from wiping them.
        if (!PlayerPrefs.HasKey("firstTime"))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetString("firstTime", "yes");
            PlayerPrefs.Save();
        }

        Debug.Log(ID);

        if (PlayerPrefs.HasKey("savedtoken"))
        {
            StartCoroutine(ProAuthCheck());
            Mixpanel.Register("Username", PlayerPrefs.GetString("username"));
            Mixpanel.Track("App Open");
            Debug.Log("App Opened");
        }
        else
        {
            ProLoginUI.SetActive(true);
        }
    }

    IEnumerator ProAuthCheck()
    {
        if (PlayerPrefs.GetString("DemoMode") != "yes")
        {
            var Auth = ("Token " + PlayerPrefs.GetString("savedtoken"));
            using (UnityWebRequest www = UnityWebRequest.Get(ProAuthServer))
            {
                www.SetRequestHeader("Authorization", Auth);
                yield return www.SendWebRequest();
                // Any network or HTTP failure counts as logged out and shows both login screens.
                if (www.isNetworkError || www.isHttpError)
                {
                    ProLoginUI.SetActive(true);
                    ProLoggedOutUI.SetActive(true);
                }
                else
                {
                    if (FindObjectOfType<DownloadManager>())
                    {
                        StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                    }
                    ProLoginUI.SetActive(false);
                    waterMark.SetActive(false);
                    recordButton.SetActive(true);
                }
            }
        }
    }

    public void StartLogout()
    {
        // StartCoroutine returns at the coroutine's first yield, so the Mixpanel event and the
        // success log fire before the server answers, whatever it says.
        StartCoroutine(ProLogout());
        Mixpanel.Register("Username", PlayerPrefs.GetString("username"));
        Mixpanel.Track("Logout");
        Debug.Log("Logged Out Successfully");
    }

    IEnumerator ProLogout()
    {
        if (PlayerPrefs.GetString("DemoMode") != "yes")
        {
            var Auth = ("Token " + PlayerPrefs.GetString("savedtoken"));
            WWWForm form = new WWWForm();

            using (UnityWebRequest www = UnityWebRequest.Post(ProLogoutServer, form))
            {
                www.SetRequestHeader("Authorization", Auth);
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    ProLoginUI.SetActive(false);
                    ProLoggedOutUI.SetActive(false);
                }
                else
                {
                    // LoadScene takes effect at the end of the frame, so the lines after it,
                    // including the wipe below, still run.
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                    ProLoggedOutUI.SetActive(true);
                }
            }
        }
        // In demo mode no request is made; prefs are wiped and the scene reloads.
        if (PlayerPrefs.GetString("DemoMode") == "yes")
        {
            PlayerPrefs.DeleteAll();
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        // Runs on every path, success or failure, so the token and firstTime key are gone and the
        // next Start treats the device as a first run.
        PlayerPrefs.DeleteAll();
    }

    public void startProLogin()
    {
        StartCoroutine(LoginInitiate());
    }

    IEnumerator LoginInitiate()
    {
        LoadingUI.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("username", username.text);
        form.AddField("password", password.text);

        using (UnityWebRequest www = UnityWebRequest.Post(ProLoginServer, form))
        {
            yield return www.SendWebRequest();
            // A network error and an HTTP error get separate messages; any HTTP error status is
            // shown as bad credentials.
            if (www.isNetworkError)
            {
                Debug.Log(www.error);
                errorText.text = "No Internet Connection";
                LoadingUI.SetActive(false);
            }
            else if (www.isHttpError)
            {
                Debug.Log(www.error);
                errorText.text = "Wrong Username or Password";
                LoadingUI.SetActive(false);
            }
            else
            {
                // The response body must be JSON with a token key; its value is saved with the
                // username for later checks.
                tokenClass tokenObject = JsonUtility.FromJson<tokenClass>(www.downloadHandler.text);
                Debug.Log("Login Successful!");
                Mixpanel.Register("Username", username.text);
                Mixpanel.Track("Login");
                PlayerPrefs.SetString("savedtoken", tokenObject.token);
                PlayerPrefs.SetString("username", username.text);
                PlayerPrefs.Save();

                if (FindObjectOfType<DownloadManager>())
                {
                    StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                }

                ProLoginUI.SetActive(false);
                waterMark.SetActive(false);
                recordButton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Rechecks the session when leaving the model view; unlike Start it neither restarts the
    /// download nor changes the watermark or record button.
    /// </summary>
    public void backPressed()
    {
        if (PlayerPrefs.HasKey("savedtoken"))
        {
            StartCoroutine(BackPressedAuth());
        }
        else
        {
            ProLoginUI.SetActive(true);
        }
    }

    IEnumerator BackPressedAuth()
    {
        if (PlayerPrefs.GetString("DemoMode") != "yes")
        {
            var Auth = ("Token " + PlayerPrefs.GetString("savedtoken"));
            using (UnityWebRequest www = UnityWebRequest.Get(ProAuthServer))
            {
                www.SetRequestHeader("Authorization", Auth);
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    ProLoginUI.SetActive(true);
                    ProLoggedOutUI.SetActive(true);
                }
                else
                {
                    ProLoginUI.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Target for JsonUtility; the field name must match the token key in the login response.
    /// </summary>
    public class tokenClass
    {
        public string token;
    }
}
