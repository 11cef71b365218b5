using System;
using System.Reflection;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// What the scene files hold in the engine: objects, components and their serialized values.
    /// </summary>
    internal static class Build
    {
        public static GameObject Obj(string name, Transform parent, bool active = true, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A UI object: it has a RectTransform.</summary>
        public static GameObject Ui(string name, Transform parent, bool active = true) =>
            Obj(name, parent, active, typeof(RectTransform));

        public static T Add<T>(this GameObject go, params object[] fields) where T : Component =>
            Engine.Set(go.AddComponent<T>(), fields);

        /// <summary>A value of a serialized nested type, private ones too.</summary>
        public static object Nested(Type owner, string name, params object[] fields) =>
            Engine.Set(Activator.CreateInstance(owner.GetNestedType(name, BindingFlags.Public | BindingFlags.NonPublic)), fields);

        public static Array ArrayOf(Type owner, string name, params object[] items)
        {
            var array = Array.CreateInstance(owner.GetNestedType(name, BindingFlags.Public | BindingFlags.NonPublic), items.Length);
            Array.Copy(items, array, items.Length);
            return array;
        }

        public static Sprite Sprite(string name) => new Sprite {name = name};

        public static AudioClip Clip(string name, float length) => new AudioClip {name = name, length = length};
    }
}
