/*
 * Declares the in-memory records that the meta table loaders fill from SQLite rows, each made of
 * auto-properties plus a constructor that sets defaults. The defaults are zero for numbers, false
 * for the one bool, string.Empty for strings and new empty collections for the list and dictionary
 * properties, so a freshly built record has no null members. Every class has a Mid property. The
 * loaders copy a row into a record and use its Mid as the dictionary key, so Mid values must be
 * unique within a table. The key type varies: int, string, or long for the weather classes.
 */
using System;
using System.Collections.Generic;

namespace SolvoVex
{
	/// <summary>
	/// Holds only its key, which MetaTableAdminRole.Load copies from the admin_role_mid column.
	/// </summary>
	public class MetaInfoAdminRole
	{
		public MetaInfoAdminRole()
		{
			AdminRoleMid = 0;
		}

		public int AdminRoleMid { get; set; }
	}

	/// <summary>
	/// Keyed by the string ApiKeysMid, with Comment copied alongside it unchanged.
	/// </summary>
	public class MetaInfoApiKeys
	{
		public MetaInfoApiKeys()
		{
			ApiKeysMid = string.Empty;
			Comment = string.Empty;
		}

		public string ApiKeysMid { get; set; }
		public string Comment { get; set; }
	}

	/// <summary>
	/// IsPlatformSpecific is a bool here although the table stores an integer;
	/// MetaTableAssetFile.Load turns only 1 into true.
	/// </summary>
	public class MetaInfoAssetFile
	{
		public MetaInfoAssetFile()
		{
			AssetFileMid = 0;
			Name = string.Empty;
			IsPlatformSpecific = false;
			AssetType = 0;
			MimeType = string.Empty;
		}

		public int AssetFileMid { get; set; }
		public string Name { get; set; }
		public bool IsPlatformSpecific { get; set; }
		public int AssetType { get; set; }
		public string MimeType { get; set; }
	}

	/// <summary>
	/// Mirrors meta_info_asset_file_version_tmp property for property. Size is long, so values
	/// above int.MaxValue (2,147,483,647) still fit, while Crc stays an int.
	/// </summary>
	public class MetaInfoAssetFileVersion
	{
		public MetaInfoAssetFileVersion()
		{
			AssetFileVersionMid = 0;
			AssetFileMid = 0;
			Platform = string.Empty;
			Version = 0;
			Crc = 0;
			Size = 0;
			CompatibilityVersion = 0;
		}

		public int AssetFileVersionMid { get; set; }
		public int AssetFileMid { get; set; }
		public string Platform { get; set; }
		public int Version { get; set; }
		public int Crc { get; set; }
		public long Size { get; set; }
		public int CompatibilityVersion { get; set; }
	}

	/// <summary>
	/// Pairs a file name with update data for three variants, 2d, 3d and Ani, all kept as plain
	/// strings alongside Course, Path, Keywords, Sightword and Nemie.
	/// </summary>
	public class MetaInfoRealdataAssetsGraphicList
	{
		public MetaInfoRealdataAssetsGraphicList()
		{
			RealdataAssetsGraphicListMid = 0;
			Course = string.Empty;
			Path = string.Empty;
			Keywords = string.Empty;
			Sightword = string.Empty;
			Nemie = string.Empty;
			FileName2d = string.Empty;
			UpdateData2d = string.Empty;
			FileName3d = string.Empty;
			UpdateData3d = string.Empty;
			FileNameAni = string.Empty;
			UpdateDataAni = string.Empty;
		}

		public int RealdataAssetsGraphicListMid { get; set; }
		public string Course { get; set; }
		public string Path { get; set; }
		public string Keywords { get; set; }
		public string Sightword { get; set; }
		public string Nemie { get; set; }
		public string FileName2d { get; set; }
		public string UpdateData2d { get; set; }
		public string FileName3d { get; set; }
		public string UpdateData3d { get; set; }
		public string FileNameAni { get; set; }
		public string UpdateDataAni { get; set; }
	}

	/// <summary>
	/// Holds five name pairs, each an Audio string beside a matching SoundFileName, for Pip, Bada,
	/// Curly, Pogo and Jess.
	/// </summary>
	public class MetaInfoRealdataAssetsSoundList
	{
		public MetaInfoRealdataAssetsSoundList()
		{
			RealdataAssetsSoundListMid = 0;
			Course = string.Empty;
			Path = string.Empty;
			Keywords = string.Empty;
			AudioPip = string.Empty;
			PipSoundFileName = string.Empty;
			AudioBada = string.Empty;
			BadaSoundFileName = string.Empty;
			AudioCurly = string.Empty;
			CurlySoundFileName = string.Empty;
			AudioPogo = string.Empty;
			PogoSoundFileName = string.Empty;
			AudioJess = string.Empty;
			JessSoundFileName = string.Empty;
		}

		public int RealdataAssetsSoundListMid { get; set; }
		public string Course { get; set; }
		public string Path { get; set; }
		public string Keywords { get; set; }
		public string AudioPip { get; set; }
		public string PipSoundFileName { get; set; }
		public string AudioBada { get; set; }
		public string BadaSoundFileName { get; set; }
		public string AudioCurly { get; set; }
		public string CurlySoundFileName { get; set; }
		public string AudioPogo { get; set; }
		public string PogoSoundFileName { get; set; }
		public string AudioJess { get; set; }
		public string JessSoundFileName { get; set; }
	}

	/// <summary>
	/// The key is the string BundleMid, while Id is a separate int. The current, minimum and
	/// maximum versions are independent ints that all start at 0.
	/// </summary>
	public class MetaInfoBundle
	{
		public MetaInfoBundle()
		{
			BundleMid = string.Empty;
			Id = 0;
			CurrentVersion = 0;
			MinimumVersion = 0;
			MaximumVersion = 0;
		}

		public string BundleMid { get; set; }
		public int Id { get; set; }
		public int CurrentVersion { get; set; }
		public int MinimumVersion { get; set; }
		public int MaximumVersion { get; set; }
	}

	/// <summary>
	/// AssetFileMidList holds ints of the same type as MetaInfoAssetFile.AssetFileMid. Both
	/// collections start empty rather than null, so Add works on a new record. Parameters stores
	/// object values, so readers must cast each one.
	/// </summary>
	public class MetaInfoContent
	{
		public MetaInfoContent()
		{
			ContentMid = 0;
			LearningPathMid = 0;
			NodeIndex = 0;
			IndexInNode = 0;
			Name = string.Empty;
			MediaType = 0;
			MediaSubtype = 0;
			IconFileId = 0;
			AssetFileMidList = new List<int>();
			Parameters = new Dictionary<string, object>();
		}

		public int ContentMid { get; set; }
		public int LearningPathMid { get; set; }
		public int NodeIndex { get; set; }
		public int IndexInNode { get; set; }
		public string Name { get; set; }
		public int MediaType { get; set; }
		public int MediaSubtype { get; set; }
		public int IconFileId { get; set; }
		public List<int> AssetFileMidList { get; set; }
		public Dictionary<string, object> Parameters { get; set;}
	}

	/// <summary>
	/// SubjectMid is an int like MetaInfoSubject.SubjectMid. LegacyId and SystemName are strings
	/// kept apart from Name.
	/// </summary>
	public class MetaInfoCourse
	{
		public MetaInfoCourse()
		{
			CourseMid = 0;
			LegacyId = string.Empty;
			SubjectMid = 0;
			SystemName = string.Empty;
			Name = string.Empty;
			Period = 0;
			IconFileId = 0;
		}

		public int CourseMid { get; set; }
		public string LegacyId { get; set; }
		public int SubjectMid { get; set; }
		public string SystemName { get; set; }
		public string Name { get; set; }
		public int Period { get; set; }
		public int IconFileId { get; set; }
	}

	/// <summary>
	/// Holds only its string key.
	/// </summary>
	public class MetaInfoCourseCountry
	{
		public MetaInfoCourseCountry()
		{
			CourseCountryMid = string.Empty;
		}

		public string CourseCountryMid { get; set; }
	}

	/// <summary>
	/// Like the graphic list above, but it keeps one file name per kind, adds fill-paint, puzzle
	/// and tracing names, and has no update-data fields.
	/// </summary>
	public class MetaInfoNdRealdataAssetsGraphicList
	{
		public MetaInfoNdRealdataAssetsGraphicList()
		{
			NdRealdataAssetsGraphicListMid = 0;
			Course = string.Empty;
			Path = string.Empty;
			Keywords = string.Empty;
			FileName2d = string.Empty;
			FileName3d = string.Empty;
			AnimationFileName = string.Empty;
			FillPaint2dFileName = string.Empty;
			FillPaint3dFileName = string.Empty;
			Puzzle2dFileName = string.Empty;
			TracingFileName = string.Empty;
		}

		public int NdRealdataAssetsGraphicListMid { get; set; }
		public string Course { get; set; }
		public string Path { get; set; }
		public string Keywords { get; set; }
		public string FileName2d { get; set; }
		public string FileName3d { get; set; }
		public string AnimationFileName { get; set; }
		public string FillPaint2dFileName { get; set; }
		public string FillPaint3dFileName { get; set; }
		public string Puzzle2dFileName { get; set; }
		public string TracingFileName { get; set; }
	}

	/// <summary>
	/// Has the same shape as MetaInfoRealdataAssetsSoundList; only the key property's name differs.
	/// </summary>
	public class MetaInfoNdRealdataAssetsSoundList
	{
		public MetaInfoNdRealdataAssetsSoundList()
		{
			NdRealdataAssetsSoundListMid = 0;
			Course = string.Empty;
			Path = string.Empty;
			Keywords = string.Empty;
			AudioPip = string.Empty;
			PipSoundFileName = string.Empty;
			AudioBada = string.Empty;
			BadaSoundFileName = string.Empty;
			AudioCurly = string.Empty;
			CurlySoundFileName = string.Empty;
			AudioPogo = string.Empty;
			PogoSoundFileName = string.Empty;
			AudioJess = string.Empty;
			JessSoundFileName = string.Empty;
		}

		public int NdRealdataAssetsSoundListMid { get; set; }
		public string Course { get; set; }
		public string Path { get; set; }
		public string Keywords { get; set; }
		public string AudioPip { get; set; }
		public string PipSoundFileName { get; set; }
		public string AudioBada { get; set; }
		public string BadaSoundFileName { get; set; }
		public string AudioCurly { get; set; }
		public string CurlySoundFileName { get; set; }
		public string AudioPogo { get; set; }
		public string PogoSoundFileName { get; set; }
		public string AudioJess { get; set; }
		public string JessSoundFileName { get; set; }
	}

	/// <summary>
	/// Pairs an int key with EnumStr, which stays a string and is not parsed into an enum here.
	/// </summary>
	public class MetaInfoError
	{
		public MetaInfoError()
		{
			ErrorMid = 0;
			EnumStr = string.Empty;
		}

		public int ErrorMid { get; set; }
		public string EnumStr { get; set; }
	}

	/// <summary>
	/// Difficult is the only int besides the key. CourseId and ContentId are strings, so they are
	/// not the same type as the int CourseMid and ContentMid keys of the course and content
	/// records.
	/// </summary>
	public class MetaInfoExerciseRead
	{
		public MetaInfoExerciseRead()
		{
			ExerciseReadMid = 0;
			CourseId = string.Empty;
			ContentId = string.Empty;
			ImageId = string.Empty;
			DataType = string.Empty;
			Difficult = 0;
			Answers = string.Empty;
			GameName = string.Empty;
			Filename = string.Empty;
			QuestionType = string.Empty;
			Comment = string.Empty;
		}

		public int ExerciseReadMid { get; set; }
		public string CourseId { get; set; }
		public string ContentId { get; set; }
		public string ImageId { get; set; }
		public string DataType { get; set; }
		public int Difficult { get; set; }
		public string Answers { get; set; }
		public string GameName { get; set; }
		public string Filename { get; set; }
		public string QuestionType { get; set; }
		public string Comment { get; set; }
	}

	/// <summary>
	/// String-keyed like MetaInfoTimezone, with Desc as free text.
	/// </summary>
	public class MetaInfoLanguage
	{
		public MetaInfoLanguage()
		{
			LanguageMid = string.Empty;
			Desc = string.Empty;
		}

		public string LanguageMid { get; set; }
		public string Desc { get; set; }
	}

	/// <summary>
	/// CourseMid is an int, the same type as MetaInfoCourse.CourseMid.
	/// </summary>
	public class MetaInfoLearningPath
	{
		public MetaInfoLearningPath()
		{
			LearningPathMid = 0;
			CourseMid = 0;
			Name = string.Empty;
		}

		public int LearningPathMid { get; set; }
		public int CourseMid { get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// All three properties are strings, the key ProductMid included.
	/// </summary>
	public class MetaInfoProduct
	{
		public MetaInfoProduct()
		{
			ProductMid = string.Empty;
			PackageBundle = string.Empty;
			ProductId = string.Empty;
		}

		public string ProductMid { get; set; }
		public string PackageBundle { get; set; }
		public string ProductId { get; set; }
	}

	/// <summary>
	/// DependencyList starts as an empty list, so dependencies can be appended without a null
	/// check.
	/// </summary>
	public class MetaInfoResourceAsset
	{
		public MetaInfoResourceAsset()
		{
			ResourceAssetMid = string.Empty;
			FileId = 0;
			DependencyList = new List<string>();
		}

		public string ResourceAssetMid { get; set; }
		public int FileId { get; set; }
		public List<string> DependencyList { get; set; }
	}

	public class MetaInfoSubject
	{
		public MetaInfoSubject()
		{
			SubjectMid = 0;
			Name = string.Empty;
			IconFileId = 0;
		}

		public int SubjectMid { get; set; }
		public string Name { get; set; }
		public int IconFileId { get; set; }
	}

	public class MetaInfoTimezone
	{
		public MetaInfoTimezone()
		{
			TimezoneMid = string.Empty;
			Desc = string.Empty;
		}

		public string TimezoneMid { get; set; }
		public string Desc { get; set; }
	}

    // Curly's Weather

	public class MetaInfoEffect
	{
		public MetaInfoEffect()
		{
			EffectMid = 0;
			Id = 0;
			GroupId = 0;
			CurrentType = 0;
			CurrentOperator = 0;
			CurrentValue = 0;
			ConditionType = 0;
			ConditionOperator = 0;
			ConditionValue = 0;
		}

		/// <summary>
		/// The weather classes use long keys, unlike the int or string keys above. The remaining
		/// fields form two triples of type, operator and value, one prefixed Current and one
		/// prefixed Condition, all plain ints with no range check here.
		/// </summary>
		public long EffectMid { get; set; }
        public int Id { get; set; }
        public int GroupId { get; set; }
		public int CurrentType { get; set; }
		public int CurrentOperator { get; set; }
		public int CurrentValue { get; set; }
        public int ConditionType { get; set; }
        public int ConditionOperator { get; set; }
        public int ConditionValue { get; set; }
	}
	
	public class MetaInfoWeather
	{
		public MetaInfoWeather()
		{
			WeatherMid = 0;
			CurrentType = 0;
			CurrentOperator = 0;
			CurrentValue = 0;
            ChangeType = 0;
            ChangeOperator = 0;
            ChangeValue = 0;
			ResultType = 0;
			ResultValue = 0;
		}

        /// <summary>
        /// Holds three groups: Current and Change each carry a type, an operator and a value, while
        /// Result has only a type and a value.
        /// </summary>
        public long WeatherMid { get; set; }
		public int CurrentType { get; set; }
        public int CurrentOperator { get; set; }
        public int CurrentValue { get; set; }
        public int ChangeType { get; set; }
        public int ChangeOperator { get; set; }
        public int ChangeValue { get; set; }
		public int ResultType { get; set; }
		public int ResultValue { get; set; }
	}

	public class MetaInfoWeatherChange
	{
		public MetaInfoWeatherChange()
		{
			WeatherChangeMid = 0;
			CurrentWeather = 0;
			TemperatureConditionOperator = 0;
			TemperatureConditionValue = 0;
			WindConditionOperator = 0;
			WindConditionValue = 0;
			ChangeWeather = 0;
		}

        /// <summary>
        /// CurrentWeather and ChangeWeather are int codes, and temperature and wind each get their
        /// own operator and value as a condition.
        /// </summary>
        public long WeatherChangeMid { get; set; }
        public int CurrentWeather { get; set; }
        public int TemperatureConditionOperator { get; set; }
        public int TemperatureConditionValue { get; set; }
        public int WindConditionOperator { get; set; }
        public int WindConditionValue { get; set; }
        public int ChangeWeather { get; set; }
	}

    public class MetaInfoTemperatureWindChangePerWeather
    {
		public MetaInfoTemperatureWindChangePerWeather()
		{
			TemperatureWindChangePerWeatherMid = 0;
			ChangedWeather = 0;
			TemperatureConditionOperator = 0;
			TemperatureConditionValue = 0;
			ChangeTemperatureValue = 0;
			WindConditionOperator = 0;
			WindConditionValue = 0;
			ChangeWindValue = 0;
		}

        /// <summary>
        /// Temperature and wind each have an operator and a value plus their own Change value, so
        /// the two are described independently for the int ChangedWeather code.
        /// </summary>
        public long TemperatureWindChangePerWeatherMid { get; set; }
        public int ChangedWeather { get; set; }
		public int TemperatureConditionOperator { get; set; }
        public int TemperatureConditionValue { get; set; }
        public int ChangeTemperatureValue { get; set; }
        public int WindConditionOperator { get; set; }
        public int WindConditionValue { get; set; }
        public int ChangeWindValue { get; set; }
    }

    public class MetaInfoWeatherInformation
	{
		public MetaInfoWeatherInformation()
		{
            WeatherInformationMid = 0;
			ChangedWeather = 0;
			WeatherName = string.Empty;
			WeatherText = string.Empty;
			NarrationFile = string.Empty;
			SpriteListId = string.Empty;
		}

        /// <summary>
        /// ChangedWeather is the only number besides the key. The other four fields, SpriteListId
        /// included, are strings.
        /// </summary>
        public long WeatherInformationMid { get; set; }
        public int ChangedWeather { get; set; }
        public string WeatherName { get; set; }
        public string WeatherText { get; set; }
        public string NarrationFile { get; set; }
        public string SpriteListId { get; set; }
    }
}
