/*
 * Calls StandardManager's standard, subject, topic and model handlers in that order, each with
 * index 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectModel : MonoBehaviour
{
    public StandardManager standardManager;
    public int ID;

    public void spawnObject()
    {
        standardManager.StandardButtonClicked(1);
        standardManager.SubjectButtonClicked(1);
        standardManager.TopicButtonClicked(1);
        standardManager.ModelButtonClicked(1);
    }

}
