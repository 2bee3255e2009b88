// Stand-in for Unity IAP (UnityEngine.Purchasing): a store of the products it is given, paid only when a test approved it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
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
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IAmazonExtensions
    {
        string amazonUserId { get; }
    }

    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(Product[] products)
        {
            _products = products;
        }

        public Product[] all
        {
            get { return _products; }
        }

        public Product WithID(string id)
        {
            return _products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class Product
    {
        internal Product(string id, ProductType type)
        {
            definition = new ProductDefinition(id);
            // No store answers here, so there is no localised price.
            metadata = new ProductMetadata(string.Empty, id, type.ToString());
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
            storeSpecificId = id;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string price, string title, string description)
        {
            localizedPriceString = price;
            localizedTitle = title;
            localizedDescription = description;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(id, type));
            return this;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public abstract class UnityPurchasing
    {
        private static bool _approveNextPurchase;

        // A new store starts unapproved, so an approval left unused does not carry over to it.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _approveNextPurchase = false;
            // Unlike Unity IAP, which waits for the store and calls OnInitialized or
            // OnInitializeFailed later, this calls OnInitialized at once with one object as both
            // controller and extension provider, and never fails.
            Store store = new Store(listener, new ProductCollection(builder.Products.ToArray()));
            listener.OnInitialized(store, store);
        }

        // Test hook: the next purchase is paid (ProcessPurchase) instead of declined.
        public static void ApproveNextPurchase()
        {
            _approveNextPurchase = true;
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions, IAmazonExtensions
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public string amazonUserId
            {
                get { return string.Empty; }
            }

            public void InitiatePurchase(Product product)
            {
                if (_approveNextPurchase)
                {
                    _approveNextPurchase = false;
                    // The purchase is settled inside InitiatePurchase and the returned
                    // PurchaseProcessingResult is ignored, whereas Unity IAP reports purchases
                    // later and delivers again a purchase left pending.
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>()
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Answers false at once and restores nothing; in Unity IAP the callback reports
                // whether the restore succeeded, and restored purchases go to ProcessPurchase.
                callback(false);
            }
        }
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
