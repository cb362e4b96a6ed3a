// Stand-in for the Unity engine's UnityEngine.dll, which can't be had here: only the members that
// the plug-in, its loader, the game's stand-in and the example call.
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The base of everything the engine holds by name
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the object, naming the copy "(Clone)" as the engine does
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var clone = (T)original.MemberwiseClone();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        /// <summary>
        /// Destroying a component first disables it, which sends it OnDisable
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.Send("OnDisable");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// A component goes by the name of its game object
        /// </summary>
        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        /// <summary>
        /// Calls the engine message of that name, as the engine does, whatever its access
        /// </summary>
        internal void Send(string message)
        {
            GetType()
                .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        public GameObject(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Adds a component to this object and sends it Awake
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            component.Send("Awake");
            return component;
        }
    }

    public struct Vector2
    {
        public float x;

        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// A float between min and max, both ends included
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(_random.Next() / (double)(int.MaxValue - 1));
        }
    }
}
