namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Reset is 4, covering changes that no single item action describes.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        Add = 0,
        Remove = 1,
        Replace = 2,
        Move = 3,
        Reset = 4
    }
}
