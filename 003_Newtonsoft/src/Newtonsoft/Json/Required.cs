namespace Newtonsoft.Json
{
    /// <summary>
    /// Default is 0; Always is the strictest value.
    /// </summary>
    public enum Required
    {
        Default = 0,
        AllowNull = 1,
        Always = 2
    }
}
