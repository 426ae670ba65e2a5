/*
 * Abstract settings holder whose subclasses supply the Google store key.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.StoreSystem
{
	public abstract class Config 
	{
		const string IS_FIRST_PURCHASE_KEY = "purchase_is_first_purchase";
		public abstract string GOOGLE_STOREKEY {get; }
	}
	
}
