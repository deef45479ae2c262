/*
 * Keeps a volume slider in PlayerPrefs under the key volumSlider, defaulting to 1. Start only
 * restores the slider; the global AudioListener volume changes, and is saved, when ChangeVolume
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    [SerializeField] Slider volumSlider;
    void Start()
    {
        if (!PlayerPrefs.HasKey("volumSlider"))
        {
            PlayerPrefs.SetFloat("volumSlider",1);
            Load();
        }
        else
        {
            Load();
        }
    }
    public void ChangeVolume()
    {
        AudioListener.volume = volumSlider.value;
        Save();
    }
    public void Save()
    {
        PlayerPrefs.SetFloat("volumSlider",volumSlider.value);
    }
    public void Load()
    {
        volumSlider.value = PlayerPrefs.GetFloat("volumSlider", 1f);
    }

}
