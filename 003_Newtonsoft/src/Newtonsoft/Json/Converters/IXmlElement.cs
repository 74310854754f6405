namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Attributes are passed as IXmlNode, not a dedicated attribute type.
    /// </summary>
    internal interface IXmlElement : IXmlNode
    {
        void SetAttributeNode(IXmlNode attribute);
        string GetPrefixOfNamespace(string namespaceURI);
    }
}
