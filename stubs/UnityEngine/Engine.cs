// A plain stand-in of the Unity engine, not the engine: the frame loop, time, input, saved values,
// the application and scene loading, with only the members that the game's scripts, LeanTween and
// the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The engine's loop, which the host drives one frame at a time.
    public static class Engine
    {
        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator steps;
            internal float at;
            internal int frame;
        }

        internal static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<Routine> routines = new List<Routine>();
        internal static AsyncOperation loading;
        static int frame;

        // Moves time on, then runs Start, Update, the invokes that are due, the coroutines whose wait
        // is over, and a scene load that was allowed to activate.
        public static void Frame(float seconds)
        {
            frame++;
            Time.time += seconds;

            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>(true);

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.running && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.running && behaviour.started)
                {
                    behaviour.Call("Update");
                }
            }

            foreach (var call in invokes.Where(c => c.at <= Time.time).ToArray())
            {
                invokes.Remove(call);

                if (!call.owner.gameObject.destroyed)
                {
                    call.owner.Call(call.method);
                }
            }

            foreach (Routine routine in routines.Where(r => r.at <= Time.time && r.frame < frame).ToArray())
            {
                Resume(routine);
            }

            if (loading != null && loading.allowSceneActivation)
            {
                string name = loading.sceneName;
                loading = null;
                SceneManager.LoadScene(name);
            }
        }

        // A WaitForSeconds waits that long; any other value waits for the next frame.
        internal static void Resume(Routine routine)
        {
            routines.Remove(routine);

            if (routine.owner.gameObject.destroyed || !routine.steps.MoveNext())
            {
                return;
            }

            routine.at = Time.time + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0);
            routine.frame = frame;
            routines.Add(routine);
        }

        // Drops every object, kept ones too, the time, the saved values and what is pending, so that
        // a test starts from nothing.
        public static void Reset()
        {
            foreach (GameObject gameObject in GameObject.all)
            {
                gameObject.destroyed = true;
            }

            GameObject.all.Clear();
            invokes.Clear();
            routines.Clear();
            loading = null;
            Time.time = 0;
            PlayerPrefs.DeleteAll();
            SceneManager.active = new Scene();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Input
    {
        // The host holds it for one frame.
        public static bool anyKey;
    }

    public static class Application
    {
        public static event Action quitting;

        // Raises quitting; the process goes on, and the host decides what to do.
        public static void Quit() => quitting?.Invoke();
    }

    // Saved values, kept in memory.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static T Get<T>(string key , T defaultValue) => values.TryGetValue(key , out object value) && value is T found ? found : defaultValue;

        public static int GetInt(string key , int defaultValue = 0) => Get(key , defaultValue);

        public static float GetFloat(string key , float defaultValue = 0) => Get(key , defaultValue);

        public static string GetString(string key , string defaultValue = "") => Get(key , defaultValue);

        public static void SetInt(string key , int value) => values[key] = value;

        public static void SetFloat(string key , float value) => values[key] = value;

        public static void SetString(string key , string value) => values[key] = value;

        public static void DeleteAll() => values.Clear();
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        internal string sceneName;

        // The load is made at the end of the first frame in which this is true.
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene active;

        // Raised after each load; the host builds the scene's objects here.
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // Drops the objects of the scene but those kept by DontDestroyOnLoad, then makes the named
        // scene the active one.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject gameObject in GameObject.all.Where(g => !g.Kept).ToArray())
            {
                gameObject.destroyed = true;
                GameObject.all.Remove(gameObject);
            }

            active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(active , LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName , LoadSceneMode mode)
        {
            Engine.loading = new AsyncOperation { sceneName = sceneName };
            return Engine.loading;
        }
    }
}
