using OnePF;

namespace BrataRen.Framework.Services.Store
{
	/// <summary>
	/// One store request that buys a product; like QueryInventory, the provider queue runs it and
	/// it is destroyed before the next request runs.
	/// </summary>
	class PurchaseProduct : IStoreRequest
	{
		public System.Action<Purchase> successCallback;
		public System.Action<string> failureCallback;

		string _productID;

		public PurchaseProduct (string productID, System.Action<Purchase> successCallback, System.Action<string> failureCallback)
		{
			this.successCallback = successCallback;
			this.failureCallback = failureCallback;
			this._productID = productID;
		}

		public void Execute ()
		{
			OpenIABEventManager.purchaseSucceededEvent += successCallback;
			OpenIABEventManager.purchaseFailedEvent += failureCallback;

			OpenIAB.purchaseProduct(_productID);
		}

		public void Destroy ()
		{
			OpenIABEventManager.purchaseSucceededEvent -= successCallback;
			OpenIABEventManager.purchaseFailedEvent -= failureCallback;
		}
	}
}
