/*
 * Asset that describes a book: a background sprite, an ordered list of pages, each pairing a
 * resource reference with a thumbnail, and a rule for how many hidden objects it holds. Read-only
 * properties derive page count, a thumbnail array and the hidden-object count from these fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Acronym
{
	public class BookAsset : ScriptableObject
	{
		public enum HiddenObjectAllocation
		{
			OnePerPage,
			SpecifyCount
		}

		[Serializable]
		public class Page
		{
			public ResourceReference page;
			public Sprite            thumbnail;
		}

		public Sprite      bgSprite;
		public List<Page>  pages;
		public bool        recordable;

		[Header( "Hidden Objects" )]
		public HiddenObjectAllocation ObjectAllocation = HiddenObjectAllocation.OnePerPage;
		[MinValue( 0 )]public int HiddenObjectSpecifiedCount;

		public int PageCount
		{
			get
			{
				return pages.Count;
			}
		}

		public Sprite[] Thumbnails
		{
			get
			{
				// Builds a new array on every call, in page order; entries are null where a page
				// has no thumbnail.
				var imgArr = new Sprite[pages.Count];
				for ( var i = 0; i < pages.Count; i++ )
				{
					imgArr[i] = pages[i].thumbnail;
				}
				return imgArr;
			}
		}

		public ResourceReference this[int index]
		{
			get
			{
				// Out-of-range indexes return null rather than throwing.
				if ( index >= 0 && index < PageCount )
				{
					return pages[index].page;
				}
				return null;
			}
		}

		public int HiddenObjectCount
		{
			get
			{
				// Example: with OnePerPage and 12 pages the count is 12. With SpecifyCount, the
				// inspector value is used whatever the page count.
				return (ObjectAllocation == HiddenObjectAllocation.OnePerPage) ? PageCount : HiddenObjectSpecifiedCount;
			}
		}

		public event Action<BookAsset> OnUpdateAllSpecifiedBookCounts; 

		[ContextMenu("Update All Specified Book Counts")]
		private void UpdateAllSpecifiedBookCounts()
		{
			// Raises the event with this asset to any subscribers; nothing happens when none are
			// attached.
			if ( OnUpdateAllSpecifiedBookCounts != null ) OnUpdateAllSpecifiedBookCounts( this );
		}
	}
}
