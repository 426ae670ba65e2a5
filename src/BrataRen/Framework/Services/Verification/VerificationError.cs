/*
 * Error value handed to verification callbacks, pairing an error type with a message; both fields
 * are readonly and set only at construction.
 */
using Newtonsoft.Json;


namespace BrataRen.Framework.Services.Verification{
    public sealed class VerificationError
    {
        public readonly VerificationErrorType type;
        public readonly string message;

        public VerificationError(VerificationErrorType type, string message)
        {
            this.type = type;
            this.message = message;
        }
    }
}
