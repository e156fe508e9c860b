/*
 * Polls each frame for the Return key and runs SearchManager's shared search on its current input.
 */
using UnityEngine;
using TMPro;

public class SearchType : MonoBehaviour
{
    public TMP_InputField search;
    private TouchScreenKeyboard keyboard;

    void Start()
    {
        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Debug.Log("Return key was pressed.");
            SearchManager.Instance.Search();
        }
    }
}
