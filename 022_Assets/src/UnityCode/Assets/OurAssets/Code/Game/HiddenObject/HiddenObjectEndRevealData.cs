/*
 * Immutable pair of a number and its audio clips. The clips are copied into a private list, so
 * later changes to the caller's array don't affect it.
 */
using System.Collections.Generic;
using HardCore.Unity;

namespace Acronym.HiddenObjectGame
{
	public class HiddenObjectEndRevealData
	{
		readonly int number;
		readonly List<HardCoreAudioClip> clips;

		public HiddenObjectEndRevealData(int number, params HardCoreAudioClip[] clips)
		{
			this.number = number;
			this.clips = new List<HardCoreAudioClip>(clips);
		}

		public int Number { get { return number; } }
		public IEnumerable<HardCoreAudioClip> Clips { get { return clips; } }
	}
}
