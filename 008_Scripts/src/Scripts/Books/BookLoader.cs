using WelveTro.Assets;
using System.Collections;
using UnityEngine;

namespace WelveTro.Books
{
	/// <summary>
	/// Completely loads a <see cref="Book"/> asynchronously using a <see cref="BookAsset"/>.
	/// </summary>
	public sealed class BookLoader : MonoBehaviour
	{
		/// <summary>
		/// The book to use.
		/// </summary>
		public Book Book
		{
			get
			{
				return book;
			}
			set
			{
				book = value;
			}
		}

		/// <summary>
		/// The book asset to load.
		/// </summary>
		public BookAsset BookAsset
		{
			get
			{
				return bookAsset;
			}
			set
			{
				bookAsset = value;
			}
		}

		/// <summary>
		/// If the book is currently loading or not.
		/// </summary>
		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
		}

		/// <summary>
		/// The book to use.
		/// </summary>
		[Tooltip("The book to use.")]
		[SerializeField]
		private Book book;

		/// <summary>
		/// The book asset to load.
		/// </summary>
		[Tooltip("The book asset to load.")]
		[SerializeField]
		private BookAsset bookAsset;

		/// <summary>
		/// If loading or not.
		/// </summary>
		private bool isLoading = false;

		/// <summary>
		/// Coroutine for loading the book.
		/// </summary>
		private IEnumerator Start()
		{
			isLoading = false;
			if (book != null && bookAsset != null)
			{
				isLoading = true;
				yield return book.LoadAsync(bookAsset);
				isLoading = false;
			}
		}
	}
}
