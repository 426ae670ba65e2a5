/*
 * Base for store back ends that runs store requests one at a time. MakeRequest queues a request
 * and starts it at once when nothing is running; a subclass calls OnRequestComplete when the
 * running request ends, which destroys it and starts the next one. If OnRequestComplete is never
 * called, the queue stalls. RegisterProvider loads the item catalogue that GetStoreItemWithID
 * searches.
 */
using System.Collections.Generic;
using OnePF;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using BrataRen.CityMerge;
using BrataRen.CityMerge.Data;

namespace BrataRen.Framework.Services.Store
{
	public abstract class StoreProvider : IProvider, IHasOPDependency<DataProvider> 
	{
		protected DataProvider dataProvider;

	    public abstract event OnPurchaseProductHandler OnPurchaseProduct;

        /// <summary>
        /// Null means idle. MakeRequest and OnRequestComplete keep at most one request here at a
        /// time.
        /// </summary>
        protected IStoreRequest _currentRequest;

		public abstract void FetchStoreItem(Action<bool> callback, Action<string> restoreItemCB);
		public abstract void RestorePurchases(Action<bool, StoreItemData[]> callback);
		public abstract void PurchaseStoreItemWithID(
            string productID, 
            Func<StoreItemData, bool> confirmCallback, 
            Action<StoreError> failureCallback, 
            Action<StoreItemData,string> onFinishedPurchase); 

		/// <summary>
		/// FIFO of waiting requests, drained one by one through ExecutePendingRequest.
		/// </summary>
		protected Queue<IStoreRequest> _requestQueue = new Queue<IStoreRequest>();
		protected StoreProvider() { }
		public List<StoreItemData> storeItems 
        { 
            get;
            protected set;
        }
		public virtual bool canMakePurchase { get; protected set; }
		/// <summary>
		/// True whenever storeItems is non-null, which depends on the data loaded in
		/// RegisterProvider.
		/// </summary>
		public bool didFetchProducts { get { return storeItems != null; } }
		/// <summary>
		/// This flag and the next test only the type of the running request, so they stay false
		/// while requests are merely queued.
		/// </summary>
		public bool isFetchingProducts { get { return _currentRequest is QueryInventory; } }
		public bool isPurchasingProduct { get { return _currentRequest is Purchase; } }
		public bool isRestoringPurchases { get { return false; } }
		public virtual void Awake () {}

		public virtual void Start() {}

		public virtual void Destroy() {}

		public void RegisterProvider(DataProvider provider) 
		{
		    dataProvider = provider;
            // Keeps the root list of the shop data as storeItems, replacing any earlier list.
            storeItems = dataProvider.GetSingleData<StoreData>("Data/shop_data", null).root;
		}

		/// <summary>
		/// Linear scan with ordinal string comparison: returns the first item whose id matches, or
		/// null when no match is found or nothing is loaded.
		/// </summary>
		public StoreItemData GetStoreItemWithID(string id)
		{
			if(storeItems != null)
			{
				foreach(StoreItemData data in storeItems)
				{
					if(string.Equals(data.id, id))
					{
						return data;
					}
				}
			}
			return null;
		}

		protected void MakeRequest(IStoreRequest request)
		{
            Debug.Log("@@@@ MakeRequest BEGIN!!!!!");
            _requestQueue.Enqueue(request);
			
			// A busy provider leaves the request queued until OnRequestComplete starts it.
			if(_currentRequest == null)
			{
				ExecutePendingRequest();
			}
		}

		protected void ExecutePendingRequest()
		{
		    Debug.Log("@@@@ EXECUTING PENDING REQUESTS");
            if (_requestQueue.Count > 0)
			{
				_currentRequest = _requestQueue.Dequeue();
				_currentRequest.Execute();
			}
		}

		/// <summary>
		/// Destroy unsubscribes the finished request before the next one starts. Calling this with
		/// no running request throws NullReferenceException.
		/// </summary>
		protected void OnRequestComplete()
		{
			_currentRequest.Destroy();
			_currentRequest = null;
			ExecutePendingRequest();
		}

		/// <summary>
		/// Drops only waiting requests; the running one still needs OnRequestComplete.
		/// </summary>
		protected void ClearQueue()
		{
			_requestQueue.Clear();
		}

	}
}
