using System.Collections;

namespace Newtonsoft.Json.Utilities
{
    internal interface IWrappedCollection : IList, ICollection, IEnumerable
    {
        /// <summary>
        /// UnderlyingCollection exposes the wrapped object behind the IList view.
        /// </summary>
        object UnderlyingCollection { get; }
    }
}
