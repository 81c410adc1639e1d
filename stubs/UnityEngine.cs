// Stand-in for the Unity engine: plain objects, components and asset bundles, only what FemPaladin and the example call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal static T Awake<T>(T o)
        {
            o.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(o, null);
            return o;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class Transform : Component
    {
        public Transform parent;
        public List<Transform> children = new List<Transform>();
    }

    public class MonoBehaviour : Component { }

    public class Renderer : Component { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones;
    }

    public class Mesh : Object { }

    public class Sprite : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => Awake(new T());
    }

    public class GameObject : Object
    {
        public Transform transform;
        private List<Component> components = new List<Component>();

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.parent = parent?.transform;
            parent?.transform.children.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            return Awake(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// includeInactive is ignored, since objects here have no active state; Unity skips
        /// inactive children unless it is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }

    public class AssetBundle : Object
    {
        private string[] assetNames;

        /// <summary>
        /// The stream is read as text with one asset name per line, unlike Unity's binary bundles,
        /// and LoadAsset then makes an empty object named after the file.
        /// </summary>
        public static AssetBundle LoadFromStream(Stream stream) =>
            new AssetBundle { assetNames = new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) };

        public T LoadAsset<T>(string name) where T : Object, new() =>
            assetNames.Contains(name) ? new T { name = Path.GetFileNameWithoutExtension(name) } : null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
