using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// All is 3, which equals Objects (1) OR Arrays (2).
    /// </summary>
    [Flags]
    public enum PreserveReferencesHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        All = 3
    }
}
