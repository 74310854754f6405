using System.Collections;

namespace Newtonsoft.Json.Utilities
{
    internal interface IWrappedList : IList, ICollection, IEnumerable
    {
        /// <summary>
        /// UnderlyingList exposes the wrapped object behind the IList view.
        /// </summary>
        object UnderlyingList { get; }
    }
}
