using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class DownloadManager : MonoBehaviour
{
        
    private string url;
    // Static, so the choice outlives the scene reload that SetDev starts.
    private static string devUrl;

    /// <summary>
    /// The scene reload restarts every script in it; LoadDataFromServer then uses the dev URL in
    /// place of the pro catalogue URL.
    /// </summary>
    public void SetDev()
    {
        devUrl = "https://content-server.example/api/models-config/curriculum/DEV";
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    public class trialinfo
    {
        public string message;
        public bool trialExpired;
    }

    /// <summary>
    /// Chooses the catalogue URL from DemoMode ("yes" means demo) and SetDev, sends the stored
    /// token, and passes the parsed School to StandardManager. Network and HTTP errors are only
    /// logged.
    /// </summary>
    public IEnumerator LoadDataFromServer()
    {
        if (PlayerPrefs.GetString("DemoMode") != "yes")
        {
            url = devUrl ?? "https://content-server.example/api/models-config";
        }
        else
        {
            url = "https://content-server.example/demo/models";
        }

        Debug.Log("URL:"+url);
        
        using (UnityWebRequest www = UnityWebRequest.Get(url))
		{
            www.SetRequestHeader("Authorization", "Token " + PlayerPrefs.GetString("savedtoken"));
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
                
                Debug.Log("Response:: "+www.downloadHandler.text);
                
                trialinfo trialmessage = JsonUtility.FromJson<trialinfo>(www.downloadHandler.text);

                // The same body is parsed twice, once for the trial fields and once as the
                // catalogue.
                StandardManager.Instance.SchoolData = JsonUtility.FromJson<School>(www.downloadHandler.text);
                StandardManager.Instance.APILoadCompleted();

                // Throws if the catalogue has no standards or the first has no subjects.
                Debug.Log("Data:: "+StandardManager.Instance.SchoolData.Standard[0].Subject[0].SubName);
            }
		}
    }

   
}
