/*
 * Lists the ways a purchase can fail. Each value is numbered explicitly, so reordering the members
 * leaves every number unchanged.
 */
namespace BoxIsland.IAP
{
    public enum PurchaseError
    {
        NotInitialized = 0,
        AlreadyPurchased = 1,
        RestoreFailed = 2,
        PurchasingUnavailable = 3,
        ExistingPurchasePending = 4,
        ProductUnavailable = 5,
        SignatureInvalid = 6,
        UserCancelled = 7,
        PaymentDeclined = 8,
        Unknown = 9
    }
}
