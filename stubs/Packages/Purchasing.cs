// Billing stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises with the builder's
// products, and every purchase answers unpaid (OnPurchaseFailed with PaymentDeclined). Only a
// test's own call to StandInStore.PayForTest makes a purchase pay; it then reaches ProcessPurchase.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// Always true in this stub. In Unity IAP it follows the store's data for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed are ignored here, while Unity IAP uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.current = new StandInStore(listener, builder);
            // OnInitialized runs at once, inside Initialize, and OnInitializeFailed is never
            // called. In Unity IAP, initialisation finishes later and asynchronously, and can
            // fail.
            listener.OnInitialized(StandInStore.current, StandInStore.current);
        }
    }

    /// <summary>The stand-in store: it answers every purchase unpaid.</summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        internal static StandInStore current;
        readonly IStoreListener listener;
        public ProductCollection products { get; } = new ProductCollection();

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            foreach (var d in builder.products) products.all.Add(new Product { definition = d });
        }

        public void InitiatePurchase(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>For a test only: the store answers that the product was paid for.</summary>
        public static PurchaseProcessingResult PayForTest(string productId)
        {
            var product = current.products.WithID(productId);
            product.hasReceipt = true;
            return current.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }
    }
}
