using System.Collections;

namespace Newtonsoft.Json.Utilities
{
    internal interface IWrappedDictionary : IDictionary, ICollection, IEnumerable
    {
        /// <summary>
        /// UnderlyingDictionary exposes the wrapped object behind the IDictionary view.
        /// </summary>
        object UnderlyingDictionary { get; }
    }
}
