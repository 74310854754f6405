namespace Newtonsoft.Json.ObservableSupport
{
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// A single event carries every kind of collection change.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
