// Stand-in for the Unity engine: scenes and the SceneManager (loads run the builders registered in StandIn.Engine.Scenes).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal readonly string name;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool isLoaded = true;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data != null ? data.name : null; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public int handle
        {
            get { return data != null ? data.handle : 0; }
        }

        public GameObject[] GetRootGameObjects()
        {
            // A scene that is not loaded gives an empty array here; Unity throws an
            // ArgumentException when the scene is not loaded.
            return data != null ? data.roots.Where(g => g).ToArray() : new GameObject[0];
        }

        internal SceneData Data
        {
            get { return data; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && (Scene)other == this;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < Engine.BuildScenes.Count ? Engine.BuildScenes[buildIndex] : "";
        }
    }

    public static class SceneManager
    {
        public static int sceneCount
        {
            get { return Engine.loadedScenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Engine.activeScene = scene.Data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Engine.loadedScenes[index]);
        }

        /// <summary>
        /// Matches only the exact scene name; Unity's GetSceneByName also accepts the scene's path.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.loadedScenes.FirstOrDefault(s => s.name == name));
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueLoad(sceneName, mode);
        }

        /// <summary>
        /// Unloads even the only loaded scene, which leaves no active scene; Unity refuses to
        /// unload the last loaded scene.
        /// </summary>
        public static bool UnloadScene(string sceneName)
        {
            SceneData scene = Engine.loadedScenes.FirstOrDefault(s => s.name == sceneName);
            if (scene == null)
            {
                return false;
            }
            Engine.Unload(scene);
            return true;
        }

        public static bool UnloadScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Engine.Unload(scene.Data);
            return true;
        }
    }
}
