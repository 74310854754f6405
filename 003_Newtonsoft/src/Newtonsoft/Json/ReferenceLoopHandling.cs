namespace Newtonsoft.Json
{
    /// <summary>
    /// Error is 0, so loops fail unless handling is set otherwise.
    /// </summary>
    public enum ReferenceLoopHandling
    {
        Error = 0,
        Ignore = 1,
        Serialize = 2
    }
}
