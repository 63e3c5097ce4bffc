/*
 * Loads rows from SQLite tables into static in-memory dictionaries keyed by each row's mid column,
 * and serves lookups from them. Each table pairs a row class, whose properties sqlite-net fills
 * from a `SELECT *` through `ExecuteQuery<T>`, with a MetaTable class that copies every row into a
 * MetaInfo object. A caller must construct the MetaTable object first, which creates or replaces
 * the shared dictionary, then call Load with an open connection; only after that do the static
 * GetInfo and DeprecatedGetDic return loaded rows. No Load reads another table's dictionary, so
 * the tables can be loaded in any order.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
	/// <summary>
	/// Keeps asset file version rows in a process-wide dictionary keyed by AssetFileVersionMid; the
	/// instance only resets and fills the static table, while all reads go through static members.
	/// </summary>
	public class MetaTableAssetFileVersion
	{
		/// <summary>
		/// Shared by every instance and every static caller, and null until the constructor first
		/// runs, so calling Load or GetInfo before that throws NullReferenceException.
		/// </summary>
		public static Dictionary<int, MetaInfoAssetFileVersion> metaTableAssetFileVersion;

		/// <summary>
		/// Swaps in a new empty dictionary, so constructing a second instance drops every row
		/// already loaded for all callers; anyone still holding a reference from DeprecatedGetDic
		/// keeps the old one.
		/// </summary>
		public MetaTableAssetFileVersion()
		{
			metaTableAssetFileVersion = new Dictionary<int, MetaInfoAssetFileVersion>();
		}

		/// <summary>
		/// Rows reach this method as row objects whose properties sqlite-net has matched to result
		/// columns by name, and each row is then copied into a MetaInfoAssetFileVersion. Load
		/// returns true whenever it finishes, so a failure shows up only as an exception. Calling
		/// Load a second time without constructing again fails on the first repeated key.
		/// </summary>
		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM asset_file_version");
			List<meta_info_asset_file_version_tmp> query = cmd.ExecuteQuery<meta_info_asset_file_version_tmp>();

			foreach (meta_info_asset_file_version_tmp work in query)
			{
				MetaInfoAssetFileVersion info = new MetaInfoAssetFileVersion();
				
				info.AssetFileVersionMid = work.asset_file_version_mid;
				info.AssetFileMid = work.asset_file_mid;
				info.Platform = work.platform;
				info.Version = work.version;
				info.Crc = work.crc;
				info.Size = work.size;
				info.CompatibilityVersion = work.compatibility_version;
				
				// Dictionary.Add throws ArgumentException when the key is already present. A
				// duplicate asset_file_version_mid, or a repeated Load, therefore stops the loop
				// with the earlier rows added and the later ones missing.
				MetaTableAssetFileVersion.metaTableAssetFileVersion.Add(info.AssetFileVersionMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Returns null for an unknown mid instead of throwing, so callers must check the result.
		/// For example, with mids 5 and 9 loaded, GetInfo(9) gives that row and GetInfo(7) gives
		/// null.
		/// </summary>
		public static MetaInfoAssetFileVersion GetInfo (int asset_file_version_mid)
		{
			if (MetaTableAssetFileVersion.metaTableAssetFileVersion.ContainsKey(asset_file_version_mid))
				return MetaTableAssetFileVersion.metaTableAssetFileVersion[asset_file_version_mid];
			
			return null;
		}
		
		/// <summary>
		/// Hands out the live dictionary rather than a copy, so any change the caller makes is seen
		/// by GetInfo, and the reference goes stale once the constructor runs again.
		/// </summary>
		public static Dictionary<int, MetaInfoAssetFileVersion> DeprecatedGetDic ()
		{
			return MetaTableAssetFileVersion.metaTableAssetFileVersion;
		}
	}
	
	/// <summary>
	/// Receives one bundle row. Any property that the query result does not set keeps the default
	/// given here, an empty string or zero.
	/// </summary>
	public class meta_info_bundle_tmp
	{
		public meta_info_bundle_tmp()
		{
			bundle_mid = string.Empty;
			id = 0;
			current_version = 0;
			minimum_version = 0;
			maximum_version = 0;
		}

		public string bundle_mid { get; set; }
		public int id { get; set; }
		public int current_version { get; set; }
		public int minimum_version { get; set; }
		public int maximum_version { get; set; }
	}	

	/// <summary>
	/// Follows the same construct-then-Load lifecycle but is keyed by the string BundleMid. The
	/// default string comparer is ordinal and case-sensitive, so mids that differ only in case are
	/// separate keys.
	/// </summary>
	public class MetaTableBundle
	{
		public static Dictionary<string, MetaInfoBundle> metaTableBundle;

		public MetaTableBundle()
		{
			metaTableBundle = new Dictionary<string, MetaInfoBundle>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM bundle");
			List<meta_info_bundle_tmp> query = cmd.ExecuteQuery<meta_info_bundle_tmp>();

			foreach (meta_info_bundle_tmp work in query)
			{
				MetaInfoBundle info = new MetaInfoBundle();
				
				info.BundleMid = work.bundle_mid;
				info.Id = work.id;
				info.CurrentVersion = work.current_version;
				info.MinimumVersion = work.minimum_version;
				info.MaximumVersion = work.maximum_version;
				
				// If bundle_mid comes back null, Add throws ArgumentNullException. A duplicate
				// bundle_mid throws ArgumentException, as in the other tables.
				MetaTableBundle.metaTableBundle.Add(info.BundleMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// With a string key, ContainsKey throws ArgumentNullException for a null bundle_mid
		/// instead of returning null; only an unknown non-null key yields null.
		/// </summary>
		public static MetaInfoBundle GetInfo (string bundle_mid)
		{
			if (MetaTableBundle.metaTableBundle.ContainsKey(bundle_mid))
				return MetaTableBundle.metaTableBundle[bundle_mid];
			
			return null;
		}
		
		/// <summary>
		/// Live reference to the string-keyed table, shared with GetInfo.
		/// </summary>
		public static Dictionary<string, MetaInfoBundle> DeprecatedGetDic ()
		{
			return MetaTableBundle.metaTableBundle;
		}
	}
	
	/// <summary>
	/// The asset_file_mid_list column arrives as a single string that MetaTableContent.Load parses.
	/// Its empty-string default is the value that Load treats as having no asset files.
	/// </summary>
	public class meta_info_content_tmp
	{
		public meta_info_content_tmp()
		{
			content_mid = 0;
			learning_path_mid = 0;
			node_index = 0;
			index_in_node = 0;
			name = string.Empty;
			media_type = 0;
			media_subtype = 0;
			icon_file_id = 0;
			asset_file_mid_list = string.Empty;
			parameters = string.Empty;
		}

		public int content_mid { get; set; }
		public int learning_path_mid { get; set; }
		public int node_index { get; set; }
		public int index_in_node { get; set; }
		public string name { get; set; }
		public int media_type { get; set; }
		public int media_subtype { get; set; }
		public int icon_file_id { get; set; }
		public string asset_file_mid_list { get; set; }
		public string parameters { get; set; }
	}	

	/// <summary>
	/// Keyed by ContentMid. This is the only table in the document whose Load converts a value
	/// instead of copying it straight across.
	/// </summary>
	public class MetaTableContent
	{
		public static Dictionary<int, MetaInfoContent> metaTableContent;

		public MetaTableContent()
		{
			metaTableContent = new Dictionary<int, MetaInfoContent>();
		}

		/// <summary>
		/// Copies each content row field by field and then parses the asset list before adding the
		/// row, so a row only enters the table once all of its parsing has succeeded.
		/// </summary>
		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM content");
			List<meta_info_content_tmp> query = cmd.ExecuteQuery<meta_info_content_tmp>();

			foreach (meta_info_content_tmp work in query)
			{
				MetaInfoContent info = new MetaInfoContent();
				
				info.ContentMid = work.content_mid;
				info.LearningPathMid = work.learning_path_mid;
				info.NodeIndex = work.node_index;
				info.IndexInNode = work.index_in_node;
				info.Name = work.name;
				info.MediaType = work.media_type;
				info.MediaSubtype = work.media_subtype;
				info.IconFileId = work.icon_file_id;

				// An empty list leaves AssetFileMidList as MetaInfoContent constructed it. A null
				// value here would throw NullReferenceException at Length.
				if (work.asset_file_mid_list.Length > 0) {
					// Splits on ';' and converts each piece, so "12;40;7" adds 12, 40 and 7 in
					// that order. Convert.ToInt32 accepts surrounding whitespace, so "12; 40" also
					// works. An empty piece, as produced by "12;;40" or a trailing ';', or a
					// non-numeric piece throws FormatException, and a number outside the int range
					// throws OverflowException. Either one ends Load with the earlier rows already
					// added.
					string[] array = work.asset_file_mid_list.Split (';');
					foreach (string s in array) {
						info.AssetFileMidList.Add (Convert.ToInt32 (s));
					}
				}

				// Comes after parsing, so a row whose asset list throws is never added to the
				// table.
				MetaTableContent.metaTableContent.Add(info.ContentMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Returns null for an unknown content_mid, so callers must check before reading
		/// AssetFileMidList.
		/// </summary>
		public static MetaInfoContent GetInfo (int content_mid)
		{
			if (MetaTableContent.metaTableContent.ContainsKey(content_mid))
				return MetaTableContent.metaTableContent[content_mid];
			
			return null;
		}
		
		/// <summary>
		/// Live content dictionary, including each entry's parsed asset list.
		/// </summary>
		public static Dictionary<int, MetaInfoContent> DeprecatedGetDic ()
		{
			return MetaTableContent.metaTableContent;
		}
	}
	
	/// <summary>
	/// Receives one course row. legacy_id and system_name are strings and course_mid is an int; any
	/// value the query does not set keeps the default given here.
	/// </summary>
	public class meta_info_course_tmp
	{
		public meta_info_course_tmp()
		{
			course_mid = 0;
			legacy_id = string.Empty;
			subject_mid = 0;
			system_name = string.Empty;
			name = string.Empty;
			period = 0;
			icon_file_id = 0;
		}

		public int course_mid { get; set; }
		public string legacy_id { get; set; }
		public int subject_mid { get; set; }
		public string system_name { get; set; }
		public string name { get; set; }
		public int period { get; set; }
		public int icon_file_id { get; set; }
	}	

	/// <summary>
	/// Keyed by CourseMid. SubjectMid and LegacyId are copied unchanged and are not checked against
	/// any other table.
	/// </summary>
	public class MetaTableCourse
	{
		public static Dictionary<int, MetaInfoCourse> metaTableCourse;

		public MetaTableCourse()
		{
			metaTableCourse = new Dictionary<int, MetaInfoCourse>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM course");
			List<meta_info_course_tmp> query = cmd.ExecuteQuery<meta_info_course_tmp>();

			foreach (meta_info_course_tmp work in query)
			{
				MetaInfoCourse info = new MetaInfoCourse();
				
				info.CourseMid = work.course_mid;
				info.LegacyId = work.legacy_id;
				info.SubjectMid = work.subject_mid;
				info.SystemName = work.system_name;
				info.Name = work.name;
				info.Period = work.period;
				info.IconFileId = work.icon_file_id;
				
				// A repeated course_mid throws here and leaves the rest of the table unloaded.
				MetaTableCourse.metaTableCourse.Add(info.CourseMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown course_mid.
		/// </summary>
		public static MetaInfoCourse GetInfo (int course_mid)
		{
			if (MetaTableCourse.metaTableCourse.ContainsKey(course_mid))
				return MetaTableCourse.metaTableCourse[course_mid];
			
			return null;
		}
		
		public static Dictionary<int, MetaInfoCourse> DeprecatedGetDic ()
		{
			return MetaTableCourse.metaTableCourse;
		}
	}
	
	/// <summary>
	/// Receives a row with a single column, which also serves as its key.
	/// </summary>
	public class meta_info_course_country_tmp
	{
		public meta_info_course_country_tmp()
		{
			course_country_mid = string.Empty;
		}

		public string course_country_mid { get; set; }
	}	

	/// <summary>
	/// Load sets only CourseCountryMid, so a non-null result from GetInfo mainly tells the caller
	/// that the key is present in the table.
	/// </summary>
	public class MetaTableCourseCountry
	{
		public static Dictionary<string, MetaInfoCourseCountry> metaTableCourseCountry;

		public MetaTableCourseCountry()
		{
			metaTableCourseCountry = new Dictionary<string, MetaInfoCourseCountry>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM course_country");
			List<meta_info_course_country_tmp> query = cmd.ExecuteQuery<meta_info_course_country_tmp>();

			foreach (meta_info_course_country_tmp work in query)
			{
				MetaInfoCourseCountry info = new MetaInfoCourseCountry();
				
				info.CourseCountryMid = work.course_country_mid;
				
				// Duplicate or null keys throw here, just as in the bundle table.
				MetaTableCourseCountry.metaTableCourseCountry.Add(info.CourseCountryMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Throws ArgumentNullException for a null key. An unknown non-null key returns null.
		/// </summary>
		public static MetaInfoCourseCountry GetInfo (string course_country_mid)
		{
			if (MetaTableCourseCountry.metaTableCourseCountry.ContainsKey(course_country_mid))
				return MetaTableCourseCountry.metaTableCourseCountry[course_country_mid];
			
			return null;
		}
		
		public static Dictionary<string, MetaInfoCourseCountry> DeprecatedGetDic ()
		{
			return MetaTableCourseCountry.metaTableCourseCountry;
		}
	}
	
	/// <summary>
	/// effect_mid is a long, unlike the int mids of the other tables, so effect keys can go beyond
	/// the int range. Every other column is an int that defaults to zero.
	/// </summary>
	public class meta_info_effect_tmp
	{
		public meta_info_effect_tmp()
		{
			effect_mid = 0;
			id = 0;
			group_id = 0;
			current_type = 0;
			current_operator = 0;
			current_value = 0;
			condition_type = 0;
			condition_operator = 0;
			condition_value = 0;
		}

		public long effect_mid { get; set; }
		public int id { get; set; }
		public int group_id { get; set; }
		public int current_type { get; set; }
		public int current_operator { get; set; }
		public int current_value { get; set; }
		public int condition_type { get; set; }
		public int condition_operator { get; set; }
		public int condition_value { get; set; }
	}	

	/// <summary>
	/// Keyed by the long EffectMid. An int passed to GetInfo widens implicitly, so int callers need
	/// no cast.
	/// </summary>
	public class MetaTableEffect
	{
		public static Dictionary<long, MetaInfoEffect> metaTableEffect;

		public MetaTableEffect()
		{
			metaTableEffect = new Dictionary<long, MetaInfoEffect>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM effect");
			List<meta_info_effect_tmp> query = cmd.ExecuteQuery<meta_info_effect_tmp>();

			foreach (meta_info_effect_tmp work in query)
			{
				MetaInfoEffect info = new MetaInfoEffect();
				
				info.EffectMid = work.effect_mid;
				info.Id = work.id;
				info.GroupId = work.group_id;
				info.CurrentType = work.current_type;
				info.CurrentOperator = work.current_operator;
				info.CurrentValue = work.current_value;
				info.ConditionType = work.condition_type;
				info.ConditionOperator = work.condition_operator;
				info.ConditionValue = work.condition_value;
				
				// A repeated effect_mid throws ArgumentException and stops the load at that row.
				MetaTableEffect.metaTableEffect.Add(info.EffectMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown effect_mid.
		/// </summary>
		public static MetaInfoEffect GetInfo (long effect_mid)
		{
			if (MetaTableEffect.metaTableEffect.ContainsKey(effect_mid))
				return MetaTableEffect.metaTableEffect[effect_mid];
			
			return null;
		}
		
		public static Dictionary<long, MetaInfoEffect> DeprecatedGetDic ()
		{
			return MetaTableEffect.metaTableEffect;
		}
	}
	
	/// <summary>
	/// Receives one error row: an int mid and its enum_str text.
	/// </summary>
	public class meta_info_error_tmp
	{
		public meta_info_error_tmp()
		{
			error_mid = 0;
			enum_str = string.Empty;
		}

		public int error_mid { get; set; }
		public string enum_str { get; set; }
	}	

	/// <summary>
	/// Maps error_mid to the enum_str text, which is copied verbatim with no parsing into an enum.
	/// </summary>
	public class MetaTableError
	{
		public static Dictionary<int, MetaInfoError> metaTableError;

		public MetaTableError()
		{
			metaTableError = new Dictionary<int, MetaInfoError>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM error");
			List<meta_info_error_tmp> query = cmd.ExecuteQuery<meta_info_error_tmp>();

			foreach (meta_info_error_tmp work in query)
			{
				MetaInfoError info = new MetaInfoError();
				
				info.ErrorMid = work.error_mid;
				info.EnumStr = work.enum_str;
				
				MetaTableError.metaTableError.Add(info.ErrorMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an error_mid that was not loaded.
		/// </summary>
		public static MetaInfoError GetInfo (int error_mid)
		{
			if (MetaTableError.metaTableError.ContainsKey(error_mid))
				return MetaTableError.metaTableError[error_mid];
			
			return null;
		}
		
		public static Dictionary<int, MetaInfoError> DeprecatedGetDic ()
		{
			return MetaTableError.metaTableError;
		}
	}
	
	/// <summary>
	/// course_id, content_id and image_id are strings here, even though the course and content
	/// tables key on int mids. Load does not convert them.
	/// </summary>
	public class meta_info_exercise_read_tmp
	{
		public meta_info_exercise_read_tmp()
		{
			exercise_read_mid = 0;
			course_id = string.Empty;
			content_id = string.Empty;
			image_id = string.Empty;
			data_type = string.Empty;
			difficult = 0;
			answers = string.Empty;
			game_name = string.Empty;
			filename = string.Empty;
			question_type = string.Empty;
			comment = string.Empty;
		}

		public int exercise_read_mid { get; set; }
		public string course_id { get; set; }
		public string content_id { get; set; }
		public string image_id { get; set; }
		public string data_type { get; set; }
		public int difficult { get; set; }
		public string answers { get; set; }
		public string game_name { get; set; }
		public string filename { get; set; }
		public string question_type { get; set; }
		public string comment { get; set; }
	}	

	/// <summary>
	/// Keyed by ExerciseReadMid. Every column is copied unchanged, including the answers string,
	/// which is not split.
	/// </summary>
	public class MetaTableExerciseRead
	{
		public static Dictionary<int, MetaInfoExerciseRead> metaTableExerciseRead;

		public MetaTableExerciseRead()
		{
			metaTableExerciseRead = new Dictionary<int, MetaInfoExerciseRead>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM exercise_read");
			List<meta_info_exercise_read_tmp> query = cmd.ExecuteQuery<meta_info_exercise_read_tmp>();

			foreach (meta_info_exercise_read_tmp work in query)
			{
				MetaInfoExerciseRead info = new MetaInfoExerciseRead();
				
				info.ExerciseReadMid = work.exercise_read_mid;
				info.CourseId = work.course_id;
				info.ContentId = work.content_id;
				info.ImageId = work.image_id;
				info.DataType = work.data_type;
				info.Difficult = work.difficult;
				info.Answers = work.answers;
				info.GameName = work.game_name;
				info.Filename = work.filename;
				info.QuestionType = work.question_type;
				info.Comment = work.comment;
				
				// A repeated exercise_read_mid throws here.
				MetaTableExerciseRead.metaTableExerciseRead.Add(info.ExerciseReadMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown exercise_read_mid.
		/// </summary>
		public static MetaInfoExerciseRead GetInfo (int exercise_read_mid)
		{
			if (MetaTableExerciseRead.metaTableExerciseRead.ContainsKey(exercise_read_mid))
				return MetaTableExerciseRead.metaTableExerciseRead[exercise_read_mid];
			
			return null;
		}
		
		public static Dictionary<int, MetaInfoExerciseRead> DeprecatedGetDic ()
		{
			return MetaTableExerciseRead.metaTableExerciseRead;
		}
	}
	
	/// <summary>
	/// Receives one language row: a string mid and a desc text.
	/// </summary>
	public class meta_info_language_tmp
	{
		public meta_info_language_tmp()
		{
			language_mid = string.Empty;
			desc = string.Empty;
		}

		public string language_mid { get; set; }
		public string desc { get; set; }
	}	

	/// <summary>
	/// Keyed by the string LanguageMid, with case-sensitive ordinal matching.
	/// </summary>
	public class MetaTableLanguage
	{

		public static Dictionary<string, MetaInfoLanguage> metaTableLanguage;

		public MetaTableLanguage()
		{
			metaTableLanguage = new Dictionary<string, MetaInfoLanguage>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM language");
			List<meta_info_language_tmp> query = cmd.ExecuteQuery<meta_info_language_tmp>();

			foreach (meta_info_language_tmp work in query)
			{
				MetaInfoLanguage info = new MetaInfoLanguage();
				
				info.LanguageMid = work.language_mid;
				info.Desc = work.desc;
				
				MetaTableLanguage.metaTableLanguage.Add(info.LanguageMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Throws ArgumentNullException for a null language_mid. An unknown non-null key returns
		/// null.
		/// </summary>
		public static MetaInfoLanguage GetInfo (string language_mid)
		{
			if (MetaTableLanguage.metaTableLanguage.ContainsKey(language_mid))
				return MetaTableLanguage.metaTableLanguage[language_mid];
			
			return null;
		}
		
		public static Dictionary<string, MetaInfoLanguage> DeprecatedGetDic ()
		{
			return MetaTableLanguage.metaTableLanguage;
		}
	}
	
	/// <summary>
	/// Receives one learning path row. course_mid refers to a course by its int mid.
	/// </summary>
	public class meta_info_learning_path_tmp
	{
		public meta_info_learning_path_tmp()
		{
			learning_path_mid = 0;
			course_mid = 0;
			name = string.Empty;
		}

		public int learning_path_mid { get; set; }
		public int course_mid { get; set; }
		public string name { get; set; }
	}	

	/// <summary>
	/// Keyed by LearningPathMid. CourseMid is copied without a lookup in MetaTableCourse, which is
	/// why this table loads correctly whether or not courses were loaded first.
	/// </summary>
	public class MetaTableLearningPath
	{
		public static Dictionary<int, MetaInfoLearningPath> metaTableLearningPath;

		public MetaTableLearningPath()
		{
			metaTableLearningPath = new Dictionary<int, MetaInfoLearningPath>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM learning_path");
			List<meta_info_learning_path_tmp> query = cmd.ExecuteQuery<meta_info_learning_path_tmp>();

			foreach (meta_info_learning_path_tmp work in query)
			{
				MetaInfoLearningPath info = new MetaInfoLearningPath();
				
				info.LearningPathMid = work.learning_path_mid;
				info.CourseMid = work.course_mid;
				info.Name = work.name;
				
				// A repeated learning_path_mid throws ArgumentException here.
				MetaTableLearningPath.metaTableLearningPath.Add(info.LearningPathMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown learning_path_mid.
		/// </summary>
		public static MetaInfoLearningPath GetInfo (int learning_path_mid)
		{
			if (MetaTableLearningPath.metaTableLearningPath.ContainsKey(learning_path_mid))
				return MetaTableLearningPath.metaTableLearningPath[learning_path_mid];
			
			return null;
		}
		
		public static Dictionary<int, MetaInfoLearningPath> DeprecatedGetDic ()
		{
			return MetaTableLearningPath.metaTableLearningPath;
		}
	}
	
	/// <summary>
	/// The property file_name_3d_ keeps its trailing underscore so that its name lines up with the
	/// result column for sqlite-net to fill it. Without the match it would stay at its empty-string
	/// default.
	/// </summary>
	public class meta_info_nd_realdata_assets_graphic_list_tmp
	{
		public meta_info_nd_realdata_assets_graphic_list_tmp()
		{
			nd_realdata_assets_graphic_list_mid = 0;
			course = string.Empty;
			path = string.Empty;
			keywords = string.Empty;
			file_name_2d = string.Empty;
			file_name_3d_ = string.Empty;
			animation_file_name = string.Empty;
			fill_paint_2d_file_name = string.Empty;
			fill_paint_3d_file_name = string.Empty;
			puzzle_2d_file_name = string.Empty;
			tracing_file_name = string.Empty;
		}

		public int nd_realdata_assets_graphic_list_mid { get; set; }
		public string course { get; set; }
		public string path { get; set; }
		public string keywords { get; set; }
		public string file_name_2d { get; set; }
		public string file_name_3d_ { get; set; }
		public string animation_file_name { get; set; }
		public string fill_paint_2d_file_name { get; set; }
		public string fill_paint_3d_file_name { get; set; }
		public string puzzle_2d_file_name { get; set; }
		public string tracing_file_name { get; set; }
	}	

	/// <summary>
	/// Keyed by NdRealdataAssetsGraphicListMid. Each file name is copied as a plain string, and
	/// keywords is not split.
	/// </summary>
	public class MetaTableNdRealdataAssetsGraphicList
	{
		public static Dictionary<int, MetaInfoNdRealdataAssetsGraphicList> metaTableNdRealdataAssetsGraphicList;
		
		public MetaTableNdRealdataAssetsGraphicList()
		{
			metaTableNdRealdataAssetsGraphicList = new Dictionary<int, MetaInfoNdRealdataAssetsGraphicList>();
		}
		
		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM nd_realdata_assets_graphic_list");
			List<meta_info_nd_realdata_assets_graphic_list_tmp> query = cmd.ExecuteQuery<meta_info_nd_realdata_assets_graphic_list_tmp>();
			
			foreach (meta_info_nd_realdata_assets_graphic_list_tmp work in query)
			{
				MetaInfoNdRealdataAssetsGraphicList info = new MetaInfoNdRealdataAssetsGraphicList();
				
				info.NdRealdataAssetsGraphicListMid = work.nd_realdata_assets_graphic_list_mid;
				info.Course = work.course;
				info.Path = work.path;
				info.Keywords = work.keywords;
				info.FileName2d = work.file_name_2d;
				// This is the one copy in the table where the row and MetaInfo names differ:
				// file_name_3d_ goes into FileName3d.
				info.FileName3d = work.file_name_3d_;
				info.AnimationFileName = work.animation_file_name;
				info.FillPaint2dFileName = work.fill_paint_2d_file_name;
				info.FillPaint3dFileName = work.fill_paint_3d_file_name;
				info.Puzzle2dFileName = work.puzzle_2d_file_name;
				info.TracingFileName = work.tracing_file_name;
				
				// A repeated nd_realdata_assets_graphic_list_mid throws here.
				MetaTableNdRealdataAssetsGraphicList.metaTableNdRealdataAssetsGraphicList.Add(info.NdRealdataAssetsGraphicListMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown mid.
		/// </summary>
		public static MetaInfoNdRealdataAssetsGraphicList GetInfo (int nd_realdata_assets_graphic_list_mid)
		{
			if (MetaTableNdRealdataAssetsGraphicList.metaTableNdRealdataAssetsGraphicList.ContainsKey(nd_realdata_assets_graphic_list_mid))
				return MetaTableNdRealdataAssetsGraphicList.metaTableNdRealdataAssetsGraphicList[nd_realdata_assets_graphic_list_mid];
			
			return null;
		}
		
		public static Dictionary<int, MetaInfoNdRealdataAssetsGraphicList> DeprecatedGetDic ()
		{
			return MetaTableNdRealdataAssetsGraphicList.metaTableNdRealdataAssetsGraphicList;
		}
	}
	
	/// <summary>
	/// Receives one sound row, which holds an audio column and a sound file name column for each of
	/// pip, bada, curly, pogo and jess. All of them default to empty strings.
	/// </summary>
	public class meta_info_nd_realdata_assets_sound_list_tmp
	{
		public meta_info_nd_realdata_assets_sound_list_tmp()
		{
			nd_realdata_assets_sound_list_mid = 0;
			course = string.Empty;
			path = string.Empty;
			keywords = string.Empty;
			audio_pip = string.Empty;
			pip_sound_file_name = string.Empty;
			audio_bada = string.Empty;
			bada_sound_file_name = string.Empty;
			audio_curly = string.Empty;
			curly_sound_file_name = string.Empty;
			audio_pogo = string.Empty;
			pogo_sound_file_name = string.Empty;
			audio_jess = string.Empty;
			jess_sound_file_name = string.Empty;
		}

		public int nd_realdata_assets_sound_list_mid { get; set; }
		public string course { get; set; }
		public string path { get; set; }
		public string keywords { get; set; }
		public string audio_pip { get; set; }
		public string pip_sound_file_name { get; set; }
		public string audio_bada { get; set; }
		public string bada_sound_file_name { get; set; }
		public string audio_curly { get; set; }
		public string curly_sound_file_name { get; set; }
		public string audio_pogo { get; set; }
		public string pogo_sound_file_name { get; set; }
		public string audio_jess { get; set; }
		public string jess_sound_file_name { get; set; }
	}	

	/// <summary>
	/// Keyed by NdRealdataAssetsSoundListMid, with every column copied one-to-one.
	/// </summary>
	public class MetaTableNdRealdataAssetsSoundList 
	{
		public static Dictionary<int, MetaInfoNdRealdataAssetsSoundList> metaTableNdRealdataAssetsSoundList;
		
		public MetaTableNdRealdataAssetsSoundList()
		{
			metaTableNdRealdataAssetsSoundList = new Dictionary<int, MetaInfoNdRealdataAssetsSoundList>();
		}
		
		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM nd_realdata_assets_sound_list");
			List<meta_info_nd_realdata_assets_sound_list_tmp> query = cmd.ExecuteQuery<meta_info_nd_realdata_assets_sound_list_tmp>();
			
			foreach (meta_info_nd_realdata_assets_sound_list_tmp work in query)
			{
				MetaInfoNdRealdataAssetsSoundList info = new MetaInfoNdRealdataAssetsSoundList();
				
				// Each audio_x / x_sound_file_name pair is copied into its own two properties and
				// is never combined.
				info.NdRealdataAssetsSoundListMid = work.nd_realdata_assets_sound_list_mid;
				info.Course = work.course;
				info.Path = work.path;
				info.Keywords = work.keywords;
				info.AudioPip = work.audio_pip;
				info.PipSoundFileName = work.pip_sound_file_name;
				info.AudioBada = work.audio_bada;
				info.BadaSoundFileName = work.bada_sound_file_name;
				info.AudioCurly = work.audio_curly;
				info.CurlySoundFileName = work.curly_sound_file_name;
				info.AudioPogo = work.audio_pogo;
				info.PogoSoundFileName = work.pogo_sound_file_name;
				info.AudioJess = work.audio_jess;
				info.JessSoundFileName = work.jess_sound_file_name;
				
				// A repeated nd_realdata_assets_sound_list_mid throws here.
				MetaTableNdRealdataAssetsSoundList.metaTableNdRealdataAssetsSoundList.Add(info.NdRealdataAssetsSoundListMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown mid.
		/// </summary>
		public static MetaInfoNdRealdataAssetsSoundList GetInfo (int nd_realdata_assets_sound_list_mid)
		{
			if (MetaTableNdRealdataAssetsSoundList.metaTableNdRealdataAssetsSoundList.ContainsKey(nd_realdata_assets_sound_list_mid))
				return MetaTableNdRealdataAssetsSoundList.metaTableNdRealdataAssetsSoundList[nd_realdata_assets_sound_list_mid];
			
			return null;
		}
		
		public static Dictionary<int, MetaInfoNdRealdataAssetsSoundList> DeprecatedGetDic ()
		{
			return MetaTableNdRealdataAssetsSoundList.metaTableNdRealdataAssetsSoundList;
		}
	}
	
	/// <summary>
	/// Receives one product row. All three columns are strings, including the key product_mid.
	/// </summary>
	public class meta_info_product_tmp
	{
		public meta_info_product_tmp()
		{
			product_mid = string.Empty;
			package_bundle = string.Empty;
			product_id = string.Empty;
		}

		public string product_mid { get; set; }
		public string package_bundle { get; set; }
		public string product_id { get; set; }
	}	

	/// <summary>
	/// Keyed by the string ProductMid. PackageBundle and ProductId are copied unchanged.
	/// </summary>
	public class MetaTableProduct
	{
		public static Dictionary<string, MetaInfoProduct> metaTableProduct;

		public MetaTableProduct()
		{
			metaTableProduct = new Dictionary<string, MetaInfoProduct>();
		}

		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM product");
			List<meta_info_product_tmp> query = cmd.ExecuteQuery<meta_info_product_tmp>();

			foreach (meta_info_product_tmp work in query)
			{
				MetaInfoProduct info = new MetaInfoProduct();
				
				info.ProductMid = work.product_mid;
				info.PackageBundle = work.package_bundle;
				info.ProductId = work.product_id;
				
				// Duplicate or null product_mid values throw here.
				MetaTableProduct.metaTableProduct.Add(info.ProductMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Throws ArgumentNullException for a null key. An unknown non-null key returns null.
		/// </summary>
		public static MetaInfoProduct GetInfo (string product_mid)
		{
			if (MetaTableProduct.metaTableProduct.ContainsKey(product_mid))
				return MetaTableProduct.metaTableProduct[product_mid];
			
			return null;
		}
		
		public static Dictionary<string, MetaInfoProduct> DeprecatedGetDic ()
		{
			return MetaTableProduct.metaTableProduct;
		}
	}
	
	/// <summary>
	/// The Sightword and Nemie properties start with a capital letter, unlike the other snake_case
	/// properties. Each file name column is paired with an update_data string that defaults to
	/// empty.
	/// </summary>
	public class meta_info_realdata_assets_graphic_list_tmp
	{
		public meta_info_realdata_assets_graphic_list_tmp()
		{
			realdata_assets_graphic_list_mid = 0;
			course = string.Empty;
			path = string.Empty;
			keywords = string.Empty;
			Sightword = string.Empty;
			Nemie = string.Empty;
			file_name_2d = string.Empty;
			update_data_2d = string.Empty;
			file_name_3d = string.Empty;
			update_data_3d = string.Empty;
			file_name_ani = string.Empty;
			update_data_ani = string.Empty;
		}

		public int realdata_assets_graphic_list_mid { get; set; }
		public string course { get; set; }
		public string path { get; set; }
		public string keywords { get; set; }
		public string Sightword { get; set; }
		public string Nemie { get; set; }
		public string file_name_2d { get; set; }
		public string update_data_2d { get; set; }
		public string file_name_3d { get; set; }
		public string update_data_3d { get; set; }
		public string file_name_ani { get; set; }
		public string update_data_ani { get; set; }
	}

	/// <summary>
	/// Keyed by RealdataAssetsGraphicListMid. The update_data values are copied as strings without
	/// being parsed.
	/// </summary>
	public class MetaTableRealdataAssetsGraphicList
	{
		public static Dictionary<int, MetaInfoRealdataAssetsGraphicList> metaTableRealdataAssetsGraphicList;
		
		public MetaTableRealdataAssetsGraphicList()
		{
			metaTableRealdataAssetsGraphicList = new Dictionary<int, MetaInfoRealdataAssetsGraphicList>();
		}
		
		/// <summary>
		/// Copies all twelve columns straight into the MetaInfo, property by property.
		/// </summary>
		public bool Load ( SQLiteConnection dbConn )
		{
			SQLiteCommand cmd = dbConn.CreateCommand("SELECT * FROM realdata_assets_graphic_list");
			List<meta_info_realdata_assets_graphic_list_tmp> query = cmd.ExecuteQuery<meta_info_realdata_assets_graphic_list_tmp>();
			
			foreach (meta_info_realdata_assets_graphic_list_tmp work in query)
			{
				MetaInfoRealdataAssetsGraphicList info = new MetaInfoRealdataAssetsGraphicList();
				
				info.RealdataAssetsGraphicListMid = work.realdata_assets_graphic_list_mid;
				info.Course = work.course;
				info.Path = work.path;
				info.Keywords = work.keywords;
				info.Sightword = work.Sightword;
				info.Nemie = work.Nemie;
				info.FileName2d = work.file_name_2d;
				info.UpdateData2d = work.update_data_2d;
				info.FileName3d = work.file_name_3d;
				info.UpdateData3d = work.update_data_3d;
				info.FileNameAni = work.file_name_ani;
				info.UpdateDataAni = work.update_data_ani;
				
				// A repeated realdata_assets_graphic_list_mid throws ArgumentException here.
				MetaTableRealdataAssetsGraphicList.metaTableRealdataAssetsGraphicList.Add(info.RealdataAssetsGraphicListMid, info);
			}
			return true;
		}
		
		/// <summary>
		/// Null for an unknown mid.
		/// </summary>
		public static MetaInfoRealdataAssetsGraphicList GetInfo (int realdata_assets_graphic_list_mid)
		{
			if (MetaTableRealdataAssetsGraphicList.metaTableRealdataAssetsGraphicList.ContainsKey(realdata_assets_graphic_list_mid))
				return MetaTableRealdataAssetsGraphicList.metaTableRealdataAssetsGraphicList[realdata_assets_graphic_list_mid];
			
			return null;
		}
		
		/// <summary>
		/// Live reference to the table, shared with GetInfo.
		/// </summary>
		public static Dictionary<int, MetaInfoRealdataAssetsGraphicList> DeprecatedGetDic ()
		{
			return MetaTableRealdataAssetsGraphicList.metaTableRealdataAssetsGraphicList;
		}
	}
}
