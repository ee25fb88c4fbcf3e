// Stands in for the engine's in-app purchasing package (UnityEngine.Purchasing): a local store
// that knows the products the game registers, answers a frame later as a real store does, and
// answers unpaid unless a test has marked a product as paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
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

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }

        internal ProductMetadata(string priceString, string title)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }

        internal Product(ProductDefinition definition, ProductMetadata metadata, bool available)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = available;
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// The module argument is ignored, while Unity's builder takes its store setup from the
        /// module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // The one price the local store quotes for every product.
        internal const string Price = "$0.99";

        private static readonly HashSet<string> s_paid = new HashSet<string>(StringComparer.Ordinal);

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new LocalStore(listener);
            foreach (var definition in builder.products)
            {
                // Every registered product is offered at the fixed Price, with its id as title and
                // marked available, instead of the price, title and availability a real store
                // reports.
                store.products.all.Add(new Product(definition, new ProductMetadata(Price, definition.id), true));
            }
            EngineHost.Defer(() =>
            {
                if (store.products.all.Count == 0)
                {
                    EngineHost.Print("store", "initialize failed: " + InitializationFailureReason.NoProductsAvailable);
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var ids = store.products.all.ConvertAll(p => p.definition.id);
                EngineHost.Print("store", "initialized with " + ids.Count + " product(s): " + string.Join(", ", ids));
                listener.OnInitialized(store, store);
            });
        }

        // For tests only: marks a product as paid, as if the player had paid for it in the store.
        // Nothing in the game or in the start calls this.
        public static void MarkPaidForTest(string productId)
        {
            s_paid.Add(productId);
        }

        internal static bool IsPaid(string productId)
        {
            return s_paid.Contains(productId);
        }

        internal static void Reset()
        {
            s_paid.Clear();
        }
    }

    // The store behind one Initialize: controller, extension provider and restore extension.
    internal sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener m_listener;

        public ProductCollection products { get; } = new ProductCollection();

        public LocalStore(IStoreListener listener)
        {
            m_listener = listener;
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>
        /// Unlike a real store, no payment prompt appears, and only MarkPaidForTest decides the
        /// answer.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            EngineHost.Print("store", "purchase " + id);
            EngineHost.Defer(() =>
            {
                if (products.WithID(id) == null)
                {
                    Fail(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (UnityPurchasing.IsPaid(id))
                {
                    EngineHost.Print("store", "paid " + id);
                    // The ProcessPurchase result is ignored. Unity would keep a purchase answered
                    // Pending open until ConfirmPendingPurchase.
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Fail(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        /// <summary>
        /// This restore replays ProcessPurchase for each paid product and passes true only if there
        /// was one. Apple's restore reports whether the request itself succeeded, even when nothing
        /// is restored.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineHost.Print("store", "restore asked");
            EngineHost.Defer(() =>
            {
                bool restored = false;
                foreach (var product in products.all.ToArray())
                {
                    if (!UnityPurchasing.IsPaid(product.definition.id))
                    {
                        continue;
                    }
                    restored = true;
                    EngineHost.Print("store", "restored " + product.definition.id);
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                EngineHost.Print("store", "restore result: " + (restored ? "true" : "false"));
                if (callback != null)
                {
                    callback(restored);
                }
            });
        }

        private void Fail(Product product, PurchaseFailureReason reason)
        {
            EngineHost.Print("store", "declined " + product.definition.id + ": " + reason);
            m_listener.OnPurchaseFailed(product, reason);
        }
    }
}
