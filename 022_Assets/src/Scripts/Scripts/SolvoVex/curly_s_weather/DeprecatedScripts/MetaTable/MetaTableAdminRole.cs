/*
 * Reads every row of the admin_role table through sqlite-net, which fills meta_info_admin_role_tmp
 * by matching its property names to the columns. Each row is copied into a MetaInfoAdminRole and
 * stored in a static dictionary keyed by its id, which GetInfo and DeprecatedGetDic read. The
 * constructor creates that dictionary anew, so it must run before Load or any lookup.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_admin_role_tmp
    {
        public meta_info_admin_role_tmp() { 
			admin_role_mid = 0;
		}

		public int admin_role_mid { get; set; }
    }

	public class MetaTableAdminRole
	{
        public static Dictionary<int, MetaInfoAdminRole> metaTableAdminRole;
		
		public MetaTableAdminRole()
		{
            metaTableAdminRole = new Dictionary<int, MetaInfoAdminRole>();
		}

		public bool Load(SQLiteConnection dbConn)
		{
			SQLiteCommand dbCmd = dbConn.CreateCommand("SELECT * FROM admin_role");

			List<meta_info_admin_role_tmp> list = dbCmd.ExecuteQuery<meta_info_admin_role_tmp>();

            foreach (meta_info_admin_role_tmp value in list)
            {
                MetaInfoAdminRole metaInfo = new MetaInfoAdminRole();

                metaInfo.AdminRoleMid = value.admin_role_mid;

                // Dictionary.Add throws ArgumentException if two rows share an admin_role_mid, so
                // ids must be unique within the table.
                metaTableAdminRole.Add(metaInfo.AdminRoleMid, metaInfo);
            }
			return true;
		}
		
		public static MetaInfoAdminRole GetInfo(int admin_role_mid)
		{
			if (metaTableAdminRole.ContainsKey(admin_role_mid))
			{
				return metaTableAdminRole[admin_role_mid];
			}

			return null;
		}

        public static Dictionary<int, MetaInfoAdminRole> DeprecatedGetDic()
        {
            return metaTableAdminRole;
        }
	}

}
