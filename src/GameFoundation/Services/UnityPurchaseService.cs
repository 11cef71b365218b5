/*
 * Wraps Unity IAP behind IPurchaseService as a ScriptableObject asset. Awake selects the Android
 * product config and the "GooglePlay" store name. Init registers every configured product with a
 * ConfigurationBuilder and starts UnityPurchasing with this object as listener. OnInitialized
 * stores the controller and extension provider, which makes IsReady true. The callbacks take null
 * for success or a message string for failure. Buy saves the caller's callback under the product
 * id. ProcessPurchase or OnPurchaseFailed later calls that callback and removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GameFoundation.Services
{
    [CreateAssetMenu(fileName = "UnityPurchaser", menuName = "GameFoundation/UnityPurchaser")]
    public class UnityPurchaseService : ScriptableObject, IPurchaseService, IStoreListener
    {
        [Serializable]
        private struct ProductConfig
        {
            public string[] consumableProducts;
            public string[] nonconsumableProducts;
            public string[] subscriptionProducts;
            /// <summary>
            /// Store-specific id that every subscription product is registered under, paired with
            /// _idsPlatformName.
            /// </summary>
            public string productNameSubscription;
        }

        [SerializeField] private ProductConfig _androidProductConfig;
        [SerializeField] private ProductConfig _iosProductConfig;


        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;

        /// <summary>
        /// Pending purchase callbacks keyed by product id. A second Buy for the same id replaces
        /// the earlier callback.
        /// </summary>
        private readonly Dictionary<string, ActionResult> _purchases = new Dictionary<string, ActionResult>();
        private ActionResult _initResultCb;
        private ProductConfig _curProductConfig;
        private string _idsPlatformName;

        public bool IsReady => _storeController != null && _storeExtensionProvider != null;

        private void Awake()
        {
            _curProductConfig = _androidProductConfig;
            _idsPlatformName = "GooglePlay";
        }

        public void Init(ActionResult resultCb)
        {
            // Stored until Unity IAP calls OnInitialized or OnInitializeFailed, which receive null
            // or the failure reason as text.
            _initResultCb = resultCb;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            AddConsumableProducts(builder);
            AddNonConsumableProducts(builder);
            AddSubscriptionProducts(builder);

            UnityPurchasing.Initialize(this, builder);
        }

        private void AddSubscriptionProducts(ConfigurationBuilder builder)
        {
            // Subscriptions are added only when both the list and the shared store id are set.
            if (_curProductConfig.subscriptionProducts == null || _curProductConfig.productNameSubscription == null)
            {
                return;
            }

            foreach (var subscriptionProduct in _curProductConfig.subscriptionProducts)
            {
                // Every subscription gets the same store-specific id, mapped under the current
                // platform name.
                builder.AddProduct(subscriptionProduct, ProductType.Subscription,
                    new IDs {{_curProductConfig.productNameSubscription, _idsPlatformName}});
            }
        }

        private void AddNonConsumableProducts(ConfigurationBuilder builder)
        {
            if (_curProductConfig.nonconsumableProducts == null)
            {
                return;
            }

            foreach (var nonconsumableProduct in _curProductConfig.nonconsumableProducts)
            {
                builder.AddProduct(nonconsumableProduct, ProductType.NonConsumable);
            }
        }

        private void AddConsumableProducts(ConfigurationBuilder builder)
        {
            if (_curProductConfig.consumableProducts == null)
            {
                return;
            }

            foreach (var consumableProduct in _curProductConfig.consumableProducts)
            {
                builder.AddProduct(consumableProduct, ProductType.Consumable);
            }
        }

        /// <summary>
        /// True only when the store is ready and a product with this id has a receipt. Before
        /// initialization it returns false.
        /// </summary>
        public bool HaveProduct(string id)
        {
            if (!IsReady)
            {
                return false;
            }

            foreach (var product in _storeController.products.all)
            {
                if (product.definition.id == id && product.hasReceipt)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Failures found before any store request, such as not being ready or an unknown or
        /// unavailable product, are reported through the callback right away.
        /// </summary>
        public void Buy(string id, ActionResult resultCb)
        {
            if (!IsReady)
            {
                resultCb("Purchaser not ready!");
                return;
            }

            var product = _storeController.products.WithID(id);
            if (product == null || !product.availableToPurchase)
            {
                resultCb("Product not available!");
                return;
            }

            _purchases[id] = resultCb;

            _storeController.InitiatePurchase(product);
        }

        public void Restore(RestoreResult resultCb)
        {
            // Reports success immediately without contacting the store.
            resultCb(true);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _initResultCb(error.ToString());
        }

        /// <summary>
        /// Every purchase is marked Complete so the store ends the transaction. Purchases with no
        /// pending callback are also completed, without notifying anyone.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var productId = args.purchasedProduct.definition.id;
            if (!_purchases.TryGetValue(productId, out ActionResult resultCb))
            {
                return PurchaseProcessingResult.Complete;
            }

            // The callback runs before the entry is removed.
            resultCb(null);
            _purchases.Remove(productId);

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            var productId = product.definition.id;
            if (!_purchases.TryGetValue(productId, out ActionResult resultCb))
            {
                return;
            }

            // Passes the failure reason as text and drops the pending entry. A failure for a
            // product with no pending callback is ignored.
            resultCb(failureReason.ToString());
            _purchases.Remove(productId);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;

            _initResultCb(null);
        }
    }
}
