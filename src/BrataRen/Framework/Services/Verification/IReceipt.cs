/*
 * The fields of a purchase receipt for verification; Program builds one from a dictionary whose
 * keys have the same names.
 */
namespace BrataRen.Framework.Services.Verification
{
    public interface IReceipt
    {
        string appId { get; }
        string bundleId { get; }
        string appVersion { get; }
        string userId { get; }
        string productId { get; }
        string receipt { get; }
        string signature { get; }
    }
}
