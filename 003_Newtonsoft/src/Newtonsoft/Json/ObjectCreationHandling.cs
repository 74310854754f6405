namespace Newtonsoft.Json
{
    /// <summary>
    /// Auto is 0, the default.
    /// </summary>
    public enum ObjectCreationHandling
    {
        Auto = 0,
        Reuse = 1,
        Replace = 2
    }
}
