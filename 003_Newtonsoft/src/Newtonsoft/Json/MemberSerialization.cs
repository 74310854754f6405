namespace Newtonsoft.Json
{
    /// <summary>
    /// OptOut is 0, the default.
    /// </summary>
    public enum MemberSerialization
    {
        OptOut = 0,
        OptIn = 1
    }
}
