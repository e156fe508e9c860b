/*
 * Holds the school catalogue and the browse selection as four indexes: standard, subject, topic
 * and model. APILoadCompleted calls MenuManager's InstantiateStandard. Each click handler stores
 * its index, passes it to the matching MenuManager method, then logs the name and sends a Mixpanel
 * event. Later handlers read the indexes saved by earlier ones, so they must run in standard,
 * subject, topic, model order.
 */
using UnityEngine;

using mixpanel;

public class StandardManager : MonoBehaviour
{
    public static StandardManager Instance;

    public School SchoolData;
    public int SelectedStandard, SelectedSubject, SelectedTopic, SelectedModel;

    private void Start()
    {
        Instance = this;
    }

    public void APILoadCompleted()
    {
        MenuManager.Instance.InstantiateStandard();
    }

    public void StandardButtonClicked(int Id)
    {
        Debug.Log("SelectedStandard Id:: " + Id);
        SelectedStandard = Id;
        MenuManager.Instance.InstantiateSubjects(SelectedStandard);
        Debug.Log("Standard Selected: " + Instance.SchoolData.Standard[SelectedStandard].ID);
        Mixpanel.Register("Standard", Instance.SchoolData.Standard[SelectedStandard].ID);
        Mixpanel.Track("Standard Selected");
    }

    public void SubjectButtonClicked(int Id)
    {
        Debug.Log("SelectedSubject Id:: " + Id);
        SelectedSubject = Id;
        MenuManager.Instance.InstantiateTopics(SelectedSubject);
        Debug.Log("Subject Selected: " + Instance.SchoolData.Standard[SelectedStandard].Subject[SelectedSubject].SubName);
        Mixpanel.Register("Subject", Instance.SchoolData.Standard[SelectedStandard].Subject[SelectedSubject].SubName);
        Mixpanel.Track("Subject Selected");

    }

    public void TopicButtonClicked(int Id)
    {
        Debug.Log("SelectedTopic Id:: " + Id);
        SelectedTopic = Id;
        MenuManager.Instance.InstantiateModelList(SelectedTopic);
        // Reads the standard and subject saved by the earlier handlers; calling this first uses
        // whatever indexes those fields already hold.
        Debug.Log("Topic Selected: " + Instance.SchoolData.Standard[Instance.SelectedStandard].Subject[SelectedSubject].topics[SelectedTopic].TName);
        Mixpanel.Register("Topic", Instance.SchoolData.Standard[Instance.SelectedStandard].Subject[SelectedSubject].topics[SelectedTopic].TName);
        Mixpanel.Track("Topic Selected");
    }

    public void ModelButtonClicked(int Id)
    {
        Debug.Log("SelectedModel Id:: " + Id);
        SelectedModel = Id;
        // Id indexes MenuManager's addressable references, which must follow the topic's Model
        // order for the spawned asset to match the name logged below. The object spawns 0.1 units
        // along z with no rotation for NonARPlacement.
        FindObjectOfType<NonARPlacement>().spawnedObject = MenuManager.Instance.AddressableData.InstantiateAssets(MenuManager.Instance.AddressableData.references[SelectedModel], new Vector3(0, 0, 0.1f), Quaternion.identity);
        MenuManager.Instance.ModelUpdatePanel.SetActive(true);
        MenuManager.Instance.ModelPanel.SetActive(false);
        Debug.Log("Model Selected: " + Instance.SchoolData.Standard[Instance.SelectedStandard].Subject[Instance.SelectedSubject].topics[SelectedTopic].Model[SelectedModel]);
        Mixpanel.Register("Model", Instance.SchoolData.Standard[Instance.SelectedStandard].Subject[Instance.SelectedSubject].topics[SelectedTopic].Model[SelectedModel]);
        Mixpanel.Track("Model Selected");
    }
}
