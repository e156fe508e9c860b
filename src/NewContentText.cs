/*
 * On start, fetches a text file with a GET request and shows its body in contentText; on a network
 * or HTTP error it only logs the error and leaves the text unchanged.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class NewContentText : MonoBehaviour
{

    public TextMeshProUGUI contentText;
    void Start()
    {
        StartCoroutine(GetText());
    }
    IEnumerator GetText()
    {
        UnityWebRequest www = UnityWebRequest.Get("https://content.example/models/newcontent.txt");

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            contentText.text = www.downloadHandler.text;
        }
        // Runs after either branch, releasing the request's resources.
        www.Dispose();
    }




}
