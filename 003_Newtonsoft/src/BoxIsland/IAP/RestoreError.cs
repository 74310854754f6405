/*
 * Gives the reasons a purchase restore can fail, numbered explicitly from 0 to 2.
 */
namespace BoxIsland.IAP
{
    public enum RestoreError
    {
        NotInitialized = 0,
        NotApple = 1,
        Unknown = 2
    }
}
