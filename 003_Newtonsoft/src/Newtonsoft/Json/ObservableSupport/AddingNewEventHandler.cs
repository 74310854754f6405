namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Standard sender and args shape, used for adding-new notifications.
    /// </summary>
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
