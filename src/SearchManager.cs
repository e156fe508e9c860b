/*
 * Searches the school catalogue held by StandardManager for a typed keyword, matching topic names
 * and model names. Each hit is recorded at the same index in four parallel arrays: standard,
 * subject, topic and model. Search fills those arrays and builds one topic button per hit, and a
 * button passes its result index to TopicButtonClicked. TopicButtonClicked resolves that index
 * through the arrays and builds the model buttons, and ModelButtonClicked then spawns the chosen
 * model. SelectedTopic therefore holds a result index, not a topic index, and means nothing once a
 * new Search overwrites the arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

using mixpanel;

public class SearchManager : MonoBehaviour
{
    public static SearchManager Instance;
    public TMP_InputField search;
    public string keyword;
    public string searchData;
    public string spaceRemovedData;

    public AssetRefObjectData AddressableData;
    public GameObject StandardPanel, TopicsPanel, ModelPanel, LoadingPanel;
    public GameObject TopicsButtonPrefab, ModelButtonPrefab;
    public List<Sprite> ModelThumb = new List<Sprite>();
    public School SchoolData;

    public int SelectedStandard, SelectedSubject, SelectedTopic, SelectedModel;
    /// <summary>
    /// Entry k of each array describes the k-th hit; limit must not exceed their length or the
    /// writes in Search throw.
    /// </summary>
    public int[] searchClass = new int[5000], searchSubject = new int[5000], searchTopic = new int[5000], searchModel = new int[5000];
    //Limiting search Results
    public int limit = 5000;

    public GameObject BackToClassButton, BackToSubjectButton, MainPanel, Heading, SearchHeading;
    public Transform TopicsScrollView, ModelScrollView;
    public SigninManager signInManager;

    public GameObject DeviceCamera, Camera, ARSessionOrigin;

    private bool isModelLoaded = false, isSpriteLoaded = false;

    public int resultCounter;
    public int v, x, y, z;
    private TouchScreenKeyboard keyboard;

    private void Start()
    {
        // Instance is only set here, so a search or button click that reaches
        // SearchManager.Instance before Start runs finds it null.
        Instance = this;
    }

    private void Update()
    {
        
    }

    public GameObject ModelUpdatePanel;
    public void Search()
    {
        // Empty input only logs; earlier results, panels and buttons stay as they were.
        if (!string.IsNullOrEmpty(search.text))
        {
            // The arrays are not cleared: entries at or past resultCounter are stale, and every
            // later loop stops at resultCounter.
            resultCounter = 0;
            searchData = search.text;
            // Spaces are stripped and case folded on the keyword, topic and model names, so "Solar
            // System" matches "solarsystem".
            spaceRemovedData = searchData.Replace(" ", "");
            keyword = spaceRemovedData.ToLower();
            Debug.Log("Search keyword is " + keyword);
            Mixpanel.Register("Keyword", searchData);
            Mixpanel.Track("Searched");

                for (v = 0; v < StandardManager.Instance.SchoolData.Standard.Length; v++)
                {
                    for (x = 0; x < StandardManager.Instance.SchoolData.Standard[v].Subject.Length; x++)
                    {
                        for (y = 0; y < StandardManager.Instance.SchoolData.Standard[v].Subject[x].topics.Length && resultCounter < limit; y++)
                        {

                            // A matching topic is recorded once and continue skips its models, so
                            // searchModel keeps an old value for that entry.
                            if (StandardManager.Instance.SchoolData.Standard[v].Subject[x].topics[y].TName.ToLower().Replace(" ", "").Contains(keyword))
                            {
                                searchClass[resultCounter] = v;
                                searchSubject[resultCounter] = x;
                                searchTopic[resultCounter] = y;
                                resultCounter++;

                                // At the limit the break leaves this loop; the topic loop's condition stops
                                // the search in every later subject.
                                if (resultCounter >= limit)
                                    break;
                                else
                                    continue;
                            }

                            // Only reached for a topic whose name did not match. Each matching
                            // model adds its own entry, so a topic with two matching models yields
                            // two buttons showing the same topic name.
                            for (z = 0; z < StandardManager.Instance.SchoolData.Standard[v].Subject[x].topics[y].Model.Length; z++)
                            {
                                // Model names are folded like topic names: lower case, spaces removed.
                                if (StandardManager.Instance.SchoolData.Standard[v].Subject[x].topics[y].Model[z].ToLower().Replace(" ", "").Contains(keyword))
                                {
                                    Debug.Log(keyword + " is found in " + StandardManager.Instance.SchoolData.Standard[v].ID + " Standard, " + StandardManager.Instance.SchoolData.Standard[v].Subject[x].SubName + " Subject, " + StandardManager.Instance.SchoolData.Standard[v].Subject[x].topics[y].TName + " Topic");
                                    searchClass[resultCounter] = v;
                                    searchSubject[resultCounter] = x;
                                    searchTopic[resultCounter] = y;
                                    searchModel[resultCounter] = z;
                                    resultCounter++;

                                    // This break leaves only the model loop; the topic loop's
                                    // limit check then ends the search.
                                    if (resultCounter >= limit)
                                        break;
                                }
                            }

                        }
                    }
                }

            Debug.Log("Search Complete");
            StandardPanel.SetActive(false);
            TopicsPanel.SetActive(true);
            BackToClassButton.SetActive(true);
            BackToSubjectButton.SetActive(false);
            SearchHeading.SetActive(true);
            Heading.SetActive(false);

            // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
            // stable while this loop runs.
            for (int i = 0; i < TopicsScrollView.transform.childCount; i++)
            {
                Destroy(TopicsScrollView.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < resultCounter; i++)
            {
                // Copied per iteration so each listener captures its own result index instead of
                // the loop's final value.
                var IdVal = i;
                var newButton = Instantiate(TopicsButtonPrefab);
                newButton.transform.parent = TopicsScrollView;
                // Assigning transform.parent keeps world scale, so local scale is reset to 1 under
                // the scroll view.
                newButton.transform.localScale = new Vector3(1, 1, 1);
                newButton.transform.GetComponentInChildren<TMP_Text>().text = StandardManager.Instance.SchoolData.Standard[searchClass[i]].Subject[searchSubject[i]].topics[searchTopic[i]].TName;
                newButton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Instance.TopicButtonClicked(IdVal);
                });
                // Hidden inside the loop, so with zero results the loading panel keeps its
                // previous state.
                LoadingPanel.SetActive(false);
            }
            
        }
        else
        {
            Debug.Log("String is empty");
        }
    }

    public void TopicsPanelBackButtonClicked()
    {
        // Removes the result buttons and returns to the standard list; the result arrays keep
        // their contents.
        for (int i = 0; i < TopicsScrollView.transform.childCount; i++)
        {
            Destroy(TopicsScrollView.transform.GetChild(i).gameObject);
        }

        StandardPanel.SetActive(true);
        TopicsPanel.SetActive(false);
    }

    public void TopicButtonClicked(int Id)
    {
        Debug.Log("SelectedTopic Id:: " + Id);
        // Id is a result index; searchClass, searchSubject and searchTopic map it to the real
        // topic in every lookup below.
        SelectedTopic = Id;
        Instance.InstantiateModelList(SelectedTopic);
        Debug.Log("Topic Selected: " + StandardManager.Instance.SchoolData.Standard[searchClass[SelectedTopic]].Subject[searchSubject[SelectedTopic]].topics[searchTopic[SelectedTopic]].TName);
        Mixpanel.Register("Topic", StandardManager.Instance.SchoolData.Standard[searchClass[SelectedTopic]].Subject[searchSubject[SelectedTopic]].topics[searchTopic[SelectedTopic]].TName);
        Mixpanel.Track("Topic Selected");
    }

    /// <summary>
    /// Passes the model names of the topic behind the result index to AddressableData's two
    /// GenerateListandDownload methods. It adds one unlabeled button per model name, whose listener
    /// passes that model's position in the list. It then hides the topics panel and forces
    /// landscape. Model buttons accumulate here; TopicPanelBackButtonClicked is what clears them.
    /// </summary>
    public void InstantiateModelList(int selectedTopic)
    {
        isModelLoaded = false;
        isSpriteLoaded = false;
        LoadingPanel.SetActive(true);

        //Download Assets (At Runtime)
        AddressableData.GenerateListandDownload(StandardManager.Instance.SchoolData.Standard[searchClass[selectedTopic]].Subject[searchSubject[selectedTopic]].topics[searchTopic[selectedTopic]].Model.ToList<string>());
        AddressableData.GenerateListandDownloadSprite(StandardManager.Instance.SchoolData.Standard[searchClass[selectedTopic]].Subject[searchSubject[selectedTopic]].topics[searchTopic[selectedTopic]].Model.ToList<string>());

        for (int i = 0; i < StandardManager.Instance.SchoolData.Standard[searchClass[selectedTopic]].Subject[searchSubject[selectedTopic]].topics[searchTopic[selectedTopic]].Model.Length; i++)
        {
            var IdVal = i;
            var newButton = Instantiate(ModelButtonPrefab);
            newButton.transform.parent = ModelScrollView;
            newButton.transform.localScale = new Vector3(1, 1, 1);

            newButton.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                Instance.ModelButtonClicked(IdVal);
            });
        }

        TopicsPanel.SetActive(false);
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    public void ModelButtonClicked(int Id)
    {
        Debug.Log("SelectedModel Id:: " + Id);
        SelectedModel = Id;
        // SelectedModel is a position in the topic's Model array but indexes MenuManager's
        // AddressableData.references, so the two lists have to line up for the spawned asset to
        // match the name logged below. The object goes 0.1 units along z with no rotation.
        FindObjectOfType<NonARPlacement>().spawnedObject = MenuManager.Instance.AddressableData.InstantiateAssets(MenuManager.Instance.AddressableData.references[SelectedModel], new Vector3(0, 0, 0.1f), Quaternion.identity);
        Instance.ModelUpdatePanel.SetActive(true);
        Instance.ModelPanel.SetActive(false);
        Debug.Log("Model Selected: " + StandardManager.Instance.SchoolData.Standard[searchClass[SelectedTopic]].Subject[searchSubject[SelectedTopic]].topics[searchTopic[SelectedTopic]].Model[SelectedModel]);
        Mixpanel.Register("Model", StandardManager.Instance.SchoolData.Standard[searchClass[SelectedTopic]].Subject[searchSubject[SelectedTopic]].topics[searchTopic[SelectedTopic]].Model[SelectedModel]);
        Mixpanel.Track("Model Selected");
    }

    public void TopicPanelBackButtonClicked()
    {
        // Rechecks the saved login token, then clears the model buttons and restores the normal
        // heading and subject back button.
        signInManager.backPressed();
        for (int i = 0; i < ModelScrollView.transform.childCount; i++)
        {
            Destroy(ModelScrollView.transform.GetChild(i).gameObject);
        }

        BackToClassButton.SetActive(false);
        BackToSubjectButton.SetActive(true);
        SearchHeading.SetActive(false);
        Heading.SetActive(true);
    }
}
