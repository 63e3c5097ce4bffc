using System;

using WelveTro.Pages;

using UnityEngine;


namespace WelveTro.Assets
{
    /// <summary>
    /// A Unity asset containing easily serializable book data.
    /// </summary>
    [CreateAssetMenu(
        fileName = "NewBook",
        menuName = "WelveTro/Book Asset",
        order = 150)]
    public sealed class BookAsset : ScriptableObject
    {
        /*
         * Fields
         */

        /// <summary>
        /// The default name for new books.
        /// </summary>
        private const string DefaultBookName = "New Book";

        /// <summary>
        /// The display name of this book. Only applies in special builds.
        /// </summary>
        [Tooltip("The display name for this book. Only shown in special builds.")]
        [SerializeField]
        private string displayName = DefaultBookName;

        /// <summary>
        /// The pages of this book.
        /// </summary>
        [Tooltip("The pages of this book.")]
        [SerializeField]
        private BookPage[] pages;


        /*
         * Properties
         */

        /// <summary>
        /// Gets or sets the display name of the book. Only applies in special builds.
        /// </summary>
        /// 
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the number of pages in the book.
        /// </summary>
        /// 
        /// <value>
        /// The page count.
        /// </value>
        public int PageCount
        {
            get
            {
                return pages == null ? 0 : pages.Length;
            }
        }

        /// <summary>
        /// Gets or sets the pages in the book.
        /// </summary>
        /// 
        /// <value>
        /// The pages.
        /// </value>
        public BookPage[] Pages
        {
            get
            {
                return pages;
            }
            set
            {
                pages = value ?? new BookPage[0];
            }
        }


        /*
         * Methods
         */

        /// <summary>
        /// Gets the page at the given index.
        /// </summary>
        /// 
        /// <param name="index">
        /// The page index.
        /// </param>
        /// 
        /// <returns>
        /// The page.
        /// </returns>
        public BookPage GetPage(int index)
        {
            if (pages != null && index >= 0 && index < pages.Length)
            {
                return pages[index];
            }
            else
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
