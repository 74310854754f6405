namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Standard sender and args shape, used for collection change notifications.
    /// </summary>
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
