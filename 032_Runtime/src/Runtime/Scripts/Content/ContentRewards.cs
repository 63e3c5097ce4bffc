/*
 * Keeps earned stickers as a set of content IDs and stars as a count per content ID. Each consume
 * method hands back one entry and removes it, returning 0 or a default pair when nothing is left.
 */
using System.Collections.Generic;
using System.Linq;

namespace LibraryContent
{
	public class ContentRewards
	{
		#region Private Members

		private HashSet<int> completedStickers;
		private Dictionary<int, int> starsPerID;
		#endregion // Private Member

		#region Public Methods

		public ContentRewards()
		{
			completedStickers = new HashSet<int>();
			starsPerID = new Dictionary<int, int>();
		}

		public void RewardSticker(int contentID)
		{
			completedStickers.Add(contentID);
		}

		public void RewardStars(int contentID, int count)
		{
			// Overwrites any earlier count for the same ID rather than adding to it.
			starsPerID[contentID] = count;
		}

		public void ResetStickers()
		{
			completedStickers.Clear();
		}

		public void ResetStars()
		{
			starsPerID.Clear();
		}

		public int StickerCount()
		{
			return completedStickers.Count;
		}

		public int StarCount()
		{
			// Number of content IDs holding stars, not the sum of their counts.
			return starsPerID.Count;
		}

		public int ConsumeSticker()
		{
			if (completedStickers.Count == 0)
			{
				return 0;
			}

			// Which ID comes first follows HashSet enumeration order, which is not defined.
			var contentIDtoConsume = completedStickers.First();
			completedStickers.Remove(contentIDtoConsume);

			return contentIDtoConsume;
		}

		public KeyValuePair<int, int> ConsumeStar()
		{
			KeyValuePair<int, int> nextStar = default(KeyValuePair<int, int>);
			if (starsPerID.Count > 0)
			{
				nextStar = starsPerID.FirstOrDefault();
				starsPerID.Remove(nextStar.Key);
			}

			return nextStar;
		}
	}
	#endregion // Public Methods
}
