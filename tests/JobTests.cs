/*
 * Drives the example host with the same command lines it reads from standard input, then checks
 * the scene's objects through Host.Find and the engine's static state. The constructor resets that
 * state before each test, so objects, time, saved values, pending invokes and coroutines never
 * carry over between tests. Helpers turn an object's name into its active flag, x scale, sprite
 * alpha or audio source, and the stage helpers read the buttons that the stage select's script
 * holds. Time moves only through load, key and wait commands, each frame being 1/60 s.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs of the five scripts, run through the example host's scenes, commands and frames. The
/// engine stand-in's state is static: xunit runs the tests of one class one at a time, and each
/// starts from nothing.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xunit creates a new instance for each test, so this runs before every one; event handlers
    /// survive it, which is why a test that subscribes must unsubscribe.
    /// </summary>
    public JobTests()
    {
        Engine.Reset();
    }

    static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line);
        }
    }

    /// <summary>
    /// Returns null when no object has the name, so the helpers below throw there and the test
    /// fails at that line.
    /// </summary>
    static GameObject Get(string name) => Host.Find(name);

    /// <summary>
    /// Reads activeSelf, so an object with its own flag on counts as active even under a hidden
    /// parent.
    /// </summary>
    static bool Active(string name) => Get(name).activeSelf;

    static string Scene => SceneManager.GetActiveScene().name;

    static float Scale(string name) => Get(name).transform.localScale.x;

    static float Alpha(string name) => Get(name).GetComponent<SpriteRenderer>().color.a;

    static AudioSource Audio(string name) => Get(name).GetComponent<AudioSource>();

    // Steps through a bounce frame by frame: it must reach high, come down to 0.8 and end at 1.
    static void Bounces(string name , float seconds , float high)
    {
        float low = float.MaxValue, top = float.MinValue;
        // Each step is one frame, since wait 0.0167 rounds to one; with seconds 1 that is 60
        // steps, reading the scale after each.
        for (int i = 0; i < seconds * 60; i++)
        {
            Run("wait 0.0167");
            low = Math.Min(low , Scale(name));
            top = Math.Max(top , Scale(name));
        }
        // Sampled only once a frame, the true peak and trough can fall between samples, hence the
        // 0.06 tolerance.
        Assert.Equal(high , top , 0.06f);
        Assert.Equal(0.8f , low , 0.06f);
        // No tolerance here: a finished tween lands exactly on its target.
        Assert.Equal(1 , Scale(name));
    }

    static Transform Stage(int index) => Get("StageUIManager").GetComponent<StageUIManager>()._stages[index];

    /// <summary>
    /// Walks a path from the stage button: Shown(0, "Rank", "Rank A") reads Stage1, then Rank, then
    /// Rank A; a missing step gives null and the next step throws.
    /// </summary>
    static bool Shown(int stage , params string[] path) => path.Aggregate(Stage(stage) , (t , name) => t.FindChild(name)).gameObject.activeSelf;

    static int Bulbs(int stage)
    {
        Transform bulbs = Stage(stage).FindChild("Bulbs");
        // Counts the Bulb children switched on, from 0 to 3.
        return Enumerable.Range(0 , bulbs.childCount).Count(i => bulbs.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void TitleIntroPlaysAndAKeyStartsIt()
    {
        // Prefs come before the load so the scripts read them when they start; both values have a
        // dot and are saved as floats. wait 0.5 runs 30 frames.
        Run("pref SliderMusic=0.5" , "pref SliderEffectSound=0.25" , "load Title" , "wait 0.5");
        Assert.Equal(0.25f , Audio("AOASound").volume);
        Assert.True(Audio("BGM_Controller").isPlaying && Audio("BGM_Controller").volume == 0.5f);
        Assert.Equal(0.5f , Alpha("TouchAny") , 0.03f);
        Assert.Equal(1.075f , Scale("WinLight1") , 0.01f);
        // Cloud1_1 was built at x 20; the expected value is 30 × 0.5 / 140 ≈ 0.107 to its left.
        Assert.Equal(20 - 30 * 0.5f / 140 , Get("Cloud1_1").transform.position.x , 0.01f);
        // Both lights have a Glow; this reads the first one.
        Assert.Equal(0 , Alpha("Glow"));

        Run("key");
        Assert.False(Active("TouchAny"));
        Assert.True(Audio("FallingSound").isPlaying);
        Assert.True(Get("IntroAnimation2").GetComponent<Animation>().isPlaying);
        // No frame has passed since the key frame, so Time.time is still its time and the sound is
        // due 3.5 s after the key.
        Assert.Equal(Time.time + 3.5f , Audio("AOASound").playsFrom);
        // One frame after the key, the music has dropped from 0.5 by 0.005.
        Assert.Equal(0.495f , Audio("BGM_Controller").volume , 0.0001f);

        // 204 frames in, the title is still hidden; the bounce check then runs 1.2 s more, and by
        // its end the title shows.
        Run("wait 3.4");
        Assert.False(Active("Title"));
        Bounces("Title" , 1.2f , 1.4f);
        Assert.True(Active("Title"));
    }

    [Fact]
    public void SecondKeyStartsNothingMoreAndLaterStartsGoToEpisodeSelect()
    {
        Run("load Title" , "key");
        // The times scheduled by the first key; a second key one second later must leave both
        // unchanged.
        float fall = Audio("FallingSound").playsFrom, intro = Audio("AOASound").playsFrom;
        Run("wait 1" , "key");
        Assert.Equal(fall , Audio("FallingSound").playsFrom);
        Assert.Equal(intro , Audio("AOASound").playsFrom);

        // Pref keeps the space in Main Story as it takes the rest of the line; with that value
        // already 1 the start button leads to EpisodeSelect, 9 frames later.
        Run("pref Main Story=1" , "click IntroUIManager OnStartBtnClick" , "wait 0.15");
        Assert.Equal("EpisodeSelect" , Scene);
    }

    [Fact]
    public void MenuOpensWithBounceLightsAndSounds()
    {
        Run("pref SliderMusic=0.7" , "load Title" , "click IntroUIManager OpenCanvas1");
        Assert.True(Active("Canvas1"));
        Assert.Equal("BGMClip" , Audio("BGM_Controller").clip.name);
        Assert.Equal(0.7f , Audio("BGM_Controller").volume);
        // Opening the menu schedules the intro sound 1.4 s ahead.
        Assert.Equal(Time.time + 1.4f , Audio("AOASound").playsFrom);

        Bounces("StartBtn" , 0.95f , 1.2f);
        // The Animator stays off until the bounce has ended.
        Assert.False(Get("StartBtn").GetComponent<Animator>().enabled);

        // After 0.22 s the light is still full; 0.1 s later it is out with the GGamBbak clip, and
        // 0.6 s after that Glow is full and GGam plays.
        Run("wait 0.22");
        Assert.True(Get("ExitBtn").GetComponent<Animator>().enabled);
        Assert.Equal(1 , Alpha("Light"));
        Run("wait 0.1");
        Assert.Equal(0 , Alpha("Light"));
        Assert.Equal("GGamBbak" , Audio("AOASound").clip.name);
        Run("wait 0.6");
        Assert.Equal(1 , Alpha("Glow"));
        Assert.Equal("GGam" , Audio("AOASound").clip.name);
        Assert.True(Audio("AOASound").isPlaying);
    }

    [Fact]
    public void FirstStartGoesToStoryKeepingTheMusic()
    {
        // With Main Story unset, the click saves 1 while the scene is still Title, as the change
        // happens only in a later frame.
        Run("load Title" , "click IntroUIManager OnStartBtnClick");
        Assert.Equal(1 , PlayerPrefs.GetInt("Main Story"));
        Assert.Equal("Title" , Scene);

        Run("wait 0.15");
        Assert.Equal("Story" , Scene);
        // The Story scene builds no BGM_Controller or preload objects, so finding them here means
        // they were kept through the load.
        Assert.Equal("ChangeBGM" , Audio("BGM_Controller").clip.name);
        Assert.True(Active("PreLoadPlayer") && Active("PreLoadPet"));
        // Canvas1 was not kept, so the load dropped it.
        Assert.Null(Get("Canvas1"));
    }

    [Theory]
    [InlineData("OnCreditBtnClick" , "Canvas2" , "BackBtn" , "OnBackBtnClick")]
    [InlineData("OnInstructionBtnClick" , "Canvas3" , "BackBtn2" , "OnBackBtnClick2")]
    public void PanelOpensAndBackBringsTheMenuBack(string open , string canvas , string backButton , string back)
    {
        string[] menu = { "Canvas1" , "Title" , "LastHome" , "home7" };
        // wait 4 lets the intro and menu finish; 0.05 s is 3 frames, too early for the panel to
        // show.
        Run("load Title" , "key" , "click IntroUIManager OpenCanvas1" , "wait 4" , "click IntroUIManager " + open , "wait 0.05");
        Assert.False(Active(canvas));

        Run("wait 0.1");
        Assert.True(Active(canvas));
        Assert.All(menu , name => Assert.False(Active(name)));
        // With a panel open, the menu buttons are shrunk to 0 and the lights are out.
        Assert.Equal(0 , Scale("CreditBtn"));
        Bounces(backButton , 1 , 1.2f);
        Assert.Equal(0 , Alpha("Light"));

        // Back shows the menu again within 9 frames, and 2 s later the buttons and light are full
        // again.
        Run("click IntroUIManager " + back , "wait 0.15");
        Assert.False(Active(canvas));
        Assert.All(menu , name => Assert.True(Active(name)));
        Run("wait 2");
        Assert.Equal(1 , Scale("CreditBtn"));
        Assert.Equal(1 , Alpha("Light"));
    }

    [Fact]
    public void InstructionsBackButtonShowsAfterAVisitToTheCredits()
    {
        Run("load Title" , "click IntroUIManager OpenCanvas1" , "wait 1" , "click IntroUIManager OnCreditBtnClick" , "wait 1" ,
            "click IntroUIManager OnBackBtnClick" , "wait 2" , "click IntroUIManager OnInstructionBtnClick" , "wait 1.5");
        // BackBtn2 must reach full scale even after the credits panel was opened and closed first.
        Assert.Equal(1 , Scale("BackBtn2"));
    }

    [Fact]
    public void ExitQuitsTheApplication()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // The event is static and Reset leaves it set, so the handler is removed after the run;
        // Host.Main is not running, so nothing else reacts.
        Application.quitting += onQuit;
        Run("load Title" , "click IntroUIManager OnExitBtnClick");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void StorySlideshowStepsThenGoesToEpisodeSelect()
    {
        Run("pref SliderEffectSound=0.3" , "load Story");
        Assert.True(Active("Picture1"));
        Assert.Equal(0.3f , Audio("PageSound").volume);

        Run("click StoryUIManager OnNextBtnClick");
        Assert.True(!Active("Picture1") && Active("Picture2"));
        Run("click StoryUIManager OnPrevBtnClick");
        Assert.True(Active("Picture1") && !Active("Picture2"));

        // From the first of three pictures, two steps reach the third and the third step leaves
        // for EpisodeSelect.
        Run("click StoryUIManager OnNextBtnClick" , "click StoryUIManager OnNextBtnClick" , "click StoryUIManager OnNextBtnClick");
        Assert.Equal("EpisodeSelect" , Scene);
        // Default 1, so the check passes only if the script saved 0.
        Assert.Equal(0 , PlayerPrefs.GetInt("Intro" , 1));
    }

    [Fact]
    public void SlideshowStaysAtTheFirstSkipsInStoryAndClosesElsewhere()
    {
        // Previous on the first picture keeps it, so one next reaches Picture2.
        Run("load Story" , "click StoryUIManager OnPrevBtnClick" , "click StoryUIManager OnNextBtnClick");
        Assert.True(Active("Picture2"));
        Run("click StoryUIManager OnSkipBtnClick");
        Assert.Equal("EpisodeSelect" , Scene);
        Assert.Equal(0 , PlayerPrefs.GetInt("Intro" , 1));

        // The viewer here is hidden, so Click calls SetActive on the GameObject itself with "true"
        // as a bool; with two pictures, a second next closes the viewer instead of loading a
        // scene.
        Run("load StoryCollection" , "click StoryViewer SetActive true" , "click StoryViewer OnNextBtnClick" , "click StoryViewer OnNextBtnClick");
        Assert.Equal("StoryCollection" , Scene);
        Assert.False(Active("StoryViewer"));
        Assert.False(Active("Picture2"));

        // Skip closes the viewer the same way, and reopening starts at Picture1 again.
        Run("click StoryViewer SetActive true" , "click StoryViewer OnNextBtnClick" , "click StoryViewer OnSkipBtnClick");
        Assert.False(Active("StoryViewer"));
        Assert.False(Active("Picture2"));
        Run("click StoryViewer SetActive true");
        Assert.True(Active("Picture1"));
    }

    [Fact]
    public void StageSelectShowsSavedProgress()
    {
        // A_3 is neither whole nor dotted, so it is saved as a string; TotalJelly is an int and
        // 0.4 a float.
        Run("pref Ep1_stage1=A_3" , "pref TotalJelly=12" , "pref SliderEffectSound=0.4" , "load Ep1");
        // Stage 1 is cleared with rank A and three bulbs, stage 2 open, stage 3 still locked.
        Assert.True(Shown(0 , "Clear"));
        Assert.False(Shown(0 , "Lock"));
        Assert.True(Shown(0 , "Rank" , "Rank A"));
        Assert.Equal(3 , Bulbs(0));
        Assert.True(Shown(1 , "Open"));
        Assert.False(Shown(1 , "Lock"));
        Assert.True(Shown(2 , "Lock"));
        Assert.False(Shown(2 , "Open"));
        Assert.True(Active("EpisodeStory"));
        Assert.Equal("12" , Get("Jelly").GetComponent<Text>().text);
        Assert.Equal(0.4f , Audio("ButtonSound").volume);
    }

    [Fact]
    public void SaveStringsShowTheirRankAndBulbsAndAllClearedOpensNone()
    {
        Run("pref Ep2_stage1=B_2" , "pref Ep2_stage2=C_1" , "pref Ep2_stage3=A_0" , "load Ep2");
        Assert.True(Shown(0 , "Rank" , "Rank B"));
        Assert.False(Shown(0 , "Rank" , "Rank A"));
        Assert.Equal(2 , Bulbs(0));
        Assert.True(Shown(1 , "Rank" , "Rank C"));
        Assert.Equal(1 , Bulbs(1));
        Assert.True(Shown(2 , "Clear"));
        Assert.Equal(0 , Bulbs(2));
        // With all three cleared, no stage is left to open.
        Assert.All(Enumerable.Range(0 , 3) , i => Assert.False(Shown(i , "Open")));
        // With no TotalJelly saved, the count shows 0.
        Assert.Equal("0" , Get("Jelly").GetComponent<Text>().text);
    }

    [Fact]
    public void EpisodeStoryShowsOnTheFirstVisitOfEachEpisode()
    {
        // Saved values survive a scene load, so the second load of Ep1 finds the episode already
        // visited while Ep2 is new.
        Run("load Ep1");
        Assert.True(Active("EpisodeStory"));
        Run("load Ep1");
        Assert.False(Active("EpisodeStory"));
        Run("load Ep2");
        Assert.True(Active("EpisodeStory"));
    }

    [Fact]
    public void StageStartsAfterTwoSecondsOfLoading()
    {
        // The argument 2 is converted to the method's parameter; the loading window then shows the
        // child named 2.
        Run("load Ep1" , "click StageUIManager OnStageBtnClick 2");
        Assert.True(Active("LoadingWindow"));
        Assert.True(Active("2"));
        Assert.False(Active("1"));

        // 114 frames fall short of two seconds; 12 more pass them, and the load runs at the end of
        // a frame.
        Run("wait 1.9");
        Assert.Equal("Ep1" , Scene);
        Run("wait 0.2");
        Assert.Equal("Ep1_stage2" , Scene);
    }

    [Theory]
    [InlineData("OnQuitBtnClick" , "EpisodeSelect")]
    [InlineData("OnDiaryBtnClick" , "AdventureDiary")]
    [InlineData("OnStoryBtnClick" , "StoryCollection")]
    [InlineData("OnCollectionBtnClick" , "Collection")]
    public void StageSelectButtonsLoadTheirScenes(string method , string scene)
    {
        // These scenes have no Build branch, so only the active scene's name is checked.
        Run("load Ep1" , "click StageUIManager " + method);
        Assert.Equal(scene , Scene);
    }

    [Fact]
    public void StoryCollectionSetsTheEffectVolumeAndQuits()
    {
        Run("pref SliderEffectSound=0.2" , "load StoryCollection");
        Assert.Equal(0.2f , Audio("ButtonSound").volume);
        Run("click StoryCollectUIManager OnQuitBtnClick");
        Assert.Equal("EpisodeSelect" , Scene);
    }

    [Fact]
    public void DustBurstsOutwardDownAndFades()
    {
        // Munji_Control is reached through the Munji_Maker component; 0.25 s is 15 frames.
        Run("load Ep1_stage1" , "click Munji_Maker Munji_Control" , "wait 0.25");
        Assert.True(Active("Munji_Left2") && Active("Munji_Right2"));
        Assert.Equal(4 , Scale("Munji_Left1"));
        Assert.Equal(1 , Alpha("Munji_Right1"));
        Assert.Equal(2 , Audio("BombSound").oneShots);

        Run("wait 0.9");
        // Vector3 has no Equals override, so the fields are compared exactly; Munji_Left1 started
        // at (-1, 1, 1).
        Assert.Equal(new Vector3(-9 , -3 , 0) , Get("Munji_Left1").transform.position);
        Assert.Equal(new Vector3(10 , -2 , 0) , Get("Munji_Right2").transform.position);
        Assert.Equal(0 , Alpha("Munji_Left2"));
    }
}
