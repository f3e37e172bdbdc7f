// Stands in for the Unity engine's player loop, which the host program (Player/, tests/) drives.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Starts a fresh world on the calling thread (the main thread): destroys what a previous
        /// world left, names the console log file and the PlayerPrefs file (loaded from it), installs the
        /// main-thread SynchronizationContext, resets Time.</summary>
        public static void Boot(string logPath = "Player.log", string prefsPath = "PlayerPrefs.json")
        {
            World.DestroyAll();
            World.context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(World.context);
            Time.Reset();
            Debug.Open(logPath);
            PlayerPrefs.Open(prefsPath);
        }

        /// <summary>One frame: sets Time.deltaTime, runs due Starts, the Updates, due delayed Destroys,
        /// then the continuations posted to the main thread.</summary>
        public static void Frame(float deltaTime) => World.Frame(deltaTime);

        /// <summary>The scene's root GameObjects, in creation order.</summary>
        public static IReadOnlyList<GameObject> Roots => World.roots;

        /// <summary>Quitting: destroys every object (OnDisable and OnDestroy run), saves PlayerPrefs.</summary>
        public static void Quit()
        {
            World.DestroyAll();
            PlayerPrefs.Save();
        }
    }
}
