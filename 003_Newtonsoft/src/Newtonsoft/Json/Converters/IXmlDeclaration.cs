namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Version is read-only, but Encoding and Standalone can be set.
    /// </summary>
    internal interface IXmlDeclaration : IXmlNode
    {
        string Version { get; }
        string Encoding { get; set; }
        string Standalone { get; set; }
    }
}
