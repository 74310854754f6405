/*
 * Runs Unity IAP for tiered level unlocks. It registers one full-game product and one
 * non-consumable upgrade product for each pair of a lower and a higher tier, initializes the
 * store, and turns store callbacks into static events. A purchase always begins with a restore:
 * BuyLevels records the pending tier, RestorePurchases restores (explicitly only on Apple
 * platforms), and a successful restore continues into BuyLevelsImplementation. That method buys
 * the product that goes from the currently unlocked tier to the pending one. ProcessPurchase
 * raises the saved unlocked tier for each delivered product, and the _isPurchasing and
 * _isRestoring flags decide whether that delivery is reported as a purchase, counted as a restore,
 * or neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BoxIsland.IAP
{
	public class IAPController : MonoBehaviour, IStoreListener
	{
		#region Constants

		/// <summary>
		/// When this product is processed, ParseTierFromProductName also sets the full-unlock
		/// setting and treats it as Tier3.
		/// </summary>
		public const string FULLGAME_UNLOCK_PURCHASE_ID = "is.brinedor.boxes.fullgameunlock";
		/// <summary>
		/// {0} and {1} are filled with the integer values of the from and to tiers, so the target
		/// tier is always the last character, which ParseTierFromProductName relies on.
		/// </summary>
		public const string UNLOCK_TIER_TEMPLATE_ID = "is.brinedor.boxes.unlock_tier{0}_to_tier{1}";

		#endregion

		#region Store objects

		/// <summary>
		/// Static and set only in OnInitialized; both must be non-null for IsInitialized to be
		/// true.
		/// </summary>
		static IStoreController _storeController;
		static IExtensionProvider _storeExtensionProvider;

		#endregion

		//Public 
		public static StoreState State { get; private set; }

		/// <summary>
		/// Static, unlike the flags below: set by BuyLevels and cleared only by ResetPurchase.
		/// While it is true, restore results carry on into buying instead of being reported as a
		/// restore.
		/// </summary>
		static bool _isPurchasing;
		/// <summary>
		/// True only while an Apple restore is in flight, so ProcessPurchase records deliveries
		/// instead of reporting them as purchases.
		/// </summary>
		bool _isRestoring;
		/// <summary>
		/// Set by ProcessPurchase during a restore, passed to HandleRestoreSuccess, then cleared in
		/// the restore callback.
		/// </summary>
		bool _didRestoreProduct;
		/// <summary>
		/// Target tier of the purchase in progress; ResetPurchase puts it back to Tier0. Every
		/// failure path reports this value.
		/// </summary>
		IAPLevelTier _pendingPurchase;

		/// <summary>
		/// Each event is copied to a local before the null check, so a handler removed in between
		/// cannot cause a null call.
		/// </summary>
		public static Action<IAPLevelTier, PurchaseError> OnPurchaseFail;
		public static Action<IAPLevelTier> OnPurchaseSuccess;
		public static Action OnInitComplete;
		public static Action<InitializationFailureReason> OnInitFailed;
		public static Action<bool> OnRestoreSuccess;
		public static Action<RestoreError> OnRestoreFail;


		#region MonoBehaviour

		// startup the tools
		public void Start()
		{
			// InitializePurchasing then moves the state to Pending, or straight to Initialized if
			// the static store handles already exist.
			State = StoreState.NotInitialized;
			InitializePurchasing();
		}

		#endregion

        #region Callbacks

	    /// <summary>
	    /// Ends the purchase flow so that a later BuyLevels is accepted.
	    /// </summary>
	    void ResetPurchase()
	    {
	        _pendingPurchase = IAPLevelTier.Tier0;
	        _isPurchasing = false;
	    }

        void HandlePurchaseSuccess(IAPLevelTier tier)
	    {
	        ResetPurchase();
	        var onPurchaseSuccess = OnPurchaseSuccess;
	        if (onPurchaseSuccess != null)
	        {
	            onPurchaseSuccess(tier);
	        }
	    }

        /// <summary>
        /// reset is false only when BuyLevels rejects a new request, so a purchase already in
        /// flight keeps its pending tier and flag.
        /// </summary>
        void HandlePurchaseFail(PurchaseError error, IAPLevelTier tier,bool reset = true)
        {
            Managers.EventManager.LogIAPPurchaseError(error, tier);
            if(reset)
                ResetPurchase();
            var onPurchaseFail = OnPurchaseFail;
            if (onPurchaseFail != null)
            {
                onPurchaseFail(tier, error);
            }
	    }

	    /// <summary>
	    /// During a purchase the restore is only the first step, so success continues to the actual
	    /// buy and hasRestored is not reported. Outside a purchase, listeners learn whether
	    /// anything was restored.
	    /// </summary>
	    void HandleRestoreSuccess(bool hasRestored = false)
	    {
	        if (_isPurchasing)
	        {
	            BuyLevelsImplementation();
	        }
	        else
	        {
	            var onRestoreSuccess = OnRestoreSuccess;
	            if (onRestoreSuccess != null)
	            {
	                onRestoreSuccess(hasRestored);
	            }
	        }
	    }

        /// <summary>
        /// A restore that fails during a purchase ends that purchase as RestoreFailed and clears
        /// the purchase state.
        /// </summary>
        void HandleRestoreFail(RestoreError error)
        {
            Managers.EventManager.LogIAPRestoreError(error);
			if (_isPurchasing)
		    {
                HandlePurchaseFail(PurchaseError.RestoreFailed, _pendingPurchase, true);
		    }
		    else
		    {
		        var onRestoreFail = OnRestoreFail;
		        if (onRestoreFail != null)
		        {
		            onRestoreFail(error);
		        }
		    }
	    }

	    #endregion

        #region Store controller

	    /// <summary>
	    /// Each tier pair becomes a non-consumable product whose ID comes from BuildPurchaseName.
	    /// </summary>
	    public static void AddProduct(ConfigurationBuilder builder, IAPLevelTier from, IAPLevelTier to)
	    {
            //Apple iTunes connect name only allows : Numeric value from 0 through 9 Characters A-Z and a-z Period . Hyphen -
            string productName = BuildPurchaseName(from, to);

            builder.AddProduct(productName, ProductType.NonConsumable);    
        }

	    #endregion

        #region Purchasing functions

		// Initializes the UnityIAP controller
        public void InitializePurchasing()
        {
            // If we are initialized nothing to do.
            if (IsInitialized())
            {
                // The store handles are static, so a second controller or a repeated call reports
                // completion at once without initializing again.
                State = StoreState.Initialized;
                var onInitComplete = OnInitComplete;
                if (onInitComplete != null)
                {
                    // Already initialized!
                    onInitComplete();
                }
                return;
            }

            State = StoreState.Pending;
            // Configure and add our product
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(FULLGAME_UNLOCK_PURCHASE_ID, ProductType.NonConsumable);

            // These six calls cover every lower-to-higher pair among Tier0 to Tier3, so any
            // current tier has a product for each higher tier. BuyLevelsImplementation and
            // GetPrices rely on that.
            AddProduct(builder, IAPLevelTier.Tier0, IAPLevelTier.Tier1);
            AddProduct(builder, IAPLevelTier.Tier0, IAPLevelTier.Tier2);
            AddProduct(builder, IAPLevelTier.Tier0, IAPLevelTier.Tier3);
            AddProduct(builder, IAPLevelTier.Tier1, IAPLevelTier.Tier2);
            AddProduct(builder, IAPLevelTier.Tier1, IAPLevelTier.Tier3);
            AddProduct(builder, IAPLevelTier.Tier2, IAPLevelTier.Tier3);

            // Asynchronous: the result arrives through OnInitialized or OnInitializeFailed on this
            // instance.
            UnityPurchasing.Initialize(this, builder);
        }

	    static bool IsInitialized()
        {
            return _storeController != null && _storeExtensionProvider != null;
        }

		static string BuildPurchaseName(IAPLevelTier from, IAPLevelTier to)
		{
			return string.Format(UNLOCK_TIER_TEMPLATE_ID, (int)from, (int)to);
		}

	    /// <summary>
	    /// Buys the give tier
	    /// </summary>
	    public void BuyLevels(IAPLevelTier type)
	    {
			// A second request while one is pending is refused without resetting, so the first
			// purchase keeps going.
			if (_isPurchasing)
			{
				Debug.LogWarning("We are already in a purchase");
				HandlePurchaseFail(PurchaseError.ExistingPurchasePending, type, false);
				return;
			}

	        // For example, with Tier2 unlocked, a request for Tier1 or Tier2 fails as
	        // AlreadyPurchased before any store work starts.
	        var currentTier = Managers.SettingsManager.UnlockedTier;
            if (currentTier >= type)
            {
                Debug.LogWarning("Buying the same again?");
                HandlePurchaseFail(PurchaseError.AlreadyPurchased, type, false);
                return;
            }

	        _isPurchasing = true;
	        _pendingPurchase = type;
	        // The purchase itself happens only after the restore succeeds, through
	        // HandleRestoreSuccess.
	        RestorePurchases();
	    }

	    /// <summary>
	    /// Checks the tier again because the restore just run may have raised UnlockedTier through
	    /// ProcessPurchase. For example, a request for Tier3 at Tier1 becomes AlreadyPurchased if
	    /// the restore delivered a Tier3 product.
	    /// </summary>
	    void BuyLevelsImplementation()
	    {
			// Get current level
			var currentTier = Managers.SettingsManager.UnlockedTier;

			if(currentTier >= _pendingPurchase)
			{
			    Debug.LogWarning("Buying the same again?");
				HandlePurchaseFail(PurchaseError.AlreadyPurchased, _pendingPurchase, true);
				return;
			}

			// Get product name from pair of the the current tier
			string productName = BuildPurchaseName(currentTier, _pendingPurchase);

			// Buy by product name
			BuyProductID(productName);
		}

	    /// <summary>
	    /// The outcome arrives later through ProcessPurchase or OnPurchaseFailed. Here a missing
	    /// product, an unavailable product, a store that is not ready, or any thrown exception
	    /// fails at once against _pendingPurchase.
	    /// </summary>
	    public void BuyProductID(string productId)
		{
			try
			{
				if (IsInitialized())
				{
					// Buy the product by its general identifier. Expect a response either 
					// through ProcessPurchase or OnPurchaseFailed asynchronously.
				    Product product = _storeController.products.WithID(productId);
					if (product == null)
					{
						HandlePurchaseFail(PurchaseError.ProductUnavailable, _pendingPurchase, true);
					}
                    else if (!product.availableToPurchase)
					{
						HandlePurchaseFail(PurchaseError.PurchasingUnavailable, _pendingPurchase, true);
					}
					else
					{
					    _storeController.InitiatePurchase(product);
					}
                }
                else
                {
                    HandlePurchaseFail(PurchaseError.NotInitialized, _pendingPurchase, true);
                }
			}
			catch (Exception)
			{
			    HandlePurchaseFail(PurchaseError.Unknown, _pendingPurchase, true);
			}
		}

		/// <summary>
		/// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
		/// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
		/// </summary>
		public void RestorePurchases()
		{
			// A second call during an Apple restore is ignored and gets no callback.
			if (_isRestoring)
			{
				Debug.LogWarning("We are already trying to restore");
				return;
			}

			// If we haven't set up the Unity Purchasing reference
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either
				// waiting longer, or retrying initialization.
				Debug.LogWarning("RestorePurchases FAIL. Not initialized.");
			    // Going through HandleRestoreFail means a BuyLevels call made before
			    // initialization ends as a RestoreFailed purchase error.
			    HandleRestoreFail(RestoreError.NotInitialized);
			    return;
			}

			// If we are running on an Apple device ... 
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				_isRestoring = true;

				// Fetch the Apple store-specific subsystem.
				var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();

				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) =>
				{
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
				    _isRestoring = false;
				    // After the store reports the result, any products delivered during the
				    // restore have set _didRestoreProduct.
				    if (result)
				    {
						HandleRestoreSuccess(_didRestoreProduct);
				    }
				    else
				    {
				        HandleRestoreFail(RestoreError.Unknown);
				    }
					// Cleared after the handlers run, so the next restore starts from false.
					_didRestoreProduct = false;
				});
			}
			else
			{
				// We are not running on an Apple device. No work is necessary to restore purchases.
				HandleRestoreSuccess();
			}
		}

		#endregion

		#region Utils

		/// <summary>
		/// Apart from the full-game ID, the tier is read from the last character only.
		/// "…_tier0_to_tier2" gives '2', which is Tier2, while a non-digit or any digit other than
		/// 1 to 3 falls back to Tier0.
		/// </summary>
		static IAPLevelTier ParseTierFromProductName(string purchaseName)
		{
            if (purchaseName == FULLGAME_UNLOCK_PURCHASE_ID)
            {
                Managers.SettingsManager.HasUnlockedFullUnlockOfEpicCodingAdventure = true;
                return IAPLevelTier.Tier3;
            }

            int unlockTier = 0;

            string lastChar = purchaseName.Last().ToString();
            Int32.TryParse(lastChar, out unlockTier);

		    switch (unlockTier)
		    {
                case 1:
		            return IAPLevelTier.Tier1;
                case 2:
		            return IAPLevelTier.Tier2;
                case 3:
		            return IAPLevelTier.Tier3;
                default:
		            return IAPLevelTier.Tier0;
		    }
		}

		/// <summary>
		/// Only raises the tier. With Tier2 unlocked, a restored Tier0-to-Tier1 product changes
		/// nothing and sets no gate animation.
		/// </summary>
		void UpdateCurrentTier(IAPLevelTier tier)
		{
			var current = Managers.SettingsManager.UnlockedTier;

			//Only update to a higher unlocked tier
			if (tier > current)
			{
				Managers.SettingsManager.UnlockedTier = tier;
				Managers.SettingsManager.ShouldPlayIAPGateAnimation = true;
			}
		}

		#endregion

		#region IStoreListener 

        // Events for IAP success and failures are dictated by the IStoreListener

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // The store-specific ID is matched against the IDs registered in InitializePurchasing.
            string purchaseName = args.purchasedProduct.definition.storeSpecificId;
	        IAPLevelTier parsedTier = ParseTierFromProductName(purchaseName);

            // The unlocked tier is updated for every delivery, whether it comes from a restore, a
            // purchase, or neither.
            UpdateCurrentTier(parsedTier);

            // During a restore the product is only counted. During a purchase it is logged and
            // reported as success. With neither flag set, only the tier update above happens.
            if (_isRestoring)
		    {
		        _didRestoreProduct = true;
		    }
		    else if (_isPurchasing)
		    {
                Managers.EventManager.LogIAPPurchaseSuccess(purchaseName, parsedTier);
                HandlePurchaseSuccess( parsedTier );
		    }

            // Complete tells Unity IAP the product has been handled, so it is not delivered again
            // as pending.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // The failed product is not inspected; the error is reported against the tier this
            // controller was buying.
            HandlePurchaseFail(GetErrorFromReason(failureReason), _pendingPurchase, true);
        }

        /// <summary>
        /// Store reasons without a matching case become PurchaseError.Unknown.
        /// </summary>
        static PurchaseError GetErrorFromReason(PurchaseFailureReason failureReason)
        {
            switch (failureReason)
            {
                case PurchaseFailureReason.PurchasingUnavailable:
                    return PurchaseError.PurchasingUnavailable;
                case PurchaseFailureReason.ExistingPurchasePending:
                    return PurchaseError.ExistingPurchasePending;
                case PurchaseFailureReason.ProductUnavailable:
                    return PurchaseError.ProductUnavailable;
                case PurchaseFailureReason.SignatureInvalid:
                    return PurchaseError.SignatureInvalid;
                case PurchaseFailureReason.UserCancelled:
                    return PurchaseError.UserCancelled;
                case PurchaseFailureReason.PaymentDeclined:
                    return PurchaseError.PaymentDeclined;
                default:
                    return PurchaseError.Unknown;
            }
        }

        /// <summary>
        /// Storing both handles is what makes IsInitialized true for all later calls.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;
            State = StoreState.Initialized;
            var onInitComplete = OnInitComplete;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// The state returns to NotInitialized, so a later InitializePurchasing call starts a fresh
        /// initialization.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            State = StoreState.NotInitialized;
            Managers.EventManager.LogIAPInitializeError(error);
            var onInitFailed = OnInitFailed;
            if (onInitFailed != null)
            {
                onInitFailed(error);
            }
        }

        #endregion

        #region Public methods

	    /// <summary>
	    /// Always returns keys Tier1 to Tier3. Only tiers above the unlocked one get the localized
	    /// price of the upgrade from the current tier; the others stay empty. For example, at
	    /// Tier1, Tier2 is priced from the 1-to-2 product and Tier3 from the 1-to-3 product, while
	    /// Tier1 stays empty.
	    /// </summary>
	    public Dictionary<IAPLevelTier, string> GetPrices ()
	    {
	        var pricesDic = new Dictionary<IAPLevelTier, string>
	        {
	            {IAPLevelTier.Tier1, string.Empty},
	            {IAPLevelTier.Tier2, string.Empty},
	            {IAPLevelTier.Tier3, string.Empty}
	        };

	        if (!IsInitialized ())
	        {
				// Before the store is ready, every price is empty.
				return pricesDic;
	        }

	        IAPLevelTier current = Managers.SettingsManager.UnlockedTier;

	        for (var tier = current + 1; tier <= IAPLevelTier.Tier3; tier++)
	        {
	            string purchaseName = BuildPurchaseName(current, tier);

	            var product = _storeController.products.WithID(purchaseName);
                pricesDic[tier] = product.metadata.localizedPriceString;
	        }

	        return pricesDic;
	    }

        #endregion
    }
}
