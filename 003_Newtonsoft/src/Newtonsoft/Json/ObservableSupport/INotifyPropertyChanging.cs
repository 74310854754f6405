namespace Newtonsoft.Json.ObservableSupport
{
    public interface INotifyPropertyChanging
    {
        /// <summary>
        /// Raised before a property changes, as opposed to after it.
        /// </summary>
        event PropertyChangingEventHandler PropertyChanging;
    }
}
