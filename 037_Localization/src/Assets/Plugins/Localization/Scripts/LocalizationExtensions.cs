namespace Localization
{
    /// <summary>
    /// Looks up a string ID in the localization database, written as "STRING_ID".LT().
    /// </summary>
    public static class LocalizationExtensions
    {
        /// <summary>
        /// Returns the localized string of the string ID.
        /// </summary>
        /// <returns>The localized string or an error message if not found.</returns>
        /// <param name="stringID">The string identifier associated with the desired localized string.</param>
        public static string LT(this string stringID)
        {
            // Both overloads only forward to Localization.LT, so they behave exactly like calling
            // it directly, missing IDs included.
            return Localization.LT(stringID);
        }

        /// <summary>
        /// Returns the localized string of the string ID.
        /// </summary>
        /// <returns>The localized string or an error message if not found.</returns>
        /// <param name="stringID">The string identifier associated with the desired localized string.</param>
        /// <param name="isMultiLine">If set to <c>true</c> multi line.</param>
        public static string LT(this string stringID, bool isMultiLine)
        {
            return Localization.LT(stringID, isMultiLine);
        }
    }
}
