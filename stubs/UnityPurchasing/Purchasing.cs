// Stand-in for Unity In-App Purchasing: the store initialises, but it answers unpaid: every purchase fails
// (PaymentDeclined) unless a test itself approves the next one with Store.ApproveNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }
    public enum PurchaseFailureReason { PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3, UserCancelled = 4, PaymentDeclined = 5, Unknown = 7 }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.products) store.products.all.Add(new Product(d));
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store: purchases are declined unless a test has approved the next one.</summary>
    public sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        static string approvedReceipt;
        static int transactions;
        readonly IStoreListener listener;

        internal Store(IStoreListener listener) { this.listener = listener; }

        /// <summary>For tests only: the next purchase succeeds with this receipt.</summary>
        public static void ApproveNextPurchase(string receipt) { approvedReceipt = receipt; }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            string receipt = approvedReceipt;
            approvedReceipt = null;
            if (receipt == null)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = receipt;
            product.transactionID = "T" + (++transactions);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void ConfirmPendingPurchase(Product product) { }
        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
        public void RestoreTransactions(Action<bool> callback) { callback(false); }
    }

    /// <summary>JSON decoding into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double and bool.</summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(json);
                return Convert(doc.RootElement);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        static object Convert(System.Text.Json.JsonElement e)
        {
            switch (e.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case System.Text.Json.JsonValueKind.Array:
                    return e.EnumerateArray().Select(Convert).ToList();
                case System.Text.Json.JsonValueKind.String:
                    return e.GetString();
                case System.Text.Json.JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : e.GetDouble();
                case System.Text.Json.JsonValueKind.True:
                    return true;
                case System.Text.Json.JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}
