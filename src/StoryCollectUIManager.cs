/*
 * When it starts, sets every active AudioSource on this object or its children, except any named
 * BGM_Controller, to the saved effect volume, defaulting to 1. Its quit button loads
 * EpisodeSelect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryCollectUIManager : MonoBehaviour
{
    void Start()
    {
        AudioSource[] sound = GetComponentsInChildren<AudioSource>();
        float effect = PlayerPrefs.GetFloat("SliderEffectSound" , 1.0f);

        for (int i = 0; i < sound.Length; i++)
        {
            if (!sound[i].name.Equals("BGM_Controller"))
            {
                sound[i].volume = effect;
            }
        }
    }

    public void OnQuitBtnClick()
    {
        SceneManager.LoadScene("EpisodeSelect");
    }
}
