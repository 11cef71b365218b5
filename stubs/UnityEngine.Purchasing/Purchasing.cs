// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt. The store
// owns nothing and answers every purchase unpaid; only a test's own call to GrantForTest can give
// a product (or to CancelForTest make the player cancel). Not Unity IAP: written from how the game
// calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public bool hasReceipt => UnityPurchasing.granted.Contains(definition.id);
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) => Array.ForEach(stores, s => _ids[s] = id);
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs = null)
        {
            products.Add(new Product {definition = new ProductDefinition {id = id, type = type}});
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static readonly HashSet<string> granted = new HashSet<string>();
        private static readonly HashSet<string> _cancelled = new HashSet<string>();

        /// <summary>For a test's own call only: the store then owns the product and sells it.</summary>
        public static void GrantForTest(string productId) => granted.Add(productId);

        /// <summary>For a test's own call only: the player cancels the purchase of the product.</summary>
        public static void CancelForTest(string productId) => _cancelled.Add(productId);

        /// <summary>For a test's own call only: back to a store that owns nothing.</summary>
        public static void ResetForTest()
        {
            granted.Clear();
            _cancelled.Clear();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.ToArray());
            Debug.Log($"store: initialized with {string.Join(", ", builder.products.Select(p => p.definition.id))}");
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, Product[] products)
            {
                _listener = listener;
                this.products = new ProductCollection {all = products};
            }

            public ProductCollection products { get; }

            /// <summary>The store's answer comes a second later, as from its dialog.</summary>
            public void InitiatePurchase(Product product)
            {
                var id = product.definition.id;
                var answer = _cancelled.Contains(id) ? "cancelled" : granted.Contains(id) ? "paid" : "unpaid";
                Debug.Log($"store: purchase {id} -> {answer}");
                Engine.After(1, () =>
                {
                    if (answer == "paid")
                    {
                        _listener.ProcessPurchase(new PurchaseEventArgs {purchasedProduct = product});
                        return;
                    }
                    _listener.OnPurchaseFailed(product, answer == "cancelled" ? PurchaseFailureReason.UserCancelled : PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}
