/*
 * Verifier that posts to the URL from GetApiUrl and builds receipts from six dictionary keys,
 * leaving signature at its empty default. One constructor takes a ready HTTP adapter; the other
 * passes a coroutine controller to the base class, which builds its own adapter.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.Verification
{
    public class AppStoreVerifier : VerifierAbstract
    {
        public AppStoreVerifier(IHttpAdapter httpAdapter) : base(httpAdapter) { }

        public AppStoreVerifier(ICoroutineController coroutineController) : base(coroutineController) {}

        public override string GetApiUrl()
        {
            return "https://iap.verifier.example/android";
        }

        public override IReceipt createReceiptFromDictionary(Dictionary<string, string> dict)
        {
            // Absent keys become empty strings through GetReceiptValue, and such a receipt then
            // fails IsReceiptValid in Verify.
            return new Receipt(
                GetReceiptValue(dict, "appId"),
                GetReceiptValue(dict, "bundleId"),
                GetReceiptValue(dict, "appVersion"),
                GetReceiptValue(dict, "userId"),
                GetReceiptValue(dict, "productId"),
                GetReceiptValue(dict, "receipt")
            );
        }
    }
}
