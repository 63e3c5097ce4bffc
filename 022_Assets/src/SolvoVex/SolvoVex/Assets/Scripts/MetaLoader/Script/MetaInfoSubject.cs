/*
 * Reads the subject table into a static dictionary that maps subject_mid to a MetaInfoSubject
 * carrying the name and icon file id, and answers lookups by id. The dictionary exists only after
 * a MetaTableSubject has been constructed, and a later construction empties it.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_subject_tmp
	{
		public meta_info_subject_tmp() 
		{
         subject_mid = 0;
         name = string.Empty;
         icon_file_id = 0;
 
		}
        public int subject_mid { get; set; }
        public string name { get; set; }
        public int icon_file_id { get; set; }
    }

    public class MetaTableSubject
    {
        public static Dictionary<int, MetaInfoSubject> metaTableSubject;
        public MetaTableSubject()
        {
            metaTableSubject = new Dictionary<int, MetaInfoSubject>();
        }

        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM subject");
            var querys = stmt.ExecuteQuery<meta_info_subject_tmp>();

            foreach (var query in querys)
            {
                MetaInfoSubject info = new MetaInfoSubject();
                info.SubjectMid = query.subject_mid;
                info.Name = query.name;
                info.IconFileId = query.icon_file_id;

                // A second row with the same subject_mid makes Add throw, ending Load partway.
                metaTableSubject.Add(info.SubjectMid, info);
            }
            return true;
        }

        /// <summary>
        /// Unknown ids give null; calling this before any MetaTableSubject is constructed fails
        /// because the dictionary is still null.
        /// </summary>
        public static MetaInfoSubject GetInfo(int subject_mid)
        {
            if (metaTableSubject.ContainsKey(subject_mid))
            {
                return metaTableSubject[subject_mid];
			}
			return null;
        }

        public static Dictionary<int, MetaInfoSubject> DeprecatedGetDic()
        {
            return metaTableSubject;
        }
    }
}
