/*
 * Returns the GameObject's existing component of type T, or adds a new one when none is present.
 */
using UnityEngine;

namespace GameFoundation.Extension
{
    public static class GameObjectExtension
    {
        public static T TryAddComponent<T>(this GameObject go) where T : Component
        {
            var component = go.GetComponent<T>();
            if (component != null)
            {
                return component;
            }

            return go.AddComponent<T>();
        }
    }
}
