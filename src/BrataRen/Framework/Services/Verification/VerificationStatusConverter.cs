/*
 * Read-only Json.NET converter for VerificationStatus. Only the exact, case-sensitive string "OK"
 * reads as Ok; anything else, including "ok", null or a non-string token, reads as Error. Writing
 * throws NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Verification
{
    internal class VerificationStatusConverter : JsonConverter
    {

        private const string STATUS_OK = "OK";
        private const string STATUS_ERROR = "ERROR";
        
        

        public override bool CanWrite {
            get { return false; }
        }

        public override bool CanConvert (Type objectType)
        {
            return objectType == typeof(VerificationStatus);
        }

        public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string str = reader.Value as string;

            if (str == STATUS_OK) {
                return VerificationStatus.Ok;
            }

            return VerificationStatus.Error;
        }

        public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException ();
        }
    }
}
