/*
 * Downloads one MPEG audio clip when the object starts and plays it through the assigned
 * AudioSource. The coroutine waits for the request to complete before reading the clip.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MP3Player : MonoBehaviour
{
    public AudioSource audioSource;

    void Start()
    {
        StartCoroutine(DownloadAndPlayMP3("https://audio-host.example/tts/output.mp3"));
    }

    System.Collections.IEnumerator DownloadAndPlayMP3(string url)
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
        {
            yield return www.SendWebRequest();

            // A failed request only logs the error and leaves the AudioSource's current clip
            // untouched.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(www.error);
            }
            else
            {
                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.clip = clip;
                audioSource.Play();
            }
        }
    }
}
