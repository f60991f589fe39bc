// Stand-in for the Unity engine: ScriptableObject, TextAsset and Resources. Data ships in game/Resources as
// JSON (ScriptableObjects) or .txt (TextAssets); art is a blank placeholder.
using System;
using System.IO;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }
    }

    public static class Resources
    {
        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && File.Exists(file + ".json"))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(systemTypeInstance);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                so.name = name;
                return so;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
            {
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
            }
            if (systemTypeInstance.IsAbstract || systemTypeInstance == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(TextAsset))
            {
                return null;
            }
            // A type with no file here still gets a blank instance named after the path, where
            // Unity returns null for a missing asset.
            Object placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
            placeholder.name = name;
            return placeholder;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        /// <summary>
        /// Loads at once and is already done when returned here; Unity finishes a ResourceRequest
        /// later.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.loaded = Load(path, type);
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Does nothing here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            return Load(path, type);
        }
    }
}
