/*
 * Tracks store setup as not initialized, pending or initialized, numbered 0 to 2.
 */
namespace BoxIsland.IAP
{
    public enum StoreState
    {
        NotInitialized = 0,
        Pending = 1,
        Initialized = 2
    }
}
