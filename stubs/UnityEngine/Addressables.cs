// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets,
// UnityEngine.ResourceManagement.AsyncOperations). The content is addressables.txt, one address a
// line: a model loads as a blank placeholder GameObject named by its address, a thumbnail as a
// blank Sprite of that name; an address not listed fails. Placeholders stand in for the art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public class AssetReference
    {
        public AssetReference(string guid) { RuntimeKey = guid; }

        public object RuntimeKey { get; }

        public AsyncOperationHandle<T> LoadAssetAsync<T>() => Addressables.LoadAssetAsync<T>(RuntimeKey);

        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation)
        {
            AsyncOperationHandle<GameObject> load = LoadAssetAsync<GameObject>();
            if (load.Status != AsyncOperationStatus.Succeeded) return load;
            return new AsyncOperationHandle<GameObject>(Object.Instantiate(load.Result, position, rotation));
        }
    }

    public static class Addressables
    {
        static HashSet<string> catalogue;
        static readonly Dictionary<string, GameObject> models = new Dictionary<string, GameObject>();

        static HashSet<string> Catalogue => catalogue ?? (catalogue = new HashSet<string>(
            File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "addressables.txt")).Where(line => line.Trim() != "")));

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string address = key.ToString();
            if (!Catalogue.Contains(address)) return new AsyncOperationHandle<T>(default, "Invalid key: " + address);
            object asset;
            if (typeof(T) == typeof(Sprite)) asset = new Sprite { name = address };
            else
            {
                if (!models.TryGetValue(address, out GameObject model)) models[address] = model = Engine.Asset(new GameObject(address));
                asset = model;
            }
            return new AsyncOperationHandle<T>((T)asset);
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            Object.Destroy(instance);
            return true;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>Loaded when made, but a coroutine that yields it goes on a frame later, as after a real load.</summary>
    public class AsyncOperationHandle<T> : IEnumerator
    {
        bool waited;

        internal AsyncOperationHandle(T result, string failure = null)
        {
            Result = result;
            Status = failure == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (failure != null) OperationException = new Exception(failure);
        }

        public T Result { get; }
        public AsyncOperationStatus Status { get; }
        public Exception OperationException { get; }
        public T WaitForCompletion() => Result;

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !waited && (waited = true);
        void IEnumerator.Reset() { }
    }
}
