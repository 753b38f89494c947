// Stands in for Unity IAP (UnityEngine.Purchasing): a store that knows the products the game registers,
// prices them from its own table by product type, and declines every payment (nothing is ever paid).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> mProducts = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here. Unity builds the store from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            mProducts.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString;

        public ProductMetadata(string priceString) { localizedPriceString = priceString; }
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
        public string receipt;
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null)
        {
            this.definition = definition; this.metadata = metadata; this.receipt = receipt;
        }
    }

    public class ProductCollection
    {
        public Product[] all;
        public ProductCollection(Product[] products) { all = products; }
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        // The stand-in store's price list, by product type.
        static readonly Dictionary<ProductType, decimal> Prices = new Dictionary<ProductType, decimal>
        {
            { ProductType.Consumable, 0.99m }, { ProductType.NonConsumable, 2.99m },
        };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[Store] initialize with " + builder.mProducts.Count + " products");
            // The listener is called on a later EngineHost.Frame, never inside Initialize. When
            // the host is set offline, it gets OnInitializeFailed(PurchasingUnavailable) instead
            // of products.
            EngineHost.Later(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log("[Store] initialize failed: purchasing unavailable (offline)");
                    listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                    return;
                }
                var products = builder.mProducts.ConvertAll(d => new Product(d, new ProductMetadata("$" + Prices[d.type].ToString(System.Globalization.CultureInfo.InvariantCulture))));
                listener.OnInitialized(new Controller(listener, new ProductCollection(products.ToArray())), new Extensions());
            });
        }

        class Extensions : IExtensionProvider { }

        class Controller : IStoreController
        {
            IStoreListener mListener;
            public ProductCollection products { get; private set; }
            public Controller(IStoreListener listener, ProductCollection products) { mListener = listener; this.products = products; }

            public void InitiatePurchase(string productId)
            {
                Debug.Log("[Store] purchase " + productId + ": payment declined");
                Product p = products.WithID(productId);
                // ProcessPurchase is never called here. Each purchase, of any product ID, ends in
                // OnPurchaseFailed with PaymentDeclined.
                EngineHost.Later(() => mListener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Receipt validator; the game only declares a field of this type.
    public class CrossPlatformValidator { }
}
