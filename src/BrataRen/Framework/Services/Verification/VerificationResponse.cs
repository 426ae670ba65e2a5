/*
 * Server reply model read by Json.NET: status and type go through the custom string-to-enum
 * converters, and message is read as plain text.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification{
	public sealed class VerificationResponse
	{
		[JsonConverter(typeof(VerificationStatusConverter))]
		public VerificationStatus status;
		
		[JsonConverter(typeof(VerificationErrorConverter))]
		public VerificationErrorType type;

		
		public string message;
		
		public VerificationResponse(VerificationStatus status, VerificationErrorType type, string message)
		{
			this.message = message;
			this.status = status;
			this.type = type;
		}
	}
}
