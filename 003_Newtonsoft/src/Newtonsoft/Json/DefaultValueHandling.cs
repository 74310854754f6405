using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// IgnoreAndPopulate is 3, the bitwise OR of Ignore (1) and Populate (2).
    /// </summary>
    [Flags]
    public enum DefaultValueHandling
    {
        Include = 0,
        Ignore = 1,
        Populate = 2,
        IgnoreAndPopulate = 3
    }
}
