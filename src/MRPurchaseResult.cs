public enum MRPurchaseResult
{
    Success,
    Failed,
    TimedOut,
    NotInitialised,
    ProductDoesntExist,
    ProductNotAvailable
}

/// <summary>
/// What a bought product grants, registered per product id with PurchaserManager.
/// </summary>
public delegate void PurchaseAction();
