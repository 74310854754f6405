using System;

namespace Newtonsoft.Json.Serialization
{
    public interface IContractResolver
    {
        /// <summary>
        /// Maps a CLR Type to the JsonContract used to serialize it.
        /// </summary>
        JsonContract ResolveContract(Type type);
    }
}
