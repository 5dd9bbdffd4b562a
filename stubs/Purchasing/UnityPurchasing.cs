// Stand-in for Unity IAP (UnityEngine.Purchasing): the store knows every product the game adds and
// answers each purchase request on the next frame: unpaid (OnPurchaseFailed, PaymentDeclined)
// unless a test marked that product's next purchase paid with TestStore.MarkPaid, in which case
// the game's ProcessPurchase gets it. Prices are not known here (empty price text). MarkPaid is
// internal, seen by the tests' assembly only.
using System.Collections.Generic;
using System.Linq;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, Subscription }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;
        internal ProductCollection(IEnumerable<Product> products) { list = products.ToList(); }
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers at once: every added product is known and can be bought.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new TestStore.Controller(listener, builder.products.Select(d => new Product(d)));
            listener.OnInitialized(controller, controller);
        }
    }

    /// <summary>The store's test side: a test's own way to pay a purchase.</summary>
    public static class TestStore
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>Marks the next purchase of this product paid (once).</summary>
        internal static void MarkPaid(string productId) => paid.Add(productId);

        internal sealed class Controller : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            public ProductCollection products { get; }

            public Controller(IStoreListener listener, IEnumerable<Product> list)
            {
                this.listener = listener;
                products = new ProductCollection(list);
            }

            public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId)));

            public void InitiatePurchase(Product product)
            {
                void Answer()
                {
                    Engine.FrameTick -= Answer;
                    if (products.WithID(product.definition.id) == null) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
                    if (!paid.Remove(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                Engine.FrameTick += Answer;
            }
        }
    }
}
