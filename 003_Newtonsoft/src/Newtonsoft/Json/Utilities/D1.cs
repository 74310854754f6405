namespace Newtonsoft.Json.Utilities
{
    /// <summary>
    /// Takes nothing and returns object, so callers must cast the result.
    /// </summary>
    public delegate object D1();
}
