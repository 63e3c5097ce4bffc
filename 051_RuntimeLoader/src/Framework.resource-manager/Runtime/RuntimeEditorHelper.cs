using ResourceManager.Databases;

namespace ResourceManager
{
	/// <summary>
	/// The editor's side of the runtime: in the editor, the resource database comes from the project's catalog.
	/// </summary>
	internal static class RuntimeEditorHelper
	{
		/// <summary>
		/// Gets the database the editor has cataloged; a player has no editor, and so no such database.
		/// </summary>
		internal static ResourceDatabaseInfo GetEditorDatabase()
		{
			return new ResourceDatabaseInfo(null);
		}
	}
}
