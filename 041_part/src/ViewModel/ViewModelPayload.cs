using System.Collections.Generic;
using UnityEngine;

namespace MVVM.ViewModel
{
    /// <summary>
    /// Payload data of a game object, such as the ID of the entry a list view model made it for; each item is
    /// referenced by a unique string ID.
    /// </summary>
    [AddComponentMenu("")]
    public class ViewModelPayload : MonoBehaviour
    {
        private Dictionary<string, object> payloads = new Dictionary<string, object>();

        /// <summary>
        /// Gets the payload with the ID, or null when there is none.
        /// </summary>
        public object GetPayload(string id)
        {
            object payload;
            payloads.TryGetValue(id, out payload);
            return payload;
        }

        /// <summary>
        /// Sets the payload with the ID.
        /// </summary>
        public void SetPayload(string id, object payload)
        {
            payloads[id] = payload;
        }
    }

    /// <summary>
    /// Payload data on game objects, kept in their <see cref="ViewModelPayload"/> component.
    /// </summary>
    public static class PayloadHelper
    {
        /// <summary>
        /// Gets the payload with the ID from the game object, or null when there is none.
        /// </summary>
        public static object GetPayload(GameObject gameObject, string id)
        {
            ViewModelPayload payload = gameObject.GetComponent<ViewModelPayload>();
            return payload != null ? payload.GetPayload(id) : null;
        }

        /// <summary>
        /// Gets the payload with the ID from the behaviour's game object, or null when there is none.
        /// </summary>
        public static object GetPayload(MonoBehaviour monoBehaviour, string id)
        {
            return GetPayload(monoBehaviour.gameObject, id);
        }

        /// <summary>
        /// Sets the payload with the ID on the game object, adding its ViewModelPayload component if needed.
        /// </summary>
        public static void SetPayload(GameObject gameObject, string id, object data)
        {
            ViewModelPayload payload = gameObject.GetComponent<ViewModelPayload>();
            if (payload == null)
            {
                payload = gameObject.AddComponent<ViewModelPayload>();
            }

            payload.SetPayload(id, data);
        }

        /// <summary>
        /// Sets the payload with the ID on the behaviour's game object.
        /// </summary>
        public static void SetPayload(MonoBehaviour monoBehaviour, string id, object data)
        {
            SetPayload(monoBehaviour.gameObject, id, data);
        }
    }
}
