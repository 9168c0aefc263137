// Stand-in for the Unity engine (not rebuilt): objects, components and their hierarchy, materials,
// shaders, asset bundles and the log, as far as the plug-in and the start use them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        /// <summary>Adds a component, then calls its Awake, public or not, as the engine does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { name = name, gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.Find(c => c is T) as T;
        }

        /// <summary>
        /// The components of this object, then of its children depth first, in hierarchy order.
        /// Nothing here is ever inactive, so every one is returned.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var found = new List<T>();
            AddComponentsInChildren(found);
            return found.ToArray();
        }

        private void AddComponentsInChildren<T>(List<T> found) where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.AddComponentsInChildren(found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
        // The shaders loaded in the running game: the game's own deferred standard shader.
        private static readonly Shader[] loaded = { new Shader { name = "Hopoo Games/Deferred/Standard" } };

        /// <summary>The loaded shader of that name, else null.</summary>
        public static Shader Find(string name)
        {
            return Array.Find(loaded, shader => shader.name == name);
        }
    }

    /// <summary>
    /// A bundle of assets. Its stand-in form is text: one asset path per line, '#' starting a
    /// comment. Each asset is created on its first load, named after its file.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0 && !line.StartsWith("#"))
                    {
                        bundle.assets[line] = null;
                    }
                }
            }
            return bundle;
        }

        /// <summary>The asset of that path as a T, the same object every time; null when the bundle does not hold it.</summary>
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            if (!assets.TryGetValue(name, out Object asset))
            {
                return null;
            }
            if (asset == null)
            {
                string file = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                asset = assets[name] = new T { name = file.Substring(0, file.LastIndexOf('.')) };
            }
            return asset as T;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On = 1
    }
}
