/*
 * Runs the title screen and its menu. OnEnable keeps the BGM object and two preload objects alive
 * across scene loads, applies the saved volumes and starts the idle tweens. The first input in
 * Update plays the intro sounds and animations and fades the music out until OpenCanvas1 brings
 * back the menu, the music and the house-light flicker. Menu buttons use Invoke with method names
 * as strings, 0.1 seconds later, to load a scene or swap between the menu and the credit
 * (_Canvas2) or instructions (_Canvas3) panels. Renaming any Invoke target breaks its call without
 * a compile error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by OnStartBtnClick and read by Delay_Load_Scene 0.1 seconds later.
    /// </summary>
    string Delay_Load_Scene_Name = string.Empty;

    public GameObject _Canvas1;
    public GameObject _Canvas2;
    public GameObject _Canvas3;

    public GameObject[] WinLight;

    public Animation[] _anime;

    public Transform Cloud1, Cloud2;
    public GameObject Title;
    public Transform[] LastHomeLight;

    public AudioSource BGM;
    public AudioSource AOASound;

    public AudioClip BGMClip;
    public AudioClip GGamBbak;
    public AudioClip GGam;
    public AudioClip _ChangeBGM;

    public GameObject LastHome;
    public GameObject home7;

    /// <summary>
    /// Latches after the first input so the intro sequence in Update starts only once.
    /// </summary>
    bool StartScene = false;
    bool FadingBGM = false;
    bool Nocall = false;

    /// <summary>
    /// Each entry needs an Animator component, because Button_After enables it.
    /// </summary>
    public GameObject[] buttons;

    public AudioSource FallingSound;

    public GameObject TouchAny;

    public GameObject BackBtn;
    public GameObject BackBtn2;

    public GameObject DataManager;

    void OnEnable()
    {
        // Fades TouchAny between its current alpha and 0 over one second, back and forth for as
        // long as it exists.
        LeanTween.alpha(TouchAny , 0 , 1).setLoopPingPong();

        // DontDestroyOnLoad acts only on root GameObjects, so BGM must sit at the scene root to
        // keep playing in the next scene.
        DontDestroyOnLoad(BGM.gameObject);

        DontDestroyOnLoad(GameObject.Find("PreLoadPlayer"));
        DontDestroyOnLoad(GameObject.Find("PreLoadPet"));

        SetSound();
        
        // 창문 
        for (int i = 0; i < WinLight.Length; i++)
        {
            LeanTween.scale(WinLight[i] , new Vector3(1.15f , 1.15f , 1) , 1).setLoopPingPong();
        }


        for (int i = 0; i < Cloud1.childCount; i++)
        {
            // Each cloud drifts 30 units left over 140 seconds, once and not looped.
            LeanTween.moveX(Cloud1.GetChild(i).gameObject , Cloud1.GetChild(i).position.x - 30 , 140);
        }

        for (int i = 0; i < Cloud2.childCount; i++)
        {
            LeanTween.moveX(Cloud2.GetChild(i).gameObject , Cloud2.GetChild(i).position.x - 30 , 140);
        }

        // Each LastHomeLight needs at least two children. Both start hidden, and child 0 also
        // pulses its scale while it waits for the flicker.
        for (int i = 0; i < LastHomeLight.Length; i++)
        {
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f);
            LeanTween.scale(LastHomeLight[i].GetChild(0).gameObject , new Vector3(1.15f , 1.15f , 1) , 1).setLoopPingPong();
        }
        
    }

    void Update()
    {
        // Input.anyKey is true while any key or mouse button is held, so a tap counts as well.
        if (Input.anyKey && !StartScene)
        {
            if (!Nocall)
            {
                TouchAny.SetActive(false);
                FallingSound.Play();
                // The 3.5-second delay on the sound matches the Invoke below, so the title pops in
                // as that sound starts.
                AOASound.PlayDelayed(3.5f);
                Invoke("AOAPlay" ,3.5f);
            }

            for (int i = 0; i < _anime.Length; i++)
            {
                _anime[i].Play();
            }
            

            StartScene = true;
            FadingBGM = true;
            Nocall = true;
        }

        // Fades the music by 0.005 per frame until OpenCanvas1 clears FadingBGM, so the fade
        // speed depends on frame rate. At 60 fps a volume of 1 reaches 0 in about 3.3 seconds.
        if (FadingBGM)
        {
            BGM.volume -= 0.005f;
        }
    }

    public void OpenCanvas1() // 화면 클릭 후 1번 캔버스 호출
    {
        FadingBGM = false;
        _Canvas1.SetActive(true);

        BGM.clip = BGMClip;
        // Brings the volume back from the fade to the saved music slider value, or to 1 if none is
        // saved.
        BGM.volume = PlayerPrefs.GetFloat("SliderMusic" , 1.0f);
        BGM.Play();



        for (int i = 0; i < buttons.Length; i++)
        {
            // Bounces around the scale the button has now. With a scale of 1 it reaches 1.2 at 0.3
            // s, 0.8 at 0.5 s, 1.1 at 0.65 s, 0.9 at 0.8 s and 1 at 0.9 s.
            Vector3 local = buttons[i].transform.localScale;
            LeanTween.scale(buttons[i] , local + (Vector3.one * 0.2f) , 0.3f);
            LeanTween.scale(buttons[i] , local - (Vector3.one * 0.2f) , 0.2f).setDelay(0.3f);
            LeanTween.scale(buttons[i] , local + (Vector3.one * 0.1f) , 0.15f).setDelay(0.5f);
            LeanTween.scale(buttons[i] , local - (Vector3.one * 0.1f) , 0.15f).setDelay(0.65f);
            LeanTween.scale(buttons[i] , local , 0.1f).setDelay(0.8f);
        }

        // Runs at 1 second, after the 0.9-second bounce has ended.
        Invoke("Button_After" , 1);

        
        // Each light flashes on at 1.1 s, off at 1.2 s, on at 1.3 s, off at 1.4 s, and on at 1.7
        // s, where it stays. Invoke runs once per light, so with three lights GGamPlay runs three
        // times at 1.8 s.
        for (int i = 0; i < LastHomeLight.Length; i++)
        {
            AOASound.clip = GGamBbak;
            AOASound.PlayDelayed(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f).setDelay(1.2f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f).setDelay(1.2f);
            
            AOASound.PlayDelayed(1.4f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.3f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.3f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f).setDelay(1.4f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f).setDelay(1.4f);

            Invoke("GGamPlay" , 1.8f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.7f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.7f);
        }
    }

    public void OnStartBtnClick()
    {
        BGM.clip = _ChangeBGM;
        BGM.Play();

        // On the very first start the flag is saved and the Story scene plays. Every later start
        // goes straight to EpisodeSelect.
        if (PlayerPrefs.GetInt("Main Story" , 0).Equals(0))
        {
            PlayerPrefs.SetInt("Main Story" , 1);
            Delay_Load_Scene_Name = "Story";
        }
        else
            Delay_Load_Scene_Name = "EpisodeSelect";
        
        Invoke("Delay_Load_Scene" , 0.1f);
        
    }

    public void OnCreditBtnClick()
    {
        Invoke("Delay_Load_Credit" , 0.1f);
    }

    public void OnInstructionBtnClick()
    {
        Invoke("Delay_Load_Instruction" , 0.1f);
    }

    public void OnExitBtnClick()
    {
        Application.Quit();
    }


    void AOAPlay()
    {
        Title.SetActive(true);

        // Pops the title in. Its scale reaches 1.4 at 0.3 s, 0.8 at 0.5 s, 1.1 at 0.65 s and 1 at
        // 0.75 s.
        LeanTween.scale(Title , new Vector3(1.4f , 1.4f , 1) , 0.3f);
        LeanTween.scale(Title , new Vector3(0.8f , 0.8f , 1) , 0.2f).setDelay(0.3f);
        LeanTween.scale(Title , new Vector3(1.1f , 1.1f , 1) , 0.15f).setDelay(0.5f);
        LeanTween.scale(Title , new Vector3(1 , 1 , 1) , 0.1f).setDelay(0.65f);
    }

    void GGamPlay()
    {
        // Swaps in the GGam clip, which replaces GGamBbak on the shared source for later plays.
        AOASound.clip = GGam;
        AOASound.Play();
    }

    public void OpenCanvas2() // 크레딧 호출
    {
        _Canvas1.SetActive(false);
        // Hides the menu scenery so that only the panel shows. The back handlers turn it on again.
        LastHome.SetActive(false);
        home7.SetActive(false);
        Title.SetActive(false);

        _Canvas2.SetActive(true);

        LeanTween.scale(BackBtn , new Vector3(1.2f , 1.2f , 1) , 0.3f);
        LeanTween.scale(BackBtn , new Vector3(0.8f , 0.8f , 1) , 0.2f).setDelay(0.3f);
        LeanTween.scale(BackBtn , new Vector3(1.1f , 1.1f , 1) , 0.15f).setDelay(0.5f);
        LeanTween.scale(BackBtn , new Vector3(0.9f , 0.9f , 1) , 0.15f).setDelay(0.65f);
        LeanTween.scale(BackBtn , new Vector3(1 , 1 , 1) , 0.1f).setDelay(0.8f);

        for (int i = 0; i < LastHomeLight.Length; i++)
        {
            // Turns the house lights dark so the flicker in the back handlers starts from off.
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f);
        }

        

        for (int i = 0; i < buttons.Length; i++)
        {
            // Buttons shrink to zero while the panel is open, and the back handlers grow them back
            // from nothing.
            buttons[i].transform.localScale = new Vector3(0 , 0 , 0);
        }
    }

    /// <summary>
    /// Same as OpenCanvas2, but for the instructions panel and its own back button, BackBtn2.
    /// </summary>
    public void OpenCanvas3() // 게임설명 호출
    {
        _Canvas1.SetActive(false);
        LastHome.SetActive(false);
        home7.SetActive(false);
        Title.SetActive(false);

        _Canvas3.SetActive(true);

        LeanTween.scale(BackBtn2 , new Vector3(1.2f , 1.2f , 1) , 0.3f);
        LeanTween.scale(BackBtn2 , new Vector3(0.8f , 0.8f , 1) , 0.2f).setDelay(0.3f);
        LeanTween.scale(BackBtn2 , new Vector3(1.1f , 1.1f , 1) , 0.15f).setDelay(0.5f);
        LeanTween.scale(BackBtn2 , new Vector3(0.9f , 0.9f , 1) , 0.15f).setDelay(0.65f);
        LeanTween.scale(BackBtn2 , new Vector3(1 , 1 , 1) , 0.1f).setDelay(0.8f);


        for (int i = 0; i < LastHomeLight.Length; i++)
        {
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f);
        }
        
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.localScale = new Vector3(0 , 0 , 0);
        }
    }

    public void OnBackBtnClick() // 크레딧 나감
    {
        Invoke("Delay_Load_CreditBack" , 0.1f);
    }

    public void OnBackBtnClick2() // 게임설명 나감
    {
        Invoke("Delay_Load_InstructionBack" , 0.1f);
    }

    void Button_After()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].GetComponent<Animator>().enabled = true;
        }
    }

    void Delay_Load_Scene()
    {
        SceneManager.LoadScene(Delay_Load_Scene_Name);
    }

    void Delay_Load_Credit()
    {
        OpenCanvas2();
    }

    void Delay_Load_Instruction()
    {
        OpenCanvas3();
    }

    void Delay_Load_CreditBack()
    {
        // Brings back everything OpenCanvas2 hid.
        _Canvas2.SetActive(false);
        LastHome.SetActive(true);
        Title.SetActive(true);
        home7.SetActive(true);
        _Canvas1.SetActive(true);
        
        BackBtn2.transform.localScale = new Vector3(0 , 0 , 0);

        for (int i = 0; i < buttons.Length; i++)
        {
            // The buttons were set to zero when the panel opened, so the bounce goes around their
            // full size and grows them from nothing.
            Vector3 local = Vector3.one;
            LeanTween.scale(buttons[i] , local + (Vector3.one * 0.2f) , 0.3f);
            LeanTween.scale(buttons[i] , local - (Vector3.one * 0.2f) , 0.2f).setDelay(0.3f);
            LeanTween.scale(buttons[i] , local + (Vector3.one * 0.1f) , 0.15f).setDelay(0.5f);
            LeanTween.scale(buttons[i] , local - (Vector3.one * 0.1f) , 0.15f).setDelay(0.65f);
            LeanTween.scale(buttons[i] , local , 0.1f).setDelay(0.8f);
        }

        // Plays the same light flicker and sounds, with the same timings, as OpenCanvas1.
        for (int i = 0; i < LastHomeLight.Length; i++)
        {
            AOASound.clip = GGamBbak;
            AOASound.PlayDelayed(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f).setDelay(1.2f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f).setDelay(1.2f);

            AOASound.PlayDelayed(1.4f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.3f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.3f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f).setDelay(1.4f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f).setDelay(1.4f);

            Invoke("GGamPlay" , 1.8f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.7f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.7f);
        }

    }

    void Delay_Load_InstructionBack()
    {
        // Brings back everything OpenCanvas3 hid.
        _Canvas3.SetActive(false);        
        LastHome.SetActive(true);
        Title.SetActive(true);
        home7.SetActive(true);
        _Canvas1.SetActive(true);
        
        
        BackBtn.transform.localScale = new Vector3(0 , 0 , 0);

        for (int i = 0; i < buttons.Length; i++)
        {
            // Uses full size, not the current scale, because OpenCanvas3 set the buttons to zero.
            Vector3 local = Vector3.one;
            LeanTween.scale(buttons[i] , local + (Vector3.one * 0.2f) , 0.3f);
            LeanTween.scale(buttons[i] , local - (Vector3.one * 0.2f) , 0.2f).setDelay(0.3f);
            LeanTween.scale(buttons[i] , local + (Vector3.one * 0.1f) , 0.15f).setDelay(0.5f);
            LeanTween.scale(buttons[i] , local - (Vector3.one * 0.1f) , 0.15f).setDelay(0.65f);
            LeanTween.scale(buttons[i] , local , 0.1f).setDelay(0.8f);
        }

        // Plays the same flicker and sound timings as OpenCanvas1.
        for (int i = 0; i < LastHomeLight.Length; i++)
        {
            AOASound.clip = GGamBbak;
            AOASound.PlayDelayed(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.1f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f).setDelay(1.2f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f).setDelay(1.2f);

            AOASound.PlayDelayed(1.4f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.3f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.3f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 0 , 0.05f).setDelay(1.4f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 0 , 0.05f).setDelay(1.4f);

            Invoke("GGamPlay" , 1.8f);
            LeanTween.alpha(LastHomeLight[i].GetChild(0).gameObject , 1 , 0.05f).setDelay(1.7f);
            LeanTween.alpha(LastHomeLight[i].GetChild(1).gameObject , 1 , 0.05f).setDelay(1.7f);
        }
    }


    void SetSound()
    {
        float music = PlayerPrefs.GetFloat("SliderMusic" , 1.0f);
        float effect = PlayerPrefs.GetFloat("SliderEffectSound" , 1.0f);

        // FindObjectsOfType returns only active AudioSources, so any source that is inactive now
        // keeps its volume.
        AudioSource[] sound = FindObjectsOfType<AudioSource>();
        
        foreach (AudioSource a in sound)
        {
            if (!a.name.Equals("BGM_Controller"))
            {
                // BGM also gets the effect volume here unless it is named BGM_Controller, but the
                // line below then sets it to the music volume.
                a.volume = effect;
            }
        }

        BGM.volume = music;
        BGM.Play();
    }

}
