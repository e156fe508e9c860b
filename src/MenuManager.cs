/*
 * Drives a four-level drill-down menu of standards, subjects, topics and models, read from the
 * nested arrays in StandardManager.Instance.SchoolData. Each Instantiate method fills one scroll
 * view with buttons, and each button's click handler passes that button's index to
 * StandardManager. Each back handler destroys that level's buttons and shows the previous panel
 * again. The model level starts two asynchronous downloads through AddressableData and opens the
 * model panel only after ModelLoadedFromAddressableSucceed has seen both id 0 and id 1, then
 * applies the thumbnails stored by ModelThumbLoaded.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so any caller that runs before this component's Start reads null.
    /// </summary>
    public static MenuManager Instance;
    public AssetRefObjectData AddressableData;

    public GameObject MainPanel,StandardPanel,SubjectPanel,TopicsPanel,ModelPanel,LoadingPanel;
    public GameObject StandardButtonPrefab, SubjectButtonPrefab, TopicsButtonPrefab, ModelButtonPrefab;
    public Transform StandardScrollView, SubjectScrollView, TopicsScrollView, ModelScrollView;
    public SigninManager signInManager;
    public GameObject DeviceCamera, Camera, ARSessionOrigin;
    /// <summary>
    /// Completion flags for the two addressable downloads; both must be true before the model panel
    /// opens, and both are cleared when models are requested and when the model panel is left.
    /// </summary>
    bool isModelLoaded,isSpriteLoaded;

    public GameObject ModelUpdatePanel;
    /// <summary>
    /// Thumbnails matched by index to the model buttons; ModelThumbLoaded replaces the whole list.
    /// </summary>
    public List<Sprite> ModelThumb = new List<Sprite>();
    void Start()
    {

        Instance = this;
        
    }

    public void InstantiateStandard()
    {
        for (int i=0;i<StandardManager.Instance.SchoolData.Standard.Length;i++)
        {
            // Copying the loop index gives each lambda its own value; capturing i directly would
            // hand every button the value i has after the loop ends.
            int IdVal = i;
            GameObject newButton = Instantiate(StandardButtonPrefab);
            // Assigning parent keeps the world transform, so the local scale is reset to 1
            // afterwards to undo any scale change from reparenting.
            newButton.transform.parent = StandardScrollView;
            newButton.transform.localScale = new Vector3(1, 1, 1);
            newButton.transform.GetComponentInChildren<TMP_Text>().text = StandardManager.Instance.SchoolData.Standard[i].ID;
            newButton.GetComponent<Button>().onClick.AddListener(() => StandardManager.Instance.StandardButtonClicked(IdVal));

        }
        LoadingPanel.SetActive(false);
        StandardPanel.SetActive(true);
    }

    public void StandardPanelBackButtonClicked()
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same during this
        // loop and every child is reached.
        for(int i=0;i < StandardScrollView.transform.childCount; i++)
        {
            GameObject.Destroy(StandardScrollView.transform.GetChild(i).gameObject);
        }
        StandardPanel.SetActive(false);
    }

    public void InstantiateSubjects(int selectedStandard)
    {
        LoadingPanel.SetActive(true);
        for (int i = 0; i < StandardManager.Instance.SchoolData.Standard[selectedStandard].Subject.Length; i++)
        {
            int IdVal = i;
            GameObject newButton = Instantiate(SubjectButtonPrefab);
            newButton.transform.parent = SubjectScrollView;
            newButton.transform.localScale = new Vector3(1, 1, 1);
            newButton.transform.GetComponentInChildren<TMP_Text>().text = StandardManager.Instance.SchoolData.Standard[selectedStandard].Subject[i].SubName;
            newButton.GetComponent<Button>().onClick.AddListener(() => StandardManager.Instance.SubjectButtonClicked(IdVal));

        }

        LoadingPanel.SetActive(false);
        StandardPanel.SetActive(false);
        SubjectPanel.SetActive(true);
    }

    public void SubjectPanelBackButtonClicked()
    {
        for (int i = 0; i < SubjectScrollView.transform.childCount; i++)
        {
            GameObject.Destroy(SubjectScrollView.transform.GetChild(i).gameObject);
        }
        StandardPanel.SetActive(true);
        SubjectPanel.SetActive(false);
    }

    public void InstantiateTopics(int selectedSub)
    {
        LoadingPanel.SetActive(true);
        // The standard index comes from StandardManager.SelectedStandard, not a parameter, so it
        // must already hold the chosen standard.
        for (int i = 0; i < StandardManager.Instance.SchoolData.Standard[StandardManager.Instance.SelectedStandard].Subject[selectedSub].topics.Length; i++)
        {
            int IdVal = i;
            GameObject newButton = Instantiate(TopicsButtonPrefab);
            newButton.transform.parent = TopicsScrollView;
            newButton.transform.localScale = new Vector3(1, 1, 1);
            newButton.transform.GetComponentInChildren<TMP_Text>().text = StandardManager.Instance.SchoolData.Standard[StandardManager.Instance.SelectedStandard].Subject[selectedSub].topics[i].TName;
            newButton.GetComponent<Button>().onClick.AddListener(() => StandardManager.Instance.TopicButtonClicked(IdVal));

        }
        LoadingPanel.SetActive(false);
        SubjectPanel.SetActive(false);
        TopicsPanel.SetActive(true);
    }

    public void TopicsPanelBackButtonClicked()
    {
        for (int i = 0; i < TopicsScrollView.transform.childCount; i++)
        {
            GameObject.Destroy(TopicsScrollView.transform.GetChild(i).gameObject);
        }
        SubjectPanel.SetActive(true);
        TopicsPanel.SetActive(false);
    }
    public void InstantiateModelList(int selectedTopic)
    {
        isModelLoaded = false;
        isSpriteLoaded = false;
        LoadingPanel.SetActive(true);
        // The model download and the sprite download both receive the same model list;
        // LoadingPanel stays up until ModelLoadedFromAddressableSucceed has recorded both results.
        AddressableData.GenerateListandDownload(StandardManager.Instance.SchoolData.Standard[StandardManager.Instance.SelectedStandard].Subject[StandardManager.Instance.SelectedSubject].topics[selectedTopic].Model.ToList());
        AddressableData.GenerateListandDownloadSprite(StandardManager.Instance.SchoolData.Standard[StandardManager.Instance.SelectedStandard].Subject[StandardManager.Instance.SelectedSubject].topics[selectedTopic].Model.ToList());
        for (int i = 0; i < StandardManager.Instance.SchoolData.Standard[StandardManager.Instance.SelectedStandard].Subject[StandardManager.Instance.SelectedSubject].topics[selectedTopic].Model.Length; i++)
        {
            int IdVal = i;
            GameObject newButton = Instantiate(ModelButtonPrefab);
            newButton.transform.parent = ModelScrollView;
            newButton.transform.localScale = new Vector3(1, 1, 1);
            // Model buttons get no label text; their images are set from ModelThumb once both
            // downloads are done.
            newButton.GetComponent<Button>().onClick.AddListener(() => StandardManager.Instance.ModelButtonClicked(IdVal));

        }
        TopicsPanel.SetActive(false);
        // Switches to landscape for the model view; ModelPanelBackButtonClicked switches back to
        // portrait.
        Screen.orientation = ScreenOrientation.Landscape;
    }

    /// <summary>
    /// Logs each thumbnail name, then keeps the passed list itself as ModelThumb.
    /// </summary>
    public void ModelThumbLoaded(List<Sprite> Thumb)
    {
        ModelThumb.Clear();
        for (int i = 0; i < Thumb.Count; i++)
        {
            Debug.Log(Thumb[i].name);
        }
        ModelThumb = Thumb;
    }

    /// <summary>
    /// Id 0 marks the model download done and id 1 the sprite download; any other id, including the
    /// default -1, sets no flag but still re-checks both.
    /// </summary>
    public void ModelLoadedFromAddressableSucceed(int Id=-1)
    {
        if (Id == 0)
        {
            isModelLoaded = true;
        }
        else if (Id == 1)
        {
            isSpriteLoaded = true;
        }
        Debug.Log("isModelLoaded:: "+ isModelLoaded+ "isSpriteLoaded:: "+isSpriteLoaded);
        // For example, a call with 1 followed by a call with 0: after the first, isModelLoaded is
        // still false and nothing opens; the second makes both true and the panel opens.
        if (isModelLoaded && isSpriteLoaded)
        {

            for (int i = 0; i < ModelScrollView.transform.childCount; i++)
            {
                // The i-th button receives ModelThumb[i], so the list needs at least as many
                // entries as there are buttons.
                ModelScrollView.GetChild(i).transform.GetComponent<Image>().sprite = ModelThumb[i] ;
            }
            LoadingPanel.SetActive(false);
            MainPanel.SetActive(false);
            ModelPanel.SetActive(true);
        }

    }
    /// <summary>
    /// Reverses InstantiateModelList: restores portrait, destroys the model buttons, clears both
    /// flags, releases the addressable instances and shows the topics panel again under MainPanel.
    /// </summary>
    public void ModelPanelBackButtonClicked()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        signInManager.backPressed();
        for (int i = 0; i < ModelScrollView.transform.childCount; i++)
        {
            GameObject.Destroy(ModelScrollView.transform.GetChild(i).gameObject);
        }
        isModelLoaded = false;
        isSpriteLoaded = false;
        TopicsPanel.SetActive(true);
        AddressableData.ReleaseAllInstances();
        MainPanel.SetActive(true);
        ModelPanel.SetActive(false);
    }
}
