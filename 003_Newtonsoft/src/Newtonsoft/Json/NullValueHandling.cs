namespace Newtonsoft.Json
{
    /// <summary>
    /// Include is 0, so nulls are written unless Ignore is chosen.
    /// </summary>
    public enum NullValueHandling
    {
        Include = 0,
        Ignore = 1
    }
}
