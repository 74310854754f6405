namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Local is 0 and is the default mode.
    /// </summary>
    public enum JsonDateTimeSerializationMode
    {
        Local = 0,
        Utc = 1,
        Unspecified = 2,
        RoundtripKind = 3
    }
}
