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
		Minigame,

		// The names the app's states and screens give the same kinds
		Video = Song,
		Story = Storybook,
		Examination = Exam,

		// App links, quiz questions and interactive object matching
		AppLink = 5,
		QuizQuestion,
		ContentInteractiveObjectMatching
	}

	/// <summary>
	/// Defines the storybook media sub types (a storybook content's MediaSubType) that the app plays apart.
	/// </summary>
	public static class MediaSubType {

		// Picture books played by WelveTro
		public const int Welvetro = 1;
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
