/*
 * Supplies a persistent user id. Start reads the id saved under a fixed key in the registered
 * store, generates a new one when it is missing or unusable, and writes it back. Ids are MD5
 * hashes of the device identifier, or of a new GUID when that identifier is unusable.
 * RegisterProvider must run before Start for the id to be read or saved. The store must also
 * implement IWDataStore, otherwise the cast throws.
 */
using System;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.Framework.Services.UserService
{
	public class UserProvider : IUserService, IProvider, IHasOPDependency<IDataStore>
	{	
		const string USERSERVICE_USERID_KEY = "userService_UserId";
		string userId;

		bool started;

		IDataStore provider;

		public UserProvider () {}
		
		#region IProvider implementation
		public void Awake ()
		{

		}

		public void Start ()
		{
			// check if data provider is provided
			StartWithDataProvider();
			started = true;
		}

		public void Destroy ()
		{

		}
		
		// register provider
		public void RegisterProvider(IDataStore i_provider)
		{
			provider = i_provider;
		}

		// start protected service with provider
		private void StartWithDataProvider()
		{
			// With no store registered, nothing is read or written and userId stays unset until
			// GetUserID fills it.
			if (provider != null)
			{
				if (provider.HasKey(USERSERVICE_USERID_KEY))
				{
					userId = provider.GetString(USERSERVICE_USERID_KEY, string.Empty);
					Debug.Log("[UserService] Read userId from database: " + userId);
				}

				// if failed to read from store provider or stored user id is the empty device id
				if(string.IsNullOrEmpty(userId) || userId == "521214d453fe36d20ac094dec9916bbd")
				{
					// A null or empty id, or one fixed stored value, is replaced here before the
					// write.
					userId = GenerateUserId();
				}

				((IWDataStore)provider).SetString(USERSERVICE_USERID_KEY, userId, true);
			}
		}
		#endregion

		#region IUserService

		public string GetUserID()
		{
		    // Falls back to a fresh id when Start loaded none; it is cached in memory only, not
		    // saved.
		    if (string.IsNullOrEmpty(userId))
		    {
		        userId = GenerateUserId();
		    }

		    return userId;
		}

	    public string GetIDFA()
	    {
	        return GetAndroidIDFA();
        }

	    private string GetiOSIDFA()
        {
            return string.Empty;
        }

        private string GetAndroidIDFA()
        {
            return string.Empty;
        }

		private string GenerateUserId()
		{
			string uniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

			// A null, empty or one fixed identifier falls back to a random GUID, so these devices
			// get a different id on each generation.
			if (uniqueIdentifier == null || uniqueIdentifier == string.Empty || uniqueIdentifier == "cd9e459ea708a948d5c2f5a6ca8838cf")
            {
				uniqueIdentifier =  Guid.NewGuid().ToString();
			}

            string md5HashID = MD5Tool.CalculateMD5Hash(uniqueIdentifier);
            Debug.Log("[UserService] Generated Id for user: " + md5HashID);
            return md5HashID;
		}
		#endregion

	}
}
