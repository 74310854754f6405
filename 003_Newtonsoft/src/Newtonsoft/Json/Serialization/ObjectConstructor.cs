namespace Newtonsoft.Json.Serialization
{
    /// <summary>
    /// params lets callers pass any number of args, including none.
    /// </summary>
    public delegate object ObjectConstructor<T>(params object[] args);
}
