/*
 * Turns ResponseType values into Animator triggers. In Awake, ResponseListener subscribes to the
 * OnResponse event of every ResponseBehaviour on the same GameObject. It also hashes each
 * configured Response's enum name once. When a type is raised, the matching entry's hash fires the
 * trigger of the same name. OnDestroy removes the subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Character
{
    [Serializable]
    public class Response : IEquatable<ResponseType>
    {
        /// <summary>
        /// The hash comes from responseType.ToString(), so the Animator trigger must be named
        /// exactly like the enum member.
        /// </summary>
        [Tooltip("The exact string of the state, as defined in a Mecanim animator controller.")]
        public ResponseType responseType;

        /// <summary>
        /// Filled in by ResponseListener.Awake; it stays 0 until then.
        /// </summary>
        public int StringHash { get; set; }

        public bool Equals(ResponseType other)
        {
            return this.responseType == other;
        }
    }

    [RequireComponent(typeof(Animator))]
    public class ResponseListener : MonoBehaviour
    {
        [SerializeField, Tooltip("This array must contain all the responses that this response listener should trigger.")]
        private Response[] responses;
        private Animator animator;
        private ResponseBehaviour[] responseBehaviours;

        private void Awake()
        {
            this.animator = GetComponent<Animator>();
            this.responseBehaviours = GetComponents<ResponseBehaviour>();

            for (int i = 0; i < this.responseBehaviours.Length; i++)
            {
                this.responseBehaviours[i].OnResponse += this.TriggerResponse;
            }
            for (int i = 0; i < this.responses.Length; i++)
            {
                this.responses[i].StringHash = Animator.StringToHash(this.responses[i].responseType.ToString());
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < this.responseBehaviours.Length; i++)
            {
                this.responseBehaviours[i].OnResponse -= this.TriggerResponse;
            }
        }

        /// <summary>
        /// The loop does not stop at the first match, so when several entries share a type, the
        /// last one wins. A type with no entry is ignored silently.
        /// </summary>
        public void TriggerResponse(ResponseType responseType)
        {
            Response response = null;
            for (int i = 0; i < this.responses.Length; i++)
            {
                if (this.responses[i].Equals(responseType))
                {
                    response = this.responses[i];
                }
            }

            if (response != null)
            {
                this.animator.SetTrigger(response.StringHash);
            }
        }
    }

    public enum NoiseType
    {
        Rotation,
        Position,
        Combined
    }

    public enum ResponseType
    {
        NewTarget,
        LostTarget,
        LookAt,
        Right,
        Wrong,
        Success,
        Greeting,
        ActionStart
    } // ResponseType
} // Character namespace
