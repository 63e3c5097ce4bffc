using System;

namespace ResourceManager
{
	/// <summary>
	/// Written when the resource database is built for the application.
	/// </summary>
	internal static class ResourceBuildInfo
	{
		/// <summary>
		/// The time the bundled resource database was built; a downloaded database older than this is replaced with it.
		/// </summary>
		internal static readonly DateTime BuildDate = new DateTime(2026, 12, 10, 22, 0, 0, DateTimeKind.Utc);
	}
}
