/*
 * Routes purchase calls by integer id to registered billing objects and updates them all each
 * frame. On registration each IAP gets its own copies of the SKU ids and types. In this base form
 * an IAP only remembers the pending purchase or restore callback, and reporting back is left to
 * subclasses.
 */
using System;
using System.Collections.Generic;

namespace Base
{
    public class IAPManager
    {
        public class Product
        {
            public string SkuID;
            public string Title;
            public string Description;
            public string Price;
        }

        private Dictionary<int, IAP> _iaps = new Dictionary<int, IAP>();

        /// <summary>
        /// An IAP registered under an id already in use replaces the one before it, which is
        /// unregistered first.
        /// </summary>
        public void RegisterIAP(IAP iap, List<string> skuIDs, List<int> skuTypes)
        {
            IAP old;
            // The old IAP is unregistered before the map points to the new one, whose OnRegister
            // runs last.
            if (_iaps.TryGetValue(iap.Id, out old))
            {
                old.OnUnregister();
            }

            _iaps[iap.Id] = iap;
            iap.OnRegister(skuIDs, skuTypes);
        }

        public void Purchase(int iapID, string skuID, Action<int, string> callback)
        {
            IAP iap;
            if (_iaps.TryGetValue(iapID, out iap))
            {
                // An unknown id does nothing, and the callback is not called.
                iap.Purchase(skuID, callback);
            }
        }

        public void Update()
        {
            // Copies the values, so an IAP's Update may register others without breaking the loop.
            foreach (IAP iap in new List<IAP>(_iaps.Values))
            {
                iap.Update();
            }
        }
    }

    /// <summary>
    /// Base of one billing service: keeps the SKUs, the products and the pending callbacks.
    /// </summary>
    public class IAP
    {
        protected int _id;
        public int Id
        {
            get { return _id; }
        }

        protected List<string> _skuIDs = new List<string>();
        protected List<int> _skuTypes = new List<int>();
        /// <summary>
        /// Product details keyed by SKU id; this base class does not fill it.
        /// </summary>
        protected Dictionary<string, IAPManager.Product> _products = new Dictionary<string, IAPManager.Product>();
        protected string _purchaseSkuID;
        protected Action<int, string> _onPurchaseCallback;
        protected Action<int> _onRestoreCallback;

        public IAP(int id)
        {
            _id = id;
        }

        public virtual void OnRegister(List<string> skuIDs, List<int> skuTypes)
        {
            // Copies the lists, so later changes to the caller's lists leave this IAP unaffected;
            // a null list makes the List constructor throw.
            _skuIDs = new List<string>(skuIDs);
            _skuTypes = new List<int>(skuTypes);
        }

        public virtual void OnUnregister()
        {
        }

        public virtual bool IsInitialized()
        {
            return false;
        }

        public virtual void Purchase(string skuID, Action<int, string> callback = null)
        {
            _purchaseSkuID = skuID;
            _onPurchaseCallback = callback;
        }

        public virtual void Restore(Action<int> callback = null)
        {
            _onRestoreCallback = callback;
        }

        public virtual void Update()
        {
        }
    }
}
