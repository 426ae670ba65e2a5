/*
 * Verifier that posts to the URL from GetApiUrl and builds receipts from seven dictionary keys,
 * including signature. One constructor takes a ready HTTP adapter; the other passes a coroutine
 * controller to the base class, which builds its own adapter.
 */
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;

using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.Verification
{
    public class GooglePlayVerifier : VerifierAbstract{

        public GooglePlayVerifier(IHttpAdapter httpAdapter) : base(httpAdapter) {}
        public GooglePlayVerifier(ICoroutineController coroutineController) : base(coroutineController) {}

        public override string GetApiUrl()
        {
            return "https://iap.verifier.example/android";
        }

        public override IReceipt createReceiptFromDictionary(Dictionary<string, string> dict)
        {
            // An absent signature key gives an empty signature, which IsReceiptValid does not
            // check, so verification can still go ahead.
            return new Receipt(
                GetReceiptValue(dict, "appId"),
                GetReceiptValue(dict, "bundleId"),
                GetReceiptValue(dict, "appVersion"),
                GetReceiptValue(dict, "userId"),
                GetReceiptValue(dict, "productId"),
                GetReceiptValue(dict, "receipt"),
                GetReceiptValue(dict, "signature")
            );
        }
    }
}
