using System;
using System.Linq;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Extension helpers on GameObject and Component. They fetch a component or add it when absent,
    /// set a layer on a RectTransform and all its descendants, and filter components on an object
    /// or its children by a predicate.
    /// </summary>
    public static class ComponentExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return (component != null) ? component : gameObject.AddComponent<T>();
        }

        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }

        public static void SetLayerRecursively(this RectTransform rectTransform, int layer)
        {
            // Passing true includes inactive children, and the result also contains the
            // RectTransform itself.
            foreach (Transform child in rectTransform.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = layer;
            }
        }

        public static T[] GetComponents<T>(this GameObject gameObject, Predicate<T> match)
        {
            return gameObject.GetComponents<T>().Where(c => match(c)).ToArray();
        }

        public static T[] GetComponentsInChildren<T>(this GameObject gameObject, Predicate<T> match)
        {
            // This overload leaves out inactive children, so their components are not matched.
            return gameObject.GetComponentsInChildren<T>().Where(c => match(c)).ToArray();
        }
    }
}
