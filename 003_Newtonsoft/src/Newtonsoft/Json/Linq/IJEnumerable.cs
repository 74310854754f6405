using System.Collections;
using System.Collections.Generic;

namespace Newtonsoft.Json.Linq
{
    public interface IJEnumerable<T> : IEnumerable<T>, IEnumerable where T : JToken
    {
        /// <summary>
        /// The indexer takes an object key and yields JTokens, whatever T is.
        /// </summary>
        IJEnumerable<JToken> this[object key] { get; }
    }
}
