namespace Newtonsoft.Json
{
    /// <summary>
    /// Ignore is 0, so unknown members pass silently unless set to Error.
    /// </summary>
    public enum MissingMemberHandling
    {
        Ignore = 0,
        Error = 1
    }
}
