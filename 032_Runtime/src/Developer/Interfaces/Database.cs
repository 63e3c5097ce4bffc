using System;

namespace LibraryContent.Database {

	/// <summary>
	/// Defines the different possible media types for a content asset.
	/// </summary>
	public enum MediaType : int {
		
		// Songs
		Song,

		// Storybooks
		Storybook,
		
		// Activities - see ActivityMediaSubType enumeration for types
		Activity,
		
		// Quizzes
		Exam,

		// Mini-games
		Minigame
	}

	/// <summary>
	/// Defines the different possible activity types.
	/// </summary>
	public enum ActivityMediaSubType : int {
		
		// Common Activities - may be targeted towards categories of content
		Introduce,
		Record,
		Trace,
		Fusebox,
		Sorting,
		DotToDot,
		FillPaint,
		Puzzle,
		Memory,
		WhatIsThis,
		Spelling,
		Build,
		WhatPicture,
		Counting,
	}

	/// <summary>
	/// Defines the different possible asset types.
	/// </summary>
	public enum AssetType : int {
		
		/// <summary>
		/// Video assets.
		/// </summary>
		Video = 0,

		/// <summary>
		/// Audio / sound assets.
		/// </summary>
		Audio = 1,

		/// <summary>
		/// Image / texture / photo assets.
		/// </summary>
		Image = 2,

		/// <summary>
		/// Document assets (such as PDFs or whatever we need).
		/// </summary>
		Document = 3,
	
		/// <summary>
		/// Asset bundles.
		/// </summary>
		AssetBundle = 4,

		/// <summary>
		/// Database assets.
		/// </summary>
		Database = 5
	}

	/// <summary>
	/// Defines the different possible asset version platforms.
	/// </summary>
	public enum AssetPlatform : int {
		
		/// <summary>
		/// Format shared by Android and iOS, or an otherwise shared asset.
		/// </summary>
		Shared = 0,

		/// <summary>
		/// Android-specific asset version.
		/// </summary>
		Android = 1,

		/// <summary>
		/// iOS-specific asset version.
		/// </summary>
		iOS = 2,

		/// <summary>
		/// Standalone (e.g. Windows/Mac) specific asset version.
		/// </summary>
		Standalone = 3
	}
}
