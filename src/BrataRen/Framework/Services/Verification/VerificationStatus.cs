/*
 * Two outcome states of a verification, Ok or Error.
 */
namespace BrataRen.Framework.Services.Verification
{
    public enum VerificationStatus
    {
        Ok,
        Error
    }
}
