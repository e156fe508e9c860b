/*
 * Handles sign-in. At start, a token saved in PlayerPrefs under key is checked against authServer;
 * if there is none, the login UI is shown. Users sign in either with a username and password or by
 * a two-step phone OTP, where OTPInitiate stores a session token that OTPSend later sends back
 * with the code. Each successful path saves the auth token under key and, if a DownloadManager is
 * in the scene, starts its catalogue download. That download sends the value stored under
 * "savedtoken", so it carries this token only when key is set to that name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// This is the PlayerPrefs name under which the auth token is stored; changing it in the
    /// Inspector makes any previously saved token invisible to Start.
    /// </summary>
    public string key;

    public TMP_InputField username;
    public TMP_InputField password;
    
    public TextMeshProUGUI errorText;
    
    /// <summary>
    /// This is the name typed on the OTP screen, and it is sent only with the verification request.
    /// </summary>
    public TMP_InputField name;
    public TMP_InputField phone;
    public TMP_InputField otp;

    public GameObject otpUI;

    /// <summary>
    /// Shown only by CheckDemoAuth when the demo token check fails.
    /// </summary>
    public GameObject trialOver;

    /// <summary>
    /// Endpoints are set in the Inspector: otpServer receives the phone number, and verifyServer
    /// receives the code.
    /// </summary>
    public string otpServer;
    public string verifyServer;

    public GameObject loginUI;
    public GameObject loadingUI;

    public string loginServer;
    public string authServer;

    public string demoauthServer;


    /// <summary>
    /// JsonUtility fills these classes by matching field names, so each field must equal a key in
    /// the server's JSON; a missing key leaves its field null.
    /// </summary>
    public class authToken
    {
        public string token;
    }   

    public class otpToken
    {
        public string session_token;
    }

    public class authTokenotp
    {
        public string message;
        public string token;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Only the presence of a token is checked here; CheckAuth decides whether it is valid by
        // asking authServer.
        if (PlayerPrefs.HasKey(key))
        {
            StartCoroutine(CheckAuth()); 
        }
        else
        {
            loginUI.SetActive(true);
        }     
    }
    /// <summary>
    /// Any network or HTTP error, including a token the server rejects, sends the user back to the
    /// login UI, while the saved token stays in place.
    /// </summary>
    IEnumerator CheckAuth()
    {
        WWWForm emptyForm = new WWWForm();

        string savedtoken = PlayerPrefs.GetString(key);
        string full_token = "Token " + savedtoken;
        
        using (UnityWebRequest www = UnityWebRequest.Get(authServer))
        {
            www.SetRequestHeader("Authorization", full_token);

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                loginUI.SetActive(true);
            }
            else
            {
                // The download is skipped when no DownloadManager exists, but the login UI is
                // still hidden.
                if (FindObjectOfType<DownloadManager>())
                {
                    // The coroutine runs on this LoginManager, so it stops if this object is
                    // disabled or destroyed.
                    StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                }
                loginUI.SetActive(false);
            }
        }
    }

    public void StartLogin()
    {
        StartCoroutine(LoginInitiate());
    }
    IEnumerator LoginInitiate()
    {
        loadingUI.SetActive(true);
        WWWForm form = new WWWForm();
        form.AddField("username", username.text);
        form.AddField("password", password.text);

        // Credentials go as form fields in a POST body. Any HTTP error status is reported as wrong
        // credentials, and any connection failure is reported as no internet.
        using (UnityWebRequest www = UnityWebRequest.Post(loginServer, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError)
            {
                Debug.Log(www.error);
                errorText.text = "No internet connection";
                loadingUI.SetActive(false);
            }
            else if (www.isHttpError)
            {
                Debug.Log(www.error);
                errorText.text = "Wrong username or password";
                loadingUI.SetActive(false);              
            }
            else
            {
                Debug.Log("Form upload complete!");

                // A successful response must carry a token field. It is stored under key and saved
                // at once, so Start can reuse it after a restart.
                authToken tokenResponse = JsonUtility.FromJson<authToken>(www.downloadHandler.text);

                PlayerPrefs.SetString(key, tokenResponse.token);
                PlayerPrefs.Save();

                if (FindObjectOfType<DownloadManager>())
                {
                    StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                }
                loginUI.SetActive(false);


            }
        }
    }


    /// <summary>
    /// This runs the same check as Start, but through CheckAuthBack, which does not start a
    /// catalogue download on success.
    /// </summary>
    public void AuthenticationCheck()
    {
        if (PlayerPrefs.HasKey(key))
        {
            StartCoroutine(CheckAuthBack());
        }
        else
        {
            loginUI.SetActive(true);
        }
    }

    //Handle back navigation from offline pages
    IEnumerator CheckAuthBack()
    {
        WWWForm emptyForm = new WWWForm();

        string savedtoken = PlayerPrefs.GetString(key);
        string full_token = "Token " + savedtoken;
        using (UnityWebRequest www = UnityWebRequest.Get(authServer))
        {
            www.SetRequestHeader("Authorization", full_token);

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                loginUI.SetActive(true);
            }
            else
            {
                loginUI.SetActive(false);
            }
        }
    }

    public void StartOTP()
    {
        StartCoroutine(OTPInitiate());
    }
    /// <summary>
    /// This is the first OTP step. The phone number gets a fixed +91 prefix, so 9876543210 is sent
    /// as +919876543210, and a number typed with its country code would carry the prefix twice.
    /// </summary>
    IEnumerator OTPInitiate()
    {
        WWWForm form = new WWWForm();
        form.AddField("phone_number", "+91" + phone.text);

        using (UnityWebRequest www = UnityWebRequest.Post(otpServer, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else if (www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                // The session token is kept in PlayerPrefs so OTPSend can read it later. On error
                // the OTP UI stays hidden and the failure is only logged.
                otpToken tokenResponse = JsonUtility.FromJson<otpToken>(www.downloadHandler.text);

                PlayerPrefs.SetString("session_token", tokenResponse.session_token);
                PlayerPrefs.Save();
                otpUI.SetActive(true);
                
            }
        }
    }
    public void EnterOTP()
    {
        StartCoroutine(OTPSend());       
    }

    IEnumerator OTPSend()
    {
        string session_key = PlayerPrefs.GetString("session_token");

        WWWForm form = new WWWForm();
        
        // phone.text is read again here, so editing the field between the two steps sends a
        // different number from the one the code was requested for.
        form.AddField("phone_number", "+91" + phone.text);
        form.AddField("session_token", session_key);
        form.AddField("security_code", otp.text);
        form.AddField("name", name.text);

        using (UnityWebRequest www = UnityWebRequest.Post(verifyServer, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else if (www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete!");
                // The response token replaces any token under key, which is the same slot that
                // password login uses.
                authTokenotp authToken = JsonUtility.FromJson<authTokenotp>(www.downloadHandler.text);

                PlayerPrefs.SetString(key, authToken.token);
                PlayerPrefs.Save();

                if (FindObjectOfType<DownloadManager>())
                {
                    StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                }
                otpUI.SetActive(false);
                loginUI.SetActive(false);
            }
        }
    }

    //For demo mode

    IEnumerator CheckDemoAuth()
    {
        WWWForm emptyForm = new WWWForm();

        string savedtoken = PlayerPrefs.GetString(key);
        string full_token = "Token " + savedtoken;

        // This checks the same saved token against demoauthServer; on failure it shows trialOver
        // rather than the login UI.
        using (UnityWebRequest www = UnityWebRequest.Get(demoauthServer))
        {
            www.SetRequestHeader("Authorization", full_token);

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                trialOver.SetActive(true);
            }
            else
            {
                if (FindObjectOfType<DownloadManager>())
                {
                    StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                }
                loginUI.SetActive(false);
                // Both the login and OTP panels are closed here, since a valid demo token skips
                // either sign-in path.
                otpUI.SetActive(false);
            }
        }
    }
}
