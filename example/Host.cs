// The example host: it plays the Unity engine's part on the engine stand-in. It builds each scene's
// objects as the scene file would, and turns commands on standard input into loads, key presses,
// button clicks, saved values and time, printing what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Only Run and Find are public besides Main; a caller such as the tests reaches Run directly, and
/// that first use of the class runs the static constructor before anything else.
/// </summary>
public static class Host
{
    /// <summary>
    /// Every frame moves time by 1/60 s, so wait turns seconds into a whole number of frames: wait
    /// 0.15 is 0.15 × 60 = 9 frames.
    /// </summary>
    const float FrameTime = 1 / 60f;

    static Host()
    {
        // Subscribed once per process; Engine.Reset leaves the event alone, so this handler serves
        // every later load, including the ones that Engine.Frame completes for LoadSceneAsync.
        SceneManager.sceneLoaded += (scene , mode) =>
        {
            Console.WriteLine("scene " + scene.name);
            // LoadScene raises this after it has dropped the old scene's objects, so Build adds
            // the new ones beside only those kept by DontDestroyOnLoad.
            Build(scene.name);
        };
    }

    public static void Main()
    {
        bool quit = false;
        // A script's Application.Quit raises this in the middle of a command; the flag ends the
        // loop once that command returns.
        Application.quitting += () =>
        {
            Console.WriteLine("quit");
            quit = true;
        };

        string line;
        // Stops on quit or at the end of standard input, when ReadLine returns null.
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                // A failing command, such as one missing a word so that an index throws, prints an
                // error and the next line is still read; an exception from a clicked method
                // arrives wrapped by reflection, which is why the inner message is printed.
                Run(line);
            }
            catch (Exception e)
            {
                // As the engine logs a script's exception and goes on.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    // Runs one command: load SCENE, key, wait SECONDS, click OBJECT METHOD [ARG], pref KEY=VALUE or
    // show.
    public static void Run(string line)
    {
        // Runs of spaces are merged, so the first word is the command; an empty or blank line
        // gives no words at all.
        string[] words = line.Split(' ' , StringSplitOptions.RemoveEmptyEntries);

        switch (words.FirstOrDefault())
        {
            // A blank line does nothing, and no frame passes.
            case null:
                break;
            case "load":
                // The scene is built synchronously through sceneLoaded; the frame after it gives
                // the new scripts their Start and first Update.
                SceneManager.LoadScene(words[1]);
                Engine.Frame(FrameTime);
                break;
            case "key":
                // The key is down for exactly one frame, so a script polling Input.anyKey in
                // Update sees one press per command.
                Input.anyKey = true;
                Engine.Frame(FrameTime);
                Input.anyKey = false;
                break;
            case "wait":
                // The bound is rounded: wait 0.0167 gives 0.0167 × 60 = 1.002, one frame; wait 3.4
                // gives 204 frames; wait 0.005 gives 0.3, no frame.
                for (int i = 0; i < Math.Round(float.Parse(words[1] , CultureInfo.InvariantCulture) * 60); i++)
                {
                    Engine.Frame(FrameTime);
                }
                break;
            case "click":
                // An optional fourth word is the single argument; with no method word, words[2]
                // throws and Main prints the error.
                Click(words[1] , words[2] , words.Skip(3).FirstOrDefault());
                break;
            case "pref":
                // Takes the rest of the raw line rather than the split words, so keys and text
                // values may hold spaces, as in pref Main Story=1.
                Pref(line.Substring(line.IndexOf(' ') + 1));
                break;
            case "show":
                // Time goes through Number, so half a second prints as 0.5 and a third as 0.333.
                Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time " + Number(Time.time));
                // LeanTween's runner is left out, as the library hides it.
                foreach (Transform root in Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null && !t.name.StartsWith("~")))
                {
                    // Roots start at depth 1, so every printed line is indented two spaces per
                    // level.
                    Show(root , 1);
                }
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    // An object of the loaded scenes by name, hidden ones included.
    public static GameObject Find(string name) => Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject;

    // What a button's On Click or an animation event does: calls a public method of the object or
    // of one of its components.
    static void Click(string name , string method , string argument)
    {
        // Hidden objects count too, and the first one wins when names repeat, as with the Light
        // and Glow under both LastHomeLight objects.
        GameObject target = Find(name);
        if (target == null)
        {
            Console.WriteLine("no object " + name);
            return;
        }

        // Only methods with no parameters, or exactly one when an argument is given, are
        // considered.
        int count = argument == null ? 0 : 1;
        // The GameObject itself is tried first, then its components in the order added, Transform
        // first; so SetActive true reaches GameObject.SetActive before any script is looked at.
        foreach (object candidate in target.GetComponents<Component>().Prepend<object>(target))
        {
            // GetMethods lists public methods only, inherited ones included, and the first with
            // the right name and parameter count is taken.
            MethodInfo found = candidate.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == count);
            if (found != null)
            {
                // The text is converted to the parameter's type with invariant culture: "2"
                // becomes an int for OnStageBtnClick and "true" a bool for SetActive; text that
                // cannot convert throws and Main prints it.
                object[] values = found.GetParameters().Select(p => Convert.ChangeType(argument , p.ParameterType , CultureInfo.InvariantCulture)).ToArray();
                found.Invoke(candidate , values);
                // The first object that has the method ends the search, so one on the GameObject
                // hides a component's method of the same name and count.
                return;
            }
        }

        Console.WriteLine("no method " + method + " on " + name);
    }

    // A whole number is saved as an int, one with a dot as a float, anything else as text.
    static void Pref(string assignment)
    {
        // Without an equals sign IndexOf gives -1 and Substring throws, which Main prints; the
        // first equals sign splits, so a value may itself contain one.
        int equals = assignment.IndexOf('=');
        string key = assignment.Substring(0 , equals);
        string value = assignment.Substring(equals + 1);

        // A stored value comes back only from the getter of its own type, so the form of the text
        // decides it: SliderMusic=0.5 is a float, TotalJelly=12 an int, Ep1_stage1=A_3 a string.
        if (int.TryParse(value , out int whole))
        {
            PlayerPrefs.SetInt(key , whole);
        }
        else if (value.Contains('.') && float.TryParse(value , NumberStyles.Float , CultureInfo.InvariantCulture , out float real))
        {
            PlayerPrefs.SetFloat(key , real);
        }
        else
        {
            PlayerPrefs.SetString(key , value);
        }
    }

    // Prints the object with only what it shows, then its children under it.
    static void Show(Transform transform , int depth)
    {
        GameObject shown = transform.gameObject;
        AudioSource audio = shown.GetComponent<AudioSource>();
        // Each entry is null where the object matches its default, so only differences print: a
        // position off the origin, a scale other than one. Sound reads stopped while playsFrom is
        // still NaN, plays at T while a play is scheduled for later, and plays once that time has
        // come.
        string[] parts =
        {
            shown.activeSelf ? null : "hidden" ,
            transform.position.Equals(new Vector3()) ? null : "position " + Number(transform.position) ,
            transform.localScale.Equals(Vector3.one) ? null : "scale " + Number(transform.localScale) ,
            shown.GetComponent<SpriteRenderer>() is SpriteRenderer sprite ? "alpha " + Number(sprite.color.a) : null ,
            audio == null ? null : "volume " + Number(audio.volume) + ", clip " + audio.clip?.name ,
            audio == null ? null : audio.isPlaying ? "plays" : float.IsNaN(audio.playsFrom) ? "stopped" : "plays at " + Number(audio.playsFrom) ,
            audio?.oneShots > 0 ? "one-shots " + audio.oneShots : null ,
            shown.GetComponent<Text>() is Text text ? "text " + text.text : null ,
            shown.GetComponent<Animator>() is Animator animator ? "animator " + (animator.enabled ? "on" : "off") : null ,
            shown.GetComponent<Animation>()?.isPlaying == true ? "playing" : null
        };
        // An object with nothing to report prints its name alone.
        string said = string.Join(", " , parts.Where(p => p != null));

        Console.WriteLine(new string(' ' , depth * 2) + transform.name + (said == "" ? "" : ": " + said));
        for (int i = 0; i < transform.childCount; i++)
        {
            // Children print depth-first, in the order they were parented.
            Show(transform.GetChild(i) , depth + 1);
        }
    }

    /// <summary>
    /// At most three decimals and no trailing zeros: 1.075 prints 1.075, 20 prints 20, 0.12345
    /// prints 0.123.
    /// </summary>
    static string Number(float value) => value.ToString("0.###" , CultureInfo.InvariantCulture);

    static string Number(Vector3 value) => "(" + Number(value.x) + ", " + Number(value.y) + ", " + Number(value.z) + ")";

    // Builds the scene's objects as its scene file would: each script's object is built hidden,
    // its fields are filled, and then it is shown, so that OnEnable finds them set.
    static void Build(string scene)
    {
        // Ep followed only by digits is an episode's stage select; Ep1_stage1 fails this pattern
        // and falls through to the stage branch below.
        Match episode = Regex.Match(scene , @"^Ep(\d+)$");

        if (scene == "Title")
        {
            BuildTitle();
        }
        else if (scene == "Story")
        {
            // The viewer is shown at once, so its OnEnable runs after its pictures are set;
            // PageSound hangs under it.
            Audio("PageSound" , Viewer("StoryUIManager" , 3 , null , true).gameObject);
        }
        else if (episode.Success)
        {
            // The digits become the episode: Ep2 gives 2.
            BuildStageSelect(int.Parse(episode.Groups[1].Value));
        }
        else if (scene == "StoryCollection")
        {
            // The viewer under the manager keeps activeSelf false, so showing the manager enables
            // only the manager's own scripts; the viewer waits for something to activate it.
            GameObject manager = Make("StoryCollectUIManager" , null , false);
            manager.AddComponent<StoryCollectUIManager>();
            Audio("ButtonSound" , manager);
            Viewer("StoryViewer" , 2 , manager , false);
            manager.SetActive(true);
        }
        else if (Regex.IsMatch(scene , @"^Ep\d+_stage\d+$"))
        {
            GameObject dust = Make("Munji_Maker" , null , false);
            Munji_Maker maker = dust.AddComponent<Munji_Maker>();
            foreach (string side in new[] { "Left" , "Right" })
            {
                GameObject group = Make("Munji_" + side + "s" , dust);
                for (int i = 1; i <= 2; i++)
                {
                    // Two sprites each side, at x ±1 and ±2 with y = i and z = 1: Munji_Left2
                    // starts at (-2, 2, 1); all four start hidden.
                    float x = (side == "Left" ? -1 : 1) * i;
                    Make("Munji_" + side + i , group , false , x , i , 1).AddComponent<SpriteRenderer>();
                }
            }
            // The bomb sound is assigned before the object is shown, so the script's OnEnable
            // already finds it.
            maker._BombSound = Audio("BombSound" , dust);
            dust.SetActive(true);
        }
    }

    static void BuildTitle()
    {
        GameObject manager = Make("IntroUIManager" , null , false);
        IntroUIManager intro = manager.AddComponent<IntroUIManager>();

        intro.BGM = Audio("BGM_Controller" , null);
        intro.AOASound = Audio("AOASound" , null);
        intro.FallingSound = Audio("FallingSound" , null);
        intro.BGMClip = new AudioClip("BGMClip");
        intro.GGamBbak = new AudioClip("GGamBbak");
        intro.GGam = new AudioClip("GGam");
        intro._ChangeBGM = new AudioClip("ChangeBGM");

        intro._Canvas1 = Make("Canvas1" , null , false);
        // The four menu buttons are children of the hidden Canvas1, in this order, each with a
        // disabled Animator.
        intro.buttons = new[] { "StartBtn" , "CreditBtn" , "InstructionBtn" , "ExitBtn" }.Select(name => Make(name , intro._Canvas1)).ToArray();
        foreach (GameObject button in intro.buttons)
        {
            button.AddComponent<Animator>().enabled = false;
        }
        intro._Canvas2 = Make("Canvas2" , null , false);
        intro.BackBtn = Make("BackBtn" , intro._Canvas2);
        intro._Canvas3 = Make("Canvas3" , null , false);
        intro.BackBtn2 = Make("BackBtn2" , intro._Canvas3);

        intro.WinLight = new[] { Make("WinLight1") , Make("WinLight2") };
        intro._anime = new[] { Make("IntroAnimation1").AddComponent<Animation>() , Make("IntroAnimation2").AddComponent<Animation>() };

        intro.Cloud1 = Make("Cloud1").transform;
        intro.Cloud2 = Make("Cloud2").transform;
        for (int i = 1; i <= 2; i++)
        {
            // Cloud1_1 sits at x 20 and Cloud1_2 at 40, Cloud2_1 at 30 and Cloud2_2 at 50; these
            // positions are absolute, as a parent's position is never added.
            Make("Cloud1_" + i , intro.Cloud1.gameObject , true , 20 * i , 8);
            Make("Cloud2_" + i , intro.Cloud2.gameObject , true , 20 * i + 10 , 6);
        }

        // Title starts hidden while the other scenery starts shown.
        intro.Title = Make("Title" , null , false);
        intro.LastHome = Make("LastHome");
        intro.home7 = Make("home7");
        intro.LastHomeLight = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            intro.LastHomeLight[i] = Make("LastHomeLight" + (i + 1)).transform;
            // Both lights get children named Light and Glow, each a SpriteRenderer at full alpha;
            // a lookup by name finds only the first pair.
            Make("Light" , intro.LastHomeLight[i].gameObject).AddComponent<SpriteRenderer>();
            Make("Glow" , intro.LastHomeLight[i].gameObject).AddComponent<SpriteRenderer>();
        }
        intro.TouchAny = Make("TouchAny");
        intro.TouchAny.AddComponent<SpriteRenderer>();
        // No field refers to these two.
        Make("PreLoadPlayer");
        Make("PreLoadPet");

        manager.SetActive(true);
    }

    static void BuildStageSelect(int episode)
    {
        GameObject manager = Make("StageUIManager" , null , false);
        StageUIManager stage = manager.AddComponent<StageUIManager>();

        stage._episode = episode;
        stage._amountOfStage = 3;
        stage._stages = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject button = Make("Stage" + (i + 1) , manager);
            // Each button starts locked: Lock shown, Clear and Open hidden, and every Rank and
            // Bulb child hidden.
            Make("Clear" , button , false);
            Make("Lock" , button);
            Make("Open" , button , false);
            GameObject rank = Make("Rank" , button);
            GameObject bulbs = Make("Bulbs" , button);
            foreach (string letter in new[] { "A" , "B" , "C" })
            {
                Make("Rank " + letter , rank , false);
                Make("Bulb" , bulbs , false);
            }
            stage._stages[i] = button.transform;
        }

        // The episode story viewer has two pictures and starts hidden under the manager.
        stage._episodeStory = Viewer("EpisodeStory" , 2 , manager , false).gameObject;
        stage._amountOfJelly = Make("Jelly" , manager).AddComponent<Text>();
        stage._loadingWindow = Make("LoadingWindow" , manager , false);
        GameObject number = Make("Stage Number" , stage._loadingWindow);
        for (int i = 1; i <= 3; i++)
        {
            // Children named 1 to 3, all hidden, one per stage number.
            Make(i.ToString() , number , false);
        }
        Audio("ButtonSound" , manager);

        manager.SetActive(true);
    }

    // A story viewer with its hidden pictures.
    static StoryUIManager Viewer(string name , int pictures , GameObject parent , bool shown)
    {
        GameObject viewer = Make(name , parent , false);
        StoryUIManager story = viewer.AddComponent<StoryUIManager>();
        // Pictures are named Picture1 upward and all start hidden.
        story._storyImage = Enumerable.Range(1 , pictures).Select(i => Make("Picture" + i , viewer , false)).ToArray();
        // When shown is false the viewer's OnEnable does not run until something activates it.
        viewer.SetActive(shown);
        return story;
    }

    static AudioSource Audio(string name , GameObject parent)
    {
        AudioSource audio = Make(name , parent).AddComponent<AudioSource>();
        // Every clip is named after its object, so BGM_Controller starts with a clip named
        // BGM_Controller.
        audio.clip = new AudioClip(name);
        return audio;
    }

    static GameObject Make(string name , GameObject parent = null , bool shown = true , float x = 0 , float y = 0 , float z = 0)
    {
        GameObject made = new GameObject(name);
        // Hiding before parenting means the object's OnEnable cannot fire here; a new object has
        // no scripts yet in any case.
        made.SetActive(shown);
        // A null parent leaves the object a scene root.
        made.transform.parent = parent?.transform;
        made.transform.position = new Vector3(x , y , z);
        return made;
    }
}
