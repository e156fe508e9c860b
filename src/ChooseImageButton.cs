using UnityEngine;

public class ChooseImageButton : MonoBehaviour
{
    public GameObject phoneButton;
    public GameObject winButton;
    // Start is called before the first frame update
    void Start()
    {
        // Only the Windows button is forced on; phoneButton keeps its scene state.
        winButton.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
