// Stand-in for Unity IAP (UnityEngine.Purchasing), the app store: it initializes on a later frame
// and declines every purchase (unpaid). Nothing here can complete a purchase.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get { return id; } }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        /// <summary>
        /// Always true in this stub, while Unity IAP reports whether the store actually offered the
        /// product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToList(); }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
        public Product[] all { get { return products.ToArray(); } }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored here; in Unity IAP they decide which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { definitions.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new DecliningStore(listener, builder.definitions.Select(d => new Product(d)));
            Engine.Later(() => listener.OnInitialized(controller, controller));
        }

        class DecliningStore : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }

            public DecliningStore(IStoreListener listener, IEnumerable<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public void InitiatePurchase(Product product)
            {
                Engine.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }
            /// <summary>
            /// Does nothing in this stub; in Unity IAP it completes a purchase that ProcessPurchase
            /// left Pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }
        }
    }
}
