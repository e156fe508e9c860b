// Stand-in for Unity's web requests and scene manager (UnityEngine.Networking,
// UnityEngine.SceneManagement): real HTTP through System.Net, scenes built by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>
    /// Sent on a worker thread. Where Engine.ServerBase is set, the request goes there with its own
    /// path and query, so the fixed hosts that scripts name reach this machine.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        string url, method;
        byte[] body;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, method = "GET" };
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest { url = uri, method = "POST", body = formData.data };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Task.Run(() =>
            {
                try { Send(); }
                catch (Exception e) { isNetworkError = true; error = e.Message; }
                operation.done = true;
            });
            return operation;
        }

        void Send()
        {
            string target = Engine.ServerBase == null ? url : Engine.ServerBase.TrimEnd('/') + new Uri(url).PathAndQuery;
            var request = (HttpWebRequest)WebRequest.Create(target);
            request.Method = method;
            // A fixed ten-second limit: Unity's timeout is a property scripts set, and it defaults
            // to 0, meaning no limit.
            request.Timeout = 10000;
            foreach (var header in headers) request.Headers[header.Key] = header.Value;
            if (body != null)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response is HttpWebResponse failed) { response = failed; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                downloadHandler.text = reader.ReadToEnd();
                int status = (int)response.StatusCode;
                if (status >= 400)
                {
                    isHttpError = true;
                    error = $"HTTP/1.1 {status} {response.StatusDescription}";
                }
            }
        }

        /// <summary>
        /// Does nothing, where Unity's Dispose frees the native resources behind the request.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    /// <summary>A load happens at the end of the frame: every object of the old scene goes.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(Engine.SceneIndex(sceneName));
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Count) throw new ArgumentException("Scene not in the build: " + sceneBuildIndex);
            Engine.sceneToLoad = sceneBuildIndex;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene, name = Engine.scenes[Engine.activeScene].name };
    }
}
