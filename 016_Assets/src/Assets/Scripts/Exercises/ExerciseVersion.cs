/*
 * Version is parsed from VersionString at class initialization, so both always agree.
 */
using System;

namespace Exercise
{

    public static class ExerciseVersion
    {
        public const string VersionString = "0.2.3";
        public const string DLLVersionString = "0.0.0";

        public static readonly Version Version = new Version(VersionString);
    }

}
