/*
 * Connects the IAP base class to Unity IAP by acting as the store listener. OnRegister starts an
 * asynchronous initialization only while the static store controller is unset, adding each
 * registered SKU with its product type. OnInitialized then stores the controller and rebuilds the
 * product table from the store's localized metadata. Purchases and restores go through that
 * controller and report integer codes to callbacks kept by the base class: 0 for success, 1 for
 * failure and, on Apple restores, 2 when the restore returns false.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;
using UnityEngine.Purchasing;

public  class UnityIAP : IAP, IStoreListener
{
    public static int ID = 1240442146;
    public const string LogPrefix = "{UnityIAP}\t";

    /// <summary>
    /// Static, so the controller and extensions outlive any one instance, and a later OnRegister
    /// skips initialization once the store is up.
    /// </summary>
    private static IStoreController          m_StoreController;

    private static IExtensionProvider        m_StoreExtensionProvider;

    public UnityIAP () : base(ID)
	{
    }

    public override void OnRegister(List<string> skuIDs, List<int> skuTypes)
	{
        Debug.Log(LogPrefix + "[OnRegister]");
        base.OnRegister(skuIDs, skuTypes);
        
        // If an earlier initialization failed, the controller is still null, so registering again
        // retries it.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    public override void OnUnregister()
	{
        Debug.Log(LogPrefix + "[OnUnregister]");
        base.OnUnregister();
    }

    #region Purchase
    public override void Purchase(string skuID, Action<int, string> callback = null)
	{
        Debug.Log(LogPrefix + "[Purchase]");
        base.Purchase(skuID, callback);

        BuyProductID(skuID);
    }
    #endregion

    #region Restore
    public override void Restore(Action<int> callback = null)
    {
        base.Restore (callback);

        RestorePurchases();
    }
    #endregion

    #region 类方法

    //
    // 初始化
    //  
    private void InitializePurchasing() 
    {
        if (IsInitialized())
        {
            return;
        }
        
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // _skuTypes is read at the same index as _skuIDs, so it must have at least as many
        // entries.
        for (int i = 0; i < _skuIDs.Count; ++i)
        {
            ProductType type = ProductType.Consumable;
            // 0, 1 and 2 choose Consumable, NonConsumable and Subscription; any other value keeps
            // Consumable, e.g. 5 registers a consumable.
            switch (_skuTypes[i])
            {
            case 0: type = ProductType.Consumable; break;
            case 1: type = ProductType.NonConsumable; break;
            case 2: type = ProductType.Subscription; break;
            }
			builder.AddProduct(_skuIDs[i], type);
        }

        // Returns before the store answers; the outcome arrives in OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    //
    // 判断是否初始化成功
    //  
    private  bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //
    // 购买商品，成功后调用ProcessPurchase
    //  
	private void  BuyProductID(string productId)
	{
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            // A SKU missing from the store's catalog or marked unavailable fails at once with code
            // 1; a purchase that starts reports later through ProcessPurchase or OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                if (_onPurchaseCallback != null)
                {
                    _onPurchaseCallback(1, _purchaseSkuID);
                }
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            if (_onPurchaseCallback != null)
            {
                _onPurchaseCallback(1, _purchaseSkuID);
            }
        }
    }

    //
    // 恢复购买
    //  
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			if (_onRestoreCallback != null)
			{
				_onRestoreCallback(1);
			}
			return;
		}

		// Only iPhone and macOS players run a restore through the Apple extension; a true result
		// becomes 0 and false becomes 2.
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();

			apple.RestoreTransactions((result) => {    
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (_onRestoreCallback != null)
                {
                    _onRestoreCallback(result ? 0 : 2);
                }
            });
		} else {
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            if (_onRestoreCallback != null)
            {
                // On other platforms the restore is reported as 0 straight away, without
                // contacting the store.
                _onRestoreCallback(0);
            }
        }
    }

    #endregion
    
    #region IStoreListener

    //
    // 初始化成功后，从appStore获取商品列表，存储到_products
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        string amazonUserId = extensions.GetExtension<IAmazonExtensions>().amazonUserId; // amazonUserId  


        // The product table and _skuIDs are rebuilt from controller.products.all, with price,
        // title and description taken from the store's localized metadata.
        _products.Clear();
        _skuIDs.Clear();
        Product[] products = controller.products.all;
        for (int i = 0; i < products.Length; ++i)
        {
            IAPManager.Product product  = new IAPManager.Product();
            product.SkuID               = products[i].definition.id;
            product.Price               = products[i].metadata.localizedPriceString;
            product.Title               = products[i].metadata.localizedTitle;
            product.Description         = products[i].metadata.localizedDescription;

            _products[product.SkuID]    = product;
            _skuIDs.Add(product.SkuID);
        }
    }

    /// <summary>
    /// Only logs; the static controller stays null, so purchases and restores fail with code 1
    /// until a later OnRegister initializes successfully.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    //
    // 购买成功回调（如果App运行时出现错误，App重新启动后会每个商品调用一次这个回调）
    //
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Reports 0 with _purchaseSkuID, the SKU of the latest Purchase call, rather than the
        // product in args, so a replayed purchase is reported under whatever SKU was last
        // requested.
        if (_onPurchaseCallback != null)
        {
            _onPurchaseCallback(0, _purchaseSkuID);
        }

        // Complete tells Unity IAP that the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        // Failure reports 1 with the requested SKU, not the id of the failed product.
        if (_onPurchaseCallback != null)
        {
            _onPurchaseCallback(1, _purchaseSkuID);
        }
    }
    #endregion // IStoreListener
}
