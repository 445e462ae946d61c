/*
 * Wraps Unity IAP for a single shared purchaser. Init builds a store configuration from the
 * product catalogue and starts asynchronous initialization with this object as listener.
 * OnInitialized stores the controller and extension provider, which IsInitialized checks. The
 * callback-based Purchase validates the product, keeps one pending result callback and starts the
 * store purchase, and ProcessPurchase, OnPurchaseFailed or OnTimedOut later deliver the result and
 * clear it. The two action-based Purchase overloads skip the store controller and hand payment to
 * MRUC.Instance.Pay, using an order id read from an open UI screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
public class PurchaserManager : Singleton<PurchaserManager>, IDisposable, IStoreListener
{
    /// <summary>
    /// Assigned only in OnInitialized. Together with the extension provider, it decides
    /// IsInitialized.
    /// </summary>
    private IStoreController mStoreController;
    private IExtensionProvider mStoreExtensionProvider;
    /// <summary>
    /// Keyed by product definition id. RegisterPurchaseAction rejects duplicates, so each id has at
    /// most one action.
    /// </summary>
    private Dictionary<string, PurchaseAction> mPurchaseActions = new Dictionary<string, PurchaseAction>();
    /// <summary>
    /// Holds a single pending callback. A later Purchase with a non-null callback replaces it, so
    /// only the most recent caller receives the store result.
    /// </summary>
    private Action<MRPurchaseResult> mPurchaseCallback;
    private bool mDisposed;
    public MRProductInfoManager ProductInfoManager
    {
        get;set;
    }

    private bool IsInitialized
    {
        get
        {
            // Both fields are assigned together in OnInitialized, so they become non-null at the
            // same moment.
            return (this.mStoreController != null) && (this.mStoreExtensionProvider != null);
        }
    }

    private 
    void OnTimedOut(object productObj)
    {
        // The cast throws InvalidCastException if the argument is not a Product.
        Product product = (Product)productObj;
        Debug.LogErrorFormat("IAP: Purchasing product with ID {0} failed (reason: Timed Out)", new object[]
        {
            product.definition.storeSpecificId
        });
        if (this.mPurchaseCallback != null)
        {
            // The callback is invoked and then cleared, so a later store event cannot report to it
            // a second time.
            this.mPurchaseCallback(MRPurchaseResult.TimedOut);
            this.mPurchaseCallback = null;
        }
        Dictionary<string, string> dictionary = new Dictionary<string, string>
        {
            {
                "product_id",
                product.definition.id
            },
            {
                "reason",
                "TimedOut"
            }
        };
        MRAnalytics.Instance.LogEvent("iap_purchase_failed", dictionary);
    }

    /// <summary>
    /// Being private, the constructor cannot be called with new outside the class. The catalogue is
    /// created here so that Init can read its product list.
    /// </summary>
    private PurchaserManager()
    {
        this.ProductInfoManager = new MRProductInfoManager();
    }

    public void Init()
    {
        // Calls after initialization has succeeded do nothing. A call made before OnInitialized
        // arrives starts another initialization.
        if (this.IsInitialized)
        {
            return;
        }
        Debug.Log("IAP: Initializing...");
        // The empty module array means only the standard purchasing module is used.
        ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(), new IPurchasingModule[0]);
        foreach (MRProduct current in this.ProductInfoManager.ProductList.Products)
        {
            IDs iDs = new IDs();
            foreach (MRPlatform current2 in current.Platforms)
            {
                // Each platform's store-specific id is its Id with ".cn" appended, registered
                // under the platform's Type. For example, Id "pack1" becomes "pack1.cn".
                string id = current2.Id;
                id += ".cn";
                iDs.Add(id, new string[]
                {
                    current2.Type
                });
            }
            configurationBuilder.AddProduct(current.Id, current.Type, iDs);
        }
        // Initialization is asynchronous. Its outcome arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, configurationBuilder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP: Initialized");
        this.mStoreController = controller;
        this.mStoreExtensionProvider = extensions;
    }

    /// <summary>
    /// The fields stay null, so IsInitialized remains false and Init can be called again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogErrorFormat("IAP: Initialization failed (reason = {0}", new object[]
        {
            error
        });
    }

    /// <summary>
    /// A duplicate registration is logged and ignored, and the existing action is kept.
    /// </summary>
    public void RegisterPurchaseAction(string productId, PurchaseAction action)
    {
        if (this.mPurchaseActions.ContainsKey(productId))
        {
            Debug.LogErrorFormat("IAP: Purchase action already registered for product with ID {0}", new object[]
            {
                productId
            });
            return;
        }
        Debug.LogFormat("IAP: Registering purchase action for product with ID {0}", new object[]
        {
            productId
        });
        this.mPurchaseActions[productId] = action;
    }

    /// <summary>
    /// Unregistering an unknown id is logged and otherwise does nothing.
    /// </summary>
    public void UnregisterPurchaseAction(string productId)
    {
        if (!this.mPurchaseActions.ContainsKey(productId))
        {
            Debug.LogErrorFormat("IAP: Cannot unregister purchase action for product with ID {0}: no such action exists.", new object[]
            {
                productId
            });
            return;
        }
        Debug.LogFormat("IAP: Unregistering purchase action for product with ID {0}", new object[]
        {
            productId
        });
        this.mPurchaseActions.Remove(productId);
    }

    public void Purchase(Action<MRPurchaseResult> callback, CurrencyInfo info)
    {
        // Read before the try block so that the catch block can still use it.
        string productID = info.ProductID;
        try
        {
            Dictionary<string, string> value = new Dictionary<string, string>
            {
                {
                    "product_id",
                    productID
                },
                {
                    "buy_crystals",
                    info.GetCrystals.ToString()
                },
                {
                    "spend_money",
                    info.SpendMoney.ToString()
                }
            };
            // Both analytics events are sent before any checks, so a request is recorded even when
            // it is then rejected.
            MRAnalytics.Instance.LogEvent("buy_request", value);
            MRAnalytics.Instance.LogChargeRequest(info.ProductID, info.ProductID, info.SpendMoney, "RMB", info.GetCrystals, Global.platform, 
                info.Name + info.SpendMoney.ToString() + "RMB");
            if (!this.IsInitialized)
            {
                throw new MRPurchaseException("Cannot purchase products until Purchaser is initialized.", MRPurchaseResult.NotInitialised);
            }
            // The lookup uses the store-specific id, whereas ProcessPurchase finds registered
            // actions by definition id.
            Product i = this.mStoreController.products.WithStoreSpecificID(productID);
            if (i == null)
            {
                throw new MRPurchaseException("Couldn't find product with ID {0} in Store Controller.", MRPurchaseResult.ProductDoesntExist);
            }
            if (!i.availableToPurchase)
            {
                throw new MRPurchaseException("Product with ID {0} ({1}) isn't available for purchase.", MRPurchaseResult.ProductNotAvailable);
            }
            // A null callback leaves any earlier pending callback in place.
            if (callback != null)
            {
                this.mPurchaseCallback = callback;
            }
            Debug.LogFormat("IAP: Purchasing product asynchronously: {0}", new object[]
            {
                i.definition.id
            });
            // The result arrives later through ProcessPurchase or OnPurchaseFailed.
            this.mStoreController.InitiatePurchase(i);
        }
        catch (MRPurchaseException ex)
        {
            // A validation failure is reported to the caller's callback at once, with the failure
            // reason. The checks come before mPurchaseCallback is set, so the stored callback is
            // left unchanged.
            Debug.LogError("IAP:" + ex.Message);
            if (callback != null)
            {
                callback(ex.Result);
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                {
                    "product_id",
                    productID
                },
                {
                    "result",
                    ex.Result.ToString()
                }
            };
            MRAnalytics.Instance.LogEvent(EventName.charge + EventName.failed);
        }
        catch (Exception exception)
        {
            // Any other exception is logged and rethrown without invoking the callback.
            Debug.LogException(exception);
            throw;
        }
    }

    /// <summary>
    /// Neither the store controller nor IsInitialized is used here. The request action runs first.
    /// Then MRUC.Instance.Pay receives the name, the amount as a string and the crystal shop's
    /// order id. Success and failure go to the given actions, not to mPurchaseCallback or
    /// ProcessPurchase.
    /// </summary>
    public void Purchase(Action request, Action sucessAction, Action failAction, CurrencyInfo info)
    {
        Dictionary<string, string> value = new Dictionary<string, string>
        {
            {
                "product_id",
                info.ProductID
            },
            {
                "buy_crystals",
                info.GetCrystals.ToString()
            },
            {
                "spend_money",
                info.SpendMoney.ToString()
            }
        };
        MRAnalytics.Instance.LogEvent("buy_request", value);
        if (request != null)
        {
            request();
            request = null;
        }
        // The cast throws InvalidCastException if the returned UI is not an MRCrystalShop.
        MRCrystalShop uIByType = (MRCrystalShop)UIManager.Instance.getUIByType(MRUIType.UICrystalShop);
        string orderId = uIByType.OrderId;
        MRUC.Instance.Pay(info.Name, info.SpendMoney.ToString(), orderId, sucessAction, failAction);
    }

    /// <summary>
    /// Follows the same flow as the crystal-shop overload, with values passed separately. The order
    /// id comes from the sale offer screen, and a "buylimit_request" event is logged.
    /// </summary>
    public void Purchase(Action request, Action sucessAction, Action failAction, string Name, float SpendMoney, string ProductID, int id)
    {
        Dictionary<string, string> value = new Dictionary<string, string>
        {
            {
                "spend_money",
                SpendMoney.ToString()
            }
        };
        MRAnalytics.Instance.LogEvent("buylimit_request", value);
        if (request != null)
        {
            request();
            request = null;
        }
        MRUISaleOffer uIByType = (MRUISaleOffer)UIManager.Instance.getUIByType(MRUIType.UISaleOffer);
        string orderId = uIByType.OrderId;
        MRUC.Instance.Pay(Name, SpendMoney.ToString(), orderId, sucessAction, failAction);
    }

    /// <summary>
    /// The store calls this for each completed transaction, restored ones included. The registered
    /// action runs first, then the pending callback receives Success. Returning Complete tells the
    /// store that the transaction is finished, so it is not delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        Debug.LogFormat("IAP: Processing purchase of product with ID {0}...", new object[]
        {
            id
        });
        // A product with no registered action still completes and still notifies the pending
        // callback.
        if (this.mPurchaseActions.ContainsKey(id))
        {
            Debug.LogFormat("IAP: Executing purchase action for product with ID {0}...", new object[]
            {
                id
            });
            this.mPurchaseActions[id]();
        }
        if (this.mPurchaseCallback != null)
        {
            this.mPurchaseCallback(MRPurchaseResult.Success);
            this.mPurchaseCallback = null;
        }
        MRAnalytics.Instance.LogEvent("iap_purchase_succeeded", new Dictionary<string, string>
        {
            {
                "product_id",
                args.purchasedProduct.definition.id
            }
        });
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id, while the analytics event below uses the definition id.
        Debug.LogErrorFormat("IAP: Purchasing product with ID {0} failed (reason: {1})", new object[]
        {
            product.definition.storeSpecificId,
            failureReason
        });
        // The pending callback is consumed here, as in ProcessPurchase, so it receives exactly one
        // result from the store.
        if (this.mPurchaseCallback != null)
        {
            this.mPurchaseCallback(MRPurchaseResult.Failed);
            this.mPurchaseCallback = null;
        }
        Dictionary<string, string> dictionary = new Dictionary<string, string>
        {
            {
                "product_id",
                product.definition.id
            },
            {
                "reason",
                "Failed"
            }
        };
        MRAnalytics.Instance.LogEvent("iap_purchase_failed", dictionary);
        // Two events are logged: one carries the product and reason, and one carries the combined
        // charge-failed name.
        MRAnalytics.Instance.LogEvent(EventName.charge + EventName.failed);
    }

    public void RestorePurchases()
    {
        // Restoring needs the extension provider, so it requires initialization to have succeeded.
        if (!this.IsInitialized)
        {
            Debug.LogError("IAP: Cannot restore purchases until Purchaser is initialized.");
            return;
        }
        // Only iPhone and macOS players can restore. Any other platform logs an error and returns.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("IAP: Restoring purchases...");
            IAppleExtensions extension = this.mStoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs the outcome. Restored products arrive individually through
            // ProcessPurchase.
            extension.RestoreTransactions(delegate(bool result)
            {
                Debug.LogFormat("IAP: RestorePurchases continuing: {0}. If no further messages, no purchases available to restore.", new object[]
                {
                    result
                });
            });
            return;
        }
        Debug.LogErrorFormat("IAP: Restore Purchases is only available on Apple Devices (Current device = {0}).", new object[]
        {
            Application.platform
        });
    }

    public void Dispose()
    {
        this.Dispose(true);
        // Suppressing finalization keeps the runtime from also finalizing this object after an
        // explicit Dispose.
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls return immediately.
        if (this.mDisposed)
        {
            return;
        }
        this.mDisposed = true;
    }
}
