/*
 * Model prefabs and thumbnail sprites are loaded through Addressables by two coroutines, one entry
 * at a time, and each coroutine stops at its first failure. On success, MenuManager.Instance hears
 * 0 for models and 1 for thumbnails, and thumbnails first get the sprite list in the order of the
 * given names. InstantiateAssets keeps every instance it creates, so ReleaseAllInstances can give
 * them all back to Addressables together and empty the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Loads a topic's models and thumbnails through Addressables and tells MenuManager when each set
/// is done. references[i] is the reference of the topic's Model[i]. A failed load is logged and
/// nothing is reported, so the model panel does not open.
/// </summary>
public class AssetRefObjectData : MonoBehaviour
{
    public List<AssetReference> references = new List<AssetReference>();
    private List<GameObject> instances = new List<GameObject>();

    public void GenerateListandDownload(List<string> models)
    {
        // Replaces the list from any earlier topic, so its indices follow the new models list.
        references = models.Select(model => new AssetReference(model)).ToList();
        StartCoroutine(DownloadModels(references));
    }

    IEnumerator DownloadModels(List<AssetReference> models)
    {
        foreach (AssetReference reference in models)
        {
            AsyncOperationHandle<GameObject> handle = reference.LoadAssetAsync<GameObject>();
            yield return handle;
            if (handle.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.Log("Model download failed: " + handle.OperationException.Message);
                yield break;
            }
        }
        // The loaded results are not kept here; only completion is reported.
        MenuManager.Instance.ModelLoadedFromAddressableSucceed(0);
    }

    public void GenerateListandDownloadSprite(List<string> models)
    {
        StartCoroutine(DownloadSprites(models));
    }

    IEnumerator DownloadSprites(List<string> models)
    {
        List<Sprite> sprites = new List<Sprite>();
        foreach (string model in models)
        {
            AsyncOperationHandle<Sprite> handle = Addressables.LoadAssetAsync<Sprite>(model);
            yield return handle;
            if (handle.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.Log("Thumbnail download failed: " + handle.OperationException.Message);
                yield break;
            }
            sprites.Add(handle.Result);
        }
        MenuManager.Instance.ModelThumbLoaded(sprites);
        // The sprites are handed over before the completion code, so they are already there when
        // code 1 arrives.
        MenuManager.Instance.ModelLoadedFromAddressableSucceed(1);
    }

    public GameObject InstantiateAssets(AssetReference reference, Vector3 position, Quaternion rotation)
    {
        // WaitForCompletion blocks until the instance exists, so the caller gets it at once
        // instead of through a callback.
        GameObject instance = reference.InstantiateAsync(position, rotation).WaitForCompletion();
        instances.Add(instance);
        return instance;
    }

    public void ReleaseAllInstances()
    {
        foreach (GameObject instance in instances)
        {
            Addressables.ReleaseInstance(instance);
        }
        instances.Clear();
    }
}
