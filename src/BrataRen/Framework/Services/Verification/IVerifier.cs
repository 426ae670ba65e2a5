/*
 * Builds receipts from string dictionaries and verifies them through the handler, optionally
 * passing a revenue event as JSON.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Verification
{
    public interface IVerifier
    {
        void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_serverRevenueEvent = null);
        IReceipt createReceiptFromDictionary(Dictionary<string, string> dict);
    }
}
