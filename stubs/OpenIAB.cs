// Stand-in for OnePF's OpenIAB, the in-app billing plug-in. It answers, a frame later, as a store does
// for a player who has paid for nothing: an inventory with details for the asked SKUs and no
// purchases, and every purchase fails as not paid. Only a test's own call, adding to testPurchases,
// gives it a purchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public class Purchase
    {
        public string Sku;
        public int PurchaseState;
        public string OriginalJson;
    }

    public class SkuDetails
    {
        public string Sku;
    }

    public class Inventory
    {
        private readonly List<SkuDetails> skus;
        private readonly List<Purchase> purchases;

        public Inventory(List<SkuDetails> skus, List<Purchase> purchases)
        {
            this.skus = skus;
            this.purchases = purchases;
        }

        public List<Purchase> GetAllPurchases()
        {
            return purchases;
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return skus;
        }
    }

    public static class OpenIABEventManager
    {
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;

        internal static void QueryAnswered(Inventory inventory)
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(inventory);
            }
        }

        internal static void PurchaseAnswered(Purchase purchase, string error)
        {
            if (purchase != null)
            {
                if (purchaseSucceededEvent != null)
                {
                    purchaseSucceededEvent(purchase);
                }
            }
            else if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(error);
            }
        }
    }

    public static class OpenIAB
    {
        /// <summary>
        /// Stand-in only, for a test's own calls: purchases that the store then reports as paid.
        /// </summary>
        public static readonly List<Purchase> testPurchases = new List<Purchase>();

        public static void queryInventory(string[] skus)
        {
            Inventory inventory = new Inventory(skus.Select(sku => new SkuDetails { Sku = sku }).ToList(), testPurchases.ToList());
            PlayerLoop.Start(NextFrame(() => OpenIABEventManager.QueryAnswered(inventory)));
        }

        public static void purchaseProduct(string sku)
        {
            Purchase purchase = testPurchases.FirstOrDefault(p => p.Sku == sku);
            PlayerLoop.Start(NextFrame(() => OpenIABEventManager.PurchaseAnswered(purchase, "Not paid: " + sku)));
        }

        private static IEnumerator NextFrame(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
