/*
 * Base for receipt verifiers. Verify checks the receipt, builds a JSON payload, POSTs it to the
 * subclass's GetApiUrl and reports the outcome through the callback. Transport errors become
 * client errors. The reply text goes through ParseResponse, which turns malformed or inconsistent
 * replies into an Unknown error instead of throwing. Subclasses supply the URL and the
 * dictionary-to-receipt mapping, and may override validation and payload building.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;

using UnityEngine;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.Verification
{
    public abstract class VerifierAbstract : IVerifier
    {
        /// <summary>
        /// A field initializer, so it is already set when the coroutine constructor's body reads
        /// it.
        /// </summary>
        private float VERIFIER_HTTP_TIMEOUT = 15f;
        private readonly IHttpAdapter httpAdapter;

        delegate void RequestHandler(bool isSuccessfull, string responseText, VerificationErrorType clientError);

        public VerifierAbstract(IHttpAdapter httpAdapter)
        {
            this.httpAdapter = httpAdapter;
        }

        /// <summary>
        /// Builds its own Unity HTTP adapter using VERIFIER_HTTP_TIMEOUT.
        /// </summary>
        public VerifierAbstract(ICoroutineController coroutineController)
        {
            httpAdapter = new HttpAdapterUnityImpl(coroutineController, VERIFIER_HTTP_TIMEOUT);
        }

        public abstract string GetApiUrl();

        public abstract IReceipt createReceiptFromDictionary(Dictionary<string, string> dict);

        public void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_serverRevenueEvent = null)
        {
            // An invalid receipt throws here, before any request is sent, and the callback is
            // never called.
            if (!IsReceiptValid(i_receipt))
            {
                throw new System.ArgumentException("[IappVerifier] Receipt is not valid");
            }

            Dictionary<string, string> payloadDictionary = GeneratePayload(i_receipt);
            // Add throws ArgumentException if a GeneratePayload override already put sdkVersion,
            // or serverRevenueEvent below, into the dictionary.
            payloadDictionary.Add("sdkVersion", "1.1.0");

            if (!string.IsNullOrEmpty(i_serverRevenueEvent))
            {
                payloadDictionary.Add("serverRevenueEvent", i_serverRevenueEvent);
            }

            byte[] payload = EncodePayload(payloadDictionary);
            // The result is handled in the adapter's callback: i_callback gets (true, null) on
            // success and (false, error) otherwise. A null i_callback leaves only the log lines.
            httpAdapter.Post(GetApiUrl(), payload, (responseText, httpError) =>
            {
                if (httpError != HttpError.None)
                {
                    VerificationError error = GenerateClientError(httpError);
                    Debug.Log("[IappVerifier] Verification got communication error: " + error.message);
                    if (i_callback != null) i_callback(false, error);
                    return;
                }

                VerificationResponse response = ParseResponse(responseText);
                if (response.status == VerificationStatus.Ok)
                {
                    Debug.Log("[IappVerifier] Verification successfull.");
                    if (i_callback != null) i_callback(true, null);
                }
                else
                {
                    VerificationError error = GenerateServerError(response);
                    Debug.Log("[IappVerifier] Verification got server error: " + error.message);
                    if (i_callback != null) i_callback(false, error);

                }
            });
        }

        /// <summary>
        /// Every field except signature must be non-empty. Receipts built by GetReceiptValue from
        /// incomplete dictionaries fail here, since absent keys become empty strings.
        /// </summary>
        protected virtual bool IsReceiptValid (IReceipt receipt)
        {
            return !string.IsNullOrEmpty (receipt.appId) && !string.IsNullOrEmpty (receipt.appVersion) && 
                   !string.IsNullOrEmpty (receipt.bundleId) && !string.IsNullOrEmpty (receipt.productId) && 
                   !string.IsNullOrEmpty (receipt.receipt) && !string.IsNullOrEmpty (receipt.userId);
        }

        /// <summary>
        /// Six receipt fields; signature is not among them.
        /// </summary>
        protected virtual Dictionary<string, string> GeneratePayload (IReceipt receipt)
        {
            return new Dictionary<string, string>() {
                { "appId", receipt.appId }, { "userId", receipt.userId }, { "receipt", receipt.receipt },
                { "bundleId", receipt.bundleId }, { "productId", receipt.productId }, { "appVersion", receipt.appVersion }
            };
        }

        private byte[] EncodePayload (Dictionary<string, string> payloadDictionary)
        {
            var json = JsonConvert.SerializeObject (payloadDictionary);
            return Encoding.UTF8.GetBytes (json);
        }

        /// <summary>
        /// Timeout maps to Timeout, Client maps to Http, and any other non-None error maps to
        /// Unknown.
        /// </summary>
        private VerificationError GenerateClientError (HttpError httpError)
        {
            switch (httpError) {
                case HttpError.Timeout:
                    return new VerificationError (VerificationErrorType.Timeout, "[IappVerifier] The request has timed out");
                case HttpError.Client:
                    return new VerificationError (VerificationErrorType.Http, "[IappVerifier] There was an error in WWW");
                default:
                    return new VerificationError (VerificationErrorType.Unknown, "[IappVerifier] An unknown happened in client sdk");
            }
        }

        private VerificationError GenerateServerError (VerificationResponse response)
        {
            return new VerificationError (response.type, response.message);
        }


        /// <summary>
        /// Never throws. A parse failure, a converter exception, or a null result (for the text
        /// "null", reading response.status throws NullReferenceException) all land in the catch.
        /// They come back as Error/Unknown, with the raw text in the message.
        /// </summary>
        protected VerificationResponse ParseResponse (string responseText)
        {
            VerificationResponse response = null;

            try {
                response = JsonConvert.DeserializeObject<VerificationResponse>(responseText);

                if (response.status == VerificationStatus.Error) {
                    // An error status without a usable type is sent to the catch below by
                    // throwing.
                    if (response.type == VerificationErrorType.None) {
                        throw new System.ArgumentException("Status is error, but error type is invalid");
                    }

                    return response;
                }

                return response;
            } catch (Exception ex) {
                return new VerificationResponse(VerificationStatus.Error, VerificationErrorType.Unknown, 
                    "[IappVerifier] Invalid json: " + responseText + ", inner ex: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the value for receiptKey, or an empty string when the key is absent; the absence
        /// is logged only when optional is false.
        /// </summary>
        protected string GetReceiptValue (Dictionary<string, string> dict, string receiptKey, bool optional = false)
        {
            string value = string.Empty;

            if (!dict.ContainsKey (receiptKey)) {
                if (!optional) {
                    Debug.Log ("[IappVerifier] '" + receiptKey + "' key does not exists in dictionary.");
                }
            } else {
                value = dict [receiptKey];
            }
            return value;
        }
    }
}
