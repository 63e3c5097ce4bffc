/*
 * A serializable wrapper exposing one inspector-assigned AudioClip read-only.
 */
using System;
using UnityEngine;

namespace HardCore.Unity
{
	[Serializable]
	public class HardCoreAudioClip
	{
		[SerializeField]
		private AudioClip clip;

		public AudioClip Clip
		{
			get { return this.clip; }
		}
	}
}
