namespace Newtonsoft.Json
{
    /// <summary>
    /// None is 0, so default(Formatting) gives unindented output.
    /// </summary>
    public enum Formatting
    {
        None = 0,
        Indented = 1
    }
}
