namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Standard sender and args shape, used for property-changing notifications.
    /// </summary>
    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
