using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.CityMerge.Data;
using OnePF;

namespace BrataRen.Framework.Services.Store
{
	/// <summary>
	/// The store provider on OpenIAB. Fetching and restoring run QueryInventory over the catalogue's
	/// IDs, purchasing runs PurchaseProduct; each request completes before its callback is called.
	/// </summary>
	public class OpenIABStoreProvider : StoreProvider
	{
		public override event OnPurchaseProductHandler OnPurchaseProduct;

		public override void FetchStoreItem(Action<bool> callback, Action<string> restoreItemCB)
		{
			MakeRequest(new QueryInventory(ProductIDs(),
				skus =>
				{
					OnRequestComplete();
					canMakePurchase = true;
					callback(true);
				},
				purchases =>
				{
					foreach (Purchase purchase in purchases)
					{
						restoreItemCB(purchase.Sku);
					}
				},
				() =>
				{
					OnRequestComplete();
					callback(false);
				}));
		}

		public override void RestorePurchases(Action<bool, StoreItemData[]> callback)
		{
			List<StoreItemData> restored = new List<StoreItemData>();
			MakeRequest(new QueryInventory(ProductIDs(),
				skus =>
				{
					OnRequestComplete();
					callback(true, restored.ToArray());
				},
				purchases => restored.AddRange(purchases.Select(purchase => GetStoreItemWithID(purchase.Sku))),
				() =>
				{
					OnRequestComplete();
					callback(false, null);
				}));
		}

		/// <summary>
		/// A paid purchase is handed to confirmCallback; only when that accepts it is the purchase
		/// finished with its receipt and announced through OnPurchaseProduct.
		/// </summary>
		public override void PurchaseStoreItemWithID(string productID, Func<StoreItemData, bool> confirmCallback, Action<StoreError> failureCallback, Action<StoreItemData, string> onFinishedPurchase)
		{
			MakeRequest(new PurchaseProduct(productID,
				purchase =>
				{
					OnRequestComplete();
					StoreItemData item = GetStoreItemWithID(purchase.Sku);
					if (confirmCallback(item))
					{
						onFinishedPurchase(item, purchase.OriginalJson);
						if (OnPurchaseProduct != null)
						{
							OnPurchaseProduct(item);
						}
					}
				},
				error =>
				{
					OnRequestComplete();
					failureCallback(new StoreError(error));
				}));
		}

		string[] ProductIDs()
		{
			return storeItems.Select(item => item.id).ToArray();
		}
	}
}
