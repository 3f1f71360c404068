// Stand-in for the game engine's UI, text, timeline and scene modules (see README): only what the
// scripts in src/ use, and the scene registry that the console start fills.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : MonoBehaviour
    {
        public double time;
        public bool playing;

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        void Update()
        {
            if (playing)
            {
                time += Time.deltaTime;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// What makes each scene's objects, by scene name; the host registers them.
        /// </summary>
        public static Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        internal static string pending = null;

        /// <summary>
        /// At the end of the frame every object not kept by DontDestroyOnLoad goes and the scene is made.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                throw new KeyNotFoundException("No scene named '" + sceneName + "' is registered");
            }
            pending = sceneName;
        }
    }
}
