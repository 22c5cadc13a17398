// Stand-in for UnityEngine, the game's engine (a host, not served here): named objects with
// children and components, renderers, textures and the PNG size, as far as the plug-in needs them.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // A copy of the object with its components and, all the way down, its children.
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            foreach (Component component in original.components)
                copy.Attach((Component)component.MemberwiseClone());
            copy.children.AddRange(original.children.Select(Instantiate));
            return copy;
        }
    }

    public class GameObject : Object
    {
        public readonly List<GameObject> children = [];
        internal readonly List<Component> components = [];

        public GameObject(string name) => this.name = name;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class Renderer : Component { }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture2D(int width, int height) : Object
    {
        public int width = width, height = height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public static class ImageConversion
    {
        // Takes the size from the PNG's header; data that is no PNG gives false and leaves the texture.
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            byte[] signature = [0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10];
            if (data.Length < 24 || !data.Take(8).SequenceEqual(signature))
                return false;
            tex.width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            tex.height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
    }
}
