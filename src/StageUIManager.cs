/*
 * Builds an episode's stage map from PlayerPrefs. Start marks cleared stages with their rank and
 * bulbs, unlocks the next stage, shows the episode story on the first visit, applies the effect
 * volume and shows the jelly total. A stage button loads that stage's scene behind a loading
 * window that stays up for at least two seconds. The other buttons load fixed scenes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;

public class StageUIManager : MonoBehaviour
{
    public int _episode;
    public int _amountOfStage;
    /// <summary>
    /// Needs at least _amountOfStage entries, in stage order.
    /// </summary>
    public Transform[] _stages;
    public GameObject _episodeStory;

    public Text _amountOfJelly;

    public GameObject _loadingWindow;

    int _current;

    /// <summary>
    /// Rebuilt for each key before use.
    /// </summary>
    StringBuilder sb;

    void Start()
    {
        InitStageState();

        // Each episode has its own key, so each episode's story shows on its first visit.
        if (PlayerPrefs.GetInt("Episode Story " + _episode, 0).Equals(0))
        {
            _episodeStory.SetActive(true);
            PlayerPrefs.SetInt("Episode Story " + _episode , 1);
        }
        

        AudioSource[] sound = GetComponentsInChildren<AudioSource>();
        float effect = PlayerPrefs.GetFloat("SliderEffectSound" , 1.0f);

        for (int i = 0; i < sound.Length; i++)
        {
            if (!sound[i].name.Equals("BGM_Controller"))
            {
                sound[i].volume = effect;
            }
        }

        

        // With no default given, the total shows 0 when nothing has been saved yet.
        _amountOfJelly.text = PlayerPrefs.GetInt("TotalJelly").ToString();
    }

    // 버튼에는 자기 스테이지 번호가 할당 돼 있어있어.
    public void OnStageBtnClick(int stageNumber)
    {
        StartCoroutine(Loading(stageNumber));
    }

    //각 스테이지 별로 초기화
    void InitStageState()
    {
        int cleared = 0;

        for (int i = 0; i < _amountOfStage; i++)
        {
            sb = new StringBuilder();
            // For episode 2 and i = 0 the key is "Ep2_stage1".
            sb.AppendFormat("Ep{0}_stage{1}" , _episode , i + 1);

            // A saved value has the form rank_bulbs. "F_0" is the default and means the stage is
            // not cleared.
            string str = PlayerPrefs.GetString((sb + ""), "F_0");
            
            if (!str.Equals("F_0"))
            {
                string[] parts = str.Split('_');
                _stages[i].FindChild("Clear").gameObject.SetActive(true);
                _stages[i].FindChild("Lock").gameObject.SetActive(false);

                // A rank other than A, B or C shows no badge but still counts as cleared.
                if (parts[0].Equals("A"))
                {
                    _stages[i].FindChild("Rank").FindChild("Rank A").gameObject.SetActive(true);
                }

                else if (parts[0].Equals("B"))
                {
                    _stages[i].FindChild("Rank").FindChild("Rank B").gameObject.SetActive(true);
                }

                else if (parts[0].Equals("C"))
                {
                    _stages[i].FindChild("Rank").FindChild("Rank C").gameObject.SetActive(true);
                }

                // For "B_2", Bulbs children 0 and 1 turn on. parts[1] must parse as an int, and
                // Bulbs needs that many children.
                for (int j = 0; j < int.Parse(parts[1]); j++)
                {
                    _stages[i].FindChild("Bulbs").GetChild(j).gameObject.SetActive(true);
                }

                cleared++;
            }
        }

        // cleared is a count, not the last cleared index. It assumes stages are cleared
        // in order, so the first stage not cleared is unlocked. If all are cleared, nothing is
        // unlocked.
        if (cleared != _amountOfStage)
        {
            _stages[cleared].FindChild("Open").gameObject.SetActive(true);
            _stages[cleared].FindChild("Lock").gameObject.SetActive(false);
        }
    }

    IEnumerator Loading(int stageNumber)
    {
        _loadingWindow.SetActive(true);
        // stageNumber is 1-based. Its Stage Number child must exist.
        _loadingWindow.transform.FindChild("Stage Number").GetChild(stageNumber - 1).gameObject.SetActive(true);

        sb = new StringBuilder();
        sb.AppendFormat("Ep{0}_stage{1}" , _episode , stageNumber);
        // The scene name uses the same format as the keys, for example "Ep1_stage3".
        AsyncOperation scene = SceneManager.LoadSceneAsync(sb + "" , LoadSceneMode.Single);
        // With activation held, loading goes on in the background, but the scene switch waits.
        scene.allowSceneActivation = false;

        // Keeps the loading window up for at least two seconds. If the load takes longer, the
        // switch happens when it finishes.
        yield return new WaitForSeconds(2.0f);
        scene.allowSceneActivation = true;

        yield return true;
    }

    // 퇴장 버튼
    public void OnQuitBtnClick()
    {
        SceneManager.LoadScene("EpisodeSelect");
    }


    public void OnDiaryBtnClick()
    {
        SceneManager.LoadScene("AdventureDiary");
    }

    public void OnStoryBtnClick()
    {
        SceneManager.LoadScene("StoryCollection");
    }

    public void OnCollectionBtnClick()
    {
        SceneManager.LoadScene("Collection");
    }

}
