/*
 * Read-only Json.NET converter that turns a server error code string into a VerificationErrorType
 * by table lookup. CanWrite is false, and WriteJson throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification
{
    internal class VerificationErrorConverter : JsonConverter
    {

        static Dictionary<string, VerificationErrorType> errorMap = new Dictionary<string, VerificationErrorType>() {
            { "ERROR", VerificationErrorType.Unknown },
            { "SERVER_ERROR", VerificationErrorType.Server },
            { "SERVICE_ERROR", VerificationErrorType.Service },
            { "INVALID_RECEIPT", VerificationErrorType.InvalidReceipt },
            { "WRONG_BUNDLE_ID", VerificationErrorType.WrongBundleId },
            { "WRONG_PRODUCT_ID", VerificationErrorType.WrongProductId },
        };

        public override bool CanWrite {
            get { return false; }
        }

        public override bool CanConvert (Type objectType)
        {
            return objectType == typeof(VerificationErrorType);
        }

        public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string str = reader.Value as string;

            VerificationErrorType value = VerificationErrorType.None;
            // The lookup is case-sensitive. Example: "WRONG_PRODUCT_ID" gives WrongProductId,
            // while "ERROR" and any unlisted string such as "TIMEOUT" give Unknown. A JSON null or
            // non-string token makes str null, and TryGetValue then throws ArgumentNullException.
            if (errorMap.TryGetValue (str, out value)) {
                return value;
            }

            return VerificationErrorType.Unknown;
        }

        public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException ();
        }
    }
}
