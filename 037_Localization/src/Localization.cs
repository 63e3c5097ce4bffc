namespace Localization
{
	/// <summary>
	/// Localization callback.
	/// </summary>
	public delegate void LocalizationCallback();
}
