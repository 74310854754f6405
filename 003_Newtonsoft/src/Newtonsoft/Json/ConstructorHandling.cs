namespace Newtonsoft.Json
{
    /// <summary>
    /// Default is 0; non-public default constructors need the second option.
    /// </summary>
    public enum ConstructorHandling
    {
        Default = 0,
        AllowNonPublicDefaultConstructor = 1
    }
}
