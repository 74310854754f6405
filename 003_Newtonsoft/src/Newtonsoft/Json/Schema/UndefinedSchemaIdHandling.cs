namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// None is 0, the default.
    /// </summary>
    public enum UndefinedSchemaIdHandling
    {
        None = 0,
        UseTypeName = 1,
        UseAssemblyQualifiedName = 2
    }
}
