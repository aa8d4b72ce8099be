/*
 * Pages through _storyImage with only the current image active. On the last Next or on Skip, in
 * the Story scene it saves Intro as 0 and loads EpisodeSelect; in any other scene it hides itself
 * and its current image. Effect volume is applied once in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryUIManager : MonoBehaviour
{
    public GameObject[] _storyImage;
    int _current;

    void Start()
    {
        SetSound();
    }

    void OnEnable()
    {
        // Starts again from the first image each time it is enabled. _storyImage must not be
        // empty.
        _current = 0;
        _storyImage[_current].SetActive(true);
    }

    public void OnNextBtnClick()
    {
        _current++;
        
        // With three images, Next takes _current to 1 and then 2, and the third press makes it 3,
        // which ends the story.
        if (_current == _storyImage.Length)
        {
            if (SceneManager.GetActiveScene().name.Equals("Story"))
            {
                PlayerPrefs.SetInt("Intro" , 0);
                SceneManager.LoadScene("EpisodeSelect");
            }
            else
            {
                this.gameObject.SetActive(false);
                _storyImage[_current - 1].SetActive(false);
            }
            
        }
        else
        {
            _storyImage[_current - 1].SetActive(false);
            _storyImage[_current].SetActive(true);
        }
    }

    public void OnPrevBtnClick()
    {
        // On the first image, Prev does nothing.
        if (_current != 0)
        {
            _current--;
            _storyImage[_current].SetActive(true);
            _storyImage[_current + 1].SetActive(false);
        }
    }

    public void OnSkipBtnClick()
    {
        if (SceneManager.GetActiveScene().name.Equals("Story"))
        {
            PlayerPrefs.SetInt("Intro" , 0);
            SceneManager.LoadScene("EpisodeSelect");
        }
        else
        {
            this.gameObject.SetActive(false);
            // Only the current image is active, so hiding it leaves every page off for the next
            // OnEnable.
            _storyImage[_current].SetActive(false);
        }
    }


    void SetSound()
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
}
