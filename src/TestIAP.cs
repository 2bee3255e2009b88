/*
 * Simulates a store for testing: registration fills the product table with placeholder entries
 * built from the given SKU list, and every purchase reports success one second later.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;
using UnityEngine.Purchasing;

public class TestIAP : IAP
{
    public static int ID = 892494322;

    public TestIAP () : base(ID)
	{
    }
    public override void OnRegister(List<string> skuIDs, List<int> skuTypes)
	{
        Debug.Log("[TestIAP.OnRegister]");
        
        base.OnRegister(skuIDs, skuTypes);

        _products.Clear();
		for (int i = 0; i < skuIDs.Count; ++i)
		{
            // Placeholder text uses the list index; for skuIDs ["a", "b"], "b" gets Title 1,
            // Description 1 and price CNY 1.
            IAPManager.Product product  = new IAPManager.Product();
            product.SkuID               = skuIDs[i];
            product.Title               = "Title " + i;
            product.Description         = "Description " + i;
            product.Price               = "CNY " + i;

            _products[product.SkuID] = product;
        }
    }
    public override void OnUnregister()
	{
        base.OnUnregister();
    }

    public override bool IsInitialized()
    {
        return base.IsInitialized();
    }

    public override void Purchase(string skuID, Action<int, string> callback = null)
	{
        base.Purchase(skuID, callback);

        // Always reports code 0 with _purchaseSkuID, whatever SKU was requested and whether it is
        // in the table.
        Utility.WaitForTime(1.0f, delegate(AsyncResult ar) {
            if (_onPurchaseCallback != null)
            {
                _onPurchaseCallback(0, _purchaseSkuID);
            }
        }, this);
    }

    public override void Update () {
        base.Update();
    }
}
