/*
 * Holds version constants; Version is parsed from VersionString at type initialisation, so that
 * string must stay in a form System.Version accepts.
 */
namespace IOUtils
{
  public static class IOUtilsVersion
  {
    public const string VersionString = "0.3.1";
    public const string DLLVersionString = "0.0.0";
    public static readonly System.Version Version = new System.Version(VersionString);
  }
}
