using System;

namespace Newtonsoft.Json.Serialization
{
    internal interface IMetadataTypeAttribute
    {
        /// <summary>
        /// Only exposes the metadata class type; it is internal to the library.
        /// </summary>
        Type MetadataClassType { get; }
    }
}
