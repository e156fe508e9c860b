/*
 * Fetches version numbers from versionServer once at Start and activates forceUpdateUIWindows when
 * this build is below the compulsory version. A failed request shows errorUI instead. The
 * remaining methods open download pages as button targets.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class VersionCheck : MonoBehaviour
{
    public int currentAppVersion;
    public GameObject forceUpdateUIAndroid, forceUpdateUIWindows, errorUI;

    [SerializeField] public string versionServer;

    [Serializable]
    public class VersionData
    {
        public int appVersionOptional;
        public int appVersionCompulsory;
    }

    private void Start()
    {
        StartCoroutine(GetRequest());
    }

    IEnumerator GetRequest()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(versionServer))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();
            // Only labels the error log with the URL's last path segment, so a URL ending in
            // /version logs as version.
            string[] pages = versionServer.Split('/');
            int page = pages.Length - 1;
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
                errorUI.SetActive(true);
            }
            else
            {
                // The JSON keys must be appVersionOptional and appVersionCompulsory; the numbers
                // compare as plain integers.
                VersionData versionData = JsonConvert.DeserializeObject<VersionData>(webRequest.downloadHandler.text);
                // With current 3 and compulsory 5 the outer test holds and the inner one shows the
                // update screen. At 5 or above nothing is shown, whatever the optional value.
                if (currentAppVersion >= versionData.appVersionOptional || currentAppVersion <= versionData.appVersionCompulsory)
                {
                    if (currentAppVersion < versionData.appVersionCompulsory)
                    {
                        forceUpdateUIWindows.SetActive(true);
                    }
                }
            }
        }
    }

    public void ForceUpdateAndroid()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Dralavex.TutARPro");
    }

    public void ForceUpdateWindows()
    {
        Application.OpenURL("https://app.example/downloads/");
    }

    public void ForceUpdate()
    {
        Application.OpenURL("https://app.example/downloads/");
    }
}
