using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// All is 3 (Objects | Arrays) and does not include the Auto bit 4.
    /// </summary>
    [Flags]
    public enum TypeNameHandling
    {
        None = 0,
        Objects = 1,
        Arrays = 2,
        Auto = 4,
        All = 3
    }
}
