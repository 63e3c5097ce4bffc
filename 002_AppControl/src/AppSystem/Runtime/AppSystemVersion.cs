using System;

namespace AppSystem
{
   public static class AppSystemVersion
   {
      public static readonly Version Version = new Version(VersionString);
      public const string VersionString = "1.3.0";

      // this is the version with which the DLL was built
      public const string DLLVersionString = "1.0.0";
   }
}
