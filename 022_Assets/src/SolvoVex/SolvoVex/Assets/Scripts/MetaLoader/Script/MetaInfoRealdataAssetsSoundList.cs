/*
 * Loads every row of the realdata_assets_sound_list table from an SQLite connection into a static
 * dictionary keyed by realdata_assets_sound_list_mid, and serves lookups from it. The query fills
 * the row class, Load copies its columns one by one into a MetaInfoRealdataAssetsSoundList, and
 * the static GetInfo and DeprecatedGetDic read the shared dictionary. A
 * MetaTableRealdataAssetsSoundList must be constructed before any lookup, because only the
 * constructor creates the dictionary, and each new instance replaces it for every caller.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    /// <summary>
    /// Row shape handed to ExecuteQuery; each string property starts as string.Empty and the id as
    /// 0, so a property that no result column fills keeps that value.
    /// </summary>
    public class meta_info_realdata_assets_sound_list_tmp
	{
		public meta_info_realdata_assets_sound_list_tmp() 
		{
         realdata_assets_sound_list_mid = 0;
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
        public int realdata_assets_sound_list_mid { get; set; }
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

    public class MetaTableRealdataAssetsSoundList
    {
        /// <summary>
        /// Static, so every instance and both static methods share this one dictionary.
        /// </summary>
        public static Dictionary<int, MetaInfoRealdataAssetsSoundList> metaTableRealdataAssetsSoundList;
        public MetaTableRealdataAssetsSoundList()
        {
            // Replaces the static dictionary, so entries loaded through an earlier instance are
            // dropped.
            metaTableRealdataAssetsSoundList = new Dictionary<int, MetaInfoRealdataAssetsSoundList>();
        }

        /// <summary>
        /// Returns true whenever it finishes; a query or insert failure surfaces as an exception
        /// instead. It does not clear the dictionary first, so a second call on the same instance
        /// re-adds the same ids and throws.
        /// </summary>
        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM realdata_assets_sound_list");
            var querys = stmt.ExecuteQuery<meta_info_realdata_assets_sound_list_tmp>();

            foreach (var query in querys)
            {
                MetaInfoRealdataAssetsSoundList info = new MetaInfoRealdataAssetsSoundList();
                info.RealdataAssetsSoundListMid = query.realdata_assets_sound_list_mid;
                info.Course = query.course;
                info.Path = query.path;
                info.Keywords = query.keywords;
                info.AudioPip = query.audio_pip;
                info.PipSoundFileName = query.pip_sound_file_name;
                info.AudioBada = query.audio_bada;
                info.BadaSoundFileName = query.bada_sound_file_name;
                info.AudioCurly = query.audio_curly;
                info.CurlySoundFileName = query.curly_sound_file_name;
                info.AudioPogo = query.audio_pogo;
                info.PogoSoundFileName = query.pogo_sound_file_name;
                info.AudioJess = query.audio_jess;
                info.JessSoundFileName = query.jess_sound_file_name;

                // Dictionary.Add throws ArgumentException on a repeated id, so the table must hold
                // each realdata_assets_sound_list_mid once; rows read before the duplicate stay in
                // the dictionary.
                metaTableRealdataAssetsSoundList.Add(info.RealdataAssetsSoundListMid, info);
            }
            return true;
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing, so callers must check the result.
        /// </summary>
        public static MetaInfoRealdataAssetsSoundList GetInfo(int realdata_assets_sound_list_mid)
        {
            if (metaTableRealdataAssetsSoundList.ContainsKey(realdata_assets_sound_list_mid))
            {
                return metaTableRealdataAssetsSoundList[realdata_assets_sound_list_mid];
			}
			return null;
        }

        /// <summary>
        /// Hands out the live dictionary itself, so additions or removals by the caller change what
        /// GetInfo returns.
        /// </summary>
        public static Dictionary<int, MetaInfoRealdataAssetsSoundList> DeprecatedGetDic()
        {
            return metaTableRealdataAssetsSoundList;
        }
    }
}
