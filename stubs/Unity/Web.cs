/*
 * Stand-in for UnityEngine.Networking (UnityWebRequest, WWWForm), JsonUtility and
 * UnityEngine.SceneManagement. Requests really go over HTTP, at once, when sent; the setting
 * GAME_SERVER_URL (e.g. http://127.0.0.1:8075) takes the place of the scheme and host of every URL.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : YieldInstruction
    {
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(data); }
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            // The clip is empty, named after the URL's file name, with length 0 and no audio;
            // Unity decodes the downloaded data into the clip.
            return new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(new Uri(www.url).AbsolutePath) };
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private WWWForm form;

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        public string url { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; private set; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            return new UnityWebRequest { url = uri, form = form };
        }

        internal static UnityWebRequest Get(string uri, DownloadHandler handler)
        {
            return new UnityWebRequest { url = uri, downloadHandler = handler };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var target = new Uri(url);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (!string.IsNullOrEmpty(server))
            {
                target = new Uri(new Uri(server), target.PathAndQuery);
            }
            try
            {
                // Blocks until the response is read, so the request is finished when this returns;
                // Unity's send returns at once and completes over later frames.
                HttpResponseMessage response = form == null ? client.GetAsync(target).Result
                    : client.PostAsync(target, new FormUrlEncodedContent(form.fields)).Result;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (AggregateException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return UnityWebRequest.Get(uri, new DownloadHandlerAudioClip());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame; an index the host has no builder for is refused, as Unity does.
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!Engine.scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index: {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.sceneToLoad = sceneBuildIndex;
        }
    }
}
