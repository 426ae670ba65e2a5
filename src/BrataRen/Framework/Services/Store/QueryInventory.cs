/*
 * Wraps one OpenIAB inventory query as a store request. Execute attaches handlers to the static
 * OpenIAB success and failure events and then starts the query; Destroy detaches them. On success,
 * purchases with PurchaseState 0 whose SKU is in the available list go to the restore callback,
 * and every available SKU detail goes to the completion callback. On failure the error is logged
 * and the failure callback is called. Destroy has to run after a result, or this instance keeps
 * reacting to later inventory events.
 */
using System;
using System.Collections.Generic;
using OnePF;
using UnityEngine;

namespace BrataRen.Framework.Services.Store
{
	class QueryInventory : IStoreRequest
	{
		public System.Action failureCallback;
		public System.Action<SkuDetails[]> completionCallback;
		public System.Action<Purchase[]> restoreCallback;

		string[] _productIDs;

		public QueryInventory (string[] productIDs, System.Action<SkuDetails[]> completionCallback, System.Action<OnePF.Purchase[]> restoreCallback, System.Action failureCallback)
		{
			this.completionCallback = completionCallback;
			this.failureCallback = failureCallback;
			this.restoreCallback = restoreCallback;
			this._productIDs = productIDs;
		}

		public void Execute ()
		{
			// Handlers are attached before the query starts, so any result event the query raises
			// reaches this instance; they stay on the static events until Destroy.
			OpenIABEventManager.queryInventorySucceededEvent += OnQuerySuccess;
			OpenIABEventManager.queryInventoryFailedEvent += OnQueryFail;

			OpenIAB.queryInventory(_productIDs);
		}

		public void Destroy ()
		{
			OpenIABEventManager.queryInventorySucceededEvent -= OnQuerySuccess;
			OpenIABEventManager.queryInventoryFailedEvent -= OnQueryFail;
		}

		void OnQuerySuccess(Inventory inventory)
        {
            Debug.Log("@@@ On query success");
		    List<Purchase> allRestorePurchases = new List<Purchase>();
		    // get all restore products
		    List<Purchase> allPurchases = inventory.GetAllPurchases();
		    List<SkuDetails> allProducts = inventory.GetAllAvailableSkus();

		    // A purchase is added once for each SkuDetails entry with the same Sku, so a SKU
		    // listed twice adds the purchase twice.
		    foreach(Purchase purchase in allPurchases)
            {
                if (purchase.PurchaseState == 0)
                {
                    foreach (SkuDetails skuDetails in allProducts)
                    {
                        if (purchase.Sku == skuDetails.Sku)
                        {
                            allRestorePurchases.Add(purchase);
                        }
                    }
                }
            }

		    // Restore runs first and only when at least one purchase matched; completion runs even
		    // when the SKU list is empty.
		    if (allRestorePurchases.Count > 0 && restoreCallback != null)
            {
                restoreCallback(allRestorePurchases.ToArray());
            }

            if (completionCallback != null)
            {
                completionCallback(allProducts.ToArray());
            }
		}

		void OnQueryFail(string error)
		{
			// The error text is only logged; failureCallback takes no arguments.
			Debug.Log("Query Inventory Request : Store query failed with error: " + error);
			if(failureCallback != null)
            {
                failureCallback();
            }
		}
	}
}
