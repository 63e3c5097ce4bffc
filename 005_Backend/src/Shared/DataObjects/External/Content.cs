/*
 * Defines a combinable content flag, ordered publishing states and numbered target platforms.
 */
using System;

namespace BackendAPI
{
    /// <summary>
    /// Flags lets members combine bitwise, so any new member needs an unused power-of-two value.
    /// </summary>
    [Flags]
    public enum ContentFlags
    {
        None            = 0x0000,
        Free            = 0x0001
    }
    public enum ContentVersionState
    {
        Unpublished = 0,
        Alpha = 1,
        Beta = 2,
        Released = 3
    }
    public enum ContentPlatform : int
    {
        PlatformIndependent     = 0,
        Standalone              = 1,
        Web                     = 2,
        Android                 = 3,
        iOS                     = 4,
        tvOS                    = 5       
    }

}
