/*
 * Turns configured animator state names into hashes on Awake and lets subclasses test a state hash
 * against them. It also keeps a private delegate behind an overridable event and fires it from
 * TriggerResponse.
 */
using UnityEngine;

namespace Character
{
	public abstract class ResponseBehaviour : MonoBehaviour
	{
		[SerializeField, Tooltip("All the states that should care about this specific behaviour.")]
		string[] animatorStates;

		public delegate void ResponseDelegate(ResponseType responseType);

		int[] animatorStateHashes;


		ResponseDelegate onResponseInvoker;

		protected virtual void Awake()
		{
			animatorStateHashes = new int[animatorStates.Length];
			for (int i = 0; i < animatorStateHashes.Length; i++)
			{
				animatorStateHashes[i] =
					Animator.StringToHash(
						animatorStates[i]);
			}
		}
		/// <summary>
		/// This is a linear scan, so an empty list matches nothing.
		/// </summary>
		public bool ValidStateHash(int hash)
		{
			for (int i = 0; i < animatorStateHashes.Length; i++)
			{
				if (animatorStateHashes[i] == hash)
				{
					return true;
				}
			}
			return false;
		}

		public void TriggerResponse(ResponseType responseType)
		{
			// With no subscribers this does nothing.
			onResponseInvoker?.Invoke(responseType);
		}

		public virtual event ResponseDelegate OnResponse
		{
			add
			{
				onResponseInvoker += value;
			}
			remove
			{
				onResponseInvoker -= value;
			}
		}
	}
}
