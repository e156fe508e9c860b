/*
 * Runs a demo sign-up by phone: GetPhoneNumber posts the number to RegisterServer and stores the
 * returned session_token, then VerifyOTP posts the number, that token, the entered code, name and
 * email to VerifyServer and saves the returned token with DemoMode set to "yes". On a later launch
 * Start finds the saved token, and in demo mode DemoAuthCheck checks trial status at
 * DemoAuthServer. An active trial starts DownloadManager's data load, shows the watermark and
 * hides the record button; an expired trial shows TrialOverUI and turns demo mode off. PlayerPrefs
 * holds all state passed between steps.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using mixpanel;

public class OTPManager : MonoBehaviour
{
    public TMP_InputField name;
    public TMP_InputField email;
    public TMP_InputField phone_number;
    public TMP_InputField phone_code;
    public TMP_InputField security_code;
    public TextMeshProUGUI errorText;

    public GameObject ProLoginUI;
    public GameObject RegisterUI;
    public GameObject VerifyUI;
    public GameObject waterMark;
    public GameObject recordButton;
    public GameObject TrialOverUI;

    public string RegisterServer;
    public string VerifyServer;
    public string DemoAuthServer;

    void Start()
    {
        if (PlayerPrefs.HasKey("savedtoken"))
        {
            // If DemoMode is not "yes", DemoAuthCheck does nothing and no login UI is activated.
            StartCoroutine(DemoAuthCheck());
        }
        else
        {
           ProLoginUI.SetActive(true);
        }
    }

    IEnumerator DemoAuthCheck()
    {
        if (PlayerPrefs.GetString("DemoMode") == "yes")
        {
            // The header value takes the form "Token " followed by the saved token.
            string encodedToken = "Token " + PlayerPrefs.GetString("savedtoken");
            using (UnityWebRequest www = UnityWebRequest.Get(DemoAuthServer))
            {
                www.SetRequestHeader("Authorization", encodedToken);
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    ProLoginUI.SetActive(true);
                }
                else
                {
                    trialinfo trialResponse = new trialinfo();
                    trialResponse = JsonUtility.FromJson<trialinfo>(www.downloadHandler.text);
                    // JsonUtility leaves fields missing from the JSON at their defaults, so a
                    // response without trialExpired counts as an active trial.
                    if (!trialResponse.trialExpired)
                    {
                        if (FindObjectOfType<DownloadManager>())
                        {
                            // Starts only if a DownloadManager exists in the scene, and runs on
                            // this object, so it stops if this object is disabled or destroyed.
                            StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                        }
                        ProLoginUI.SetActive(false);
                        waterMark.SetActive(true);
                        recordButton.SetActive(false);
                    }
                    else
                    {
                        TrialOverUI.SetActive(true);
                        PlayerPrefs.SetString("DemoMode", "no");
                        PlayerPrefs.Save();
                    }
                }
            }
        }
    }

    public void StartDemoRegister()
    {
        StartCoroutine(GetPhoneNumber());
    }

    IEnumerator GetPhoneNumber()
    {
        WWWForm form = new WWWForm();
        // An empty country code defaults to "+91" and is written back into the field.
        if (phone_code.text == "")
        {
            phone_code.text = "+91";
        }
        // Code and number are joined with nothing between them.
        form.AddField("phone_number", phone_code.text + phone_number.text);

        using (UnityWebRequest www = UnityWebRequest.Post(RegisterServer, form))
        {
            yield return www.SendWebRequest();

            // Network errors and HTTP error statuses show different messages; only a successful
            // response opens VerifyUI.
            if (www.isNetworkError)
            {
                Debug.Log(www.error);
                errorText.text = "No Internet Connection";
            }
            else if (www.isHttpError)
            {
                Debug.Log(www.error);
                errorText.text = "Invalid Phone Number";
            }
            else
            {
                var sessionResponse = JsonUtility.FromJson<sessiontokenClass>(www.downloadHandler.text);
                PlayerPrefs.SetString("session_token", sessionResponse.session_token);
                PlayerPrefs.Save();
                VerifyUI.SetActive(true);
            }
        }
    }

    public void StartDemoVerify()
    {
        StartCoroutine(VerifyOTP());
    }
    IEnumerator VerifyOTP()
    {
        string sessionToken = PlayerPrefs.GetString("session_token");
        WWWForm form = new WWWForm();
        // Uses the same default prefix as GetPhoneNumber without changing the field, so the number
        // sent matches the one registered.
        form.AddField("phone_number", (phone_code.text == "" ? "+91" : phone_code.text) + phone_number.text);
        form.AddField("session_token", sessionToken);
        form.AddField("security_code", security_code.text);
        form.AddField("name", name.text);
        form.AddField("email", email.text);
        form.AddField("purpose", "Teacher");

        using (UnityWebRequest www = UnityWebRequest.Post(VerifyServer, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError)
            {
                Debug.Log(www.error);
                errorText.text = "No Internet Connection";
            }
            else if (www.isHttpError)
            {
                Debug.Log(www.error);
                errorText.text = "Incorrect OTP or Wrong Info";
            }
            else
            {
                var tokenResponse = JsonUtility.FromJson<demotokenClass>(www.downloadHandler.text);
                Debug.Log("OTP Correct! Registration Complete.");

                Mixpanel.Register("Username", name.text);
                Mixpanel.Track("Demo Login");

                PlayerPrefs.SetString("savedtoken", tokenResponse.token);
                PlayerPrefs.SetString("username", name.text);
                PlayerPrefs.Save();
                // DemoMode is written after the first Save and stored by the second.
                PlayerPrefs.SetString("DemoMode", "yes");
                PlayerPrefs.Save();
                if (FindObjectOfType<DownloadManager>())
                {
                    StartCoroutine(FindObjectOfType<DownloadManager>().LoadDataFromServer());
                }
                VerifyUI.SetActive(false);
                ProLoginUI.SetActive(false);
                waterMark.SetActive(true);
                recordButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Field names must match the response's JSON keys for JsonUtility to fill them.
    /// </summary>
    public class sessiontokenClass
    {
        public string session_token;
    }
    public class trialinfo
    {
        public string name;
        public bool trialExpired;
    }
    public class demotokenClass
    {
        public string message;
        public string token;
    }
}
