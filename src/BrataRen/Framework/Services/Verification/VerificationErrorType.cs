/*
 * Kinds of verification failure; Program prints the type of the error it is handed.
 */
namespace BrataRen.Framework.Services.Verification
{
    public enum VerificationErrorType
    {
        None,
        Unknown,
        Server,
        Service,
        InvalidReceipt,
        WrongBundleId,
        WrongProductId,
        Timeout,
        Http
    }
}
