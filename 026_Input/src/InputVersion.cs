/*
 * Holds the module version as text and as a parsed System.Version.
 */
namespace InputModule
{
    public static class InputVersion
    {
        public const string VersionString = "0.6.3";
        public const string DLLVersionString = "0.0.0";
        public static readonly System.Version Version = new System.Version("0.6.3");
    }
}
