using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class DownloadManager : MonoBehaviour
{
        
    private string url;

    /// <summary>
    /// The scene reload restarts every script in it; LoadDataFromServer picks its URL again on each
    /// call.
    /// </summary>
    public void SetDev()
    {
        url = "https://content-server.example/api/models-config/curriculum/DEV";
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    public class trialinfo
    {
        public string message;
        public bool trialExpired;
    }

    /// <summary>
    /// Chooses the catalogue URL from the DemoMode preference ("yes" means demo), sends the stored
    /// token, and passes the parsed School to StandardManager. Network and HTTP errors are only
    /// logged.
    /// </summary>
    public IEnumerator LoadDataFromServer()
    {
        if (PlayerPrefs.GetString("DemoMode") != "yes")
        {
            url = "https://content-server.example/api/models-config";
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
